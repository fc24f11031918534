// Stand-in for Unity (UnityEngine.Assertions): the client only imports the namespace.
namespace UnityEngine.Assertions
{
    public static partial class Assert { }
}

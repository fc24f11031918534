// Stand-in for Unity (UnityEngine.SceneManagement): there is one scene; the client only imports the namespace.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager { }
}

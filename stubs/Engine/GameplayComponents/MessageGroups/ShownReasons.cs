// Stand-in for the Star Dynasties engine: why an update is put before the player.
namespace Telmetra.StarDynasties.Engine.GameplayComponents.MessageGroups
{
    internal static class ShownReasons
    {
        public const string Realm = "it concerns your realm";
        public const string Order = "you gave the order";
        public const string DevTools = "it was raised from the developer tools";
    }
}

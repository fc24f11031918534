// Stand-in for the Star Dynasties engine: how the state tells the game that the player's queue of updates changed.
namespace Telmetra.StarDynasties.Engine.Views.Events
{
    internal delegate void PlayerQueueChangedHandler();
}

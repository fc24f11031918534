// Stand-in for the Star Dynasties engine: the keys of Steam's stats and the listener told of a change. The wrapper
// that holds the stats (SteamManager.cs beside this file) is built with the front-end, whose SteamStat classes it holds.
namespace Telmetra.StarDynasties.Engine.Steam
{
    public enum SteamStatBoolKey
    {
        EngagePastWar, FindYourself, Made4Turns, Made8Turns, Made16Turns, Made32Turns, Made64Turns, ScrutinizeWarActions,
        TENTURNTUTORIALFINISHED, TUTORIAL_MAIN_MENU_REACHED, TestMainIsGameInProgress, TutorialEnd, Victory,
    }

    /// <summary>The integer stats (the front-end names the type; the stand-in keeps none).</summary>
    public enum SteamStatIntKey
    {
    }

    /// <summary>Told when a stat changes.</summary>
    public interface IStatChangeListener
    {
        void OnStatChanged();
    }
}

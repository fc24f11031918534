/*
 * Stores player options in Unity PlayerPrefs behind static properties, each of which reads its key
 * with a default that applies when the key has never been written. Booleans are stored as ints,
 * and only 1 reads as true. Enum values are stored by their int value, so reordering enum members
 * changes what saved values mean. Reset wipes every stored key and then writes back a few startup
 * flags and the UI scale default.
 */
using Telmetra.StarDynasties.Engine;
using UnityEngine;

static class Settings
{
    public static bool IsFirstEverLoad
    {
        // Defaults to 1, so a fresh install reads as a first load.
        get { return PlayerPrefs.GetInt("FirstTimeLoad", 1) == 1; }
        set { PlayerPrefs.SetInt("FirstTimeLoad", value ? 1 : 0); }
    }

    public static bool HasSeenCurrentReleaseNotes
    {
        // The key embeds Main.Version, so each version keeps its own flag and a new version starts
        // out unseen.
        get { return PlayerPrefs.GetInt("ReleaseNotes_" + Main.Version + "_Seen", 0) == 1; }
        set { PlayerPrefs.SetInt("ReleaseNotes_" + Main.Version + "_Seen", value ? 1 : 0); }
    }

    public static bool NewGame_StoryMode
    {
        get { return PlayerPrefs.GetInt("LastGameMode", 0) == 1; }
        set { PlayerPrefs.SetInt("LastGameMode", value ? 1 : 0); }
    }

    public static Difficulty NewGame_Difficulty
    {
        // Cast without a range check, and the default 0 maps to the first Difficulty member.
        get { return (Difficulty) PlayerPrefs.GetInt("Difficulty", 0); }
        set { PlayerPrefs.SetInt("Difficulty", (int) value); }
    }

    public static bool NewGame_ShowAdvisorTutorial
    {
        get { return true; }
        set { PlayerPrefs.SetInt("AdvisorTutorial", value ? 1 : 0); }
    }

    public static bool IsUIScaleDefaultSet
    {
        get { return PlayerPrefs.GetInt("IsUIScaleDefaultSet", 0) == 1; }
        set { PlayerPrefs.SetInt("IsUIScaleDefaultSet", value ? 1 : 0); }
    }

    public static float UI_Scale
    {
        get { return PlayerPrefs.GetFloat("ScaleMultiplier", 1.0f); }
        set { PlayerPrefs.SetFloat("ScaleMultiplier", value); }
    }

    public static float Audio_MusicVolume
    {
        get { return PlayerPrefs.GetFloat("AudioManager.MusicVolume", 1.0f); }
        set { PlayerPrefs.SetFloat("AudioManager.MusicVolume", value); }
    }

    public static float Audio_EffectsVolume
    {
        get { return PlayerPrefs.GetFloat("AudioManager.EffectsVolume", 1.0f); }
        set { PlayerPrefs.SetFloat("AudioManager.EffectsVolume", value); }
    }

    public static AutoFocusOnDecisionsSetting AutoFocusOnDecisions
    {
        // Defaults to OnlyInStoryMode when nothing is stored.
        get { return (AutoFocusOnDecisionsSetting) PlayerPrefs.GetInt("AutoFocusOnDecisions", (int) AutoFocusOnDecisionsSetting.OnlyInStoryMode); }
        set { PlayerPrefs.SetInt("AutoFocusOnDecisions", (int) value); }
    }

    public static ActionConfirmationSetting ActionConfirmation
    {
        get { return ActionConfirmationSetting.ConfirmNone; }
        set { PlayerPrefs.SetInt("AreYouSure", (int) value); }
    }

    public static int AutosaveFrequency
    {
        get { return PlayerPrefs.GetInt("AutosaveFrequency", 1); }
        set { PlayerPrefs.SetInt("AutosaveFrequency", value); }
    }
    public static bool ShowHelpTooltips
    {
        get { return PlayerPrefs.GetInt("ShowHelpTooltips", 1) == 1; }
        set { PlayerPrefs.SetInt("ShowHelpTooltips", value ? 1 : 0); }
    }

    public static bool TurnLog_HideYours
    {
        // The three turn log filters default to on when their keys are absent.
        get { return PlayerPrefs.GetInt("TurnLog.ToggleHideYours", 1) == 1; }
        set { PlayerPrefs.SetInt("TurnLog.ToggleHideYours", value ? 1 : 0); }
    }

    public static bool TurnLog_HideAlreadyShown
    {
        get { return PlayerPrefs.GetInt("TurnLog.ToggleHideAlreadyPopped", 1) == 1; }
        set { PlayerPrefs.SetInt("TurnLog.ToggleHideAlreadyPopped", value ? 1 : 0); }
    }

    public static bool TurnLog_HideTrivial
    {
        get { return PlayerPrefs.GetInt("TurnLog.ToggleHideTrivial", 1) == 1; }
        set { PlayerPrefs.SetInt("TurnLog.ToggleHideTrivial", value ? 1 : 0); }
    }

    public static bool IsDevToolsEnabled
    {
        // Needs both the FeatureToggles.DevTools switch and the stored flag; with the toggle off
        // this reads false whatever is stored, and the setter writes nothing.
        get { return FeatureToggles.DevTools && PlayerPrefs.GetInt("IsDevToolsEnabled", 0) == 1; }
        set
        {
            if (FeatureToggles.DevTools)
            {
                PlayerPrefs.SetInt("IsDevToolsEnabled", value ? 1 : 0);
            }
        }
    }

    public static bool IsDevToolsShowingInternal
    {
        get { return PlayerPrefs.GetInt("IsDevToolsShowingInternal", 0) == 1; }
        set { PlayerPrefs.SetInt("IsDevToolsShowingInternal", value ? 1 : 0); }
    }

    public static bool Prototyping_NewEventSystem
    {
        get { return true; }
    }

    public static bool Prototyping_NewEventSystem_TallWindow
    {
        get { return true; }
    }

    public static bool Prototyping_NewEventSystem_SideEvent
    {
        get { return PlayerPrefs.GetInt("IsUpdateModeLocked", 0) == 1; }
        set { PlayerPrefs.SetInt("IsUpdateModeLocked", value ? 1 : 0); }
    }

    public static UITypeSetting UIType
    {
        get { return UITypeSetting.Prototype; }
    }

    public static bool IsSlowMapMove
    {
        get { return PlayerPrefs.GetInt("IsSlowMapMove", 0) == 1; }
        set { PlayerPrefs.SetInt("IsSlowMapMove", value ? 1 : 0); }
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, including keys not managed by this class, before anything is
    /// written back.
    /// </summary>
    public static void Reset()
    {
        // Reset
        PlayerPrefs.DeleteAll();

        // Unless Left Shift is held, the first-load and release-notes flags are written back so
        // startup does not treat the player as new; holding Shift leaves the full first-run state,
        // with release notes unseen only for the current Main.Version.
        if (!(Input.GetKey(KeyCode.LeftShift)))
        {
            IsFirstEverLoad = false;
            HasSeenCurrentReleaseNotes = true;
        }

        // Custom Resets
        MainManager.UIScaleManager.ResetToDefault();
    }

    /// <summary>
    /// Stored by int value under the AreYouSure key, so member order must stay fixed.
    /// </summary>
    public enum ActionConfirmationSetting
    {
        ConfirmNone,
        ConfirmHarsh,
        ConfirmAll,
    }

    public enum AutoFocusOnDecisionsSetting
    {
        Off,
        OnlyInStoryMode,
        On,
    }

    public enum UITypeSetting
    {
        Standard,
        Prototype,
    }
}

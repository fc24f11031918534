/// <summary>
/// Returns whether an action needs confirmation: under ConfirmAll always, under ConfirmHarsh only
/// when the action is dangerous, and otherwise not.
/// </summary>
internal static class ActionExtensions
{
	public static bool ShouldConfirm(this Telmetra.StarDynasties.Engine.Actions.CharacterActionView actionView)
	{
		var action = Settings.ActionConfirmation;
		return
			action == Settings.ActionConfirmationSetting.ConfirmAll ||
			action == Settings.ActionConfirmationSetting.ConfirmHarsh && actionView.IsDangerous;
	}
}

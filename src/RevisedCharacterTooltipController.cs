/*
 * Shows a character summary inside a headed window as a pooled tooltip drawn at 0.875 scale. Awake
 * builds the window and summary and the initializer configures them. Set fills the summary and
 * then sizes the tooltip from the summary's measured height.
 */
using UnityEngine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Utility;

internal class RevisedCharacterTooltipController : PooledBehaviour
{
	private const float Width = 400f;
	private const float Scale = 0.875f;

	private WindowController Window;
	private RevisedCharacterSummaryController CharacterSummary;

	private void Awake()
	{
		gameObject.name = "Character Tooltip";
		RectTransform rt = gameObject.AddComponent<RectTransform>();
		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
		CharacterSummary = UIFactory.CreateWithComponent<RevisedCharacterSummaryController>(Window.Content);
		// The scale applies to the whole tooltip, so it appears at 0.875 of its layout size.
		rt.localScale = new Vector3(Scale, Scale, 1f);
	}

	public void InitializeRevisedCharacterTooltip(GameManager gameManager)
	{
		Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Window, true, false);
		CharacterSummary.InitializeRevisedCharacterSummaryController(gameManager);
	}

	public void Set(CharacterView character)
	{
		base.name = "Character Tooltip (" + character.GetName() + ")";
		Window.Set(character.GetName().UpperFirst());
		CharacterSummary.Set(character);
		// CharacterSummary.Set runs first so Size is current; the tooltip is 400 wide and as tall
		// as the summary plus the header, such as 195 plus the header height when no skills bar
		// shows.
		UIFactory.SetSize(base.gameObject, Width, CharacterSummary.Size.y + WindowController.HeaderHeight);
		Rect rect = new Rect(0f, 0f, CharacterSummary.Size.x, CharacterSummary.Size.y);
		UIFactory.SetPositionInFixedParent(CharacterSummary.gameObject, rect);
	}
}

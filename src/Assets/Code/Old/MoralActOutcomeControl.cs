/*
 * Lays out one row holding a 32-pixel actor portrait followed by a 68-pixel-wide area of outcome
 * tokens. Awake builds the row and adds a tooltip component. InitializeMoralActOutcomeControl
 * passes the GameManager to each child. Set then fills the portrait and forwards the outcomes.
 */
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using UnityEngine;
using UnityEngine.UI;

internal class MoralActOutcomeControl : PooledBehaviour
{
	/// <summary>
	/// Width of the token area; the same 68 is used for the token layout element and for the size
	/// given to SimpleOutcomeControl.
	/// </summary>
	private const float TokenContainerWidth = 68f;

	private PortraitController Actor;

	private TooltipController TooltipController;

	private SimpleOutcomeControl SimpleOutcomeControl;

	public LayoutElement LayoutElement { get; private set; }

	private void Awake()
	{
		gameObject.AddComponent(typeof(RectTransform));
		LayoutElement = (LayoutElement)gameObject.AddComponent(typeof(LayoutElement));
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, false, true, true, true, 0f);
		Actor = MainManager.GlobalObjectPool.Get<PortraitController>(gameObject);
		Actor.LayoutElement.SetConcise(0f, 0f, 32f, 32f, 0f, 0f);
		SimpleOutcomeControl = UIFactory.CreateWithComponent<SimpleOutcomeControl>(gameObject);
		SimpleOutcomeControl.gameObject.AddComponent<LayoutElement>().SetConcise(0f, 0f, 68f, 0f, 0f, 0f);
		TooltipController = (TooltipController)gameObject.AddComponent(typeof(TooltipController));
	}

	public void InitializeMoralActOutcomeControl(GameManager gameManager, bool showCharacters = true)
	{
		Actor.InitializePortraitController(gameManager, true, true, true, false);
		TooltipController.InitializeTooltipController(gameManager);
		SimpleOutcomeControl.InitializeSimpleOutcomeControl(gameManager, new UnityEngine.Vector2(68f, 32f), 16f, false, true);
	}

	public void Set(System.Collections.Generic.IEnumerable<MoralActOutcomeView> outcomes)
	{
		// First throws on an empty sequence, so callers must pass at least one outcome. Only the
		// first outcome's actor is shown.
		Actor.SetPortrait(outcomes.First().Actor);
		SimpleOutcomeControl.Set(outcomes);
	}
}

/*
 * Lays out one line of a status-event list: a 32-pixel character portrait followed by a
 * fixed-width StatusEventCollectionControl that draws the events as tokens. Awake builds the
 * horizontal layout and both children, InitializeStatusEventControl sets them up with the
 * GameManager, and Set shows the first event's character and hands the whole list to the token
 * control.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class StatusEventControl : PooledBehaviour
{
	/// <summary>
	/// This width is used both for the layout element and for the token control's own size, so the
	/// two must stay in step.
	/// </summary>
	private const float TokenContainerWidth = 68f;

	private PortraitController Character;
	private TooltipController TooltipController;

	private StatusEventCollectionControl StatusEventCollectionControl;



	public StatusEventControl()
    {
    }

	public LayoutElement LayoutElement { get; private set; }

	#region MonoBehaviour
	private void Awake()
	{
		gameObject.AddComponent<RectTransform>();

		LayoutElement = gameObject.AddComponent<LayoutElement>();

		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, false, true, true, true);


		Character = MainManager.GlobalObjectPool.Get<PortraitController>(gameObject);
		Character.LayoutElement.SetConcise(0f, 0f, 32f, 32f);


		StatusEventCollectionControl = UIFactory.CreateWithComponent<StatusEventCollectionControl>(gameObject);
		StatusEventCollectionControl.gameObject.AddComponent<LayoutElement>().SetConcise(0f, 0f, TokenContainerWidth, 0f);


		TooltipController = gameObject.AddComponent<TooltipController>();
	}
	#endregion

	public void InitializeStatusEventControl(GameManager gameManager, bool showCharacters = true)
	{
		Character.InitializePortraitController(gameManager, true, true, true);
		TooltipController.InitializeTooltipController(gameManager);
		// Tokens are 32 high in a 68-wide strip with spacing capped at 16; for example, 4 tokens
		// get min(16, (68 - 32) / 3) = 12.
		StatusEventCollectionControl.InitializeStatusEventCollectionControl(gameManager, new Vector2(TokenContainerWidth, 32f), 16f, false);
	}

	/// <summary>
	/// The list must hold at least one event, because the portrait is taken from index 0.
	/// </summary>
	public void Set(IList<SocialStatusEventView> eventList)
	{
		Character.SetPortrait(eventList[0].Character, null);
		StatusEventCollectionControl.Set(eventList);
	}
}

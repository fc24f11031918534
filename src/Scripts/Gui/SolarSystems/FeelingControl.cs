/*
 * Builds a titled panel for one emotion: a vertical stack holding a title and a Details row. That
 * row has an indicator bar on one side and a feeling breakdown on the other. SetDetails rebuilds
 * both subpanels on every call. New children join the horizontal Details layout last, so whichever
 * subpanel is created first ends up on the left. InitializeFeelingControl must run before
 * SetDetails, since the title and breakdown use the stored GameManager.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Represent a single emotion
// right side shows details about that emotion

// there are two children buckets
// [indicator] [breakdown]
// [breakdown] [indicator]

// the breakdown gets a feeling layer
// the indication gets a vertical bar

// they are replaced based on left or right orientation
internal class FeelingControl : ExtendedBehaviour {
	// Constructors

	private GameManager GameManager;

	public TextRenderer Title { get; private set; }

	private GameObject ControlDetails;
	private GameObject IndicatorSubpanel;
	private GameObject BreakdownSubpanel;

	private VerticalBarController HappinessBar;

	private TooltipController TooltipController;

	public static FeelingControl Create(GameObject parent) {
		GameObject gameObject = UIFactory.CreateEmpty("Feeling Control", parent);
		FeelingControl output = gameObject.AddComponent<FeelingControl>();
		return output;
	}


	// Set up

	private void Awake() {
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(
			gameObject,
			new RectOffset(2, 2, 0, 0),
			forceExpandWidth: true,
			forceExpandHeight: true,
			expandChildHeight: true,
			expandChildWidth: true,
			spacing: 2
		);

		Title = TextRenderer.CreateWithinContainer(gameObject);
		Title.ContainerLayoutElement.SetConcise(preferredHeight: TextRenderer.FontConfigMap[TextType.Tiny].MinimumPixelHeight);

		ControlDetails = UIFactory.CreateEmpty("Details", gameObject);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(
			ControlDetails,
			null,
			childAlignment: TextAnchor.MiddleLeft,
			forceExpandWidth: true,
			forceExpandHeight: true,
			expandChildHeight: true,
			expandChildWidth: true
		);

		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeFeelingControl(GameManager gameManager) {
		GameManager = gameManager;
		Title.InitializeTextRenderer(
			gameManager,
			TextType.Tiny,
			TextAlignmentOptions.Center,
			null,
			TextLinkMode.Inactive,
			null,
			null,
			true
		);
		TooltipController.InitializeTooltipController(gameManager);
	}


	// Methods

	private void AddReplaceIndicatorSubpanel() {
		// The old subpanel is destroyed before a new one is made, so repeated SetDetails calls do
		// not pile up panels; HappinessBar is replaced by the new bar.
		UnityEngine.Object.Destroy(IndicatorSubpanel);
		IndicatorSubpanel = UIFactory.CreateEmpty("Indicator Sub-panel", ControlDetails);
		// A fixed preferred width of 36 with no horizontal flex keeps the bar narrow, while the
		// large flexible height lets it fill the row.
		UIFactory.AddLayoutElement(IndicatorSubpanel, preferredWidth: 36, flexibleWidth: 0, flexibleHeight: 1000);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(
			IndicatorSubpanel,
			new RectOffset(6, 6, 2, 2),
			forceExpandWidth: true,
			forceExpandHeight: true,
			expandChildHeight: true,
			expandChildWidth: true
		);
		HappinessBar = VerticalBarController.Create(IndicatorSubpanel, "Indicator Bar");
	}

	private void AddReplaceBreakdownSubpanel(bool isLeft, List<Feeling> feelingList, int numLines) {
		UnityEngine.Object.Destroy(BreakdownSubpanel);
		FeelingLayerControl feelings = UIFactory.CreateWithComponent<FeelingLayerControl>(ControlDetails);
		// The breakdown is shown at the zero position with the given feelings and line count, and
		// its object becomes the BreakdownSubpanel to destroy on the next call.
		feelings.InitializeFeelingLayerControl(GameManager, isLeft, feelings);
		feelings.Show(Vector2.zero, feelingList, numLines);
		BreakdownSubpanel = feelings.gameObject;
	}

	public void SetDetails(bool isLeft, LazyText title, float indicatorValue, List<Feeling> feelingList, int numLines, LazyText barTooltipText) {
		Title.SetText(title, TextLinkMode.Inactive);
		// The order of the two calls sets the side: left puts the indicator before the breakdown,
		// right puts it after.
		if (isLeft) {
			AddReplaceIndicatorSubpanel();
			AddReplaceBreakdownSubpanel(isLeft, feelingList, numLines);
		} else {
			AddReplaceBreakdownSubpanel(isLeft, feelingList, numLines);
			AddReplaceIndicatorSubpanel();
		}
		// Set after the rebuild, because the indicator call above has just replaced HappinessBar
		// with a fresh bar.
		HappinessBar.SetValue(indicatorValue);
		TooltipController.SetTooltipText(HappinessBar.gameObject, barTooltipText);
	}
}

/*
 * Shows a centred text label that can act as a link. An invisible catcher laid over the text takes
 * pointer events and forwards clicks to PointerClicked. On hover it waits until the game is
 * static, then asks TooltipController to show the tooltip built by CreateTooltip. The owner
 * assigns the two delegates, calls InitializeEntityLabel, then calls SetText.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class EntityLabel : ExtendedBehaviour {
	/// <summary>
	/// Cleared on pointer exit, so a coroutine still waiting for the game to become static shows
	/// nothing.
	/// </summary>
	private bool StillWantTooltip;

	public Func<ExtendedBehaviour> CreateTooltip;
	public Action<PointerEventData> PointerClicked;

	private TextLinkMode LinkMode;
	private GameManager GameManager;

	private GameObject EventObject;
	private TextRenderer Text;

	private TooltipController TooltipController;
	private ExtendedBehaviour Tooltip;


	//
	// Set up
	//

	private void Awake() {
		// horizontal layout
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, forceExpandWidth: true, forceExpandHeight: true, expandChildHeight: true, expandChildWidth: true);
		Text = TextRenderer.CreateWithinContainer(gameObject, UIFactory._TextBackgroundColor);
		Text.ContainerLayoutElement.SetConcise(preferredWidth: 1075f, preferredHeight: 32f);

		// add event catcher above it
		EventObject = UIFactory.CreateEmpty("Event Catcher", gameObject);
		// A fully transparent image gives the catcher a raycast target without drawing anything;
		// ignoring layout and stretching to the corners makes it cover the whole label.
		EventObject.AddComponent<Image>().color = new Color(0, 0, 0, 0);
		UIFactory.AddLayoutElement(EventObject, ignoreLayout: true);
		UIFactory.SetCustomStretch(EventObject, 0f, 0f, 1f, 1f);
		EventObject.AddComponent<PointerEnterHandler>().PointerEntered += OnPointerEntered;
		EventObject.AddComponent<PointerExitHandler>().PointerExited += OnPointerExited;
		EventObject.AddComponent<PointerClickHandler>().PointerClicked += OnPointerClicked;

		// background class

		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeEntityLabel(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.Active) {
		GameManager = gameManager;
		LinkMode = linkMode;

		// An inactive label never initializes its tooltip controller, and the pointer handlers
		// skip tooltips in that mode.
		if (LinkMode != TextLinkMode.Inactive) {
			TooltipController.InitializeTooltipController(gameManager);
		}
	}


	//
	// Events
	//

	// pointer

	private void OnPointerEntered(object sender, PointerEventData obj) {
		if (LinkMode != TextLinkMode.Inactive && CreateTooltip != null) {
			StillWantTooltip = true;
			StartCoroutine(CreateTooltipWhenStatic());
		}
	}

	private void OnPointerExited(object sender, PointerEventData obj) {
		if (LinkMode != TextLinkMode.Inactive) {
			DestroyTooltip();
			TooltipController.Hide();
		}
		StillWantTooltip = false;
	}

	private void OnPointerClicked(object sender, PointerEventData obj) {
		PointerClicked?.Invoke(obj);
	}


	//
	// Interactions
	//

	public void SetText(LazyText text, bool linkEntireLabel) {
		// A null text keeps the previous text and styling, but the catcher is still switched on or
		// off.
		if (text != null) {
			Text.InitializeTextRenderer(
				GameManager,
				TextType.Small,
				TextAlignmentOptions.Center,
				linkMode: LinkMode,
				textColor: linkEntireLabel ? UIFactory._TextLinkColor : UIFactory._TextNormalColor
			);

			Text.SetText(text);
		}
		// The catcher is only active when the entire label is a link; otherwise this label raises
		// no hover tooltips or click events.
		EventObject.SetActive(linkEntireLabel);
	}

	private System.Collections.IEnumerator CreateTooltipWhenStatic() {
		// Checked once per frame until the game reports that it is static.
		while (!GameManager.Game.IsStatic) {
			yield return null;
		}
		if (StillWantTooltip) {
			DestroyTooltip();
			if (CreateTooltip != null) {
				TooltipController.Show(CreateTooltip);
			}
		}
	}

	private void DestroyTooltip() {
		if (Tooltip != null) {
			// Whatever Tooltip holds goes back to the global pool only if it is pooled; the
			// reference is cleared either way.
			PooledBehaviour pooled = Tooltip as PooledBehaviour;
			if (pooled != null) {
				MainManager.GlobalObjectPool.Release(pooled);
			}
			Tooltip = null;
		}
	}
}

/*
 * Shows a panel that lists feelings, one row per feeling with an intensity label, a description
 * and an expand marker. Hovering a row that has child feelings opens a nested panel of the same
 * type beside the marker, and panels can chain further. Each panel in a chain reports pointer
 * enter and exit to one shared root through its HideRequestTime. Non-root panels destroy
 * themselves once that time is more than KeepAliveTime old. InitializeFeelingLayerControl must run
 * after Awake and before Show, because Show reads the GameManager it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class FeelingLayerControl : ExtendedBehaviour, IPointerEnterHandler, IPointerExitHandler, FeelingLayerControl.IParent
{
	/// <summary>
	/// Panel width in canvas units; it matches the sizeDelta set in Awake and the left shift
	/// applied when a nested panel opens to the left of its marker.
	/// </summary>
	public const float Width = 200f;

	/// <summary>
	/// Grace period in seconds after the pointer leaves any panel of the chain; moving into another
	/// panel within it sets the shared time back to float.MaxValue.
	/// </summary>
	public const float KeepAliveTime = 0.05f;

	private GameManager GameManager;

	private bool IsDirectionLeft;

	private CanvasGroup CanvasGroup;

	/// <summary>
	/// Owner of the shared hide timestamp; every panel in a chain writes to it, and only panels
	/// that are not the root read it to decide whether to close.
	/// </summary>
	private FeelingLayerControl.IParent RootControl;

	/// <summary>
	/// The one nested panel opened from this panel's rows; it is reused by later hovers and
	/// destroyed together with this panel's contents.
	/// </summary>
	private FeelingLayerControl NextControl;

	private TextRenderer Title;

	private GameObject InnerObject;

	/// <summary>
	/// Shared across all instances and incremented once per Awake, so each panel gets a distinct
	/// object name.
	/// </summary>
	private static int ID;

	private List<GameObject> FeelingEntryList = new List<GameObject>();

	public float HideRequestTime
	{
		get;
		set;
	}

	private void Awake()
	{
		// The prefix increment runs first, so the first panel is numbered 1.
		base.name = "Feeling Layer Control " + (FeelingLayerControl.ID = FeelingLayerControl.ID + 1);
		RectTransform rectTransform = base.gameObject.GetComponent<RectTransform>();
		if (rectTransform == null)
		{
			rectTransform = base.gameObject.GetComponent<RectTransform>();
		}
		// A top-left anchor and pivot mean anchoredPosition is the panel's top-left corner, and
		// negative y values move it down the canvas.
		rectTransform.anchorMin = new Vector2(0f, 1f);
		rectTransform.anchorMax = new Vector2(0f, 1f);
		rectTransform.pivot = new Vector2(0f, 1f);
		rectTransform.sizeDelta = new Vector2(200f, 0f);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(base.gameObject, null, TextAnchor.UpperLeft, true, true, true, true, 0f);
		// Only the vertical size follows the content; the width stays at the fixed 200.
		UIFactory.AddContentSizeFitter(base.gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
		UIFactory.AddGeneralBackground(base.gameObject);
		UIFactory.AddTextBackground(base.gameObject, new Color?(new Color(0f, 0f, 0f, 0.25f)));
		this.Title = TextRenderer.CreateWithinContainer(base.gameObject, null);
		UIFactory.AddBorder(this.Title.ContainerObject, false, null);
		// Gives the title row a fixed preferred height of 32.
		this.Title.ContainerLayoutElement.SetConcise(0f, 32f, 0f, 0f, 0f, 0f);
		this.Title.margin = new Vector4(4f, 2f, 2f, 2f);
		this.InnerObject = UIFactory.CreateEmpty("Inner", base.gameObject);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(this.InnerObject, new RectOffset(4, 4, 4, 4), TextAnchor.UpperLeft, true, true, true, true, 0f);
		UIFactory.AddContentSizeFitter(this.InnerObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
		UIFactory.AddBorder(this.InnerObject, false, null);
		// Update changes this group's alpha to show or hide a nested panel without touching its
		// children one by one.
		this.CanvasGroup = base.gameObject.AddComponent<CanvasGroup>();
	}

	public void InitializeFeelingLayerControl(GameManager gameManager, bool isDirectionLeft, FeelingLayerControl.IParent rootControl, LazyText title = null)
	{
		this.GameManager = gameManager;
		this.IsDirectionLeft = isDirectionLeft;
		this.RootControl = rootControl;
		// A null title hides the title row entirely instead of showing empty text.
		if (title == null)
		{
			this.Title.ContainerObject.SetActive(false);
		}
		else
		{
			this.Title.ContainerObject.SetActive(true);
			this.Title.InitializeTextRenderer(this.GameManager, TextType.SpecialWidgetText, TextAlignmentOptions.Left, title, TextLinkMode.Inactive, null, null, true);
		}
	}

	private void Update()
	{
		// The root is never closed here; only nested panels watch the shared timestamp.
		if (this != this.RootControl)
		{
			// For example, if the pointer left a panel at time 10.00, every nested panel is
			// destroyed on the first frame after 10.05 unless a pointer enter has set the value
			// back to float.MaxValue.
			if (Time.time > this.RootControl.HideRequestTime + 0.05f)
			{
				this.CanvasGroup.alpha = 0f;
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			this.CanvasGroup.alpha = 1f;
		}
	}

	private void OnDestroy()
	{
		this.DestroyContents();
	}

	private void DestroyContents()
	{
		// Clears the chain depth first, so destroying a panel also removes every panel opened from
		// it.
		if (this.NextControl != null)
		{
			this.NextControl.DestroyContents();
			UnityEngine.Object.Destroy(this.NextControl.gameObject);
		}
		foreach (GameObject gameObject in this.FeelingEntryList)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		this.FeelingEntryList.Clear();
	}

	public void Show(Vector2 position, List<Feeling> feelingList, int showMin, LazyText title = null)
	{
		List<Feeling> list = new List<Feeling>();
		// Lists longer than 26 are cut down to 26 rows. For 30 feelings, rows 1 to 25 are shown
		// and a 26th "More" row groups the remaining 5 as its children.
		if (feelingList.Count <= 26)
		{
			list = feelingList;
		}
		else
		{
			list.AddRange(feelingList.Take(25));
			list.Add(Feeling.FromList(LazyText.Get("More", null, null, null, null, null, null, null, null), feelingList.Skip(25).ToList<Feeling>(), true));
		}
		if (title == null)
		{
			this.Title.ContainerObject.SetActive(false);
		}
		else
		{
			this.Title.ContainerObject.SetActive(true);
			this.Title.InitializeTextRenderer(this.GameManager, TextType.SpecialWidgetText, TextAlignmentOptions.Left, title, TextLinkMode.Inactive, null, null, true);
		}
		RectTransform rectTransform = base.gameObject.GetComponent<RectTransform>();
		rectTransform.anchoredPosition = position;
		// Removes the old rows and any open nested panel before the new rows are built.
		this.DestroyContents();
		foreach (Feeling feeling in list)
		{
			this.AddFeelingEntry(feeling);
		}
		// Only the root pads itself with blank rows up to showMin, so it keeps a steady minimum
		// height; nested panels pass 0.
		while (this.FeelingEntryList.Count < showMin && this == this.RootControl)
		{
			this.AddFeelingEntry(null);
		}
		// The layout is rebuilt now so that rect.height is already correct for the clamp below.
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.rect.height);
		// Keeps the bottom edge on the canvas. With a canvas 1080 tall, a panel 300 tall and a
		// requested y of -900, the result is max(-900, 300 - 1080) = -780, so the bottom sits at
		// -1080.
		rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, Mathf.Max(rectTransform.anchoredPosition.y, rectTransform.rect.height - ((RectTransform)this.GameManager.MainUICanvas.transform).rect.height));
	}

	private void AddFeelingEntry(Feeling feeling)
	{
		GameObject gameObject = UIFactory.CreateEmpty("Feeling Entry", this.InnerObject);
		this.FeelingEntryList.Add(gameObject);
		// A null feeling yields an empty 16-unit spacer row that is used only for padding.
		if (feeling == null)
		{
			LayoutElement addComponent = gameObject.AddComponent<LayoutElement>();
			addComponent.SetConcise(0f, 16f, 0f, 0f, 1000f, 0f);
		}
		else
		{
			UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, null, TextAnchor.MiddleCenter, true, true, true, true, 2f);
			// The marker goes on the side the nested panel will open toward: after the label when
			// opening right, and before it otherwise.
			if (this.IsDirectionLeft)
			{
				this.AddLabel(gameObject, feeling);
				this.AddExpandIndicator(feeling, gameObject);
				return;
			}
			this.AddExpandIndicator(feeling, gameObject);
			this.AddLabel(gameObject, feeling);
		}
	}

	private void AddExpandIndicator(Feeling feeling, GameObject feelingEntry)
	{
		GameObject gameObject = UIFactory.CreateEmpty("Expand Indicator Container", feelingEntry);
		UIFactory.AddLayoutElement(gameObject, 16f, 16f, 0f, 0f, 0f, 0f);
		GameObject gameObject2 = UIFactory.CreateEmpty("Expand Indicator", gameObject);
		UIFactory.SetPositionFromTopLeft(gameObject2, 0f, 0f, 16f, 16f);
		Image expandIndicatorImage = gameObject2.AddComponent<Image>();
		// Icon colour and a direction triangle; IsDirectionLeft picks the right-pointing marker,
		// which matches the nested panel appearing at the marker's right edge.
		expandIndicatorImage.SetConcise(UIFactory._GeneralIconColor, this.IsDirectionLeft ? MainManager.ResourceManager.GetImage("righttrianglemarker") : MainManager.ResourceManager.GetImage("lefttrianglemarker"), null, Image.Type.Simple);
		// The hover handler goes on the whole row, but only rows with children get one; opening a
		// nested panel is the only effect.
		if (feeling != null && feeling.ChildFeelingList.Count > 0)
		{
			feelingEntry.GetAddComponent<PointerEnterHandler>().PointerEntered += delegate(object o, PointerEventData e)
			{
				this.OnChildPointerEnter(e, expandIndicatorImage.rectTransform, feeling);
			};
			return;
		}
		// A childless row keeps a fully transparent marker, so its label stays aligned with rows
		// that have a visible one.
		expandIndicatorImage.color = new Color(0f, 0f, 0f, 0f);
	}

	private void AddLabel(GameObject feelingEntry, Feeling feeling)
	{
		if (feeling != null)
		{
			string text = feeling.IntensityAsStr();
			// Compares the description's text, and shows "?" in place of the intensity when that
			// text is "Unknown".
			if (feeling.Description.ToString() == "Unknown")
			{
				text = "?";
			}
			TextRenderer textRenderer = TextRenderer.CreateWithinContainer(feelingEntry, null);
			textRenderer.ContainerLayoutElement.SetConcise(32f, 0f, 0f, 0f, 0f, 0f);
			textRenderer.InitializeTextRenderer(this.GameManager, TextType.SpecialWidgetText, TextAlignmentOptions.Top, LazyText.Get(text, null, null, null, null, null, null, null, null), TextLinkMode.Inactive, null, null, true);
			// Zero intensity shows in pale yellow, positive in green and negative in red.
			if (feeling.Intensity == 0f)
			{
				textRenderer.color = new Color(1f, 1f, 0.5f);
			}
			else if (feeling.Intensity > 0f)
			{
				textRenderer.color = new Color(0.5f, 1f, 0.5f);
			}
			else
			{
				textRenderer.color = new Color(1f, 0.5f, 0.5f);
			}
			LazyText appendedDescription = feeling.GetAppendedDescription();
			TextRenderer textRenderer2 = UIFactory.CreateWithComponent<TextRenderer>(feelingEntry);
			// The large flexible width makes the description take all the row space left over
			// after the fixed 32-wide intensity column.
			textRenderer2.gameObject.AddComponent<LayoutElement>().flexibleWidth = 1000f;
			textRenderer2.InitializeTextRenderer(this.GameManager, TextType.SpecialWidgetText, TextAlignmentOptions.TopLeft, appendedDescription, TextLinkMode.Active, null, null, true);
			textRenderer2.overflowMode = TextOverflowModes.Overflow;
		}
	}

	private void OnChildPointerEnter(BaseEventData baseEventData, RectTransform rectTransform, Feeling feeling)
	{
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		// Converts the marker's world corners to canvas units and to a top-anchored offset.
		// Opening right uses the top-right corner; opening left uses the top-left corner shifted
		// by the panel width. With scale 1, a canvas 1080 tall and a corner at y 900, the
		// resulting y is -180.
		Vector2 vector = this.IsDirectionLeft ? new Vector2(corners[2].x / MainManager.UIScaleManager.ScaleMultiplier, -1f * ((RectTransform)this.GameManager.MainUICanvas.transform).rect.height + corners[2].y / MainManager.UIScaleManager.ScaleMultiplier) : new Vector2(corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 200f, -1f * ((RectTransform)this.GameManager.MainUICanvas.transform).rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier);
		// Unity's overloaded null check also treats a destroyed panel as null, so hovering after
		// the chain was cleared builds a fresh nested panel.
		if (this.NextControl == null)
		{
			this.NextControl = UIFactory.CreateWithComponent<FeelingLayerControl>(this.GameManager.MainUICanvas);
			this.NextControl.InitializeFeelingLayerControl(this.GameManager, this.IsDirectionLeft, this.RootControl, null);
			this.NextControl.Show(vector, feeling.ChildFeelingList.ToList<Feeling>(), 0, null);
			return;
		}
		this.NextControl.Show(vector, feeling.ChildFeelingList.ToList<Feeling>(), 0, null);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Starts the grace period for the whole chain, not just for this panel.
		this.RootControl.HideRequestTime = Time.time;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// float.MaxValue keeps the chain open for as long as the pointer is over any panel in it.
		this.RootControl.HideRequestTime = float.MaxValue;
	}

	/// <summary>
	/// Holder of the shared hide timestamp; a panel can be its own root, and then Update never
	/// closes it.
	/// </summary>
	public interface IParent
	{
		float HideRequestTime
		{
			get;
			set;
		}
	}
}

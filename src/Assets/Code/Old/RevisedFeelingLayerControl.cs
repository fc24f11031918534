/*
 * Shows a hover popup that lists feelings, one row each with a description, an intensity value and
 * an expand marker. Hovering a row whose feeling has children opens another instance beside it, so
 * the instances form a chain. Every instance in the chain shares one root IParent. Entering any
 * instance sets the root's HideRequestTime to float.MaxValue, and leaving one sets it to the
 * current time. Non-root instances read that time each frame, then hide and destroy themselves
 * unless a description in their chain is being dragged. Call InitializeRevisedFeelingLayerControl
 * before Show, because row building and positioning read GameManager.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class RevisedFeelingLayerControl : ExtendedBehaviour, IPointerEnterHandler, IPointerExitHandler, RevisedFeelingLayerControl.IParent
{
	public const float Width = 362f;

	public const float MinFeelingEntryHeight = 23.25f;

	public const float VerticalPadding = 12f;

	/// <summary>
	/// Grace period in seconds before child popups hide. Update uses the literal 0.05f, which has
	/// the same value.
	/// </summary>
	public const float KeepAliveTime = 0.05f;

	private GameManager GameManager;

	/// <summary>
	/// Only the initializer assigns this, and it sets it to true. So child popups open at the
	/// marker's top-right corner and the right-pointing triangle is used.
	/// </summary>
	private bool IsDirectionLeft;

	private CanvasGroup CanvasGroup;

	private RevisedFeelingLayerControl.IParent RootControl;

	/// <summary>
	/// The one child popup this instance opened. Later hovers reuse it, and it is destroyed along
	/// with this instance.
	/// </summary>
	private RevisedFeelingLayerControl NextControl;

	private GameObject InnerObject;

	private WindowController Window;

	/// <summary>
	/// A counter shared by all instances and raised once per Awake, so each instance gets a unique
	/// name, such as "Feeling Layer Control 3".
	/// </summary>
	private static int ID;

	private int ThisID;

	/// <summary>
	/// Only the root's value is read. It starts at 0, so child controls count as expired until the
	/// pointer enters some control.
	/// </summary>
	public float HideRequestTime { get; set; }

	private List<GameObject> FeelingEntryList = new List<GameObject>();

	/// <summary>
	/// Kept so that IsDragging can check each description's drag handler.
	/// </summary>
	private List<TextRenderer> FeelingDescriptionList = new List<TextRenderer>();

	private void Awake()
	{
		ThisID = ++ID;
		name = "Feeling Layer Control " + ThisID;
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		if (rectTransform == null)
		{
			rectTransform = gameObject.AddComponent<RectTransform>();
		}
		// The window frame is stretched over the whole control and ignored by the layout group. It
		// stays inactive until the initializer decides whether this instance gets a frame.
		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
		Window.Content.AddComponent<Image>().SetConcise(new Color(0f, 0f, 0f, 0.5f), null, null, Image.Type.Simple);
		Window.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
		Window.gameObject.SetActive(value: false);
		// With a top-left anchor and pivot, anchoredPosition is the popup's top-left corner, and y
		// becomes more negative going down from the canvas top.
		rectTransform.anchorMin = new Vector2(0f, 1f);
		rectTransform.anchorMax = new Vector2(0f, 1f);
		rectTransform.pivot = new Vector2(0f, 1f);
		rectTransform.sizeDelta = new Vector2(362f, 0f);
		// Width stays fixed at 362, while the size fitters make the height follow the rows.
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, true, true, true, 0f).padding = new RectOffset(3, 3, 3, 3);
		UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
		InnerObject = UIFactory.CreateEmpty("Inner", gameObject);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(InnerObject, new RectOffset(3, 3, 3, 3), TextAnchor.UpperLeft, true, true, true, true, 0f);
		UIFactory.AddContentSizeFitter(InnerObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
		CanvasGroup = gameObject.AddComponent<CanvasGroup>();
	}

	public void InitializeRevisedFeelingLayerControl(GameManager gameManager, RevisedFeelingLayerControl.IParent rootControl, bool doWindowOnRoot = false)
	{
		GameManager = gameManager;
		IsDirectionLeft = true;
		RootControl = rootControl;
		// The root gets no frame unless doWindowOnRoot is true. Child popups always get one.
		if (doWindowOnRoot || this != RootControl)
		{
			Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Simple, true, false);
			Window.gameObject.SetActive(value: true);
		}
	}

	private void Update()
	{
		if (this != RootControl)
		{
			// For example, if the pointer leaves at t=10.00, the child becomes invisible at about
			// 10.06. While something is dragged it stays alive but invisible and is checked again
			// each frame. Moving from one popup into another within 0.05 s resets the time to
			// MaxValue, so the chain survives.
			if (UnityEngine.Time.time > RootControl.HideRequestTime + 0.05f)
			{
				CanvasGroup.alpha = 0f;
				if (!IsDragging())
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
			else
			{
				CanvasGroup.alpha = 1f;
			}
		}
	}

	private void OnDestroy()
	{
		DestroyContents();
	}

	private void DestroyContents()
	{
		// Clears the chain depth-first, so showing new content also closes every deeper level.
		if (NextControl != null)
		{
			NextControl.DestroyContents();
			UnityEngine.Object.Destroy(NextControl.gameObject);
		}
		foreach (GameObject feelingEntry in FeelingEntryList)
		{
			UnityEngine.Object.Destroy(feelingEntry);
		}
		FeelingEntryList.Clear();
		FeelingDescriptionList.Clear();
	}

	public void Show(Vector2 position, IList<Feeling> feelingList, int showMin = 0, LazyText title = null)
	{
		List<Feeling> list = new List<Feeling>();
		// Up to 26 feelings are shown as they are. Beyond that, 25 are kept and the rest are
		// folded into one collapsed "More" feeling. For example, 30 feelings become 25 rows plus
		// "More" holding 5.
		if (feelingList.Count <= 26)
		{
			list.AddRange(feelingList);
		}
		else
		{
			list.AddRange(feelingList.Take(25));
			list.Add(Feeling.FromList(LazyText.Get("More"), feelingList.Skip(25).ToList(), collapseIntensity: true));
		}
		RectTransform component = base.gameObject.GetComponent<RectTransform>();
		component.anchoredPosition = position;
		DestroyContents();
		for (int i = 0; i < list.Count; i++)
		{
			// Even indices get a tinted background, starting with the first row.
			AddFeelingEntry(list[i], i % 2 == 0);
		}
		// Only the root pads the list with blank rows up to showMin.
		while (FeelingEntryList.Count < showMin && this == RootControl)
		{
			AddFeelingEntry(null, isEvenRow: false);
		}
		// The layout is rebuilt now so that rect.height reflects the new rows before the clamp
		// below.
		LayoutRebuilder.ForceRebuildLayoutImmediate(component);
		component.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, component.rect.height);
		// Clamps y so the bottom edge stays on the canvas. For example, with a canvas 1080 high, a
		// popup 300 high and y=-900, max(-900, -780) gives -780.
		component.anchoredPosition = new Vector2(component.anchoredPosition.x, Mathf.Max(component.anchoredPosition.y, component.rect.height - ((RectTransform)GameManager.MainUICanvas.transform).rect.height));
	}

	private void AddFeelingEntry(Feeling feeling, bool isEvenRow)
	{
		GameObject gameObject = UIFactory.CreateEmpty("Feeling Entry", InnerObject);
		FeelingEntryList.Add(gameObject);
		if (isEvenRow)
		{
			gameObject.AddComponent<Image>().SetConcise(ColorLibrary.UIHighlightedDarker.ToColor().SetAlpha(0.25f));
		}
		if (feeling == null)
		{
			// A null feeling becomes an empty spacer row of the minimum entry height.
			gameObject.AddComponent<LayoutElement>().SetConcise(0f, 23.25f, 0f, 0f, 1000f, 0f);
			return;
		}
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, null, TextAnchor.MiddleCenter, true, true, true, true, 2f);
		AddLabel(gameObject, feeling);
		AddExpandIndicator(feeling, gameObject);
	}

	private void AddExpandIndicator(Feeling feeling, GameObject feelingEntry)
	{
		GameObject parent = UIFactory.CreateEmpty("Expand Indicator Container", feelingEntry);
		UIFactory.AddLayoutElement(parent, 16f, 16f);
		parent.AddComponent<VerticalLayoutGroup>().SetConcise(default(RectOffset), TextAnchor.MiddleCenter, false, false, false, false, 0f);
		GameObject gameObject = UIFactory.CreateEmpty("Expand Indicator", parent);
		UIFactory.SetSize(gameObject, 16f, 16f);
		Image expandIndicatorImage = gameObject.AddComponent<Image>();
		expandIndicatorImage.SetConcise(UIFactory._GeneralIconColor, IsDirectionLeft ? MainManager.ResourceManager.GetImage("righttrianglemarker") : MainManager.ResourceManager.GetImage("lefttrianglemarker"));
		// Only feelings with children get a hover handler. Other rows keep a transparent marker
		// that still takes up 16 px, so the columns stay aligned.
		if (feeling != null && feeling.ChildFeelingList.Count > 0)
		{
			feelingEntry.GetAddComponent<PointerEnterHandler>().PointerEntered += delegate(object o, PointerEventData e)
			{
				OnChildPointerEnter(e, expandIndicatorImage.rectTransform, feeling);
			};
		}
		else
		{
			expandIndicatorImage.color = new Color(0f, 0f, 0f, 0f);
		}
	}

	private void AddLabel(GameObject feelingEntry, Feeling feeling)
	{
		if (feeling == null)
		{
			return;
		}
		LazyText appendedDescription = feeling.GetAppendedDescription();
		TextRenderer textRenderer = UIFactory.CreateWithComponent<TextRenderer>(feelingEntry);
		((LayoutElement)textRenderer.gameObject.AddComponent(typeof(LayoutElement))).flexibleWidth = 1000f;
		textRenderer.InitializeTextRenderer(GameManager, TextType.UINormalMini, TextAlignmentOptions.TopLeft, appendedDescription);
		textRenderer.overflowMode = TextOverflowModes.Overflow;
		textRenderer.margin = new Vector4(5f, 3f, 5f, 3f);
		FeelingDescriptionList.Add(textRenderer);
		string text = feeling.IntensityAsStr();
		// An "Unknown" description shows "?" instead of an intensity.
		if (feeling.Description.ToString() == "Unknown")
		{
			text = "?";
		}
		TextRenderer textRenderer2 = TextRenderer.CreateWithinContainer(feelingEntry);
		textRenderer2.ContainerLayoutElement.SetConcise(48f, 0f, 0f, 0f, 0f, 0f);
		textRenderer2.InitializeTextRenderer(GameManager, TextType.UIBoldMini, TextAlignmentOptions.Right, LazyText.Get(text), TextLinkMode.Inactive);
		// The intensity text is colored by sign: neutral for zero, positive above zero and
		// negative below.
		if (feeling.Intensity == 0f)
		{
			textRenderer2.color = ColorLibrary.NeutralValue.ToColor();
		}
		else if (feeling.Intensity > 0f)
		{
			textRenderer2.color = ColorLibrary.Positive.ToColor();
		}
		else
		{
			textRenderer2.color = ColorLibrary.Negative.ToColor();
		}
	}

	private void OnChildPointerEnter(BaseEventData baseEventData, RectTransform rectTransform, Feeling feeling)
	{
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		// Divides the marker's world corners by the UI scale to get canvas units. It then
		// subtracts the canvas height so y is measured from the top, which matches the top-left
		// anchoring. The other direction would use the top-left corner shifted 200 to the left.
		Vector2 showPosition = (IsDirectionLeft ? new Vector2(corners[2].x / MainManager.UIScaleManager.ScaleMultiplier, (-1f * ((RectTransform)GameManager.MainUICanvas.transform).rect.height + corners[2].y / MainManager.UIScaleManager.ScaleMultiplier)) : new Vector2(corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 200f, (-1f * ((RectTransform)GameManager.MainUICanvas.transform).rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier)));
		if (NextControl == null)
		{
			// The child is parented to the main canvas rather than to this popup, and it shares
			// this popup's root.
			NextControl = UIFactory.CreateWithComponent<RevisedFeelingLayerControl>(GameManager.MainUICanvas);
			NextControl.InitializeRevisedFeelingLayerControl(GameManager, RootControl);
			NextControl.Show(showPosition, feeling.ChildFeelingList.ToList(), 0);
		}
		else
		{
			NextControl.Show(showPosition, feeling.ChildFeelingList.ToList(), 0);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Starts the hide countdown for the whole chain.
		RootControl.HideRequestTime = UnityEngine.Time.time;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		RootControl.HideRequestTime = float.MaxValue;
	}

	private bool IsDragging()
	{
		bool result = false;
		// Checks this popup's descriptions first, then recurses down the chain.
		for (int i = 0; i < FeelingDescriptionList.Count; i++)
		{
			if (FeelingDescriptionList[i].DragHandler.IsDragging)
			{
				result = true;
				break;
			}
		}
		if (!result && NextControl != null)
		{
			result = NextControl.IsDragging();
		}
		return result;
	}

	/// <summary>
	/// Lets the root be any object that holds the shared hide time, not only this control.
	/// </summary>
	public interface IParent
	{
		float HideRequestTime { get; set; }
	}
}

/*
 * Runs an in-game codex window that pairs a topic list on the left with a scrolling article pane
 * on the right, and builds hover tooltips for the same topics. All content comes from parameter
 * keys of the form Link.<id>.Title, .Text, .SeeAlso and .Image. The static constructor gathers the
 * topic IDs once, ordered by their display titles. That shared list feeds the list view's row
 * count, the row cells and the lookup in NavigateTo. NavigateTo fills the article pane, sets
 * CurrentIndex and reloads the list so the clicked or linked topic is highlighted.
 */
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Parameters = Telmetra.StarDynasties.Engine.Parameters;

internal class CodexWindowController : TopLevelWindowController, IListViewController
{
	private const float ListWidth = 200f;

	private static readonly Vector2 Size = new Vector2(850f, 720f);
	private static readonly Vector2 CellSize = new Vector2(180f, 24f);

	/// <summary>
	/// Topic IDs shared by every instance and by the static tooltip builder; the list view's row
	/// indices index straight into it.
	/// </summary>
	private static readonly List<string> TopicList;

	private ListViewController TopicListView;
	private ScrollViewController ScrollTextView;
	private TextRenderer TextRenderer;

	private Image Image;
	private LayoutElement ImageLayoutElement;

	static CodexWindowController()
	{
		// The regex capture keeps only the middle part of each Link.<id>.Title key, so the list
		// holds bare IDs.
		CodexWindowController.TopicList = Parameters.GetKeySubstringList("Link[.](.*)[.]Title").ToList();
		using (PooledList<string> list = PooledList<string>.Get(CodexWindowController.TopicList.Count))
		{
			for (int i = 0; i < CodexWindowController.TopicList.Count; i++)
			{
				list.Add(Parameters.GetString("Link." + CodexWindowController.TopicList[i].ToLower() + ".Title"));
			}
			// The titles act as sort keys for TopicList; the title list itself goes back to the
			// pool when the using block ends, so the topic order is all that lasts.
			Sorting.QuickSort<string, string>(list, CodexWindowController.TopicList);
		}
	}

	/// <summary>
	/// -1 means no topic is selected; UpdateCell compares each row index against it to decide the
	/// highlight.
	/// </summary>
	private int CurrentIndex = -1;

	public CodexWindowController()
	{
	}

	/// <summary>
	/// Returns null for unknown IDs so callers can skip the tooltip. The text is title, a blank
	/// line, then body. For example, a SeeAlso value of "a;b" adds two links joined by ", ". When
	/// canClick is true, a final hint line follows.
	/// </summary>
	public static string GetTopicTooltipText(string topicID, bool canClick = true)
	{
		if (!CodexWindowController.TopicList.Contains(topicID))
		{
			return null;
		}
		string title = Parameters.GetString("Link." + topicID.ToLower() + ".Title");
		string text = Parameters.GetString("Link." + topicID.ToLower() + ".Text");
		string tooltipText = string.Empty;
		tooltipText = tooltipText + title + Environment.NewLine + Environment.NewLine;
		tooltipText += text;
		if (Parameters.IsKeyPresentWithValue("Link." + topicID.ToLower() + ".SeeAlso"))
		{
			string seeAlso = Parameters.GetString("Link." + topicID.ToLower() + ".SeeAlso");
			string[] seeAlsoTopics = seeAlso.Split(new char[] { ';' });
			tooltipText = tooltipText + Environment.NewLine + Environment.NewLine + "<helptext>See Also: ";
			for (int i = 0; i < seeAlsoTopics.Length; i++)
			{
				if (i > 0)
				{
					tooltipText += ", ";
				}
				tooltipText += "<link=\"" + seeAlsoTopics[i] + "\">" + Parameters.GetString("Link." + seeAlsoTopics[i] + ".Title") + "</link>";
			}
			tooltipText += "</helptext>";
		}
		if (canClick)
		{
			tooltipText = tooltipText + Environment.NewLine + Environment.NewLine + "<helptext>Click to explore further</helptext>";
		}
		return tooltipText;
	}

	protected override void Awake()
	{
		base.Awake();
		// The layout below stacks the image above the text inside one content object, which the
		// scroll view then scrolls as a whole.
		this.IsDarkBackground = true;
		this.TopicListView = ListViewController.Create(this.Content);
		this.ScrollTextView = ScrollViewController.Create(this.Content);
		this.ScrollTextView.SetBackgroundColor(new Color(0f, 0f, 0f, 0f));
		this.ScrollTextView.SetBorderColor(new Color(0f, 0f, 0f, 0f));
		ColorBlock colors = new ColorBlock()
		{
			normalColor = ColorManager.HighlightSecondary,
			highlightedColor = ColorManager.HighlightSecondary,
			pressedColor = ColorManager.HighlightSecondary.Darken(0.5f),
			disabledColor = ColorManager.Disabled,
			colorMultiplier = 1f
		};
		this.ScrollTextView.SetScrollBarColors(colors, new Color(0f, 0f, 0f, 1f));
		GameObject gameObject = UIFactory.CreateEmpty("Content", null);
		RectTransform rectTransform = (RectTransform)gameObject.transform;
		// Anchored to the top edge with a top-left pivot, so content grows downward from the top
		// as the text gets longer.
		rectTransform.anchorMin = new Vector2(0f, 1f);
		rectTransform.anchorMax = new Vector2(1f, 1f);
		rectTransform.pivot = new Vector2(0f, 1f);
		rectTransform.offsetMin = new Vector2(0f, 0f);
		rectTransform.offsetMax = new Vector2(0f, 0f);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true, 0f);
		this.Image = UIFactory.CreateWithComponent<Image>("Image", gameObject);
		this.ImageLayoutElement = this.Image.gameObject.AddComponent<LayoutElement>();
		this.TextRenderer = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
		this.ScrollTextView.SetContents(gameObject);
		UIFactory.SetCustomStretch(gameObject, 0f, 0f, 1f, 1f);
		// Only the vertical axis fits to preferred size, so the scrollable height follows the text
		// and image, while the width follows the stretch above.
		UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
		UIFactory.SetSize(base.gameObject, CodexWindowController.Size);
	}

	/// <summary>
	/// Must run after Awake, since it initializes the views Awake created. It ends by opening the
	/// "codex" landing topic.
	/// </summary>
	public void InitializeCodexWindowController(GameManager gameManager)
	{
		this.InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);
		// Links are active here so the See Also tags built in NavigateTo can be followed.
		this.TextRenderer.InitializeTextRenderer(base.GameManager, TextType.Large, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active, null, null, true);
		this.TopicListView.InitializeListViewController(this);
		this.NavigateTo("codex");
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		Rect position = new Rect(0f, 0f, CodexWindowController.ListWidth, base.ContentSize.y);
		UIFactory.SetPositionInFixedParent(this.TopicListView.gameObject, position);
		// The text pane starts one spacing step right of the 200-wide list and takes the remaining
		// width. For example, with ContentSize.x of 800 and a spacing of 10, it starts at x 210
		// and is 590 wide.
		Rect rect = new Rect(position.xMax + TopLevelWindowController.StandardSpacing.x, 0f, base.ContentSize.x - position.xMax - TopLevelWindowController.StandardSpacing.x, base.ContentSize.y);
		UIFactory.SetPositionInFixedParent(this.ScrollTextView.gameObject, rect);
	}

	int IListViewController.GetNumItems()
	{
		return CodexWindowController.TopicList.Count;
	}

	Vector2 IListViewController.GetCellSize()
	{
		return CodexWindowController.CellSize;
	}

	string IListViewController.GetCellType(int index)
	{
		return "Default";
	}

	ExtendedBehaviour IListViewController.CreateCell(string cellType)
	{
		// Rows are pooled and handed back to the same pool in DestroyCell.
		return MainManager.GlobalObjectPool.Get<CodexWindowController.TopicListRowItem>(null);
	}

	void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
	{
		(cell as CodexWindowController.TopicListRowItem).InitializeTopicListRowItem(base.GameManager, this, CodexWindowController.TopicList[index], index == this.CurrentIndex);
	}

	void IListViewController.DestroyCell(ExtendedBehaviour cell)
	{
		MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
	}

	public void NavigateToLoud(string topicID)
	{
		this.NavigateTo(topicID);
		MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
	}

	public void NavigateTo(string topicID)
	{
		base.GameManager.TopLevelWindowsManager.Show(this);
		// IndexOf also sets the -1 "nothing selected" state when the ID is unknown.
		this.CurrentIndex = CodexWindowController.TopicList.IndexOf(topicID);
		if (this.CurrentIndex != -1)
		{
			LazyText text = LazyText.Get(Parameters.GetString("Link." + topicID + ".Text"), null, null, null, null, null, null, null, null);
			if (Parameters.IsKeyPresentWithValue("Link." + topicID + ".SeeAlso"))
			{
				LazyTextExtensions.AppendInColor(text.Append(Environment.NewLine + Environment.NewLine), UIFactory._TextLoreColor, "See Also: ");
				string seeAlso = Parameters.GetString("Link." + topicID + ".SeeAlso");
				string[] seeAlsoTopics = seeAlso.Split(new char[] { ';' });
				for (int i = 0; i < seeAlsoTopics.Length; i++)
				{
					text.Append(string.Concat(new string[]
					{
						"<link=\"",
						seeAlsoTopics[i],
						"\">",
						Parameters.GetString("Link." + seeAlsoTopics[i] + ".Title"),
						"</link>"
					}));
					if (i < seeAlsoTopics.Length - 1)
					{
						text.Append(", ");
					}
				}
			}
			this.TextRenderer.SetText(text);
			// Each new topic is shown from its top rather than keeping the previous scroll offset.
			this.ScrollTextView.SetPositionTopLeft();
			string key = "Link." + topicID + ".Image";
			if (Parameters.IsKeyPresentWithValue(key))
			{
				this.Image.sprite = MainManager.ResourceManager.GetImage(Parameters.GetString(key));
				// Caps the width at 610 while keeping the aspect ratio. A 1220x400 sprite becomes
				// 610x200; a 300x100 sprite stays 300x100.
				float preferredWidth = Math.Min(610f, this.Image.sprite.rect.width);
				float preferredHeight = this.Image.sprite.rect.height * (preferredWidth / this.Image.sprite.rect.width);
				this.ImageLayoutElement.SetConcise(preferredWidth, preferredHeight, preferredWidth, preferredHeight, preferredWidth, preferredHeight);
			}
			else
			{
				// A topic without an image collapses the image slot to zero size, so the previous
				// topic's picture takes no space.
				this.ImageLayoutElement.SetConcise(0f, 0f, 0f, 0f, 0f, 0f);
			}
			if (topicID == "codex")
			{
				base.SetTitle("Codex");
			}
			else
			{
				base.SetTitle("Codex: " + Parameters.GetString("Link." + topicID + ".Title"));
			}
			// Reloading makes every visible row run UpdateCell again, which moves the highlight to
			// the new CurrentIndex.
			this.TopicListView.ReloadData();
			return;
		}
		// An unknown topic falls back to the landing topic. If "codex" itself is missing from the
		// list, the recursion stops here: only the title is set and the list is reloaded, leaving
		// the text pane unchanged.
		if (topicID != "codex")
		{
			this.NavigateTo("codex");
			return;
		}
		base.SetTitle("Codex");
		this.TopicListView.ReloadData();
	}

	public void Open()
	{
		this.NavigateTo("codex");
	}

	/// <summary>
	/// One pooled list row. Awake builds the row's objects once, and InitializeTopicListRowItem
	/// rebinds the row to a topic each time the list reuses it.
	/// </summary>
	private class TopicListRowItem : PooledBehaviour
	{
		private TextRenderer TextRenderer;

		private CodexWindowController ParentController;

		private string TopicID;

		public TopicListRowItem()
		{
		}

		private void Awake()
		{
			base.name = "Topic Row";
			base.gameObject.GetAddComponent<RectTransform>();
			// The transparent container is what gets the click handler and, later, the selection
			// background.
			this.TextRenderer = global::TextRenderer.CreateWithinContainer(base.gameObject, new Color?(new Color(0f, 0f, 0f, 0f)));
			UIFactory.SetCustomStretch(this.TextRenderer.ContainerObject, 0f, 0f, 1f, 1f);
			this.TextRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += new PointerEventHandler(this.TopicListRowItem_PointerClicked);
			UIFactory.SetSize(base.gameObject, CodexWindowController.CellSize);
		}

		public void InitializeTopicListRowItem(GameManager gameManager, CodexWindowController parentController, string topicID, bool isSelected)
		{
			this.ParentController = parentController;
			this.TopicID = topicID;
			// Selected rows get a half-transparent highlight; other rows are reset to fully clear,
			// because a reused row may still carry an earlier highlight.
			this.TextRenderer.ContainerObject.GetAddComponent<Image>().color = (isSelected ? ColorLibrary.UIHighlighted.ToColor().SetAlpha(0.5f) : new Color(0f, 0f, 0f, 0f));
			// Links in the row text are inactive here, unlike in the article pane.
			this.TextRenderer.InitializeTextRenderer(gameManager, TextType.Normal, TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Link." + topicID + ".Title"), null, null, null, null, null, null, null, null), TextLinkMode.Inactive, null, null, true);
		}

		private void TopicListRowItem_PointerClicked(object sender, PointerEventData eventData)
		{
			MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
			// The click sound plays here, and NavigateTo then rebuilds the article and reloads the
			// list with this row selected.
			this.ParentController.NavigateTo(this.TopicID);
		}
	}
}

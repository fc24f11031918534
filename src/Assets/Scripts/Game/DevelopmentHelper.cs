/*
 * An in-game developer console drawn each frame with Unity's immediate-mode GUI. Update toggles
 * the console when dev tools are enabled and saves a screenshot on Insert. While the console is
 * shown, OnGUI draws a centred general panel, a left panel for the focused entity and a right
 * panel for the entity in a chosen quickbar slot. A pending requested-data text replaces all of
 * them. Each panel refills the shared ItemList with DebugItemView entries, sorts them by name and
 * draws one button per entry, whose SelectAction runs when clicked. InitializeDevelopmentHelper
 * must run before the console is first toggled, because it sets GameManager and creates the
 * BackgroundImage that ShowDevGUI and HideDevGUI switch on and off.
 */
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.AI;
using Telmetra.StarDynasties.Engine.Diagnostics;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

internal class DevelopmentHelper : ExtendedBehaviour
{
	/// <summary>
	/// These colours are applied as GUI.backgroundColor tints over SolidBoxStyle, whose background
	/// is a white texture, so each tint becomes the visible fill colour.
	/// </summary>
	private static readonly Color PanelBackgroundTint = new Color(0f, 0f, 0f, 0.7f);
	private static readonly Color GeneralPanelTitleBackgroundColor = new Color(0.3f, 0.3f, 0.3f);
	private static readonly Color EntityPanelTitleBackgroundColor = new Color(0.2f, 0.2f, 0.2f);
	private static readonly Color PanelTitleColor = Color.yellow;
	private static readonly Color EntityPanelTabBackgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.8f);
	private static readonly Color EntityPanelTabButtonBackgroundColor = new Color(0.1f, 0.1f, 0.1f);
	private static readonly Color EntityPanelTabHighlightedButtonBackgroundColor = new Color(0.3f, 0.3f, 0.3f);
	private static readonly Color EntityPanelTabButtonTintColor = Color.white;
	private static readonly Color EntityPanelTabButtonContentColor = Color.yellow;
	private static readonly Color EntityPanelButtonContent = Color.yellow;
	private static readonly Color EntityPanelButtonBackgroundContent = Color.white;
	private static readonly float PanelTitleHeight = 24;
	/// <summary>
	/// Tab buttons per row in an entity panel; a character's four tabs therefore take two rows.
	/// </summary>
	private static readonly int NumTabCols = 3;
	private static readonly float EntityPanelTabButtonHeight = 32;
	private static readonly float EntityPanelTabSpacing = 8;
	private GameManager GameManager;
	private bool IsShowingDevGUI;
	/// <summary>
	/// Immediate-mode scroll views return their new offset each call, so every scroll area keeps
	/// its position here between frames; the entity panels receive theirs by ref.
	/// </summary>
	private Vector2 DebugDataViewVector = Vector2.zero;
	private Vector2 LeftScrollViewVector = Vector2.zero;
	private Vector2 RightScrollViewVector = Vector2.zero;
	private Vector2 GeneralScrollViewVector = Vector2.zero;
	private Image BackgroundImage;
	/// <summary>
	/// While RequestedDebugData is non-null, OnGUI draws only the data viewer; its OK button sets
	/// it back to null.
	/// </summary>
	private string RequestedDebugDataName;
	private string RequestedDebugData;
	private static ILog Log = LogManager.GetLogger(typeof(DevelopmentHelper));
	/// <summary>
	/// Quickbar slot, 0 to 7, whose entity fills the right panel; it is set by
	/// ShowQuickbarSelectPanel.
	/// </summary>
	private int RightEntityQuickbarIndex;
	/// <summary>
	/// Keyed by entity, so refocusing an entity restores its last tab; an entity with no entry
	/// starts on the first tab.
	/// </summary>
	private Dictionary<EntityView, string> SelectedTabByEntity = new Dictionary<EntityView, string>();
	private GUIStyle WrappedTestButtonStyle;
	private GUIStyle SolidBoxStyle;
	private GUIStyle CenteredLabel;
	private Texture2D WhiteTexture;
	/// <summary>
	/// Scratch list shared by every panel in a frame; each panel clears it before filling, so one
	/// panel's buttons never appear in the next.
	/// </summary>
	private List<DebugItemView> ItemList = new List<DebugItemView>();
	/// <summary>
	/// Built button lists for the Act tab, paired with LastActionCacheTime, one timestamp for all
	/// characters, to decide when AddItems_Act rebuilds.
	/// </summary>
	private Dictionary<EntityView, IList<DebugItemView>> ActionCache = new Dictionary<EntityView, IList<DebugItemView>>();
	private GUIStyle ItemStyle;
	private GUILayoutOption[] ItemLayout;
	private WorldTime LastActionCacheTime;

	/// <summary>
	/// Each of the three columns is a third-and-a-half of the screen; at 1920 px wide that is about
	/// 548.6 px. The left column then spans 0 to 548.6, the centred one about 685.7 to 1234.3, and
	/// the right one (x = 1920 × 2.5 / 3.5) 1371.4 to 1920.
	/// </summary>
	private static float PanelWidth
	{
		get
		{
			return (Screen.width / 3.5f);
		}
	}

	private static float PanelHeight
	{
		get
		{
			return (Screen.height);
		}
	}

	/// <summary>
	/// At 1920 px wide this gives 548.6 / 3 ≈ 182.9 px per tab.
	/// </summary>
	private static float EntityPanelTabButtonWidth
	{
		get
		{
			return (PanelWidth / NumTabCols);
		}
	}

	/// <summary>
	/// A named console button. SelectAction is invoked when the button is clicked in the frame it
	/// was drawn.
	/// </summary>
	private class DebugItemView
	{
		public DebugItemView(string name, Action selectAction)
		{
			this.Name = name;
			this.SelectAction = selectAction;
		}

		/// <summary>
		/// Modifier keys are read at click time. Left Shift runs the action through
		/// DoOnCurrentThread, Left Control queues Do after two seconds, and no modifier calls Do at
		/// once.
		/// </summary>
		public DebugItemView(DevelopmentHelper helper, DebugAction debugAction)
		{
			this.Name = debugAction.Name;
			this.SelectAction = () =>
			{
				if (Input.GetKey(KeyCode.LeftShift))
				{
					helper.GameManager.Game.Debug.DoOnCurrentThread(debugAction);
				}
				else if (Input.GetKey(KeyCode.LeftControl))
				{
					// WaitForSecondsRealtime ignores Time.timeScale, so the two-second delay still
					// elapses while game time is scaled or stopped.
					helper.StartCoroutine(InvokeAfterSecondsRealtime(() =>
					{
						helper.GameManager.Game.Debug.Do(debugAction);
					}, 2));
				}
				else
				{
					helper.GameManager.Game.Debug.Do(debugAction);
				}
			};
		}

		public DebugItemView(DevelopmentHelper helper, DebugGetData debugGetData)
		{
			this.Name = debugGetData.Name;
			// The data is fetched only when clicked. The non-greedy pattern, which also spans
			// newlines, strips each angle-bracketed tag separately before display.
			this.SelectAction = () =>
			{
				string txt = debugGetData.GetData().ToString();
				txt = Regex.Replace(txt, @"<(.|\n)*?>", string.Empty);
				// Text longer than 16382 characters is written to a file and opened there; shorter
				// text is stored for the in-game viewer.
				if (txt.Length > 16382)
				{
					DevelopmentHelper.WriteToFile(this.Name, txt);
				}
				else
				{
					helper.RequestedDebugDataName = this.Name;
					helper.RequestedDebugData = txt;
				}
			};
		}

		public string Name { get; private set; }

		public Action SelectAction { get; private set; }
	}

	public bool IsFastMode { get; private set; }

	/// <summary>
	/// Fills a width × height colour array with one colour; Apply pushes the pixels to the texture
	/// so it can be drawn.
	/// </summary>
	private static Texture2D MakeTex(int width, int height, Color col)
	{
		Color[] pix = new Color[width * height];
		for(int i = 0; i < pix.Length; ++i)
		{
			pix[i] = col;
		}

		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();

		return result;
	}

	/// <summary>
	/// Awake runs before any OnGUI call, so the white texture exists when SolidBoxStyle is first
	/// built.
	/// </summary>
	private void Awake()
	{
		this.WhiteTexture = DevelopmentHelper.MakeTex(2, 2, Color.white);
	}

	public void InitializeDevelopmentHelper(GameManager gameManager)
	{
		this.GameManager = gameManager;

		// A full-screen image, stretched over anchors 0 to 1, fully transparent and inactive,
		// which is switched on and off together with the console.
		this.BackgroundImage = UIFactory.CreateWithComponent<Image>(gameObject);
		UIFactory.SetCustomStretch(this.BackgroundImage.gameObject, 0f, 0f, 1f, 1f);
		this.BackgroundImage.SetConcise(new Color(0, 0, 0, 0));
		this.BackgroundImage.gameObject.SetActive(false);
	}

	private void Update()
	{
		if(Settings.IsDevToolsEnabled)
		{
			// Either key toggles the console, but only while dev tools are enabled.
			if(Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Period))
			{
				if(this.IsShowingDevGUI)
				{
					this.HideDevGUI();
				}
				else
				{
					this.ShowDevGUI();
				}
			}
		}

		// Checked outside the dev-tools test, so Insert captures a screenshot whenever this
		// component updates. The file goes under tmp in the working directory, named by the time
		// down to hundredths of a second.
		if (Input.GetKeyDown(KeyCode.Insert))
		{
			string dest = Directory.GetCurrentDirectory() + "/tmp/" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-ff") + ".png";
			Log.Info("Screenshot saved to '" + dest + "'");
			ScreenCapture.CaptureScreenshot(dest);
		}
	}

	private void OnGUI()
	{
		if (this.IsShowingDevGUI)
		{
			// Unity only allows GUI.skin to be read inside OnGUI, so the styles are built lazily
			// on the first shown frame and then reused.
			if (this.SolidBoxStyle == null)
			{
				this.SolidBoxStyle = new GUIStyle(GUI.skin.box);
				this.SolidBoxStyle.normal.background = this.WhiteTexture;

				this.CenteredLabel = new GUIStyle(GUI.skin.label);
				this.CenteredLabel.alignment = TextAnchor.MiddleCenter;

				this.WrappedTestButtonStyle = new GUIStyle(GUI.skin.button);
				this.WrappedTestButtonStyle.wordWrap = true;
			}

			if (this.RequestedDebugData == null)
			{
				ShowGeneralPanel();

				if (this.GameManager.EntityViewManager.LeftEntity != null)
				{
					// Each entity panel gets the other panel's entity as its contrast entity,
					// which AddItems_Debug uses for paired debug items. The left panel contrasts
					// with the quickbar entity and the right panel with the focused one.
					ShowEntityPanel(this.GameManager.EntityViewManager.LeftEntity, 0, 0, this.GameManager.Quickbar[this.RightEntityQuickbarIndex], ref this.LeftScrollViewVector);
				}
				else
				{
					ShowNoEntitySelectedPanel(0, 0, "No entity focused - Click on an entity in the game to get debug options here");
				}

				// The slot bar is 24 px tall at the top of the right column, so the right panel
				// starts at y = 24 below it.
				ShowQuickbarSelectPanel(Screen.width * 2.5f / 3.5f, 0, 24);

				if (this.GameManager.Quickbar[this.RightEntityQuickbarIndex] != null)
				{
					ShowEntityPanel(this.GameManager.Quickbar[this.RightEntityQuickbarIndex], Screen.width * 2.5f / 3.5f, 24, this.GameManager.EntityViewManager.LeftEntity, ref this.RightScrollViewVector);
				}
				else
				{
					ShowNoEntitySelectedPanel(Screen.width * 2.5f / 3.5f, 24, "Selected quickbar slot (" + this.RightEntityQuickbarIndex + ") empty - Place an entity in this quickbar slot or pick a different slot to show here (above)");
				}
			}
			else
			{
				ShowRequestedDebugData();
			}
		}
	}

	private void ShowRequestedDebugData()
	{
		// The viewer covers the middle three-fifths of the screen, widened by 10 px at each side
		// and 30 px at top and bottom. At 1920 × 1080 it gives x = 374, y = 186, w = 1172 and h =
		// 708.
		float x = (Screen.width / 5f) - (10f);
		float y = (Screen.height / 5f) - (30f);
		float w = (Screen.width * 3f / 5f) + (20f);
		float h = (Screen.height * 3f / 5f) + (60f);

		GUI.backgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.8f);
		GUI.Box(new Rect(x, y, w, h), string.Empty, this.SolidBoxStyle);

		GUI.backgroundColor = GeneralPanelTitleBackgroundColor;
		GUI.contentColor = PanelTitleColor;
		GUI.Box(new Rect(x, y, w, PanelTitleHeight), this.RequestedDebugDataName + " - Requested Data", this.SolidBoxStyle);

		// The text area is inset 10 px at the sides and starts below the title. It ends 30 px
		// above the box bottom (864 at 1080 high), leaving the strip where the buttons sit.
		GUILayout.BeginArea(new Rect(x + 10, y + PanelTitleHeight, w - 20, h - PanelTitleHeight - 30));
		this.DebugDataViewVector = GUILayout.BeginScrollView(this.DebugDataViewVector);
		GUILayout.Label(this.RequestedDebugData);
		GUILayout.EndScrollView();
		GUILayout.EndArea();

		// Both 100 px buttons are placed around the screen centre at ±60 px offset. At 1920 wide,
		// OK spans 850 to 950 and As Text File spans 970 to 1070.
		if (GUI.Button(new Rect(Screen.width / 2f - 50 - 60, Screen.height * 4f / 5f, 100, 25), "OK"))
		{
			this.RequestedDebugData = null;
		}

		if (GUI.Button(new Rect(Screen.width / 2f - 50 + 60, Screen.height * 4f / 5f, 100, 25), "As Text File"))
		{
			// Saving to a file leaves the viewer open; only OK closes it.
			DevelopmentHelper.WriteToFile(this.RequestedDebugDataName, this.RequestedDebugData);
		}
	}

	private void ShowGeneralPanel()
	{
		float PanelX = (Screen.width / 2f) - (PanelWidth / 2);

		GUI.backgroundColor = PanelBackgroundTint;
		GUI.Box(new Rect(PanelX, 0, PanelWidth, PanelHeight), string.Empty, this.SolidBoxStyle);

		GUI.backgroundColor = GeneralPanelTitleBackgroundColor;
		GUI.contentColor = PanelTitleColor;
		GUI.Box(new Rect(PanelX, 0, PanelWidth, PanelTitleHeight), "Development Console", this.SolidBoxStyle);

		this.ItemList.Clear();

		// Items are only gathered while Game.IsStatic is true; otherwise the panel shows the
		// no-options label.
		if (this.GameManager.Game.IsStatic)
		{
			AddItems_GeneralStandard();
			AddItems_GeneralDynamic();
		}

		GUI.contentColor = EntityPanelButtonContent;
		GUI.backgroundColor = EntityPanelButtonBackgroundContent;

		GUILayout.BeginArea(new Rect(PanelX, PanelTitleHeight, PanelWidth, PanelHeight - PanelTitleHeight));
		if (this.ItemList.Count == 0)
		{
			GUILayout.Label("-- No options available --", this.CenteredLabel);
		}
		else
		{
			this.GeneralScrollViewVector = GUILayout.BeginScrollView(this.GeneralScrollViewVector);
			// The list is rebuilt every frame, so sorting by name keeps button order steady
			// between frames.
			this.ItemList.Sort((d1, d2) => { return string.Compare(d1.Name, d2.Name); });
			for (int i = 0; i < this.ItemList.Count; ++i)
			{
				if (GUILayout.Button(this.ItemList[i].Name))
				{
					this.ItemList[i].SelectAction();
				}
			}
			GUILayout.EndScrollView();
		}
		GUILayout.EndArea();
	}

	private void ShowNoEntitySelectedPanel(float x, float y, string msg)
	{
		GUI.backgroundColor = DevelopmentHelper.PanelBackgroundTint;
		GUI.Box(new Rect(x, y, PanelWidth, PanelHeight), string.Empty, this.SolidBoxStyle);

		GUI.backgroundColor = EntityPanelTitleBackgroundColor;
		GUI.contentColor = PanelTitleColor;
		// The 48 px message box starts 34 px above mid-screen, so its centre sits 10 px above the
		// middle: at 1080 high it spans 506 to 554.
		GUI.Box(new Rect(x + 10, (Screen.height / 2f) - 34, PanelWidth - 20, 48), string.Empty, this.SolidBoxStyle);
		GUI.Label(new Rect(x + 10, (Screen.height / 2f) - 34, PanelWidth - 20, 48), msg, this.CenteredLabel);
	}

	private void ShowQuickbarSelectPanel(float x, float y, float height)
	{
		GUI.backgroundColor = DevelopmentHelper.PanelBackgroundTint;
		GUI.Box(new Rect(x, y, PanelWidth, height), string.Empty, this.SolidBoxStyle);

		List<string> tabs = new List<string>();
		// The bar has exactly eight slots, each PanelWidth / 8 wide.
		for (int i = 0; i < 8; ++i)
		{
			tabs.Add(i.ToString());
		}

		GUI.backgroundColor = EntityPanelTabBackgroundColor;
		GUI.Box(new Rect(x, y, PanelWidth, height), string.Empty, this.SolidBoxStyle);

		float buttonWidth = PanelWidth / 8;

		for (int i = 0; i < tabs.Count; ++i)
		{
			// The selected slot is marked by a lighter box drawn under its button, and each button
			// is drawn with a white tint.
			if (i == this.RightEntityQuickbarIndex)
			{
				GUI.backgroundColor = EntityPanelTabHighlightedButtonBackgroundColor;
			}
			else
			{
				GUI.backgroundColor = EntityPanelTabButtonBackgroundColor;
			}
			GUI.Box(new Rect(x + (i * buttonWidth), y, buttonWidth, height), string.Empty, this.SolidBoxStyle);

			GUI.contentColor = EntityPanelTabButtonContentColor;
			GUI.backgroundColor = EntityPanelTabButtonTintColor;
			if (GUI.Button(new Rect(x + (i * buttonWidth), y, buttonWidth, height), tabs[i]))
			{
				this.RightEntityQuickbarIndex = i;
			}
		}
	}

	private void ShowEntityPanel(EntityView entity, float x, float y, EntityView contrastEntity, ref Vector2 scrollViewVector)
	{
		GUI.backgroundColor = PanelBackgroundTint;
		GUI.Box(new Rect(x, y, PanelWidth, PanelHeight), string.Empty, this.SolidBoxStyle);

		GUI.backgroundColor = EntityPanelTitleBackgroundColor;
		GUI.contentColor = PanelTitleColor;
		GUI.Box(new Rect(x, y, PanelWidth, PanelTitleHeight), entity.GetName(true), this.SolidBoxStyle);
		
		List<string> tabs = new List<string>();
		tabs.Add("Debug");
		tabs.Add("Events");
		// Only character views get the Act and AI tabs, so the casts in the switch below yield
		// characters.
		if (entity is CharacterView)
		{
			tabs.Add("Act");
			tabs.Add("AI");
		}

		// A missing saved tab, or one not in this entity's list, falls back to index 0.
		if (!this.SelectedTabByEntity.TryGetValue(entity, out string selectedTab))
		{
			selectedTab = tabs[0];
		}

		int selectedTabIndex = tabs.IndexOf(selectedTab);
		if (selectedTabIndex == -1)
		{
			selectedTabIndex = 0;
		}

		// Ceiling division: 4 tabs give 1 + 1 = 2 rows, 3 tabs give 1 row and 2 tabs give 0 + 1 =
		// 1 row.
		int numTabRows = (tabs.Count / NumTabCols) + ((tabs.Count % NumTabCols == 0) ? 0 : 1);


		GUI.backgroundColor = EntityPanelTabBackgroundColor;
		GUI.Box(new Rect(x, y + PanelTitleHeight, PanelWidth, EntityPanelTabButtonHeight * numTabRows), string.Empty, this.SolidBoxStyle);

		for (int i = 0; i < tabs.Count; ++i)
		{
			// For example, tab 3 ("AI") lands in row 1, column 0.
			int rowIndex = i / NumTabCols;
			int colIndex = i % NumTabCols;

			if (i == selectedTabIndex)
			{
				GUI.backgroundColor = EntityPanelTabHighlightedButtonBackgroundColor;
			}
			else
			{
				GUI.backgroundColor = EntityPanelTabButtonBackgroundColor;
			}
			GUI.Box(new Rect(x + (colIndex * EntityPanelTabButtonWidth), y + (rowIndex * EntityPanelTabButtonHeight) + PanelTitleHeight, EntityPanelTabButtonWidth, EntityPanelTabButtonHeight), string.Empty, this.SolidBoxStyle);

			GUI.contentColor = EntityPanelTabButtonContentColor;
			GUI.backgroundColor = EntityPanelTabButtonTintColor;
			if(GUI.Button(new Rect(x + (colIndex * EntityPanelTabButtonWidth), y + (rowIndex* EntityPanelTabButtonHeight) + PanelTitleHeight, EntityPanelTabButtonWidth, EntityPanelTabButtonHeight), tabs[i]))
			{
				this.SelectedTabByEntity[entity] = tabs[i];
				// The index is updated immediately, so this frame's items already come from the
				// newly clicked tab.
				selectedTabIndex = i;
			}
		}

		this.ItemList.Clear();

		// These are reset on every call because AddItems_Act overrides them. Without the reset,
		// its wrapped style would carry over to the other panel drawn afterwards.
		this.ItemStyle = GUI.skin.button;
		this.ItemLayout = new GUILayoutOption[0];

		if (this.GameManager.Game.IsStatic)
		{
			switch(tabs[selectedTabIndex])
			{
				case "Debug":
					AddItems_Debug(entity, contrastEntity);
					break;
				case "Events":
					AddItems_Events(entity);
					break;
				case "Act":
					AddItems_Act(entity as CharacterView);
					break;
				case "AI":
					AddItems_AI(entity as CharacterView);
					break;
			}
		}

		// The sort reorders only ItemList; a cached Act list keeps its own order.
		this.ItemList.Sort((d1, d2) => { return string.Compare(d1.Name, d2.Name); });

		GUI.contentColor = EntityPanelButtonContent;
		GUI.backgroundColor = EntityPanelButtonBackgroundContent;
		// The item area starts below the title, the tab rows and 8 px of spacing; with two rows
		// that is y + 24 + 64 + 8 = y + 96.
		GUILayout.BeginArea(new Rect(x, y + PanelTitleHeight + (numTabRows * EntityPanelTabButtonHeight) + EntityPanelTabSpacing, PanelWidth, PanelHeight - PanelTitleHeight - (numTabRows * EntityPanelTabButtonHeight) - EntityPanelTabSpacing));
		if (this.ItemList.Count == 0)
		{
			GUILayout.Label("-- No options available --", this.CenteredLabel);
		}
		else
		{
			scrollViewVector = GUILayout.BeginScrollView(scrollViewVector);
			for (int i = 0; i < this.ItemList.Count; ++i)
			{
				if (GUILayout.Button(this.ItemList[i].Name, this.ItemStyle, this.ItemLayout))
				{
					this.ItemList[i].SelectAction();
				}
			}
			GUILayout.EndScrollView();
		}
		GUILayout.EndArea();
	}

	private void AddItems_GeneralStandard()
	{
		if (this.GameManager.MainUICanvas.activeSelf)
		{
			this.ItemList.Add(new DebugItemView("UI: Hide", () =>
			{
				this.GameManager.TooltipCanvas.SetActive(false);
				this.GameManager.MainUICanvas.SetActive(false);
			}));
		}
		else
		{
			this.ItemList.Add(new DebugItemView("UI: Show", () =>
			{
				this.GameManager.TooltipCanvas.SetActive(true);
				this.GameManager.MainUICanvas.SetActive(true);
			}));
		}

		bool show = Settings.IsDevToolsShowingInternal;

		if (show)
		{
			if (Settings.IsSlowMapMove)
			{
				this.ItemList.Add(new DebugItemView("UI: Switch to FAST map slide", () =>
				{
					Settings.IsSlowMapMove = false;
				}));
			}
			else
			{
				this.ItemList.Add(new DebugItemView("UI: Switch to SLOW map slide", () =>
				{
					Settings.IsSlowMapMove = true;
				}));
			}
		}
	}

	private void AddItems_GeneralDynamic()
	{
		// The galaxy's own actions and data getters fill the general panel. Internal visibility is
		// requested when internal dev tools are shown, and Standard visibility otherwise.
		this.ItemList.AddRange(((EntityView)this.GameManager.Game.GalaxyView).GetDebugActions(Settings.IsDevToolsShowingInternal ? DebugVisibility.Internal : DebugVisibility.Standard).Select(d => new DebugItemView(this, d)));
		this.ItemList.AddRange(((EntityView)this.GameManager.Game.GalaxyView).GetDebugGetDatas(Settings.IsDevToolsShowingInternal ? DebugVisibility.Internal : DebugVisibility.Standard).Select(d => new DebugItemView(this, d)));
	}

	private void AddItems_Debug(EntityView entity, EntityView contrastEntity)
	{
		// The entity's own items are always added. The variants paired with contrastEntity are
		// added only when the other panel holds an entity.
		this.ItemList.AddRange(entity.GetDebugActions(Settings.IsDevToolsShowingInternal ? DebugVisibility.Internal : DebugVisibility.Standard).Select(d => new DebugItemView(this, d)));
		this.ItemList.AddRange(entity.GetDebugGetDatas(Settings.IsDevToolsShowingInternal ? DebugVisibility.Internal : DebugVisibility.Standard).Select(d => new DebugItemView(this, d)));

		if (contrastEntity != null)
		{
			this.ItemList.AddRange(entity.GetDebugActions(contrastEntity, Settings.IsDevToolsShowingInternal ? DebugVisibility.Internal : DebugVisibility.Standard).Select(d => new DebugItemView(this, d)));
			this.ItemList.AddRange(entity.GetDebugGetDatas(contrastEntity, Settings.IsDevToolsShowingInternal ? DebugVisibility.Internal : DebugVisibility.Standard).Select(d => new DebugItemView(this, d)));
		}
	}

	private void AddItems_Events(EntityView entity)
	{
		this.ItemList.AddRange(entity.DebugStoryEvents.Select(d => new DebugItemView(this, d)));
	}

	private void AddItems_Act(CharacterView character)
	{
		// The list is rebuilt when nothing has been cached yet, when galaxy time has moved past
		// the last build, or when this character has no cached list. Otherwise the earlier buttons
		// are reused without recomputing possible actions.
		if(this.LastActionCacheTime == null || this.GameManager.Game.GalaxyView.CurrentTime.IsLaterThan(this.LastActionCacheTime) || !this.ActionCache.TryGetValue(character, out IList<DebugItemView> items))
		{
			// The pooled list is returned when the using block ends, so ToList materialises the
			// buttons before disposal.
			using(PooledList<CharacterView.ActionStub> actions = PooledList<CharacterView.ActionStub>.Get(2048))
			{
				character.AppendAllPossibleActions(actions);
				items = actions.Select(a => new DebugItemView(a.Name,
					() =>
					{
						// Same modifier scheme as DebugAction items, except the delayed call is
						// started as a coroutine on GameManager.
						if (Input.GetKey(KeyCode.LeftShift))
						{
							this.GameManager.Game.AI.ExecuteOnCurrentThreadIfAction(a);
						}
						else if (Input.GetKey(KeyCode.LeftControl))
						{
							this.GameManager.StartCoroutine(InvokeAfterSecondsRealtime(() =>
							{
								this.GameManager.Game.AI.ExecuteIfAction(a);
							}, 2));
						}
						else
						{
							this.GameManager.Game.AI.ExecuteIfAction(a);
						}
					})).ToList();
			}

			this.LastActionCacheTime = this.GameManager.Game.GalaxyView.CurrentTime;
			this.ActionCache[character] = items;
		}

		this.ItemList.AddRange(items);
		// Action names can be long, so Act buttons use the word-wrapping style and expand in
		// height.
		this.ItemStyle = this.WrappedTestButtonStyle;
		this.ItemLayout = new[] { GUILayout.ExpandHeight(true) };
	}

	private void AddItems_AI(CharacterView character)
	{
		this.ItemList.Add(new DebugItemView("Show AI Visualization", () =>
		{
			// The visualisation panel is created under the main UI canvas, and the console is
			// hidden so the new panel is not covered.
			ActionTreeVisPanelController tvpc = UIFactory.CreateWithComponent<ActionTreeVisPanelController>(this.GameManager.MainUICanvas);
			tvpc.InitializeActionTreeVisPanelController(this.GameManager, character);
			this.HideDevGUI();
		}));
		this.ItemList.Add(new DebugItemView("Show AI Logs", () =>
		{
			ActionTreeLogPanelController tvpc = UIFactory.CreateWithComponent<ActionTreeLogPanelController>(this.GameManager.MainUICanvas);
			tvpc.InitializeActionTreeLogPanelController(this.GameManager, LazyText.Get("AI Logs for ", character), character.AILogs.ToList());
			this.HideDevGUI();
		}));

		this.ItemList.Add(new DebugItemView("AI Performance Analysis", () =>
		{
			string txt = character.GetAIPerformanceReport();
			// The report is written relative to the working directory, overwriting any earlier
			// report, then opened with Process.Start.
			string filename = "tmp/performance.txt";
			File.WriteAllText(filename, txt);
			Process.Start(filename);
		}));
	}

	/// <summary>
	/// The background image's active state follows the visibility flag in both ShowDevGUI and
	/// HideDevGUI.
	/// </summary>
	private void ShowDevGUI()
	{
		this.IsShowingDevGUI = true;
		this.BackgroundImage.gameObject.SetActive(this.IsShowingDevGUI);
	}

	private void HideDevGUI()
	{
		this.IsShowingDevGUI = false;
		this.BackgroundImage.gameObject.SetActive(this.IsShowingDevGUI);
	}

	/// <summary>
	/// Builds a short file name. Spaces are removed first; only a name still over 8 characters
	/// loses "Show" and "Dump" and is then cut to 8. For example, "Dump Economy State" becomes
	/// "DumpEconomyState", then "EconomyState", then "EconomyS". The file is written to tmp
	/// relative to the working directory, replacing one of the same name, and opened.
	/// </summary>
	private static void WriteToFile(string filename, string text)
	{
		filename = filename.Replace(" ", string.Empty);
		if (filename.Length > 8)
		{
			filename = filename.Replace("Show", string.Empty);
			filename = filename.Replace("Dump", string.Empty);
			if (filename.Length > 8)
			{
				filename = filename.Substring(0, 8);
			}
		}

		string tempFile = "tmp/" + filename + ".txt";
		File.WriteAllText(tempFile, text);
		Process.Start(tempFile);
	}

	/// <summary>
	/// Coroutine body that waits the given real-time seconds and then invokes the action once.
	/// </summary>
	private static IEnumerator InvokeAfterSecondsRealtime(Action action, float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
		action();
	}
}

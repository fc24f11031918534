/*
 * Builds a fixed character window 400 units wide and 120 units shorter than the scaled screen.
 * Under the window header it stacks a summary block, a one-unit separator and a tabbed sub-panel
 * area. Awake creates the child objects, InitializeCharacterPanelController wires them to the game
 * manager, and Set stores the character and calls UpdateContents. UpdateContents lays the children
 * out from the summary's measured height. Closing and back/forward navigation go to the entity
 * view manager, and tab selection calls go straight to the tabbed sub-panels.
 */
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Text;
using System;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;

internal class RevisedCharacterPanelController : FixedEntityPanel, ISubTabbableEntityPanel
{
	private WindowController Window;
	private RevisedCharacterSummaryController CharacterSummary;
	private UnityEngine.UI.Image Seperator;
	private TabbedSubPanelsController TabbedSubPanels;
	private CharacterDetailsSubPanel DetailsSubPanel;

	/// <summary>
	/// Only x and z are read, as the left and right insets of the separator, so the separator spans
	/// 380 of the 400 units.
	/// </summary>
	private static readonly Vector4 Margin = new Vector4(10f, 10f, 10f, 0f);

	public CharacterView Character { get; private set; }

	/// <summary>
	/// Recomputed on every read, so after a scale change the same expression yields the new height;
	/// a scaled screen height of 1080 gives 400 by 960.
	/// </summary>
	private Vector2 Size => new Vector2(400f, MainManager.UIScaleManager.ScaledScreenHeight - 120f);

	public string LastSelectedTab => TabbedSubPanels.LastSelectedTab;

	protected override void Awake()
	{
		base.name = "Character Panel";
		if (base.gameObject.GetComponent<RectTransform>() == null)
		{
			base.gameObject.AddComponent<RectTransform>();
		}
		base.gameObject.AddComponent<Canvas>();
		base.gameObject.AddComponent<GraphicRaycaster>();
		// Subscribed here and removed in OnDestroy so the scale manager stops calling into a
		// destroyed panel.
		MainManager.UIScaleManager.ScaleChanged += ScaleManager_ScaleChanged;
		UIFactory.SetPositionInFixedParent(base.gameObject, new Rect(0f, 0f, Size.x, Size.y));
		Window = base.gameObject.AddComponent<WindowController>();
		Window.Closed += Window_Closed;
		Window.BackClicked += Window_BackClicked;
		Window.ForwardClicked += Window_ForwardClicked;
		CharacterSummary = UIFactory.CreateWithComponent<RevisedCharacterSummaryController>(Window.Content);
		Seperator = UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Seperator", Window.Content).SetConcise(ColorManager.HighlightSecondary, null);
		TabbedSubPanels = UIFactory.CreateWithComponent<TabbedSubPanelsController>(Window.Content);
	}

	/// <summary>
	/// Must run after Awake and before Set or UpdateContents, because those read GameManager, which
	/// this call supplies through InitializeFixedEntityPanel.
	/// </summary>
	public void InitializeCharacterPanelController(GameManager gameManager)
	{
		InitializeFixedEntityPanel(gameManager);
		Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.NoDownwardShadow, WindowBackgroundController.SigilType.Normal, headerType: WindowController.HeaderType.Window, hasNavigationButtons: true);
		CharacterSummary.InitializeRevisedCharacterSummaryController(GameManager);
		TabbedSubPanels.InitializeTabbedSubPanelsController(GameManager, true);
	}

	public override void OnDestroy()
	{
		MainManager.UIScaleManager.ScaleChanged -= ScaleManager_ScaleChanged;
		base.OnDestroy();
	}

	public override void OnPoolRelease()
	{
		base.OnPoolRelease();
		// Tabs built for the previous character are discarded when the panel goes back to the
		// pool.
		TabbedSubPanels.Clear();
	}

	public override void UpdateContents()
    {
		base.UpdateContents();
		Window.Set(Character.GetName().UpperFirst(), GameManager.EntityViewManager.CanNavigateBackward, GameManager.EntityViewManager.CanNavigateForward);
		// CharacterSummary.Set must come before CharacterSummary.Size is read, because the summary
		// computes its size during Set.
		CharacterSummary.Set(Character);
		// Places the summary flush under the header: with a panel height of 960, a header of
		// height H and a summary 204 tall, it spans 756 - H to 960 - H.
		Rect rect = new Rect(0f, Size.y - WindowController.HeaderHeight - CharacterSummary.Size.y, CharacterSummary.Size.x, CharacterSummary.Size.y);
		UIFactory.SetPositionInFixedParent(CharacterSummary.gameObject, rect);
		// The separator sits one unit below the summary and is inset 10 units on each side.
		Rect position = new Rect(Margin.x, rect.yMin - 1f, Size.x - Margin.x - Margin.z, 1f);
		UIFactory.SetPositionInFixedParent(Seperator.gameObject, position);
		// The tabs fill everything from the bottom edge up to the separator.
		Rect position2 = new Rect(0f, 0f, Size.x, position.yMin);
		UIFactory.SetPositionInFixedParent(TabbedSubPanels.gameObject, position2);
		TabbedSubPanels.Set(
			new Vector2(Size.x, position.yMax), 
			Character, 
			MainManager.GlobalObjectPool.Get<CharacterDetailsSubPanel>, 
			"icon_investigator", 
			"Panel.Feelings.Button.Tooltip", 
			false);
	}

	private void ScaleManager_ScaleChanged(float scaleMultiplier)
	{
		UIFactory.SetSize(base.gameObject, Size.x, Size.y);
	}

	public void SetSubPanel(Type subPanelType)
    {
		TabbedSubPanels.SetTab(subPanelType);
    }

    public void SetSubPanel(string buttonName)
	{
		TabbedSubPanels.SetTab(buttonName);
	}

	public void SetActionsSubPanel()
	{
		TabbedSubPanels.SetActionsTab();
	}

	public void Set(CharacterView character)
	{
		// Character must be assigned before UpdateContents runs, because UpdateContents
		// dereferences it.
		Character = character;
		UpdateContents();
	}

	private void Window_Closed()
	{
		GameManager.EntityViewManager.ClearFocused(true);
	}

	private void Window_BackClicked()
	{
		GameManager.EntityViewManager.NavigateBackward();
	}

	private void Window_ForwardClicked()
	{
		GameManager.EntityViewManager.NavigateForward();
	}
}

/*
 * Shows one sub panel of an entity at a time inside a scroll view, chosen through a row of
 * reusable icon tab buttons and a separate ACTIONS button. InitializeTabbedSubPanelsController
 * must run before Set, because Set and SetTab read GameManager, and Clear later sets it to null.
 * Set lays out the strip, keeps only the factories valid for the entity and rebuilds the buttons.
 * Every selection ends in the private SetTab(int): index 0 is the optional caller-supplied first
 * tab, -1 is the actions tab, and other indices map to SubPanelFactoryList, shifted by one when a
 * first tab exists. LastSelectedTab remembers the choice by name, so a later Set reopens the same
 * kind of tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class TabbedSubPanelsController : ExtendedBehaviour
{
    /// <summary>
    /// Contract for the controller returned by Set's first-tab callback: SetTab casts it to this
    /// interface, initializes it once with the draw area and afterwards only updates its entity.
    /// </summary>
    public interface IInternalSubPanel
    {
        void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea);

        void SetEntity(EntityView entity);
    }

    public static readonly Vector4 ContentMargin = new Vector4(12f, 0f, 6f, 10f);

    public static readonly float ContainerWidth = 380f;

    /// <summary>
    /// 380 minus the 12 left and 6 right content margins, which gives 362.
    /// </summary>
    public static readonly float ContentWidth = 380f - TabbedSubPanelsController.ContentMargin.x - TabbedSubPanelsController.ContentMargin.z;

    /// <summary>
    /// Margin.x offsets the first tab button; Margin.z is used both as the actions button's right
    /// inset and as a height deduction in Set and SetTab.
    /// </summary>
    private static readonly Vector4 Margin = new Vector4(10f, 0f, 10f, 10f);

    private static readonly Vector2 InnerSpacing = new Vector2(4f, 10f);

    private static readonly Vector2 TabHeaderSize = new Vector2(32f, 32f);

    private static readonly Vector2 ActionsButtonSize = new Vector2(80f, 32f);

    private Vector2 Size;

    private Rect BackgroundRect;

    private TooltipController TooltipController;

    private Func<GameObject, PooledBehaviour> GetFirstTabController;

    private PooledBehaviour FirstTabController;

    private List<EntitySubPanelFactory> SubPanelFactoryList;

    private TextStyledButtonController ActionsButton;

    private Image Seperator;

    private Image SelectionIndicator;

    private List<IconStyledButtonController> ButtonList = new List<IconStyledButtonController>();

    private GameObject SubPanelContainer;

    private ExtendedBehaviour SubPanelController;

    private ScrollViewController ScrollView;

    private ContextualActionsTabController ActionsTabController;

    private GameManager GameManager;

    private EntityView Entity;

    /// <summary>
    /// Holds "FirstTab", "Actions", a factory's ButtonName, or null after initialization; Set reads
    /// it to restore the selection.
    /// </summary>
    public string LastSelectedTab
    {
        get;
        private set;
    }

    private void Awake()
    {
        base.name = "Tabbed Sub Panels";
        if (base.gameObject.GetComponent<RectTransform>() == null)
        {
            base.gameObject.AddComponent<RectTransform>();
        }
        this.TooltipController = base.gameObject.GetAddComponent<TooltipController>();
        this.Seperator = UIFactory.CreateWithComponent<Image>("Seperator", base.gameObject).SetConcise(ColorManager.HighlightSecondary, null, null, Image.Type.Simple);
        this.SelectionIndicator = UIFactory.CreateWithComponent<Image>("Indicator", base.gameObject).SetConcise(ColorManager.HighlightSecondary, null, null, Image.Type.Simple);
        ((Component)this.SelectionIndicator).gameObject.SetActive(false);
        TextStyledButtonController actionsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(base.gameObject);
        actionsButton.Text = "ACTIONS";
        actionsButton.HighlightColor = ColorManager.HighlightImportant;
        actionsButton.Clicked += ActionsButton_Clicked;
        this.ActionsButton = actionsButton;
        this.SubPanelContainer = UIFactory.CreateEmpty("Sub Panel Container", base.gameObject);
        ScrollViewController scrollViewController = (this.ScrollView = ScrollViewController.Create(base.gameObject));
        scrollViewController.SetBackgroundColor(new Color(0f, 0f, 0f, 0.5f));
        scrollViewController.SetBorderColor(new Color(0f, 0f, 0f, 0f));
        scrollViewController.SetScrollBarColors(new ColorBlock
        {
            normalColor = ColorManager.HighlightSecondary,
            highlightedColor = ColorManager.HighlightSecondary,
            pressedColor = ColorManager.HighlightSecondary.Darken(0.5f),
            disabledColor = ColorManager.Disabled,
            colorMultiplier = 1f
        }, new Color(0f, 0f, 0f, 1f));
        // Sub panels are parented to SubPanelContainer, which SetTab resizes to each panel's
        // height so the scroll view can scroll it.
        scrollViewController.SetContents(this.SubPanelContainer);
    }

    public void InitializeTabbedSubPanelsController(GameManager gameManager, bool hasActionsTab = true)
    {
        this.GameManager = gameManager;
        this.TooltipController.InitializeTooltipController(this.GameManager);
        // The actions button stays in place but is disabled until the tutorial unlocks the action
        // tab.
        this.ActionsButton.IsButtonEnabled = this.GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ActionTab);
        // Reset so that a reused controller starts on the default tab.
        this.LastSelectedTab = null;
        if (!hasActionsTab)
        {
            ((Component)this.ActionsButton).gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        Debug.Log("Destroying TabbedSubPanelsController");
    }

    public void Clear()
    {
        // The first-tab and actions controllers stay alive between selections, so they are
        // returned to the global pool only here.
        if (this.FirstTabController != null)
        {
            MainManager.GlobalObjectPool.Release(this.FirstTabController);
            // Clearing SubPanelController as well stops the next SetTab from hiding an object that
            // is already back in the pool.
            if (this.SubPanelController == this.FirstTabController)
            {
                this.SubPanelController = null;
            }
            this.FirstTabController = null;
        }
        if (this.ActionsTabController != null)
        {
            MainManager.GlobalObjectPool.Release(this.ActionsTabController);
            if (this.SubPanelController == this.ActionsTabController)
            {
                this.SubPanelController = null;
            }
            this.ActionsTabController = null;
        }
        // After this, InitializeTabbedSubPanelsController must run again before Set, which reads
        // GameManager.
        this.GameManager = null;
        this.Entity = null;
    }

    public void Set(Vector2 size, EntityView entity, Func<GameObject, PooledBehaviour> getFirstTabController = null, string firstTabIcon = null, string firstTabTooltipTextKey = null, bool isFirstTabSet = false)
    {
        this.Size = size;
        this.Entity = entity;
        this.GetFirstTabController = getFirstTabController;
        // The scroll view gets the height left after the bottom margin, tab height and spacing (10
        // + 32 + 10), so a 400 by 600 area gives a 400 by 548 background.
        this.BackgroundRect = new Rect(0f, 0f, size.x, size.y - TabbedSubPanelsController.Margin.z - TabbedSubPanelsController.TabHeaderSize.y - TabbedSubPanelsController.InnerSpacing.y);
        UIFactory.SetPositionInFixedParent(((Component)this.ScrollView).gameObject, this.BackgroundRect);
        // Placed 10 in from the right edge and 10 past the background; a width of 400 gives (310,
        // 558, 80, 32).
        Rect actionsButtonRect = new Rect(size.x - TabbedSubPanelsController.Margin.z - TabbedSubPanelsController.ActionsButtonSize.x, this.BackgroundRect.yMax + TabbedSubPanelsController.InnerSpacing.y, TabbedSubPanelsController.ActionsButtonSize.x, TabbedSubPanelsController.ActionsButtonSize.y);
        UIFactory.SetPositionInFixedParent(((Component)this.ActionsButton).gameObject, actionsButtonRect);
        // A 3-unit line along the boundary between the background and the button row.
        Rect seperatorRect = new Rect(0f, this.BackgroundRect.yMax, size.x, 3f);
        UIFactory.SetPositionInFixedParent(((Component)this.Seperator).gameObject, seperatorRect);
        // Only factories that accept this entity get a tab, kept in the UI manager's order.
        this.SubPanelFactoryList = this.GameManager.Game.UIManager.OrderedSubPanelFactoryList.Where((EntitySubPanelFactory f) => f.IsValid(this.Entity)).ToList();
        // Buttons are reused by position: all are hidden first, and AddButton shows only the ones
        // needed, so surplus buttons from a previous entity stay hidden.
        for (int i = 0; i < this.ButtonList.Count; i++)
        {
            ((Component)this.ButtonList[i]).gameObject.SetActive(false);
        }
        // Defaults to button 0, which is the first tab when one is supplied and otherwise the
        // first valid factory.
        int selectedIndex = 0;
        int indexOffset = 0;
        if (this.GetFirstTabController != null)
        {
            this.AddButton(0, string.IsNullOrEmpty(firstTabIcon) ? "icon_investigator" : firstTabIcon, firstTabTooltipTextKey);
            // Index 0 is already the default, so a remembered first tab simply keeps it.
            if (this.LastSelectedTab == "FirstTab")
            {
                selectedIndex = 0;
            }
            // Factory buttons move right by one to leave slot 0 for the first tab.
            indexOffset = 1;
        }
        for (int j = 0; j < this.SubPanelFactoryList.Count; j++)
        {
            this.AddButton(j + indexOffset, this.SubPanelFactoryList[j].ButtonIcon, this.SubPanelFactoryList[j].TooltipTextKey);
            // A remembered factory tab is found again by name, so it survives the factory list
            // changing order or length between entities.
            if (this.SubPanelFactoryList[j].ButtonName == this.LastSelectedTab)
            {
                selectedIndex = j + indexOffset;
            }
        }
        if (this.LastSelectedTab == "Actions")
        {
            // -1 selects the actions tab in SetTab.
            selectedIndex = -1;
        }
        // isFirstTabSet is passed on so this initial selection can skip the tutorial trigger.
        this.SetTab(selectedIndex, isFirstTabSet);
    }

    public void SetTab(Type subPanelType)
    {
        EntitySubPanelFactory entitySubPanelFactory = this.SubPanelFactoryList.FirstOrDefault((EntitySubPanelFactory f) => f.PanelType == subPanelType);
        // An unknown panel type leaves the selection unchanged.
        if (entitySubPanelFactory != null)
        {
            // The factory index becomes a button index by adding one when the first tab occupies
            // slot 0.
            int selectedIndex = this.SubPanelFactoryList.IndexOf(entitySubPanelFactory);
            this.LastSelectedTab = this.SubPanelFactoryList[selectedIndex].ButtonName;
            this.SetTab(selectedIndex + ((this.GetFirstTabController == null) ? 0 : 1));
        }
    }

    public void SetTab(string buttonName)
    {
        // Same lookup as the overload above, but matched by button name.
        EntitySubPanelFactory entitySubPanelFactory = this.SubPanelFactoryList.FirstOrDefault((EntitySubPanelFactory f) => f.ButtonName == buttonName);
        if (entitySubPanelFactory != null)
        {
            int selectedIndex = this.SubPanelFactoryList.IndexOf(entitySubPanelFactory);
            this.LastSelectedTab = this.SubPanelFactoryList[selectedIndex].ButtonName;
            this.SetTab(selectedIndex + ((this.GetFirstTabController == null) ? 0 : 1));
        }
    }

    public void SetActionsTab()
    {
        this.LastSelectedTab = "Actions";
        this.SetTab(-1);
    }

    private IconStyledButtonController AddButton(int index, string icon, string tooltipKey)
    {
        // Creates buttons until the index exists; each one gets its click handler only when
        // created, so reuse never adds a second handler.
        while (this.ButtonList.Count <= index)
        {
            this.ButtonList.Add(UIFactory.CreateWithComponent<IconStyledButtonController>("Button", base.gameObject));
            this.ButtonList[this.ButtonList.Count - 1].Clicked += TabButton_Clicked;
        }
        IconStyledButtonController iconStyledButtonController = this.ButtonList[index];
        ((Component)iconStyledButtonController).gameObject.SetActive(true);
        iconStyledButtonController.HighlightType = StyledButtonControllerBase.HighlightTypes.BottomOnly;
        iconStyledButtonController.Icon.sprite = MainManager.ResourceManager.GetImage(icon);
        // Tabs start 10 in from the left and sit 36 apart (32 wide plus 4 spacing) in the row
        // after the background; index 2 starts at x = 82.
        UIFactory.SetPositionInFixedParent(((Component)iconStyledButtonController).gameObject, new Rect(TabbedSubPanelsController.Margin.x + (TabbedSubPanelsController.TabHeaderSize.x + TabbedSubPanelsController.InnerSpacing.x) * (float)index, this.BackgroundRect.yMax + TabbedSubPanelsController.InnerSpacing.y, TabbedSubPanelsController.TabHeaderSize.x, TabbedSubPanelsController.TabHeaderSize.y));
        // Without a key the old tooltip is cleared, because the button may have served a different
        // tab before.
        if (!string.IsNullOrEmpty(tooltipKey))
        {
            this.TooltipController.SetTooltipText(((Component)iconStyledButtonController).gameObject, this.GameManager.Game.GetText(tooltipKey, this.Entity));
        }
        else
        {
            this.TooltipController.ClearTooltip(((Component)iconStyledButtonController).gameObject);
        }
        return iconStyledButtonController;
    }

    private void UpdateIndicator(int selectedIndex)
    {
        // The actions choice is checked by name first, because its index of -1 would otherwise
        // hide the indicator.
        if (this.LastSelectedTab == "Actions")
        {
            // A strip as tall as the 10-unit gap, spanning the actions button's x range.
            Rect rect = new Rect(this.Size.x - TabbedSubPanelsController.Margin.z - TabbedSubPanelsController.ActionsButtonSize.x, this.BackgroundRect.yMax, TabbedSubPanelsController.ActionsButtonSize.x, TabbedSubPanelsController.InnerSpacing.y);
            ((Component)this.SelectionIndicator).gameObject.SetActive(true);
            UIFactory.SetPositionInFixedParent(((Component)this.SelectionIndicator).gameObject, rect);
        }
        else if (selectedIndex != -1)
        {
            // Uses the same x as the tab button at that index, placed in the gap row; index 1
            // gives x = 46.
            Rect tabRect = new Rect(TabbedSubPanelsController.Margin.x + (TabbedSubPanelsController.TabHeaderSize.x + TabbedSubPanelsController.InnerSpacing.x) * (float)selectedIndex, this.BackgroundRect.yMax, TabbedSubPanelsController.TabHeaderSize.x, TabbedSubPanelsController.InnerSpacing.y);
            ((Component)this.SelectionIndicator).gameObject.SetActive(true);
            UIFactory.SetPositionInFixedParent(((Component)this.SelectionIndicator).gameObject, tabRect);
        }
        else
        {
            ((Component)this.SelectionIndicator).gameObject.SetActive(false);
        }
    }

    private void TabButton_Clicked(object sender, PointerEventData eventData)
    {
        for (int i = 0; i < this.ButtonList.Count; i++)
        {
            // The sender is matched against the reused buttons to recover its index; the loop
            // keeps scanning, but only one button matches.
            if (this.ButtonList[i] == sender)
            {
                if (i == 0 && this.GetFirstTabController != null)
                {
                    this.LastSelectedTab = "FirstTab";
                }
                else
                {
                    // Without a first tab the button index equals the factory index; with one, the
                    // button index is one higher.
                    this.LastSelectedTab = this.SubPanelFactoryList[i + ((this.GetFirstTabController == null) ? 0 : (-1))].ButtonName;
                }
                this.SetTab(i);
            }
        }
    }

    private void ActionsButton_Clicked(object sender, PointerEventData eventData)
    {
        this.SetActionsTab();
    }

    private void SetTab(int selectedIndex, bool isFirstTabSet = false)
    {
        // While Game.IsStatic is false nothing changes: the old panel stays shown and the
        // indicator stays where it is, even if a caller already updated LastSelectedTab.
        if (!this.GameManager.Game.IsStatic)
        {
            return;
        }
        // The first-tab and actions controllers are only hidden so they can be shown again; any
        // other panel goes back to the panel manager.
        if (this.SubPanelController != null)
        {
            if (this.SubPanelController == this.FirstTabController)
            {
                ((Component)this.SubPanelController).gameObject.SetActive(false);
            }
            else if (this.SubPanelController == this.ActionsTabController)
            {
                ((Component)this.ActionsTabController).gameObject.SetActive(false);
            }
            else
            {
                this.GameManager.PanelManager.ReleaseOrDestroy(this.SubPanelController);
            }
        }
        // Panels get the content width (362) and the height left after the margins, tab row and
        // content padding (10 + 32 + 10 + 0 + 10), so a 600-high area gives 538.
        Vector2 drawArea = new Vector2(TabbedSubPanelsController.ContentWidth, this.Size.y - TabbedSubPanelsController.Margin.z - TabbedSubPanelsController.TabHeaderSize.y - TabbedSubPanelsController.InnerSpacing.y - TabbedSubPanelsController.ContentMargin.y - TabbedSubPanelsController.ContentMargin.w);
        if (selectedIndex == 0 && this.GetFirstTabController != null)
        {
            // Created on first selection and initialized with the draw area only then; later
            // selections just show the controller and set its entity.
            if (this.FirstTabController == null)
            {
                this.FirstTabController = this.GetFirstTabController(this.SubPanelContainer);
                IInternalSubPanel internalSubPanel = this.FirstTabController as IInternalSubPanel;
                internalSubPanel.InitializeInternalPanel(this.GameManager, this.Entity, drawArea);
            }
            ((Component)this.FirstTabController).gameObject.SetActive(true);
            (this.FirstTabController as IInternalSubPanel).SetEntity(this.Entity);
            this.SubPanelController = this.FirstTabController;
        }
        else if (selectedIndex == -1)
        {
            if (this.ActionsTabController == null)
            {
                // Taken from the global object pool once and kept until Clear.
                this.ActionsTabController = MainManager.GlobalObjectPool.Get<ContextualActionsTabController>(this.SubPanelContainer);
                this.ActionsTabController.InitializeInternalPanel(this.GameManager, this.Entity, drawArea);
            }
            ((Component)this.ActionsTabController).gameObject.SetActive(true);
            this.ActionsTabController.SetEntity(this.Entity);
            this.SubPanelController = this.ActionsTabController;
        }
        else
        {
            EntitySubPanelFactory entitySubPanelFactory = this.SubPanelFactoryList[selectedIndex + ((this.GetFirstTabController == null) ? 0 : (-1))];
            try
            {
                // A panel is fetched for every selection, keyed by factory and draw size, then
                // moved under SubPanelContainer.
                ExternalSubPanelController subPanelController = this.GameManager.PanelManager.SubPanelByFactoryPool.Get((entitySubPanelFactory, drawArea.ToUISize()));
                subPanelController.SetEntity(this.Entity);
                ((Component)subPanelController).gameObject.SetParent(this.SubPanelContainer);
                this.SubPanelController = subPanelController;
            }
            catch (Exception innerException)
            {
                // Wrapped so the failing factory can be identified by its tooltip key.
                throw new Exception("Exception when fetching an external sub panel controller (" + entitySubPanelFactory.TooltipTextKey + ")", innerException);
            }
        }
        RectTransform subPanelTransform = ((Component)this.SubPanelController).gameObject.GetComponent<RectTransform>();
        // Forces layout now so that rect.height reflects the panel's content before the container
        // is sized to it.
        LayoutRebuilder.ForceRebuildLayoutImmediate(subPanelTransform);
        Rect rect = subPanelTransform.rect;
        // Container height is the panel height plus 0 top and 10 bottom padding, so a 300-high
        // panel gives 310.
        UIFactory.SetSize(this.SubPanelContainer.gameObject, new Vector2(TabbedSubPanelsController.ContainerWidth, rect.height + TabbedSubPanelsController.ContentMargin.y + TabbedSubPanelsController.ContentMargin.w));
        UIFactory.SetPositionInFixedParent(((Component)this.SubPanelController).gameObject, new Rect(TabbedSubPanelsController.ContentMargin.x, TabbedSubPanelsController.ContentMargin.y, TabbedSubPanelsController.ContentWidth, rect.height));
        // Scrolls back to the start so a newly selected tab never opens partway down.
        this.ScrollView.SetPositionTopLeft();
        this.UpdateIndicator(selectedIndex);
        if (!isFirstTabSet)
        {
            // Set passes isFirstTabSet through, so a caller can keep its initial selection from
            // counting as a tutorial tab change.
            this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.TabbedSubPanelsTabChanged);
        }
    }
}

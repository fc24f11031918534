/*
 * Shows the turn's recent events as a scrolling list that three toggles can filter; each toggle's
 * state is read from and written back to Settings. RefreshList filters and sorts
 * GameManager.Game.GetTurnSummary() into UpdateList and calls ReloadData. The list view then asks
 * this class, as its data source, for the row count, row types, pooled cells and cell contents.
 * Space, Return or keypad Enter closes the window unless the feedback form is showing, and closing
 * fires a tutorial trigger.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Modes.Main;
using UnityEngine;
using UnityEngine.UI;

internal class RevTurnSummaryController : TopLevelWindowController, IListViewController {
    private static readonly ILog Log = LogManager.GetLogger(typeof(RevTurnSummaryController));
    /// <summary>Color representing first-tier updates.</summary>
    public static Color ColorPriorityHigh = new Color(.9f, .3f, .3f, .9f);
    /// <summary>Color representing second-tier updates.</summary>
    public static Color ColorPriorityMedium = new Color(.9f, .6f, .6f, .6f);
    /// <summary>Color representing third-tier updates.</summary>
    public static Color ColorPriorityLow = new Color(.9f, .9f, .9f, .3f);

    private static readonly Vector2 Size = new Vector2(1024f, 720f);
    /// <summary>
    /// Width is 1024 minus the inherited left and right margins. Height is 720 minus 37, minus
    /// twice the top margin, minus the bottom margin and minus 32.
    /// </summary>
    private static readonly Rect ContentsRect = new Rect(0f, 0f, Size.x - Margin.x - Margin.z, Size.y - 37f - Margin.y * 2 - Margin.w - 32f);
    public static readonly float ContentWidth = ContentsRect.width - 22f;
    /// <summary>
    /// The list is extended right by the right margin and shortened by one toggle height plus an
    /// 8-unit gap, which leaves room for the toggle row beneath it.
    /// </summary>
    public static readonly Rect UpdateListRect = new Rect(0f, 0f, ContentsRect.width + Margin.z, ContentsRect.height - ToggleController.DefaultSize.y - 8f);
    /// <summary>
    /// The three toggles sit on one row 8 units below the list. Hide Already Shown starts where
    /// Hide Yours ends with no gap, and Hide Trivial starts 8 units after that.
    /// </summary>
    private static readonly Rect HideYoursRect = new Rect(0f, UpdateListRect.yMax + 8f, 150f, ToggleController.DefaultSize.y);
    private static readonly Rect HideAlreadyShownRect = new Rect(HideYoursRect.xMax, UpdateListRect.yMax + 8f, 175f, ToggleController.DefaultSize.y);
    private static readonly Rect HideTrivialRect = new Rect(HideAlreadyShownRect.xMax + 8f, UpdateListRect.yMax + 8f, 150f, ToggleController.DefaultSize.y);

    private TooltipController TooltipController;
    private ToggleController ToggleHideYours;
    private ToggleController ToggleHideAlreadyShown;
    private ToggleController ToggleHideTrivial;
    private ListViewController UpdateListView;
    public UpdateContextPanelController UpdateContextPanel;

    /// <summary>
    /// Backs every data-source callback, indexed by list position. After RefreshList it always
    /// holds at least one row, because an empty result gets a NoMatches placeholder.
    /// </summary>
    private List<UpdateLogRow> UpdateList = new List<UpdateLogRow>();

    protected override void Awake() {
        base.Awake();
        UIFactory.SetSize(gameObject, Size.x, Size.y);
        TooltipController = Content.AddComponent<TooltipController>();
        ToggleHideYours = ToggleController.CreateText(Content);
        UIFactory.SetPositionInFixedParent(ToggleHideYours.gameObject, HideYoursRect);
        ToggleHideYours.SetText(LazyText.Get("Hide Yours"));
        ToggleHideYours.SetTextColor(Color.white);
        // Initial checked states come from Settings, and each ValueChanged handler stores the new
        // value back and rebuilds the list.
        ToggleHideYours.IsChecked = Settings.TurnLog_HideYours;
        ToggleHideYours.ValueChanged += ToggleHideYours_ValueChanged;

        ToggleHideAlreadyShown = ToggleController.CreateText(Content);
        UIFactory.SetPositionInFixedParent(ToggleHideAlreadyShown.gameObject, HideAlreadyShownRect);
        ToggleHideAlreadyShown.SetText(LazyText.Get("Hide Already Shown"));
        ToggleHideAlreadyShown.SetTextColor(Color.white);
        ToggleHideAlreadyShown.IsChecked = Settings.TurnLog_HideAlreadyShown;
        ToggleHideAlreadyShown.ValueChanged += ToggleHideAlreadyPoppedYes_ValueChanged;

        ToggleHideTrivial = ToggleController.CreateText(Content);
        UIFactory.SetPositionInFixedParent(ToggleHideTrivial.gameObject, HideTrivialRect);
        ToggleHideTrivial.SetText(LazyText.Get("Hide Trivial"));
        ToggleHideTrivial.SetTextColor(Color.white);
        ToggleHideTrivial.IsChecked = Settings.TurnLog_HideTrivial;
        ToggleHideTrivial.ValueChanged += ToggleHideTrivial_ValueChanged;

        var updateListBackground = UIFactory.CreateWithComponent<Image>(UnMarginedContent);
        updateListBackground.color = new Color(0f, 0f, 0f, .5f);
        // Moving the background to first sibling draws it behind the rest of the unmargined
        // content.
        updateListBackground.transform.SetAsFirstSibling();
        UIFactory.SetCustomStretch(updateListBackground.gameObject, new Rect(0f, 0f, Size.x, Size.y), new Rect(0f, 0f, Size.x, UpdateListRect.height + Margin.y * 2f + 32f));
        
        UpdateListView = ListViewController.Create(Content);
        UIFactory.SetCustomStretch(UpdateListView.gameObject, ContentsRect, UpdateListRect);
        // Passes this controller as the list's data source, so GetNumItems, GetCellType,
        // CreateCell, DestroyCell and UpdateCell below are called from the list view.
        UpdateListView.InitializeListViewController(this);
    }

    public void InitializeRevTurnSummaryController(GameManager gameManager) {
        SetTitle("Recent Events");
        InitializeTopLevelWindowController(gameManager, headerType: WindowController.HeaderType.Window);
        TooltipController.InitializeTooltipController(GameManager);

        name = "Turn Summary Panel";
    }

    private void Update() {
        // Keyboard closing is skipped while the feedback form is up, so pressing these keys there
        // does not dismiss this window.
        if (!MainManager.IsShowingFeedbackForm() && (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) {
            OnClosed();
        }
    }

    public override void UpdateContents() {
        Log.Debug("Showing Recent Events window");
        // Rebuilds the filtered list each time the window is shown, and then plays the
        // notification sound.
        RefreshList();
        MainManager.AudioManager.PlayEffectSeperately("Notification");
    }

    protected override void OnClosed() {
        base.OnClosed();
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.RecentEventsOpened);
    }

    private void ToggleHideYours_ValueChanged(object sender, bool isOn) {
        Settings.TurnLog_HideYours = isOn;
        RefreshList();
    }

    private void ToggleHideAlreadyPoppedYes_ValueChanged(object sender, bool isOn) {
        Settings.TurnLog_HideAlreadyShown = isOn;
        RefreshList();
    }

    private void ToggleHideTrivial_ValueChanged(object sender, bool isOn) {
        Settings.TurnLog_HideTrivial = isOn;
        RefreshList();
    }

    /// <summary>
    /// Filters are chained lazily and run only during the foreach. Hide Trivial keeps Importance
    /// &gt; 2, and the sort puts the highest importance first, with ties ordered by TimeOccurred.
    /// For example, importances 3, 5, 3 come out as 5, then the two 3s by time.
    /// </summary>
    private void RefreshList() {
        var updates = GameManager.Game.GetTurnSummary();
        if (ToggleHideYours.IsChecked) {
            updates = updates.Where(u => !u.IsRelatedToPC);
        }
        if (ToggleHideAlreadyShown.IsChecked) {
            updates = updates.Where(u => !GameManager.UpdatePanelsManager.WasSeenByPlayerInRealTime(u));
        }
        if (ToggleHideTrivial.IsChecked) {
            updates = updates.Where(u => u.Importance > 2);
        }
        updates = updates.OrderByDescending(u => u.Importance).ThenBy(u => u.TimeOccurred);

        // A new list replaces the old one rather than being cleared.
        UpdateList = new List<UpdateLogRow>();

        foreach (var update in updates)
        {
            UpdateList.Add(new UpdateLogRow {RowType = UpdateLogRowType.Update, Update = update});
        }

        if (UpdateList.Count == 0) {
            // When filtering leaves nothing, a single placeholder row makes the list show the
            // no-matches message instead of being blank.
            UpdateList.Add(new UpdateLogRow { RowType = UpdateLogRowType.NoMatches });
        }
        UpdateListView.ReloadData();
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // This string must equal UpdateLogRowType.NoMatches.ToString() as returned by GetCellType;
        // every other type, including Update, gets a LargeUpdateRowController.
        if (cellType == "NoMatches")
        {
            return MainManager.GlobalObjectPool.Get<NoMatchesRowController>();
        }
        return MainManager.GlobalObjectPool.Get<LargeUpdateRowController>();
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    public Vector2 GetCellSize()
    {
        // Every row, the placeholder included, gets the update row's size minus its bottom margin.
        return new Vector2(LargeUpdateRowController.Size.x, LargeUpdateRowController.Size.y - LargeUpdateRowController.Margin.bottom);
    }

    public string GetCellType(int index)
    {
        return UpdateList[index].RowType.ToString();
    }

    public int GetNumItems()
    {
        return UpdateList.Count;
    }

    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        // The cell was created from GetCellType for the same index, so the row type decides which
        // controller type the cast expects.
        if (UpdateList[index].RowType == UpdateLogRowType.NoMatches)
        {
            (cell as NoMatchesRowController).InitializeNoMatchesRowController();
        } else
        {
            (cell as LargeUpdateRowController).InitializeLargeUpdateRowController(GameManager, this, UpdateList[index]);
        }
    }
}

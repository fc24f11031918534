/*
 * Shows the characters in GameManager.Game.GalaxyView.VisibleCharacters as a scrolling list of
 * ribbon rows, with a side panel of toggles that filter and reorder that list. Awake builds the
 * list view and the toggle panel from the static layout rectangles. Each toggle's ValueChanged
 * handler keeps its group consistent and then calls RefreshList. RefreshList chains LINQ filters
 * for the checked toggles, applies one ordering, stores the result in ContactList and asks the
 * list view to reload. The list view then pulls rows back through the IListViewController methods,
 * which take pooled ContactRow objects and bind each one to ContactList by index.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;

/// <summary>
/// Top-level window that is also the data source of its own list: it owns ContactList, the current
/// filtered and sorted snapshot, and answers the list view's count, size and cell requests from it.
/// </summary>
class ContactsPanelController : TopLevelWindowController, IListViewController
{
    #region Constants

    /// <summary>
    /// Whole window size. The content, list, row and toggle-panel sizes below are all derived from
    /// it, so changing it resizes everything else.
    /// </summary>
    static readonly Vector2 Size = new Vector2(650f, 720f);
    /// <summary>
    /// Width is Size.x minus the left (Margin.x) and right (Margin.z) margins; height also
    /// subtracts 37, 32, twice Margin.y and Margin.w. Static readonly fields initialize in the
    /// order they appear, so every field used in an initializer must be declared above it; a field
    /// read before its own initializer has run still holds the zero vector.
    /// </summary>
    public static readonly Vector2 ContentsSize = new Vector2(
        Size.x - TopLevelWindowController.Margin.x - TopLevelWindowController.Margin.z,
        Size.y - 37f - TopLevelWindowController.Margin.y * 2f - TopLevelWindowController.Margin.w - 32f);

    /// <summary>
    /// Its width is taken out of the content width for the filter and order controls.
    /// </summary>
    static readonly Vector2 TogglePanelSize = new Vector2(250f, 360f);

    /// <summary>
    /// The list gets whatever content width the toggle column leaves, at full content height.
    /// </summary>
    static readonly Vector2 ListSize = new Vector2(ContentsSize.x - TogglePanelSize.x, ContentsSize.y);
    /// <summary>
    /// Each row is 20 narrower than the list and 84 tall; ContactRow sizes its GameObject and its
    /// ribbon from this.
    /// </summary>
    static readonly Vector2 CellSize = new Vector2(ListSize.x-20f, 84f);
    /// <summary>
    /// Subtracted from CellSize.y in GetCellSize, so the list view is given 82 per row although
    /// each row object is sized 84 tall.
    /// </summary>
    const float VerticalSpacing = 2f;

    #endregion Constants

    #region Private Variables

    /// <summary>
    /// Scrolling list that calls back into this class through IListViewController.
    /// </summary>
    ListViewController ContactsListView;
    /// <summary>
    /// Replaced as a whole by each RefreshList and indexed by UpdateCell; it is only assigned once
    /// RefreshList has run with a non-null GameManager.
    /// </summary>
    List<CharacterView> ContactList;

    /// <summary>
    /// Parent of every order and filter control, positioned by TogglePanelRect.
    /// </summary>
    GameObject TogglePanel;
    /// <summary>
    /// The five ordering toggles act as one group: Awake checks Rank, and the handlers re-check a
    /// toggle rather than leave the group empty.
    /// </summary>
    ToggleController OrderByRankToggle;
    ToggleController OrderByContactToggle;
    ToggleController OrderByAgeToggle;
    ToggleController OrderByApprovalToPCToggle;
    ToggleController OrderByApprovalFromPCToggle;
    /// <summary>
    /// The filter toggles come in groups (alive state, sex, marriage, house rank, house role). The
    /// handlers keep at most one toggle per group on, and a group with none on does not filter at
    /// all.
    /// </summary>
    ToggleController FilterByLivingToggle;
    ToggleController FilterByDeadToggle;
    ToggleController FilterByMaleToggle;
    ToggleController FilterByFemaleToggle;
    ToggleController FilterByMarriedToggle;
    ToggleController FilterByUnmarriedToggle;
    ToggleController FilterByGreatHouseToggle;
    ToggleController FilterByLeadingHouseToggle;
    ToggleController FilterByRulingHouseToggle;
    ToggleController FilterByNobleHouseToggle;
    ToggleController FilterByHeadToggle;
    ToggleController FilterByCouncilToggle;
    ToggleController FilterByMemberToggle;

    #endregion Private Variables

    #region Layout Data

    /// <summary>
    /// The list fills the left part of the content area, starting at the origin.
    /// </summary>
    static readonly Rect ListRect = new Rect(
        0f,
        0f,
        ListSize.x,
        ListSize.y);

    /// <summary>
    /// The toggle rows stack so that each row's y is 2 more than the yMax of the row before. Head,
    /// Council and Member take y 0 to 21, the ROLE IN HOUSE label 23 to 49, Ruling and Noble 51 to
    /// 72, and so on up to the ORDER BY label at 378 to 408. Each label therefore has a greater y
    /// than the toggles it names. The three role toggles are each a third of the 250-wide panel.
    /// </summary>
    static readonly Vector2 HeadToggleSize = new Vector2(TogglePanelSize.x / 3f, 21f);
    static readonly Rect HeadToggleRect = new Rect(
        0f,
        0f,
        HeadToggleSize.x,
        HeadToggleSize.y);
    /// <summary>
    /// Starts at HeadToggleRect.xMax, so the three role toggles tile their row edge to edge.
    /// </summary>
    static readonly Vector2 CouncilToggleSize = new Vector2(TogglePanelSize.x / 3f, 21f);
    static readonly Rect CouncilToggleRect = new Rect(
        HeadToggleRect.xMax,
        0f,
        CouncilToggleSize.x,
        CouncilToggleSize.y);
    static readonly Vector2 MemberToggleSize = new Vector2(TogglePanelSize.x / 3f, 21f);
    static readonly Rect MemberToggleRect = new Rect(
        CouncilToggleRect.xMax,
        0f,
        MemberToggleSize.x,
        MemberToggleSize.y);

    /// <summary>
    /// Group label one gap above the role toggles, 26 tall like the other group labels.
    /// </summary>
    static readonly Vector2 HouseRoleLabelSize = new Vector2(TogglePanelSize.x, 26f);
    static readonly Rect HouseRoleLabelRect = new Rect(
        0f,
        2f + HeadToggleRect.yMax,
        HouseRoleLabelSize.x,
        HouseRoleLabelSize.y);

    /// <summary>
    /// Ruling and Noble share a row, each taking half of the panel width.
    /// </summary>
    static readonly Vector2 RulingHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect RulingHouseToggleRect = new Rect(
        0f,
        2f + HouseRoleLabelRect.yMax,
        RulingHouseToggleSize.x,
        RulingHouseToggleSize.y);
    static readonly Vector2 NobleHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect NobleHouseToggleRect = new Rect(
        RulingHouseToggleRect.xMax,
        2f + HouseRoleLabelRect.yMax,
        NobleHouseToggleSize.x,
        NobleHouseToggleSize.y);

    /// <summary>
    /// The Great and Leading row sits one gap above the Ruling and Noble row, and both rows lie
    /// under the RANK OF HOUSE label.
    /// </summary>
    static readonly Vector2 GreatHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect GreatHouseToggleRect = new Rect(
        0f,
        2f + RulingHouseToggleRect.yMax,
        GreatHouseToggleSize.x,
        GreatHouseToggleSize.y);
    static readonly Vector2 LeadingHouseToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect LeadingHouseToggleRect = new Rect(
        GreatHouseToggleRect.xMax,
        2f + RulingHouseToggleRect.yMax,
        LeadingHouseToggleSize.x,
        LeadingHouseToggleSize.y);

    static readonly Vector2 HouseRankLabelSize = new Vector2(TogglePanelSize.x, 26f);
    static readonly Rect HouseRankLabelRect = new Rect(
        0f,
        2f + GreatHouseToggleRect.yMax,
        HouseRankLabelSize.x,
        HouseRankLabelSize.y);

    /// <summary>
    /// Married and Unmarried row, just above the RANK OF HOUSE label and below its own MARRIAGE
    /// STATUS label.
    /// </summary>
    static readonly Vector2 MarriedToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect MarriedToggleRect = new Rect(
        0f,
        2f + HouseRankLabelRect.yMax,
        MarriedToggleSize.x,
        MarriedToggleSize.y);
    static readonly Vector2 UnmarriedToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect UnmarriedToggleRect = new Rect(
        MarriedToggleRect.xMax,
        2f + HouseRankLabelRect.yMax,
        UnmarriedToggleSize.x,
        UnmarriedToggleSize.y);

    static readonly Vector2 MarriageStatusLabelSize = new Vector2(TogglePanelSize.x, 26f);
    static readonly Rect MarriageStatusLabelRect = new Rect(
        0f,
        2f + MarriedToggleRect.yMax,
        MarriageStatusLabelSize.x,
        MarriageStatusLabelSize.y);

    /// <summary>
    /// Male and Female row, between the MARRIAGE STATUS and BIOLOGICAL SEX labels.
    /// </summary>
    static readonly Vector2 MaleToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect MaleToggleRect = new Rect(
        0f,
        2f + MarriageStatusLabelRect.yMax,
        MaleToggleSize.x,
        MaleToggleSize.y);
    static readonly Vector2 FemaleToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect FemaleToggleRect = new Rect(
        MaleToggleRect.xMax,
        2f + MarriageStatusLabelRect.yMax,
        FemaleToggleSize.x,
        FemaleToggleSize.y);

    static readonly Vector2 BiologicalSexLabelSize = new Vector2(TogglePanelSize.x, 26f);
    static readonly Rect BiologicalSexLabelRect = new Rect(
        0f,
        2f + MaleToggleRect.yMax,
        BiologicalSexLabelSize.x,
        BiologicalSexLabelSize.y);

    /// <summary>
    /// The Living and Dead row is the last filter row, directly under the FILTER BY label. That
    /// label is 34 tall, while the group labels are 26.
    /// </summary>
    static readonly Vector2 LivingToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect LivingToggleRect = new Rect(
        0f,
        2f + BiologicalSexLabelRect.yMax,
        LivingToggleSize.x,
        LivingToggleSize.y);
    static readonly Vector2 DeadToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect DeadToggleRect = new Rect(
        LivingToggleRect.xMax,
        2f + BiologicalSexLabelRect.yMax,
        DeadToggleSize.x,
        DeadToggleSize.y);

    static readonly Vector2 FilterByLabelSize = new Vector2(TogglePanelSize.x, 34f);
    static readonly Rect FilterByLabelRect = new Rect(
        0f,
        2f + LivingToggleRect.yMax,
        FilterByLabelSize.x,
        FilterByLabelSize.y);

    /// <summary>
    /// The ordering rows start above FILTER BY. The two opinion toggles and Age each take a full
    /// row, while Rank and Contact share the final row under the ORDER BY label.
    /// </summary>
    static readonly Vector2 OrderByApprovalFromPCToggleSize = new Vector2(TogglePanelSize.x, 21f);
    static readonly Rect OrderByApprovalFromPCToggleRect = new Rect(
        0f,
        2f + FilterByLabelRect.yMax,
        OrderByApprovalFromPCToggleSize.x,
        OrderByApprovalFromPCToggleSize.y);

    static readonly Vector2 OrderByApprovalToPCToggleSize = new Vector2(TogglePanelSize.x, 21f);
    static readonly Rect OrderByApprovalToPCToggleRect = new Rect(
        0f,
        2f + OrderByApprovalFromPCToggleRect.yMax,
        OrderByApprovalToPCToggleSize.x,
        OrderByApprovalToPCToggleSize.y);

    static readonly Vector2 OrderByAgeToggleSize = new Vector2(TogglePanelSize.x, 21f);
    static readonly Rect OrderByAgeToggleRect = new Rect(
        0f,
        2f + OrderByApprovalToPCToggleRect.yMax,
        OrderByAgeToggleSize.x,
        OrderByAgeToggleSize.y);

    static readonly Vector2 OrderByRankToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect OrderByRankToggleRect = new Rect(
        0f,
        2f + OrderByAgeToggleRect.yMax,
        OrderByRankToggleSize.x,
        OrderByRankToggleSize.y);
    static readonly Vector2 OrderByContactToggleSize = new Vector2(TogglePanelSize.x / 2f, 21f);
    static readonly Rect OrderByContactToggleRect = new Rect(
        OrderByRankToggleRect.xMax,
        2f + OrderByAgeToggleRect.yMax,
        OrderByContactToggleSize.x,
        OrderByContactToggleSize.y);

    static readonly Vector2 OrderByLabelSize = new Vector2(TogglePanelSize.x, 30f);
    static readonly Rect OrderByLabelRect = new Rect(
        0f,
        2f + OrderByRankToggleRect.yMax,
        OrderByLabelSize.x,
        OrderByLabelSize.y);

    /// <summary>
    /// Height of the whole stack. The leading 30 covers the fifteen 2-unit gaps, and the rest adds
    /// one height per row, 378 in all, for 408. The sum must name exactly one size per row, so a
    /// new row needs its height added here and another 2 added to the constant.
    /// </summary>
    static readonly Vector2 ActualTogglePanelSize = new Vector2(
        TogglePanelSize.x,
        30f +
            OrderByLabelSize.y +
            OrderByRankToggleSize.y +
            OrderByAgeToggleSize.y +
            OrderByApprovalToPCToggleSize.y +
            OrderByApprovalFromPCToggleSize.y +
            FilterByLabelSize.y +
            LivingToggleSize.y +
            BiologicalSexLabelSize.y +
            MaleToggleSize.y +
            MarriedToggleSize.y +
            MarriageStatusLabelSize.y +
            HouseRankLabelSize.y +
            GreatHouseToggleSize.y +
            RulingHouseToggleSize.y +
            HouseRoleLabelSize.y +
            HeadToggleSize.y);
    /// <summary>
    /// Placed 4 to the right of the list, with y = ContentsSize.y - 408, so the far edge of the
    /// 408-tall stack lines up with ContentsSize.y.
    /// </summary>
    static readonly Rect TogglePanelRect = new Rect(
        ListSize.x + 4f,
        ContentsSize.y - ActualTogglePanelSize.y,
        TogglePanelSize.x,
        ActualTogglePanelSize.y - 0f);

    /// <summary>
    /// Pooled list row that shows one character ribbon. Awake builds the ribbon once per instance,
    /// while InitializeContactRow runs every time the list view reuses the row for another index.
    /// </summary>
    class ContactRow : PooledBehaviour
    {
        /// <summary>
        /// The ribbon is inset 2 on each side horizontally and spans y 2 to 76 of the 84-tall row.
        /// </summary>
        static readonly Rect RibbonRect = new Rect(
            2f,
            2f,
            CellSize.x-4f,
            CellSize.y-10f);

        RevisedCharacterRibbonController Ribbon;

        /// <summary>
        /// Builds the row's fixed structure. The placeholder name marks a row that has never been
        /// bound to a character.
        /// </summary>
        void Awake()
        {
            name = "Contact Row (Uninitialized)";

            // A RectTransform is added only when missing, so that SetSize and the ribbon's
            // fixed-parent placement have one to work on.
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            gameObject.SetSize(CellSize.x, CellSize.y);

            // The ribbon child is created once here and reused for every character this row shows
            // later.
            Ribbon = gameObject.CreateWithComponent<RevisedCharacterRibbonController>();
            Ribbon.gameObject.SetPositionInFixedParent(RibbonRect);
        }

        public void InitializeContactRow(GameManager gameManager, CharacterView character)
        {
            // The full ribbon setup runs on every bind, not once in Awake, so a reused row is
            // configured for name and house afresh before SetCharacter.
            Ribbon.InitializeRevisedCharacterRibbonController(gameManager);
            Ribbon.ConfigureRibbon(
                CharacterRibbonSection.Name,
                CharacterRibbonSection.House);
            Ribbon.SetCharacter(
                character);
                
            // Renames the GameObject after the bound character, so rows can be told apart in the
            // scene hierarchy.
            name = "Contact Row (" + character.GetName(true) + ")";
        }
    }

    #endregion Layout Data

    #region Events

    /// <summary>
    /// All ordering handlers share one pattern. If the user unchecks the only checked ordering
    /// toggle, it is forced back on and RefreshList is skipped, because the order has not changed.
    /// Any other change clears the other four ordering toggles and rebuilds the list.
    /// </summary>
    void OrderByRankToggle_ValueChanged(object sender, bool isOn)
    {
        if (!isOn && !OrderByContactToggle.IsChecked && !OrderByAgeToggle.IsChecked && !OrderByApprovalToPCToggle.IsChecked && !OrderByApprovalFromPCToggle.IsChecked) {
            OrderByRankToggle.IsChecked = true;
        } else {
            OrderByAgeToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;

            RefreshList();
        }
    }

    /// <summary>
    /// Contact ordering: RefreshList sorts by the integer value of ContactFromPC, highest first.
    /// </summary>
    void OrderByContactToggle_ValueChanged(object sender, bool isOn)
    {
        if (!isOn && !OrderByRankToggle.IsChecked && !OrderByAgeToggle.IsChecked && !OrderByApprovalToPCToggle.IsChecked && !OrderByApprovalFromPCToggle.IsChecked) {
            OrderByContactToggle.IsChecked = true;
        } else {
            OrderByRankToggle.IsChecked = false;
            OrderByAgeToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;

            RefreshList();
        }
    }

    /// <summary>
    /// Age is the only ascending ordering in RefreshList, so the youngest characters come first.
    /// </summary>
    void OrderByAgeToggle_ValueChanged(object sender, bool isOn)
    {
        if (!isOn && !OrderByContactToggle.IsChecked && !OrderByRankToggle.IsChecked && !OrderByApprovalToPCToggle.IsChecked && !OrderByApprovalFromPCToggle.IsChecked) {
            OrderByAgeToggle.IsChecked = true;
        } else {
            OrderByRankToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;

            RefreshList();
        }
    }

    /// <summary>
    /// The "Opinion Of You" ordering sorts by ApprovalToPC, highest first.
    /// </summary>
    void OrderByApprovalToPCToggle_ValueChanged(object sender, bool isOn)
    {
        if (!isOn && !OrderByContactToggle.IsChecked && !OrderByRankToggle.IsChecked && !OrderByAgeToggle.IsChecked && !OrderByApprovalFromPCToggle.IsChecked) {
            OrderByApprovalToPCToggle.IsChecked = true;
        } else {
            OrderByRankToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByAgeToggle.IsChecked = false;
            OrderByApprovalFromPCToggle.IsChecked = false;

            RefreshList();
        }
    }

    /// <summary>
    /// The "Opinion Of Them" ordering sorts by ApprovalFromPC, highest first.
    /// </summary>
    void OrderByApprovalFromPCToggle_ValueChanged(object sender, bool isOn)
    {
        if (!isOn && !OrderByContactToggle.IsChecked && !OrderByRankToggle.IsChecked && !OrderByAgeToggle.IsChecked && !OrderByApprovalToPCToggle.IsChecked) {
            OrderByApprovalFromPCToggle.IsChecked = true;
        } else {
            OrderByRankToggle.IsChecked = false;
            OrderByContactToggle.IsChecked = false;
            OrderByAgeToggle.IsChecked = false;
            OrderByApprovalToPCToggle.IsChecked = false;

            RefreshList();
        }
    }

    /// <summary>
    /// Two-way filter pairs: turning one on turns its partner off, and turning one off leaves both
    /// off, which removes that filter. RefreshList runs in every case, including when the toggle is
    /// switched off.
    /// </summary>
    void FilterByLivingToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByDeadToggle.IsChecked)
        {
            FilterByDeadToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Mirror of the Living handler, with Dead as the toggle being switched.
    /// </summary>
    void FilterByDeadToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByLivingToggle.IsChecked)
        {
            FilterByLivingToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Male and Female follow the same two-way pair rule as Living and Dead.
    /// </summary>
    void FilterByMaleToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByFemaleToggle.IsChecked)
        {
            FilterByFemaleToggle.IsChecked = false;
        }
        RefreshList();
    }

    void FilterByFemaleToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByMaleToggle.IsChecked)
        {
            FilterByMaleToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// Married and Unmarried follow the same two-way pair rule.
    /// </summary>
    void FilterByMarriedToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByUnmarriedToggle.IsChecked)
        {
            FilterByUnmarriedToggle.IsChecked = false;
        }
        RefreshList();
    }

    void FilterByUnmarriedToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn && FilterByMarriedToggle.IsChecked)
        {
            FilterByMarriedToggle.IsChecked = false;
        }
        RefreshList();
    }

    /// <summary>
    /// The house rank toggles form a group of four. Switching one on clears the other three;
    /// switching it off leaves the group empty, so house rank stops filtering.
    /// </summary>
    void FilterByGreatHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByLeadingHouseToggle.IsChecked)
            {
                FilterByLeadingHouseToggle.IsChecked = false;
            }
            if (FilterByRulingHouseToggle.IsChecked)
            {
                FilterByRulingHouseToggle.IsChecked = false;
            }
            if (FilterByNobleHouseToggle.IsChecked)
            {
                FilterByNobleHouseToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    /// <summary>
    /// Same group-of-four rule, with Leading as the toggle being switched on.
    /// </summary>
    void FilterByLeadingHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByGreatHouseToggle.IsChecked)
            {
                FilterByGreatHouseToggle.IsChecked = false;
            }
            if (FilterByRulingHouseToggle.IsChecked)
            {
                FilterByRulingHouseToggle.IsChecked = false;
            }
            if (FilterByNobleHouseToggle.IsChecked)
            {
                FilterByNobleHouseToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    /// <summary>
    /// Same group-of-four rule, with Ruling as the toggle being switched on.
    /// </summary>
    void FilterByRulingHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByGreatHouseToggle.IsChecked)
            {
                FilterByGreatHouseToggle.IsChecked = false;
            }
            if (FilterByLeadingHouseToggle.IsChecked)
            {
                FilterByLeadingHouseToggle.IsChecked = false;
            }
            if (FilterByNobleHouseToggle.IsChecked)
            {
                FilterByNobleHouseToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    /// <summary>
    /// Same group-of-four rule, with Noble as the toggle being switched on.
    /// </summary>
    void FilterByNobleHouseToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByGreatHouseToggle.IsChecked)
            {
                FilterByGreatHouseToggle.IsChecked = false;
            }
            if (FilterByLeadingHouseToggle.IsChecked)
            {
                FilterByLeadingHouseToggle.IsChecked = false;
            }
            if (FilterByRulingHouseToggle.IsChecked)
            {
                FilterByRulingHouseToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    /// <summary>
    /// The role toggles form a group of three with the same rule as the house rank group.
    /// </summary>
    void FilterByHeadToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByCouncilToggle.IsChecked)
            {
                FilterByCouncilToggle.IsChecked = false;
            }
            if (FilterByMemberToggle.IsChecked)
            {
                FilterByMemberToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    void FilterByCouncilToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByHeadToggle.IsChecked)
            {
                FilterByHeadToggle.IsChecked = false;
            }
            if (FilterByMemberToggle.IsChecked)
            {
                FilterByMemberToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    void FilterByMemberToggle_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            if (FilterByHeadToggle.IsChecked)
            {
                FilterByHeadToggle.IsChecked = false;
            }
            if (FilterByCouncilToggle.IsChecked)
            {
                FilterByCouncilToggle.IsChecked = false;
            }
        }
        RefreshList();
    }

    /// <summary>
    /// Rebuilds ContactList from the current toggle states. While GameManager is null it does
    /// nothing and leaves ContactList as it was. The LINQ query is lazy: the filters and the sort
    /// only run at ToList, once per refresh.
    /// </summary>
    void RefreshList()
    {
        if (GameManager != null)
        {
            // Starts from every character the galaxy view exposes as visible. Each checked filter
            // below narrows the sequence further, so the groups combine as AND conditions.
            IEnumerable<CharacterView> sortedList =
                GameManager.Game.GalaxyView.VisibleCharacters;

            // In each group the else-if chain applies at most one filter. If two toggles in a
            // group were ever both on, the earlier branch wins.
            if (FilterByLivingToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.IsAlive);
            }
            else if (FilterByDeadToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => !c.IsAlive);
            }

            if (FilterByMaleToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.Sex == Telmetra.StarDynasties.Engine.BiologicalSex.Male);
            }
            else if (FilterByFemaleToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.Sex == Telmetra.StarDynasties.Engine.BiologicalSex.Female);
            }

            if (FilterByMarriedToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.IsMarried);
            }
            else if (FilterByUnmarriedToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => !c.IsMarried);
            }

            // The house rank filters test the flags in layers. Great needs IsArchonHouse; Leading
            // needs IsLeadingHouse without IsArchonHouse; Ruling needs IsRulingHouse without
            // IsLeadingHouse; Noble takes any house that is not ruling.
            if (FilterByGreatHouseToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.House.IsArchonHouse);
            }
            else if (FilterByLeadingHouseToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.House.IsLeadingHouse && !c.House.IsArchonHouse);
            }
            else if (FilterByRulingHouseToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.House.IsRulingHouse && !c.House.IsLeadingHouse);
            }
            else if (FilterByNobleHouseToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => !c.House.IsRulingHouse);
            }

            // Head and Council each test their own flag. Member keeps only characters who are
            // neither head nor council member.
            if (FilterByHeadToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.IsHead);
            }
            else if (FilterByCouncilToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => c.IsCouncilMember);
            }
            else if (FilterByMemberToggle.IsChecked)
            {
                sortedList = sortedList.Where(c => !c.IsHead && !c.IsCouncilMember);
            }

            // Only one ordering is applied, and every one except Age sorts descending. Example:
            // with Living and Female on and Rank ordering, dead and male characters are dropped
            // first, and the remaining characters are listed from highest SocialRank down.
            if (OrderByRankToggle.IsChecked)
            {
                sortedList = sortedList.OrderByDescending(c => c.SocialRank);
            }
            else if (OrderByContactToggle.IsChecked)
            {
                // Sorts on the enum or numeric Value cast to int, highest contact first.
                sortedList = sortedList.OrderByDescending(c => (int)c.ContactFromPC.Value);
            }
            else if (OrderByAgeToggle.IsChecked)
            {
                sortedList = sortedList.OrderBy(c => c.AgeInYears);
            }
            else if (OrderByApprovalToPCToggle.IsChecked)
            {
                sortedList = sortedList.OrderByDescending(c => c.ApprovalToPC);
            }
            else if (OrderByApprovalFromPCToggle.IsChecked)
            {
                sortedList = sortedList.OrderByDescending(c => c.ApprovalFromPC);
            }

            // Materializing fixes the snapshot that UpdateCell indexes into, so later toggle
            // changes show only after another RefreshList.
            ContactList = sortedList.ToList();

            // Makes the list view query GetNumItems and UpdateCell again against the new snapshot.
            ContactsListView.ReloadData();
        }
    }

    #endregion Events

    #region Interface IListViewController

    /// <summary>
    /// cellType is ignored because every row is a ContactRow. Rows come from the shared pool and
    /// are rebound in UpdateCell.
    /// </summary>
    public ExtendedBehaviour CreateCell(string cellType)
    {
        return MainManager.GlobalObjectPool.Get<ContactRow>();
    }

    /// <summary>
    /// Returns the row to the same global pool that CreateCell takes rows from.
    /// </summary>
    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Reports the full row width and a height of 84 - 2 = 82 to the list view.
    /// </summary>
    public Vector2 GetCellSize()
    {
        return new Vector2(CellSize.x, (CellSize.y-VerticalSpacing));
    }

    /// <summary>
    /// Only one cell type exists, which matches CreateCell ignoring its argument.
    /// </summary>
    public string GetCellType(int index)
    {
        return "Default";
    }

    /// <summary>
    /// Row count of the last refresh; it relies on ContactList having been built.
    /// </summary>
    public int GetNumItems()
    {
        return ContactList.Count;
    }

    /// <summary>
    /// Binds a pooled row to the character at index, replacing whatever that row showed before.
    /// </summary>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ContactRow).InitializeContactRow(GameManager, ContactList[index]);
    }

    #endregion Interface IListViewController

    #region Monobehaviour

    /// <summary>
    /// Builds the window's fixed structure: base setup first, then the list view and the toggle
    /// panel under Content. Each toggle gets its initial IsChecked before its handler is attached,
    /// so these setup assignments cannot reach RefreshList while other toggles are still unset. No
    /// list data is loaded here; InitializeContactsPanelController does that later.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        IsDarkBackground = true;

        SetTitle("All Known Characters");
        gameObject.SetSize(Size);

        // Registering this object as the controller makes the list view call back into CreateCell,
        // GetNumItems, UpdateCell and the other interface methods.
        ContactsListView = ListViewController.Create(Content);
        ContactsListView.gameObject.SetPositionInFixedParent(ListRect);
        ContactsListView.InitializeListViewController(this);

        // Empty container for all labels and toggles, placed by TogglePanelRect.
        TogglePanel = UIFactory.CreateEmpty("Toggle Panel", Content);
        TogglePanel.SetPositionInFixedParent(TogglePanelRect);

        var OrderByLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        OrderByLabel.ContainerObject.SetPositionInFixedParent(OrderByLabelRect);
        // The section header uses TitleNormal, while the group labels below use TableHeader.
        OrderByLabel.InitializeTextRenderer(null, TextType.TitleNormal, TextAlignmentOptions.BottomLeft, LazyText.Get("ORDER BY"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);

        OrderByRankToggle = ToggleController.Create(TogglePanel);
        // Rank is the default ordering and the only toggle created checked.
        OrderByRankToggle.IsChecked = true;
        OrderByRankToggle.SetTextColor(UIFactory._TextNormalColor);
        OrderByRankToggle.gameObject.SetPositionInFixedParent(OrderByRankToggleRect);
        OrderByRankToggle.SetText(LazyText.Get("Rank"));
        OrderByRankToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(OrderByRankToggle_ValueChanged);

        OrderByContactToggle = ToggleController.Create(TogglePanel);
        OrderByContactToggle.IsChecked = false;
        OrderByContactToggle.SetTextColor(UIFactory._TextNormalColor);
        OrderByContactToggle.gameObject.SetPositionInFixedParent(OrderByContactToggleRect);
        OrderByContactToggle.SetText(LazyText.Get("Contact"));
        OrderByContactToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(OrderByContactToggle_ValueChanged);

        OrderByAgeToggle = ToggleController.Create(TogglePanel);
        OrderByAgeToggle.IsChecked = false;
        OrderByAgeToggle.SetTextColor(UIFactory._TextNormalColor);
        OrderByAgeToggle.gameObject.SetPositionInFixedParent(OrderByAgeToggleRect);
        OrderByAgeToggle.SetText(LazyText.Get("Age"));
        OrderByAgeToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(OrderByAgeToggle_ValueChanged);

        OrderByApprovalToPCToggle = ToggleController.Create(TogglePanel);
        OrderByApprovalToPCToggle.IsChecked = false;
        OrderByApprovalToPCToggle.SetTextColor(UIFactory._TextNormalColor);
        OrderByApprovalToPCToggle.gameObject.SetPositionInFixedParent(OrderByApprovalToPCToggleRect);
        OrderByApprovalToPCToggle.SetText(LazyText.Get("Opinion Of You"));
        OrderByApprovalToPCToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(OrderByApprovalToPCToggle_ValueChanged);

        OrderByApprovalFromPCToggle = ToggleController.Create(TogglePanel);
        OrderByApprovalFromPCToggle.IsChecked = false;
        OrderByApprovalFromPCToggle.SetTextColor(UIFactory._TextNormalColor);
        OrderByApprovalFromPCToggle.gameObject.SetPositionInFixedParent(OrderByApprovalFromPCToggleRect);
        OrderByApprovalFromPCToggle.SetText(LazyText.Get("Opinion Of Them"));
        OrderByApprovalFromPCToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(OrderByApprovalFromPCToggle_ValueChanged);

        // Second section header, styled like ORDER BY.
        var FilterByLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        FilterByLabel.ContainerObject.SetPositionInFixedParent(FilterByLabelRect);
        FilterByLabel.InitializeTextRenderer(null, TextType.TitleNormal, TextAlignmentOptions.BottomLeft, LazyText.Get("FILTER BY"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);

        FilterByLivingToggle = ToggleController.Create(TogglePanel);
        FilterByLivingToggle.IsChecked = false;
        FilterByLivingToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByLivingToggle.gameObject.SetPositionInFixedParent(LivingToggleRect);
        FilterByLivingToggle.SetText(LazyText.Get("Living"));
        FilterByLivingToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByLivingToggle_ValueChanged);

        FilterByDeadToggle = ToggleController.Create(TogglePanel);
        FilterByDeadToggle.IsChecked = false;
        FilterByDeadToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByDeadToggle.gameObject.SetPositionInFixedParent(DeadToggleRect);
        FilterByDeadToggle.SetText(LazyText.Get("Dead"));
        FilterByDeadToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByDeadToggle_ValueChanged);

        var BiologicalSexLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        BiologicalSexLabel.ContainerObject.SetPositionInFixedParent(BiologicalSexLabelRect);
        BiologicalSexLabel.InitializeTextRenderer(null, TextType.TableHeader, TextAlignmentOptions.BottomLeft, LazyText.Get("BIOLOGICAL SEX"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);

        FilterByMaleToggle = ToggleController.Create(TogglePanel);
        FilterByMaleToggle.IsChecked = false;
        FilterByMaleToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByMaleToggle.gameObject.SetPositionInFixedParent(MaleToggleRect);
        FilterByMaleToggle.SetText(LazyText.Get("Male"));
        FilterByMaleToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByMaleToggle_ValueChanged);

        FilterByFemaleToggle = ToggleController.Create(TogglePanel);
        FilterByFemaleToggle.IsChecked = false;
        FilterByFemaleToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByFemaleToggle.gameObject.SetPositionInFixedParent(FemaleToggleRect);
        FilterByFemaleToggle.SetText(LazyText.Get("Female"));
        FilterByFemaleToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByFemaleToggle_ValueChanged);

        var MarriageStatusLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        MarriageStatusLabel.ContainerObject.SetPositionInFixedParent(MarriageStatusLabelRect);
        MarriageStatusLabel.InitializeTextRenderer(null, TextType.TableHeader, TextAlignmentOptions.BottomLeft, LazyText.Get("MARRIAGE STATUS"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);

        FilterByMarriedToggle = ToggleController.Create(TogglePanel);
        FilterByMarriedToggle.IsChecked = false;
        FilterByMarriedToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByMarriedToggle.gameObject.SetPositionInFixedParent(MarriedToggleRect);
        FilterByMarriedToggle.SetText(LazyText.Get("Married"));
        FilterByMarriedToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByMarriedToggle_ValueChanged);

        FilterByUnmarriedToggle = ToggleController.Create(TogglePanel);
        FilterByUnmarriedToggle.IsChecked = false;
        FilterByUnmarriedToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByUnmarriedToggle.gameObject.SetPositionInFixedParent(UnmarriedToggleRect);
        FilterByUnmarriedToggle.SetText(LazyText.Get("Unmarried"));
        FilterByUnmarriedToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByUnmarriedToggle_ValueChanged);

        var HouseRankLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        HouseRankLabel.ContainerObject.SetPositionInFixedParent(HouseRankLabelRect);
        HouseRankLabel.InitializeTextRenderer(null, TextType.TableHeader, TextAlignmentOptions.BottomLeft, LazyText.Get("RANK OF HOUSE"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);

        FilterByGreatHouseToggle = ToggleController.Create(TogglePanel);
        FilterByGreatHouseToggle.IsChecked = false;
        FilterByGreatHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByGreatHouseToggle.gameObject.SetPositionInFixedParent(GreatHouseToggleRect);
        FilterByGreatHouseToggle.SetText(LazyText.Get("Great"));
        FilterByGreatHouseToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByGreatHouseToggle_ValueChanged);

        FilterByLeadingHouseToggle = ToggleController.Create(TogglePanel);
        FilterByLeadingHouseToggle.IsChecked = false;
        FilterByLeadingHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByLeadingHouseToggle.gameObject.SetPositionInFixedParent(LeadingHouseToggleRect);
        FilterByLeadingHouseToggle.SetText(LazyText.Get("Leading"));
        FilterByLeadingHouseToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByLeadingHouseToggle_ValueChanged);

        FilterByRulingHouseToggle = ToggleController.Create(TogglePanel);
        FilterByRulingHouseToggle.IsChecked = false;
        FilterByRulingHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByRulingHouseToggle.gameObject.SetPositionInFixedParent(RulingHouseToggleRect);
        FilterByRulingHouseToggle.SetText(LazyText.Get("Ruling"));
        FilterByRulingHouseToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByRulingHouseToggle_ValueChanged);

        FilterByNobleHouseToggle = ToggleController.Create(TogglePanel);
        FilterByNobleHouseToggle.IsChecked = false;
        FilterByNobleHouseToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByNobleHouseToggle.gameObject.SetPositionInFixedParent(NobleHouseToggleRect);
        FilterByNobleHouseToggle.SetText(LazyText.Get("Noble"));
        FilterByNobleHouseToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByNobleHouseToggle_ValueChanged);

        var HouseRoleLabel = TextRenderer.CreateWithinContainer(TogglePanel);
        HouseRoleLabel.ContainerObject.SetPositionInFixedParent(HouseRoleLabelRect);
        HouseRoleLabel.InitializeTextRenderer(null, TextType.TableHeader, TextAlignmentOptions.BottomLeft, LazyText.Get("ROLE IN HOUSE"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);

        FilterByHeadToggle = ToggleController.Create(TogglePanel);
        FilterByHeadToggle.IsChecked = false;
        FilterByHeadToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByHeadToggle.gameObject.SetPositionInFixedParent(HeadToggleRect);
        FilterByHeadToggle.SetText(LazyText.Get("Head"));
        FilterByHeadToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByHeadToggle_ValueChanged);

        FilterByCouncilToggle = ToggleController.Create(TogglePanel);
        FilterByCouncilToggle.IsChecked = false;
        FilterByCouncilToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByCouncilToggle.gameObject.SetPositionInFixedParent(CouncilToggleRect);
        FilterByCouncilToggle.SetText(LazyText.Get("Council"));
        FilterByCouncilToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByCouncilToggle_ValueChanged);

        FilterByMemberToggle = ToggleController.Create(TogglePanel);
        FilterByMemberToggle.IsChecked = false;
        FilterByMemberToggle.SetTextColor(UIFactory._TextNormalColor);
        FilterByMemberToggle.gameObject.SetPositionInFixedParent(MemberToggleRect);
        FilterByMemberToggle.SetText(LazyText.Get("Member"));
        FilterByMemberToggle.ValueChanged += new ToggleController.ValueChangedEventHandler(FilterByMemberToggle_ValueChanged);
    }

    #endregion Monobehaviour

    #region Public Methods

    /// <summary>
    /// Sets up the window with gameManager and builds the first list. It must run after Awake,
    /// because RefreshList reads the toggles and the list view that Awake creates.
    /// </summary>
    public void InitializeContactsPanelController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(
            gameManager,
            null,
            WindowBackgroundController.ShadowType.Normal,
            WindowBackgroundController.SigilType.Normal,
            true,
            WindowController.HeaderType.Window,
            true,
            false);

        name = "Contacts Panel";

        // Runs after window setup so the GameManager null check in RefreshList can pass and the
        // list gets its first contents.
        RefreshList();
    }

    /// <summary>
    /// Rebuilds the list on each content update, so characters that became visible or changed are
    /// shown under the current filters and order.
    /// </summary>
    public override void UpdateContents()
    {
        base.UpdateContents();
        RefreshList();
    }
    #endregion Public Methods
}

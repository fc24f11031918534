/*
 * Shows a titled list of combat tactics and reports which one the player clicks. Awake builds the
 * half-transparent backdrop, the title and the list view once.
 * InitializeChooseTacticPanelController prepares the list and labels it for the attacking or
 * defending side. Set fills the rows and decides which ones are clickable, and each resize lays
 * out the list with a fixed-height title strip placed where the list ends. Row clicks come back as
 * indices into TacticList, so rows are built in that list's order, and TacticSelected is raised
 * only while selection is enabled.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ChooseTacticPanelController : ExtendedBehaviour
{
    private const float TitleHeight = 40f;

    private static readonly Vector2 Margin = new Vector2(20f, 0f);

    private Vector2 Size;

    private TextRenderer SelectTacticTitle;

    private TextButtonListViewController TacticListView;

    private bool IsSelectionEnabled;

    private List<Tactic> TacticList = new List<Tactic>();

    private static LazyText Title = LazyText.Get("Select Tactic");

    public event Action<Tactic> TacticSelected;

    private void Awake()
    {
        base.name = "Choose Tactic Panel";
        UnityEngine.UI.Image background = base.gameObject.AddComponent<UnityEngine.UI.Image>();
        background.color = new Color(0f, 0f, 0f, 0.5f);
        this.SelectTacticTitle = TextRenderer.CreateWithinContainer(base.gameObject);
        this.SelectTacticTitle.InitializeTextRenderer(null, TextType.Special, TextAlignmentOptions.Center);
        this.TacticListView = UIFactory.CreateWithComponent<TextButtonListViewController>(base.gameObject);
        // Subscribed once here, so Set can be called any number of times without adding handlers.
        this.TacticListView.RowClicked += TacticListView_RowClicked;
    }

    public void InitializeChooseTacticPanelController(bool isAttacker)
    {
        this.TacticListView.InitializeTextButtonListViewController(96f);
        ((TMP_Text)this.SelectTacticTitle).SetText(isAttacker ? "Attacker Tactics" : "Defender Tactics");
    }

    private void OnRectTransformDimensionsChange()
    {
        this.Size = RectTransformUtility.PixelAdjustRect(base.gameObject.GetComponent<RectTransform>(), base.gameObject.GetComponentInParent<Canvas>()).size;
        // The list takes the full height minus the 40-unit title and twice the vertical margin (0
        // here), inset 20 on the left; a 300 by 400 panel gives (20, 0, 280, 360).
        Rect position = new Rect(ChooseTacticPanelController.Margin.x, ChooseTacticPanelController.Margin.y, this.Size.x - ChooseTacticPanelController.Margin.x, this.Size.y - TitleHeight - ChooseTacticPanelController.Margin.y * 2f);
        UIFactory.SetPositionInFixedParent(((Component)this.TacticListView).gameObject, position);
        // The title starts at the list's far edge, so a 300 by 400 panel puts it at (20, 360, 280,
        // 40).
        Rect titlePosition = new Rect(ChooseTacticPanelController.Margin.x, position.yMax, this.Size.x - ChooseTacticPanelController.Margin.x, TitleHeight);
        UIFactory.SetPositionInFixedParent(this.SelectTacticTitle.ContainerObject, titlePosition);
    }

    private void TacticListView_RowClicked(int tacticIndex)
    {
        // A click is ignored unless selection is enabled and something is subscribed.
        if (this.IsSelectionEnabled && this.TacticSelected != null)
        {
            // tacticIndex is the row position, which matches TacticList because Set builds the
            // rows in that order.
            this.TacticSelected(this.TacticList[tacticIndex]);
        }
    }

    public void Set(IList<Tactic> tacticList, bool isSelectionEnabled = false, bool disableRetreat = false)
    {
        this.IsSelectionEnabled = isSelectionEnabled;
        // Cleared first so tactics from an earlier Set never remain behind the new rows.
        this.TacticList.Clear();
        this.TacticList.AddFromList(tacticList);
        using (PooledList<TextButtonListViewController.TextButtonListItemData> pooledList = PooledList<TextButtonListViewController.TextButtonListItemData>.Get(this.TacticList.Count))
        {
            for (int i = 0; i < this.TacticList.Count; i++)
            {
                // Row text is the tactic's title wrapped in <v> tags, followed by its effect list.
                LazyText description = LazyText.Get("<v>", this.TacticList[i].GetTitle(), "</v>");
                this.TacticList[i].AppendEffectList(description);
                TextButtonListViewController.TextButtonListItemData item = TextButtonListViewController.TextButtonListItemData.Get(description);
                // A row is clickable only while selection is on; with disableRetreat, the tactic
                // named Combat.Tactic.Retreat is blocked as well.
                item.IsButtonEnabled = this.IsSelectionEnabled && (!disableRetreat || this.TacticList[i].Name != "Combat.Tactic.Retreat");
                item.DisabledColor = new Color(0f, 0f, 0f, 0f);
                item.HighlightType = (item.IsButtonEnabled ? StyledButtonControllerBase.HighlightTypes.TopAndBottom : StyledButtonControllerBase.HighlightTypes.Off);
                // Disabled rows get no highlight and a faint background-coloured film at 0.125
                // alpha; enabled rows get a fully transparent film.
                item.FilmColor = (item.IsButtonEnabled ? new Color(0f, 0f, 0f, 0f) : ColorLibrary.Background.ToColor().SetAlpha(0.125f));
                pooledList.Add(item);
            }
            // The pooled list goes back to its pool when the using block ends, after the list view
            // has been given the rows.
            this.TacticListView.Set(pooledList);
        }
    }
}

/*
 * Builds a vertical list with an "Areas" header and one button per sub-panel factory that applies
 * to the current entity view. The controller is the list view's data source. UpdateContents
 * filters the UIManager's ordered factory list by IsValid(EntityView), then reloads the list view.
 * The list then asks for the count, size and cells, and rows come from and return to the global
 * object pool. Clicking a row toggles the matching sub-panel through EntityViewManager.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class EntitySubPanelListController : ExtendedBehaviour, IListViewController
{
    private GameManager GameManager;
    /// <summary>
    /// Stays null until UpdateContents runs, so GetNumItems and UpdateCell depend on it having been
    /// called.
    /// </summary>
    private List<EntitySubPanelFactory> SubPanelFactoryList;

    private EntityPanel EntityPanel;
    private EntityView EntityView;

    private TextRenderer Header;
    private ListViewController SubPanelButtonListView;

    public EntitySubPanelListController()
    {

    }

    private void Awake()
    {
        var verticalLayout = gameObject.AddComponent<VerticalLayoutGroup>();
        verticalLayout.spacing = 2;

        Header = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
        // The header's preferred height is the default font's minimum pixel height, and its
        // flexible sizes are zero so it never grows.
        Header.gameObject.AddComponent<LayoutElement>().SetConcise(
            minHeight: 0.0f,
            minWidth: 0.0f,
            preferredWidth: 0.0f,
            preferredHeight: TextRenderer.FontConfigMap[TextType.DefaultText].MinimumPixelHeight,
            flexibleWidth: 0.0f,
            flexibleHeight: 0.0f);

        Header.InitializeTextRenderer(null, TextType.DefaultText, TMPro.TextAlignmentOptions.Center, LazyText.Get("Areas"), TextLinkMode.Inactive);

        SubPanelButtonListView = ListViewController.Create(gameObject);
        // A flexible height of 1000 against the header's 0 gives the list all the remaining
        // vertical space.
        SubPanelButtonListView.gameObject.AddComponent<LayoutElement>().SetConcise(
            minHeight: 0.0f,
            minWidth: 0.0f,
            preferredWidth: 0.0f,
            preferredHeight: 0.0f,
            flexibleWidth: 0.0f,
            flexibleHeight: 1000.0f);
    }

    public void InitializeEntitySubPanelListController(GameManager gameManager, EntityPanel entityPanel, EntityView entityView = null)
    {
        GameManager = gameManager;
        EntityPanel = entityPanel;
        EntityView = entityView;

        // The list view gets its data source here, not in Awake, because the data depends on
        // fields set just above.
        SubPanelButtonListView.InitializeListViewController(this);
        SubPanelButtonListView.gameObject.SetCustomStretch(0.0f, 0.0f, 1.0f, 1.0f);
    }

    public void SetEntityView(EntityView entityView)
    {
        EntityView = entityView;
    }

    public void UpdateContents()
    {
        // Filtering happens before ReloadData, because the reload reads the count and items from
        // this list.
        SubPanelFactoryList = GameManager.Game.UIManager.OrderedSubPanelFactoryList.Where(f => f.IsValid(EntityView)).ToList();
        
        SubPanelButtonListView.ReloadData();
    }

    public int GetNumItems()
    {
        return SubPanelFactoryList.Count;
    }

    public Vector2 GetCellSize()
    {
        // Reports 95 × 22, which is the row's 24-pixel height minus 2.
        return new Vector2(PanelButtonRow.CellSize.x, PanelButtonRow.CellSize.y - 2.0f);
    }

    public string GetCellType(int index)
    {
        return "Default";
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // Rows are shared through the global pool rather than instantiated per list.
        return MainManager.GlobalObjectPool.Get<PanelButtonRow>();
    }

    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as PanelButtonRow).InitializePanelButtonRow(GameManager, EntityView, EntityPanel, SubPanelFactoryList[index]);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    private class PanelButtonRow : PooledBehaviour
    {
        internal static readonly Vector2 CellSize = new Vector2(95.0f, 24.0f);
        /// <summary>
        /// Insets the button by 2 on the left and top. It is 93 wide, flush with the right edge,
        /// and 20 tall, which leaves 2 pixels top and bottom.
        /// </summary>
        private static readonly Rect ButtonRect = new Rect(x: 2.0f, y: 2.0f, width: CellSize.x - 2.0f, height: CellSize.y - 4.0f);

        private GameManager GameManager;
        private EntityView EntityView;
        private EntityPanel EntityPanel;
        private EntitySubPanelFactory SubPanelFactory;
        private ButtonController Button;

        public PanelButtonRow()
        {

        }

        private void Awake()
        {
            name = "Panel Button List Item (Uninitialized)";

            // Ensures a RectTransform exists so SetSize and the button placement have one to work
            // on.
            if (gameObject.GetComponent<RectTransform>() is null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            gameObject.SetSize(CellSize.x, CellSize.y);

            Button = UIFactory.CreateEmpty(gameObject).AddComponent<ButtonController>();
            Button.gameObject.SetPositionInFixedParent(ButtonRect);
            // Subscribed once in Awake, so reusing the row from the pool does not stack handlers.
            Button.Clicked += Button_Clicked;
        }

        public void InitializePanelButtonRow(GameManager gameManager, EntityView entityView, EntityPanel entityPanel, EntitySubPanelFactory subPanelFactory)
        {
            GameManager = gameManager;
            EntityView = entityView;
            EntityPanel = entityPanel;
            SubPanelFactory = subPanelFactory;
            Button.SetText(SubPanelFactory.ButtonName);

            // Renames the object for the scene hierarchy each time it is rebound.
            name = "Panel Button List Item (" + SubPanelFactory.ButtonName + ")";
        }

        private void Button_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            GameManager.EntityViewManager.ToggleSubPanel(EntityView, EntityPanel, SubPanelFactory);
        }
    }
}

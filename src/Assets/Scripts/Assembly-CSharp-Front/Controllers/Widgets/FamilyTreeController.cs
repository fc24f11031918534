/*
 * Displays a character's family tree as UI cards joined by lines. Set records the requested
 * character and asks the builder for a tree in the background, then either destroys the current
 * graph or dims it with a translucent overlay. Update polls the builder every frame. Once a
 * finished graph for the requested character appears, Update clears the request, calls Show and
 * raises FamilyTreeLoaded. Show rebuilds the container, draws edges and then cards, and uses the
 * Map helpers to turn grid coordinates into pixel rectangles offset by MaxY.
 */
using System;
using Telmetra.StarDynasties.Engine.Views;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.FrontEnd.FamilyTree;

class FamilyTreeController : ExtendedBehaviour
{
    private GameManager GameManager;
    private TooltipController TooltipController;
    /// <summary>
    /// Card height is fixed at 96 and width follows the card's aspect ratio; ChildSpacing.y is
    /// zero, so rows touch vertically.
    /// </summary>
    private static readonly Vector2 CardSize = new Vector2(96f * RevisedCharacterCardController.AspectRatio, 96f);
    private static readonly Vector2 ChildSpacing = new Vector2(12f, 0f);
    /// <summary>
    /// Null means no pending request; Update does nothing until Set assigns it.
    /// </summary>
    private CharacterView RequestedCharacter = null;
    private Telmetra.StarDynasties.FrontEnd.FamilyTree.FamilyTreeBuilder FamilyTreeBuilder;
    private static LazyText MissingConnectionsText = LazyText.Get("This character has relationships that are not shown in this tree. Click to focus on them.");
    private GameObject GraphContainer;
    /// <summary>
    /// Highest row index of the shown graph; every mapping helper places row y at (MaxY - y) steps,
    /// so Show must set this before any mapping.
    /// </summary>
    private float MaxY;

    public Vector2 Size { get; private set; }

    public event Action<CharacterView> FamilyTreeLoaded;

    /// <summary>
    /// Safe to call repeatedly: the tooltip component and builder are created only once. Must run
    /// before Set, which uses both GameManager and FamilyTreeBuilder.
    /// </summary>
    public void Initialize(GameManager gameManager)
    {
        this.GameManager = gameManager;

        if (TooltipController == null)
        {
            TooltipController = this.gameObject.AddComponent<TooltipController>();
            TooltipController.InitializeTooltipController(this.GameManager);
        }

        if (FamilyTreeBuilder == null)
            FamilyTreeBuilder = new FamilyTreeBuilder();
    }

    void Update()
    {
        if (RequestedCharacter != null)
        {
            var graph = FamilyTreeBuilder.AsyncFamilyTree;
            if (graph != null)
            {
                UnityEngine.Debug.Log("Prepared graph found");
                // A graph for a different character, such as one from an earlier request, is
                // ignored and polling continues.
                if (graph.CentralCharacter == RequestedCharacter)
                {
                    UnityEngine.Debug.Log("Of the right character!");
                    // Cleared before Show so the same graph is not rebuilt on every following
                    // frame.
                    RequestedCharacter = null;
                    Show(graph);
                    if (FamilyTreeLoaded != null)
                        FamilyTreeLoaded(graph.CentralCharacter);
                }
                else
                {
                    UnityEngine.Debug.Log("But it's of the wrong character (" + graph.CentralCharacter + ")");
                }
            }
        }
    }

    public void Set(CharacterView character, bool resetView)
    {
        RequestedCharacter = character;
        FamilyTreeBuilder.PrepareFamilyTreeAsync(character, GameManager.FamilyTreeDepth);
        // With resetView the old tree vanishes at once; otherwise the overlay stays on top until
        // Show destroys the container together with it.
        if (resetView) UnityEngine.Object.Destroy(GraphContainer);
        else if (GraphContainer != null)
        {
            var loadIcon = UIFactory.CreateWithComponent<Image>(GraphContainer);
            loadIcon.color = new Color(0f, 0f, 0f, 0.5f);
            UIFactory.SetCustomStretch(loadIcon.gameObject, 0f, 0f, 1f, 1f);
        }
    }

    private void Show(Graph graph)
    {
        if (GraphContainer != null)
            UnityEngine.Object.Destroy(GraphContainer);


        GraphContainer = UIFactory.CreateEmpty("Graph", this.gameObject);
        UIFactory.SetCustomStretch(GraphContainer, 0f, 0f, 1f, 1f);

        UnityEngine.Debug.Log("MaxX = " + graph.MaxX + ", MaxY = " + graph.MaxY);
        this.MaxY = graph.MaxY;
        // Columns are spaced by card width plus 12, minus one trailing gap: with MaxX = 2 the
        // width is 3 * (w + 12) - 12 = 3w + 24, and with MaxY = 2 the height is 3 * 96 = 288.
        Size = new Vector2((graph.MaxX + 1) * (CardSize.x + ChildSpacing.x) - ChildSpacing.x, (graph.MaxY + 1) * (CardSize.y + ChildSpacing.y) - ChildSpacing.y);

        for (int edge = 0; edge < graph.EdgeList.Count; edge++)
        {
            var geometricEdge = graph.EdgeList[edge];

            var start = MapStartEdge(geometricEdge.X1, geometricEdge.Y1, geometricEdge.EdgeType);
            var end = MapEndEdge(geometricEdge.X2, geometricEdge.Y2, geometricEdge.EdgeType);
            // L and DtL edges use two 2-pixel strips: a vertical one at start.x spanning the
            // vertical gap and a horizontal one at end.y. Other types use three strips: a vertical
            // strip at start.x covering half the gap, a horizontal strip at the midpoint height,
            // and a vertical strip at end.x.
            if (geometricEdge.EdgeType == Graph.EdgeType.L || geometricEdge.EdgeType == Graph.EdgeType.DtL)
            {
                var edgeVert = UIFactory.CreateWithComponent<Image>(GraphContainer).SetConcise(ColorLibrary.UIHighlighted.ToColor());
                UIFactory.SetPositionInFixedParent(edgeVert.gameObject, new Rect(start.x, end.y, 2, Math.Abs(end.y - start.y)));

                var edgeHori = UIFactory.CreateWithComponent<Image>(GraphContainer).SetConcise(ColorLibrary.UIHighlighted.ToColor());
                UIFactory.SetPositionInFixedParent(edgeHori.gameObject, new Rect(Math.Min(start.x, end.x), end.y, Math.Abs(end.x - start.x), 2));
            }
            else
            {
                var edge1 = UIFactory.CreateWithComponent<Image>(GraphContainer).SetConcise(ColorLibrary.UIHighlighted.ToColor());
                UIFactory.SetPositionInFixedParent(edge1.gameObject, new Rect(start.x, (end.y + start.y) / 2f, 2, (start.y - end.y) / 2f));
                
                var edge2 = UIFactory.CreateWithComponent<Image>(GraphContainer).SetConcise(ColorLibrary.UIHighlighted.ToColor());
                UIFactory.SetPositionInFixedParent(edge2.gameObject, new Rect(Math.Min(start.x, end.x), (end.y + start.y) / 2f, Math.Abs(end.x - start.x), 2));

                var edge3 = UIFactory.CreateWithComponent<Image>(GraphContainer).SetConcise(ColorLibrary.UIHighlighted.ToColor());
                UIFactory.SetPositionInFixedParent(edge3.gameObject, new Rect(end.x, end.y, 2, (start.y - end.y) / 2f));
            }
        }

        //Place Nodes
        for (int card = 0; card < graph.CardList.Count; card++)
        {
            var geometricCard = graph.CardList[card];

            var cardController = UIFactory.CreateWithComponent<RevisedCharacterCardController>(GraphContainer);
            Rect rect = MapCard(geometricCard.X, geometricCard.Y);
            UIFactory.SetPositionInFixedParent(cardController.gameObject, rect);
            cardController.InitializeRevisedCharacterCardController(GameManager, true, true, true, true);
            cardController.Set(geometricCard.Character, null, null);

            // The focus button is skipped on the central card. geometricCard is declared inside
            // the loop, so each click handler refocuses the tree on its own card's character
            // without resetting the view.
            if (geometricCard.Character != graph.CentralCharacter && geometricCard.HasMissingConnections)
            {
                var button = UIFactory.CreateWithComponent<IconStyledButtonController>(GraphContainer);
                UIFactory.SetPositionInFixedParent(button.gameObject, new Rect(rect.x + CardSize.x - 16, rect.y - 18, 16, 16));
                button.Icon.sprite = MainManager.ResourceManager.GetImage("icon_investigator");
                button.Clicked += (s, e) =>
                {
                    TooltipController.Hide();
                    GameManager.MapLevelContainer.ShowFamilyTree(geometricCard.Character, false);
                };
                TooltipController.SetTooltipText(button.gameObject, MissingConnectionsText);
            }
        }

        //Adjust Size
        UIFactory.SetSize(this.gameObject, Size);
    }

    /// <summary>
    /// x is always the card's horizontal centre. Dt edge types start at mid-height (offset 48); the
    /// rest start at offset 0 on even rows and 48 on odd rows.
    /// </summary>
    private Vector2 MapStartEdge(float x, float y, Graph.EdgeType edgeType)
    {
        if (edgeType == Graph.EdgeType.DtC || edgeType == Graph.EdgeType.DtD || edgeType == Graph.EdgeType.DtL)
            return new Vector2(x * (CardSize.x + ChildSpacing.x) + CardSize.x / 2, (MaxY - y) * (CardSize.y + ChildSpacing.y) + CardSize.y / 2);
        else return new Vector2(x * (CardSize.x + ChildSpacing.x) + CardSize.x / 2, (MaxY - y) * (CardSize.y + ChildSpacing.y) + (y % 2 == 0 ? 0 : CardSize.y / 2));
    }

    /// <summary>
    /// L and DtL end at offset 96 on even rows and 72 (0.75 × 96) on odd rows; CtD and DtD end at
    /// 48 on either parity; other types end at 96 on even rows and 48 on odd rows.
    /// </summary>
    private Vector2 MapEndEdge(float x, float y, Graph.EdgeType edgeType)
    {
        if (edgeType == Graph.EdgeType.L || edgeType == Graph.EdgeType.DtL)
            return new Vector2(x * (CardSize.x + ChildSpacing.x) + CardSize.x / 2, (MaxY - y) * (CardSize.y + ChildSpacing.y) + (y % 2 == 0 ? CardSize.y : CardSize.y * 0.75f));
        else if (edgeType == Graph.EdgeType.CtD || edgeType == Graph.EdgeType.DtD)
            return new Vector2(x * (CardSize.x + ChildSpacing.x) + CardSize.x / 2, (MaxY - y) * (CardSize.y + ChildSpacing.y) + (y % 2 == 0 ? CardSize.y / 2 : CardSize.y / 2));
        else return new Vector2(x * (CardSize.x + ChildSpacing.x) + CardSize.x / 2, (MaxY - y) * (CardSize.y + ChildSpacing.y) + (y % 2 == 0 ? CardSize.y : CardSize.y / 2));
    }

    /// <summary>
    /// Example: with MaxY = 2, MapCard(1, 0) gives x = w + 12, y = 2 * 96 = 192, size w × 96.
    /// </summary>
    private Rect MapCard(float x, float y)
    {
        return new Rect(x * (CardSize.x + ChildSpacing.x), (MaxY - y) * (CardSize.y + ChildSpacing.y), CardSize.x, CardSize.y);
    }
}

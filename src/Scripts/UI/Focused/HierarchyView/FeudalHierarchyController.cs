/*
 * Builds and lays out a tree of character cards for a house and, recursively, the houses subject
 * to it. Set discards any previous tree, builds a new root VisualNode, fills it with Initialize,
 * then calls Position to size and place it. Initialize must come first, because Position reads the
 * child and connector lists that Initialize fills. Size reports the root node's size so the owning
 * container can centre the tree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class FeudalHierarchyController : ExtendedBehaviour
{
    /// <summary>
    /// Zero until Set has built a root node.
    /// </summary>
    public Vector2 Size => RootNode == null ? Vector2.zero : RootNode.NodeSize;

    private static readonly Vector2 CardSize = new Vector2(96 * RevisedCharacterCardController.AspectRatio, 96);
    private static readonly Vector2 ChildSpacing = new Vector2(12, 32);

    private VisualNode RootNode;
    private GameManager GameManager;

    public void Initialize(GameManager gameManager)
    {
        GameManager = gameManager;
    }

    /// <summary>
    /// Initialize builds the whole subtree before Position runs, because sizes come from the
    /// children up. The controller is then resized to match the root, so Size and this object's
    /// rect agree.
    /// </summary>
    public void Set(HouseView house)
    {
        // Destroy old root node, if there is one
        if (RootNode != null) Destroy(RootNode.gameObject);
        RootNode = UIFactory.CreateWithComponent<VisualNode>(gameObject);
        RootNode.Initialize(GameManager, house);
        RootNode.Position();
        UIFactory.SetPositionFromBottomLeft(RootNode.gameObject, 0, 0);
        UIFactory.SetSize(gameObject, RootNode.NodeSize);
    }

    /// <summary>
    /// One card plus its subject subtrees. A node with children also owns connector images: index 0
    /// hangs below the card, index 1 is the horizontal bar, and index 2 onward is one stub per
    /// child, in ChildList order.
    /// </summary>
    private class VisualNode : ExtendedBehaviour
    {
        public Vector2 NodeSize { get; private set; }

        private RevisedCharacterCardController Card;
        private List<VisualNode> ChildList = new List<VisualNode>();
        private List<Image> ConnectorList = new List<Image>();

        /// <summary>
        /// Runs when the component is added, so Card already exists by the time Initialize uses it.
        /// </summary>
        private void Awake()
        {
            name = "Node";
            gameObject.AddComponent<RectTransform>();

            Card = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
        }

        /// <summary>
        /// Sizes children depth-first, then places them. With two leaf children, each card width W,
        /// the node is 2W+12 wide and 96+32+96=224 high.
        /// </summary>
        public void Position()
        {
            // Size
            if (ChildList.Count == 0)
            {
                NodeSize = CardSize;
            }
            else
            {
                var w = 0f;
                var h = 0f;

                for (var i = 0; i < ChildList.Count; ++i)
                {
                    ChildList[i].Position();
                    w += ChildList[i].NodeSize.x;
                    if (i > 0) w += ChildSpacing.x;
                    h = Math.Max(h, ChildList[i].NodeSize.y);
                }

                // The width is at least one card wide so that a narrow subtree still fits its own
                // card.
                NodeSize = new Vector2(Math.Max(w, CardSize.x), CardSize.y + ChildSpacing.y + h);
            }

            UIFactory.SetSize(gameObject, NodeSize);

            // Card
            UIFactory.SetPositionInFixedParent(Card.gameObject, new Rect(NodeSize.x / 2 - CardSize.x / 2, NodeSize.y - CardSize.y, CardSize.x, CardSize.y));

            if (ChildList.Count > 0)
            {
                // Children
                var x = 0f;
                // The top edge of the children row, one vertical gap below the card.
                var y = NodeSize.y - CardSize.y - ChildSpacing.y;

                for (var i = 0; i < ChildList.Count; ++i)
                {
                    UIFactory.SetPositionInFixedParent(ChildList[i].gameObject, new Rect(x, y - ChildList[i].NodeSize.y, ChildList[i].NodeSize.x, ChildList[i].NodeSize.y));
                    // A 2-pixel stub rising half the gap from the child's centre; the connector
                    // index is offset by 2 past the root connector and the bar.
                    UIFactory.SetPositionInFixedParent(ConnectorList[i + 2].gameObject, new Rect(x + ChildList[i].NodeSize.x / 2 - 1, y, 2, ChildSpacing.y / 2));
                    x += ChildSpacing.x + ChildList[i].NodeSize.x;
                }

                // Root connector
                UIFactory.SetPositionInFixedParent(ConnectorList[0].gameObject, new Rect(NodeSize.x / 2 - 1, NodeSize.y - CardSize.y - ChildSpacing.y / 2, 2, ChildSpacing.y / 2));

                // Child connector
                UIFactory.SetPositionInFixedParent(ConnectorList[1].gameObject, new Rect(
                    ChildList[0].NodeSize.x / 2,
                    NodeSize.y - CardSize.y - ChildSpacing.y / 2 - 1,
                    x - ChildSpacing.x - ChildList[ChildList.Count - 1].NodeSize.x / 2 - ChildList[0].NodeSize.x / 2,
                    2));
            }
        }

        public void Initialize(GameManager gameManager, HouseView house)
        {
            // Card
            Card.InitializeRevisedCharacterCardController(gameManager, true, true, true, true, false);
            Card.Set(house.CurrentHead);

            // Children
            var subjectList = new List<HouseView>();
            // The list is reversed before filtering, which reverses the left-to-right order of
            // children.
            house.GetSubjects(subjectList);
            subjectList.Reverse();
            // Keeps ruling houses and houses whose head is visible.
            subjectList.RemoveAll(h => !h.IsRulingHouse && !((EntityView)h.CurrentHead).IsVisible); // Remove points of no information
            foreach (var subject in subjectList)
            {
                ChildList.Add(UIFactory.CreateWithComponent<VisualNode>(gameObject));
                ChildList[ChildList.Count - 1].Initialize(gameManager, subject);
            }

            // The connector count is the children plus 2, matching the indices used in Position.
            if (ChildList.Count > 0)
            {
                // Connectors
                for (var i = 0; i < ChildList.Count + 2; ++i)
                {
                    ConnectorList.Add(UIFactory.CreateWithComponent<Image>(gameObject));
                    ConnectorList[i].color = ColorLibrary.UIHighlighted.ToColor();
                }
            }
        }
    }
}

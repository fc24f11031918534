/*
 * Lays out a grid of tab buttons for an entity and shows one sub-panel at a time in a clipped
 * content area below them. The expected order is InitializeEntitySubPanelTabController, then
 * SetEntityView, then UpdateContents. UpdateContents filters the UI manager's factory list for the
 * current entity and places the buttons, and clicks and SetTab rely on that list. An optional
 * first tab shows a caller-supplied controller instead of a pooled panel and takes button index 0.
 * SubPanelController holds the panel on display so the next switch can hide or release it.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;

internal class EntitySubPanelTabController : ExtendedBehaviour
{
    /// <summary>
    /// Panels implementing this are kept and re-initialized rather than returned to the pool;
    /// switching away only deactivates them.
    /// </summary>
    public interface IInternalSubPanel {
        void InitializeInternalPanel(GameManager gameManager, ViewBase entity);
    }

    private static readonly Vector2 ButtonSize = new Vector2(79f, 22f);

    private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(EntitySubPanelTabController));

    private GameManager GameManager;
    private List<EntitySubPanelFactory> SubPanelFactoryList;
    private EntityView EntityView;
    private GameObject ContentContainer;
    private List<ButtonController> ButtonList = new List<ButtonController>();
    private Vector2 Size;
    private string FirstTabName;
    private ExtendedBehaviour FirstTabController;

    private ExtendedBehaviour SubPanelController;

    private void Awake()
    {
        ContentContainer = UIFactory.CreateEmpty("Content", gameObject);
        // RectMask2D clips sub-panel content to the container's rect.
        ContentContainer.AddComponent<RectMask2D>();
    }

    public void InitializeEntitySubPanelTabController(GameManager gameManager, EntityPanel entityPanel, EntityView entityView, Vector2 size)
    {
        GameManager = gameManager;
        EntityView = entityView;
        Size = size;
    }

    public void SetEntityView(EntityView entityView, string firstTabName = null, ExtendedBehaviour firstTabController = null)
    {
        EntityView = entityView;
        FirstTabName = firstTabName;
        FirstTabController = firstTabController;
    }

    public void UpdateContents()
    {
        var hasFirstTab = !string.IsNullOrEmpty(FirstTabName);

        SubPanelFactoryList = GameManager.Game.UIManager.OrderedSubPanelFactoryList.Where(f => f.IsValid(EntityView)).ToList();
        // Example: Size.x 320 gives floor(320 / 79) = 4 buttons per row; six valid factories plus
        // a first tab give ceil(7 / 4) = 2 rows.
        var itemsPerRow = (int)Math.Floor(Size.x / ButtonSize.x);
        var numRows = (int)Math.Ceiling((float)(SubPanelFactoryList.Count + (hasFirstTab ? 1 : 0)) / itemsPerRow);

        // Buttons are reused across calls: all are hidden here and only as many as needed are
        // shown again, so surplus ones from a previous entity stay inactive.
        for (var i = 0; i < ButtonList.Count; i++)
        {
            ButtonList[i].gameObject.SetActive(false);
        }

        if (hasFirstTab)
        {
            // Button 0 is created here only on the first call; later calls reuse it, so its
            // Clicked handler is subscribed once.
            if (ButtonList.Count == 0)
            {
                ButtonList.Add(UIFactory.CreateWithComponent<ButtonController>("Button", gameObject));
                ButtonList[0].Clicked += Button_Clicked;
            }

            var button = ButtonList[0];

            button.gameObject.SetActive(true);

            button.SetText(FirstTabName);

            UIFactory.SetPositionInFixedParent(button.gameObject, new Rect(0, Size.y - ButtonSize.y, ButtonSize.x, ButtonSize.y));
        }

        for (var i = 0; i < SubPanelFactoryList.Count; i++)
        {
            // Factory buttons are shifted by one when the first tab exists, keeping index 0 for
            // it.
            var listIndex = i + (hasFirstTab ? 1 : 0);

            if (ButtonList.Count <= listIndex)
            {
                ButtonList.Add(UIFactory.CreateWithComponent<ButtonController>("Button", gameObject));
                ButtonList[ButtonList.Count - 1].Clicked += Button_Clicked;
            }

            var button = ButtonList[listIndex];

            button.gameObject.SetActive(true);

            button.SetText(SubPanelFactoryList[i].ButtonName);

            // Column is listIndex % itemsPerRow and row is listIndex / itemsPerRow, stacked
            // downward from Size.y; with 4 per row, listIndex 5 lands at x 79, y Size.y - 44.
            UIFactory.SetPositionInFixedParent(button.gameObject, new Rect(listIndex % itemsPerRow * ButtonSize.x, Size.y - (listIndex / itemsPerRow + 1) * ButtonSize.y, ButtonSize.x, ButtonSize.y));
        }

        // The content area takes the height left under the button rows.
        UIFactory.SetPositionInFixedParent(ContentContainer, new Rect(0f, 0f, Size.x * 2, Size.y - numRows * ButtonSize.y));
    }

    private void Button_Clicked(object sender, PointerEventData eventData)
    {
        // Clicks are ignored entirely unless the game is static.
        if (GameManager.Game.IsStatic)
        {
            if (SubPanelController != null)
            {
                if (SubPanelController is IInternalSubPanel)
                {
                    SubPanelController.gameObject.SetActive(false);
                }
                else
                {
                    GameManager.PanelManager.ReleaseOrDestroy(SubPanelController);
                }
            }

            // Only the first tab's button maps to FirstTabController; without a first tab, button
            // 0 falls through to the first factory.
            if (!string.IsNullOrEmpty(FirstTabName)
                && ButtonList[0] == (sender as ButtonController))
            {
                Log.Info("Showing " + FirstTabName + " panel for " + EntityView);

                var panel = FirstTabController;

                panel.gameObject.SetActive(true);
                panel.gameObject.SetParent(ContentContainer);
                (panel as IInternalSubPanel).InitializeInternalPanel(GameManager, EntityView);
                UIFactory.SetPositionFromBottomLeft(panel.gameObject, 0, 0);
                // Forcing the rebuild gives the panel correct layout sizes in this frame instead
                // of after the next layout pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(panel.gameObject.transform as RectTransform);

                SubPanelController = panel;
            }
            else
            {
                // Factory index is the button's list index minus one when a first tab exists,
                // mirroring the offset used in UpdateContents.
                var subPanelFactory = SubPanelFactoryList[ButtonList.IndexOf(sender as ButtonController) - (string.IsNullOrEmpty(FirstTabName) ? 0 : 1)];

                Log.Info("Showing " + subPanelFactory.PanelType.Name + " panel for " + EntityView);

                var panel = GameManager.PanelManager.SubPanelByFactoryPool.Get((subPanelFactory, new UISize(316f, 316f)));

                panel.SetEntity(EntityView);
                panel.gameObject.SetParent(ContentContainer);
                UIFactory.SetPositionFromBottomLeft(panel.gameObject, 0, 0);
                LayoutRebuilder.ForceRebuildLayoutImmediate(panel.gameObject.transform as RectTransform);

                SubPanelController = panel;
            }
        }
    }

    public void SetFirstTab()
    {
        Button_Clicked(ButtonList[0], null);
    }

    public void SetTab(int index)
    {
        // The index counts buttons, so with a first tab index 1 selects the first factory.
        Button_Clicked(ButtonList[index], null);
    }

    public void SetTab(Type subPanelType)
    {
        if (GameManager.Game.IsStatic)
        {
            // Matches factory panels only, never the first tab; if no valid factory has this type
            // the current panel stays, and among duplicates the earliest wins.
            var subPanelFactory = SubPanelFactoryList.FirstOrDefault(f => f.PanelType == subPanelType);

            if (subPanelFactory != null)
            {
                if (SubPanelController != null)
                {
                    if (SubPanelController is IInternalSubPanel)
                    {
                        SubPanelController.gameObject.SetActive(false);
                    }
                    else
                    {
                        GameManager.PanelManager.ReleaseOrDestroy(SubPanelController);
                    }
                }

                Log.Info("Showing " + subPanelFactory.PanelType.Name + " panel for " + EntityView);

                var panel = GameManager.PanelManager.SubPanelByFactoryPool.Get((subPanelFactory, new UISize(316f, 316f)));

                panel.SetEntity(EntityView);
                panel.gameObject.SetParent(ContentContainer);
                UIFactory.SetPositionFromBottomLeft(panel.gameObject, 0, 0);
                LayoutRebuilder.ForceRebuildLayoutImmediate(panel.gameObject.transform as RectTransform);

                SubPanelController = panel;
            }
        }
    }
}

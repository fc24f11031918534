/*
 * Arranges UI panels in two bottom-anchored horizontal rows, left and right, and tracks a budget
 * of width-based slots so the open panels fit the scaled screen width. Each side's list holds a
 * base panel at index 0 followed by added panels. SetBasePanel replaces a side's whole stack,
 * while AddPanel appends to it, and both first call MakeSpace, which closes added panels until the
 * new panel fits. Closing a panel credits its slots back and returns it to a pool or destroys it.
 * InitializePanelManager must run after Awake, because it uses the pool that Awake creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Telmetra.StarDynasties.Engine.RevisedTutorial;

internal class PanelManager : GalaxyUpdateLinkedBehaviour
{
    public const float StandardPanelWidth = 320;
    public const float StandardSubPanelHeight = 360;
    public const float RevisedStandardPanelWidth = 400;

    public EntitySubPanelByFactoryPool SubPanelByFactoryPool { get; private set; }

    /// <summary>
    /// Index 0 is the side's base panel; the property is null when the side is empty.
    /// </summary>
    public ExtendedBehaviour LeftPanelController => LeftPanelControllerList.Count == 0 ? null : LeftPanelControllerList[0];
    public ExtendedBehaviour RightPanelController => RightPanelControllerList.Count == 0 ? null : RightPanelControllerList[0];

    public IEnumerable<ExtendedBehaviour> LeftPanelControllers => LeftPanelControllerList;
    public IEnumerable<ExtendedBehaviour> RightPanelControllers => RightPanelControllerList;

    private GameObject LeftPanelsContainer;
    private GameObject RightPanelsContainer;

    /// <summary>
    /// FreeSlots can go negative, because MakeSpace never closes a base panel and the new panel is
    /// added even if it still doesn't fit.
    /// </summary>
    private int MaxFreeSlots, FreeSlots;

    private List<ExtendedBehaviour> LeftPanelControllerList = new List<ExtendedBehaviour>();
    private List<ExtendedBehaviour> RightPanelControllerList = new List<ExtendedBehaviour>();

    private void Awake()
    {
        name = "Panel Manager";

        if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();
        UIFactory.SetCustomStretch(gameObject, 0, 0, 1, 1);
        gameObject.AddComponent<Canvas>();

        var subPanelByFactoryPoolGameObject = new GameObject("Sub Panel By Factory Pool");
        subPanelByFactoryPoolGameObject.SetParent(gameObject);
        SubPanelByFactoryPool = subPanelByFactoryPoolGameObject.AddComponent<EntitySubPanelByFactoryPool>();

        LeftPanelsContainer = UIFactory.CreateEmpty("Left Panels Container", gameObject);
        UIFactory.SetCustomStretch(LeftPanelsContainer, 0, 0, 1, 1);

        // In Prototype UI the left container gets no layout group; AddPanelToContainer positions
        // left panels directly instead.
        if (Settings.UIType != Settings.UITypeSetting.Prototype)
        {
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(LeftPanelsContainer,
                null,
                TextAnchor.LowerLeft,
                false, false, false, false);
        }

        RightPanelsContainer = UIFactory.CreateEmpty("Right Panels Container", gameObject);
        UIFactory.SetCustomStretch(RightPanelsContainer, 0, 0, 1, 1);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(RightPanelsContainer,
                null,
                TextAnchor.LowerRight,
                false, false, false, false);

        // Unsubscribed in OnDestroy.
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    }

    public void InitializePanelManager(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
        SubPanelByFactoryPool.InitializeEntitySubPanelByFactoryPool(gameManager);
        // Zeroing both makes the delta in RecalculateFreeSlots equal the full budget: a scaled
        // width of 1000 gives floor(1000 / 320) = 3, so FreeSlots becomes 3.
        MaxFreeSlots = FreeSlots = 0; // Recalculated on scale change
        RecalculateFreeSlots();
    }

    protected override void OnDestroy()
    {
        // Both sides are closed before base teardown so pooled panels go back to their pools.
        ClosePanels(true);
        ClosePanels(false);
        base.OnDestroy();
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    private void RecalculateFreeSlots()
    {
        // Only the change in budget is applied, so slots held by open panels stay counted: with
        // MaxFreeSlots 4 and FreeSlots 2, shrinking to 3 leaves FreeSlots 1.
        var oldMax = MaxFreeSlots;
        MaxFreeSlots = Mathf.FloorToInt(MainManager.UIScaleManager.ScaledScreenWidth / StandardPanelWidth);
        FreeSlots += MaxFreeSlots - oldMax;
    }

    public void ClosePanels(bool onLeftSide)
    {
        if (onLeftSide)
        {
            ClosePanels(LeftPanelControllerList);
        }
        else
        {
            ClosePanels(RightPanelControllerList);
        }
    }

    private void ClosePanels(List<ExtendedBehaviour> panelControllerList)
    {
        // The tutorial event fires once per non-empty list, not once per panel.
        if (panelControllerList.Count > 0) GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.PanelClosed);
        foreach (var panel in panelControllerList)
        {
            FreeSlots += GetNumSlots(panel);
            ReleaseOrDestroy(panel);
        }
        panelControllerList.Clear();
    }

    public void ClosePanel(ExtendedBehaviour panelController)
    {
        // Closing a side's base panel closes that whole side, including its added panels.
        if (LeftPanelControllerList.Count > 0 && panelController == LeftPanelControllerList[0])
        {
            ClosePanels(true);
        }
        else if (RightPanelControllerList.Count > 0 && panelController == RightPanelControllerList[0])
        {
            ClosePanels(false);
        }
        else
        {
            if (!LeftPanelControllerList.Remove(panelController))
            {
                RightPanelControllerList.Remove(panelController);
            }
            FreeSlots += GetNumSlots(panelController);
            ReleaseOrDestroy(panelController);
        }
    }

    public void ReleaseOrDestroy(ExtendedBehaviour panelController)
    {
        // Pooled sub-panels go back to the factory pool; unpooled ones are destroyed.
        var externalSubPanelController = (object)panelController as ExternalSubPanelController;
        if (externalSubPanelController != null)
        {
            if (SubPanelByFactoryPool.IsUsedPooledObject(externalSubPanelController))
            {
                SubPanelByFactoryPool.Release(externalSubPanelController);
            }
            else
            {
                Destroy(((Component)externalSubPanelController).gameObject);
            }
            return;
        }

        // Fixed entity panels are returned to the global pool rather than destroyed.
        var fixedEntityPanel = (object)panelController as FixedEntityPanel;
        if (fixedEntityPanel != null)
        {
            MainManager.GlobalObjectPool.Release(fixedEntityPanel);
            return;
        }

        Destroy(((Component)panelController).gameObject);
    }

    public void SetBasePanel(bool onLeftSide, ExtendedBehaviour panelController)
    {
        ClosePanels(onLeftSide);
        MakeSpace(onLeftSide, panelController);
        AddPanelToContainer(onLeftSide, panelController);
    }

    public void AddPanel(bool onLeftSide, ExtendedBehaviour panelController)
    {
        MakeSpace(onLeftSide, panelController);
        AddPanelToContainer(onLeftSide, panelController);
    }

    private void MakeSpace(bool onLeftSide, ExtendedBehaviour panelController)
    {
        // For example, a panel two slots wide with FreeSlots 1 makes the loops close added panels
        // until at least two slots are free or none are left.
        var panelSize = GetNumSlots(panelController);
        var primarySlot = onLeftSide ? LeftPanelControllerList : RightPanelControllerList;
        var secondarySlot = onLeftSide ? RightPanelControllerList : LeftPanelControllerList;

        // ClosePanel removes the panel and shifts the list, so each pass closes the oldest added
        // panel at index 1; base panels are kept. The other side is trimmed only if this side runs
        // out of added panels.
        while (FreeSlots < panelSize && primarySlot.Count > 1)
        {
            ClosePanel(primarySlot[1]);
        }

        while (FreeSlots < panelSize && secondarySlot.Count > 1)
        {
            ClosePanel(secondarySlot[1]);
        }
    }

    private void AddPanelToContainer(bool onLeftSide, ExtendedBehaviour panelController)
    {
        if (onLeftSide)
        {
            ((Component)panelController).gameObject.SetParent(LeftPanelsContainer);
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                // In Prototype UI, left-hand panels are fixed location and size
                UIFactory.SetPositionFromTopLeft(((Component)panelController).gameObject, 0, 0, -1, -1);
            }
            LeftPanelControllerList.Add(panelController);
        }
        else
        {
            ((Component)panelController).gameObject.SetParent(RightPanelsContainer);
            ((Component)panelController).gameObject.transform.SetAsFirstSibling();
            RightPanelControllerList.Add(panelController);
        }
        // The layout is rebuilt first so that the rect width GetNumSlots reads on the next line is
        // current.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)((Component)panelController).gameObject.transform);
        FreeSlots -= GetNumSlots(panelController);
    }

    private int GetNumSlots(ExtendedBehaviour panelController)
    {
        var width = ((Component)panelController).gameObject.GetComponent<RectTransform>().rect.width;
        // Only a width exactly equal to StandardPanelWidth (320) counts as one slot. Any other
        // width, including RevisedStandardPanelWidth (400), counts as two.
        return width == StandardPanelWidth ? 1 : 2;
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        RecalculateFreeSlots();
        // The side with more panels is trimmed first, and ties go to the right side. The loop
        // stops once both sides hold only their base panels, even if FreeSlots is still negative.
        while (FreeSlots < 0 && (LeftPanelControllerList.Count > 1 || RightPanelControllerList.Count > 1))
        {
            if (LeftPanelControllerList.Count > RightPanelControllerList.Count)
            {
                ClosePanel(LeftPanelControllerList[1]);
            }
            else
            {
                ClosePanel(RightPanelControllerList[1]);
            }
        }
    }
}

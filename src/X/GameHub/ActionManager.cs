/*
 * Sets up and gates the player's ability to act in the galaxy view. Initialization builds either
 * the strategy panel or the two bottom toolbars, depending on the UI type setting. UpdateContents
 * turns acting on when the game is outside story mode and can be saved. DoAction and EndTurn turn
 * it off before handing control to the game, so the player cannot send a second command while one
 * is pending. Contextual action controls register themselves here so that each enable or disable
 * reaches them too, and listeners learn of every switch through the InteractionEnabled and
 * InteractionDisabled events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine;

internal class ActionManager : GalaxyUpdateLinkedBehaviour
{
    private StrategyPanelController StrategyPanelController;
    /// <summary>
    /// Controls registered through TrackContextualActionControl; entries can become destroyed Unity
    /// objects, so each pass removes them before use.
    /// </summary>
    private List<ContextualActionsControl> ContextualActionControlList;

    public BottomLeftToolbarController BottomLeftToolbarController { get; private set; }
    public BottomRightToolbarController BottomRightToolbarController { get; private set; }

    public int NumActionsTriggeredFromAllActionsPanel { get; private set; }
    public int NumActionsTriggeredFromContextualActionsControl { get; private set; }
    public bool AtLeastOneActionTriggeredFromContextualActionsControl { get; private set; }

    public event Action InteractionEnabled;
    public event Action InteractionDisabled;

    public bool IsActingEnabled { get; private set; }

    public void InitializeActionManager(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
        // The list doubles as an already-initialized flag, so a second call returns before any UI
        // is created again.
        if (ContextualActionControlList != null)
        {
            return;
        }
        ContextualActionControlList = new List<ContextualActionsControl>();
        if (Settings.UIType != Settings.UITypeSetting.Prototype)
        {
            StrategyPanelController = UIFactory.CreateWithComponent<StrategyPanelController>(gameObject);
            StrategyPanelController.InitializeStrategyPanelController(GameManager);
        }
        else
        {
            // Both toolbars are built hidden and only appear through ShowBottomLeftToolbar or
            // ShowBottomRightToolbar.
            BottomLeftToolbarController = UIFactory.CreateWithComponent<BottomLeftToolbarController>(gameObject);
            BottomLeftToolbarController.InitializeBottomLeftToolbarController(GameManager);
            BottomLeftToolbarController.gameObject.SetActive(false);

            BottomRightToolbarController = UIFactory.CreateWithComponent<BottomRightToolbarController>(gameObject);
            BottomRightToolbarController.InitializeBottomRightToolbarController(GameManager);
            BottomRightToolbarController.gameObject.SetActive(false);
        }
        IsActingEnabled = false;
    }

    /// <summary>
    /// Requires the prototype UI type, since only that branch of initialization creates the
    /// toolbar.
    /// </summary>
    public void ShowBottomLeftToolbar()
    {
        BottomLeftToolbarController.gameObject.SetActive(true);
        BottomLeftToolbarController.UpdateContents();
    }

    public void ShowBottomRightToolbar()
    {
        BottomRightToolbarController.gameObject.SetActive(true);
        BottomRightToolbarController.UpdateContents();
    }

    /// <summary>
    /// Ignored while acting is disabled; otherwise acting is switched off before the action is
    /// submitted, so a repeated click cannot submit twice.
    /// </summary>
    public void DoAction(Telmetra.StarDynasties.Engine.Actions.CharacterActionView actionView)
    {
        if (IsActingEnabled)
        {
            DisableActing();
            GameManager.PleaseWait.gameObject.SetActive(true);
            GameManager.Game.SetNextPlayerAction(actionView);
        }
    }

    /// <summary>
    /// Unlike DoAction, this runs whether or not acting is enabled, and the tutorial hears of the
    /// click before the turn is ended.
    /// </summary>
    public void EndTurn()
    {
        DisableActing();
        GameManager.PleaseWait.gameObject.SetActive(true);
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.EndTurnClicked);
        GameManager.Game.EndPlayerTurn();
    }

    public void DisableActing()
    {
        IsActingEnabled = false;
        if (StrategyPanelController != null)
        {
            StrategyPanelController.DisableInteraction();
        }
        // A destroyed Unity object compares equal to null, so this drops controls whose objects
        // were destroyed before DisableInteraction is called on them.
        ContextualActionControlList.RemoveAll(c => c == null);
        foreach (ContextualActionsControl control in ContextualActionControlList)
        {
            control.DisableInteraction();
        }
        if (InteractionDisabled != null)
        {
            InteractionDisabled();
        }
    }

    /// <summary>
    /// In story mode nothing changes. Otherwise acting is enabled only if the game can be saved,
    /// and disabled if it cannot.
    /// </summary>
    public override void UpdateContents()
    {
        if (!GameManager.Game.IsInStoryMode)
        {
            if (GameManager.Game.CanSave())
            {
                IsActingEnabled = true;
                if (StrategyPanelController != null)
                {
                    StrategyPanelController.EnableInteraction();
                }
                ContextualActionControlList.RemoveAll(c => c == null);
                foreach (ContextualActionsControl control in ContextualActionControlList)
                {
                    control.EnableInteraction();
                }
                if (InteractionEnabled != null)
                {
                    InteractionEnabled();
                }
                return;
            }
            DisableActing();
        }
    }

    public void TrackContextualActionControl(ContextualActionsControl control)
    {
        // Make sure we haven't already added this control. This can definitely happen.
        if (!ContextualActionControlList.Contains(control))
        {
            ContextualActionControlList.Add(control);
        }

        // If they're are to be disabled, then disable them.
        // Update contents will come along and renable them if needed
        if (GameManager.Game.IsInStoryMode)
        {
            control.gameObject.SetActive(false);
        }
        else if (!IsActingEnabled)
        {
            control.DisableInteraction();
        }
    }

    /// <summary>
    /// Counts actions the player started from the All Actions panel; each new value is written to
    /// the Unity log.
    /// </summary>
    public void IncrementNumActionsTriggeredFromAllActionsPanel()
    {
        NumActionsTriggeredFromAllActionsPanel++;
        Debug.Log("NumActionsTriggeredFromAllActionsPanel = " + NumActionsTriggeredFromAllActionsPanel);
    }

    public void IncrementNumActionsTriggeredFromContextualActionsControl()
    {
        NumActionsTriggeredFromContextualActionsControl++;
        Debug.Log("NumActionsTriggeredFromContextualActionsControl = " + NumActionsTriggeredFromContextualActionsControl);
    }
}

/*
 * Drives the on-screen part of a combat buildup. When the galaxy's buildup controller reports a
 * start, this stores that controller, works out which fleet is the player's side, fills the window
 * and starts the buildup. Most buildup events are first deferred through MainManager.ActionQueue.
 * Logged lines are then shown by a coroutine, which may pause for a second and always ends by
 * reporting the line consumed to the buildup. Star-system selectors on a separate overlay canvas
 * are reused from a growing pool. Reset unhooks the buildup's events and hides the window when the
 * buildup ends or on OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

internal class CombatBuildupUIController
{
    /// <summary>
    /// One shared WaitForSeconds serves every log-line coroutine, so each pause reuses the same
    /// one-second wait object.
    /// </summary>
    private static readonly WaitForSeconds LogLineDelay = new WaitForSeconds(1f);

    private readonly GameManager GameManager;
    private readonly CombatBuildupWindowController Window;
    private readonly Canvas SelectorCanvas;

    /// <summary>
    /// A pool of selectors that only grows: entries past the current system count are deactivated,
    /// not destroyed.
    /// </summary>
    private readonly List<SystemFleetSelectorController> SelectorList = new List<SystemFleetSelectorController>();

    /// <summary>
    /// Null outside a buildup, and the properties and the GetJoinText, GetDiscoveryPrediction and
    /// AskCall pass-throughs dereference it, so they only work while a buildup is set.
    /// </summary>
    private CombatBuildupController Buildup;
    private FleetView AlliedFleet;
    private FleetView EnemyFleet;

    public CombatBuildupUIController(GameManager gameManager)
    {
        this.GameManager = gameManager;
        this.SelectorCanvas = UIFactory.CreateWithComponent<Canvas>("Combat Selector Canvas", this.GameManager.MapManager.gameObject);
        this.SelectorCanvas.gameObject.AddComponent<CanvasScaler>();
        // The scale factor comes from the UI scale manager and is kept in step by
        // UIScaleManager_ScaleChanged.
        this.SelectorCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        this.SelectorCanvas.gameObject.AddComponent<GraphicRaycaster>();
        UIFactory.SetCustomStretch(this.SelectorCanvas.gameObject, 0, 0, 1, 1);
        this.SelectorCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        this.SelectorCanvas.pixelPerfect = false;
        this.SelectorCanvas.sortingOrder = 1;
        this.GameManager.MapCameraMovement.RegisterBlockingCanvas(this.SelectorCanvas);

        this.Window = UIFactory.CreateWithComponent<CombatBuildupWindowController>(null);
        this.GameManager.TopLevelWindowsManager.Register(this.Window);
        this.Window.InitializeCombatBuildupWindowController(this.GameManager);

        this.GameManager.Game.GalaxyView.CombatBuildup.CombatBuildupStarted += this.CombatBuildup_CombatBuildupStarted_QueueAction;
        this.GameManager.UpdatePanelsManager.ShowedUpdate += this.UpdatePanelsManager_ShowedUpdate;
        MainManager.UIScaleManager.ScaleChanged += this.UIScaleManager_ScaleChanged;
    }

    public bool IsInBuildup { get; private set; }

    public bool IsWaitingForPlayerResponse
    {
        get
        {
            return this.Buildup.IsWaitingForPlayerAction;
        }
    }

    public bool PlayerCanRequest
    {
        get
        {
            return this.Buildup.PlayerCanRequest;
        }
    }

    /// <summary>
    /// True only when the attacker has surprise and the attacking fleet is on the player's side.
    /// </summary>
    public bool HasPlayerSurprise { get { return this.Buildup.HasAttackerSurprise && this.Buildup.AttackingFleetView.IsPlayerAllied; } }

    public void OnDestroy()
    {
        // Reset runs first, so the current buildup's handlers are detached and the window hidden
        // before the global subscriptions go.
        this.Reset();
        MainManager.UIScaleManager.ScaleChanged -= this.UIScaleManager_ScaleChanged;
        this.GameManager.Game.GalaxyView.CombatBuildup.CombatBuildupStarted -= this.CombatBuildup_CombatBuildupStarted_QueueAction;
    }

    private void UpdatePanelsManager_ShowedUpdate()
    {
        // Window and selectors stay hidden until the next ShowControls call.
        this.HideControls();
    }

    public void GetJoinText(StarSystemView location, LazyText text, LazyText tooltip)
    {
        this.Buildup.GetJoinText(location, text, tooltip);
    }

    public void GetDiscoveryPrediction(StarSystemView location, LazyText text, LazyText tooltip)
    {
        this.Buildup.GetDiscoveryPrediction(location, text, tooltip);
    }

    public void AskCall(StarSystemView location)
    {
        this.Buildup.JoinRequest(location);
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        // Reads the manager's current multiplier rather than the argument, then rebuilds the
        // controls as interactable if a buildup is set.
        this.SelectorCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        if (this.Buildup != null)
        {
            this.ShowControls(true);
        }
    }

    private void CombatBuildup_CombatBuildupStarted_QueueAction(CombatBuildupController buildup)
    {
        // The handler only queues the real work, so UI setup runs later from the action queue,
        // with the buildup captured by the closure.
        MainManager.ActionQueue.Add(() => this.CombatBuildup_CombatBuildupStarted(buildup));
    }

    private void CombatBuildup_CombatBuildupStarted(CombatBuildupController buildup)
    {
        this.IsInBuildup = true;
        this.Window.DisableOKButton();
        this.Buildup = buildup;
        // Every handler added here is removed in Reset.
        this.Buildup.PlayerActionRequested += this.Buildup_PlayerActionRequested_QueueAction;
        this.Buildup.BuildupEnded += this.Buildup_BuildupEnded_QueueAction;
        this.Buildup.BuildupEventLogged += this.Buildup_BuildupEventLogged_QueueAction;
        // AssignFleets must run before Window.Set, because it fills the fleet fields that Set
        // receives.
        this.AssignFleets();
        this.Window.Set(this.Buildup, this.AlliedFleet, this.EnemyFleet);

        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.OnSystemEngageLogViewed);

        // Started last, after handlers and window are in place, so events raised by the start find
        // the fleets already assigned.
        this.Buildup.StartBuildup();
    }

    private void Buildup_BuildupEventLogged_QueueAction(CombatBuildupController.BuildupEventLoggedEventArgs args)
    {
        // When the attacker has surprise and the player's side defends, the line is added without
        // echo and consumed at once, with no queueing, sound or delay.
        if (this.Buildup.HasAttackerSurprise && this.Buildup.DefendingFleetView.IsPlayerAllied)
        {
            this.Window.AddLogLineNonEcho(args.LogText);
            this.Buildup.BuildupEventLogConsumed();
        }
        else
        {
            MainManager.ActionQueue.Add(() => this.Buildup_BuildupEventLogged(args));
        }
    }

    private void Buildup_BuildupEventLogged(CombatBuildupController.BuildupEventLoggedEventArgs args)
    {
        this.GameManager.StartCoroutine(this.Buildup_BuildupEventLogged_Animated(args));
    }

    /// <summary>
    /// Example: IsPlayerNext true, a non-failure result and IsPlayerEvent false highlight the
    /// event's system, play the notification and consume the line with no pause. If the player is
    /// not next, every line waits one second with the wait indicator on.
    /// </summary>
    private IEnumerator Buildup_BuildupEventLogged_Animated(CombatBuildupController.BuildupEventLoggedEventArgs args)
    {
        Debug.Log("args.text = " + args.LogText + ", args.Location = " + args.Location + ", isPlayerEvent = " + args.IsPlayerEvent + ", isPlayerNext = " + args.IsPlayerNext + ", result = " + args.Result);

        this.Window.AddLogLine(args.LogText);

        if (args.IsPlayerNext)
        {
            // Both branches pass the event's system for highlighting only when the event is not
            // the player's own.
            this.ShowControls(false, args.IsPlayerEvent ? null : args.Location);

            if (args.Result == CombatBuildupController.SuccessResult.Failure)
            {
                MainManager.AudioManager.PlayEffect("errorbeep");

                // The wait indicator stays on until Buildup_PlayerActionRequested switches it off.
                this.GameManager.PleaseWait.gameObject.SetActive(true);
                yield return LogLineDelay;
            }
            else if (!args.IsPlayerEvent)
            {
                MainManager.AudioManager.PlayEffect("Notification");
            }
        }
        else
        {
            this.ShowControls(false, args.IsPlayerEvent ? null : args.Location);

            if (args.Result == CombatBuildupController.SuccessResult.Failure)
            {
                MainManager.AudioManager.PlayEffect("errorbeep");
            }
            else if (!args.IsPlayerEvent)
            {
                MainManager.AudioManager.PlayEffect("Notification");
            }

            this.GameManager.PleaseWait.gameObject.SetActive(true);
            yield return LogLineDelay;
        }

        // Every path through the coroutine ends here, after any pause.
        this.Buildup.BuildupEventLogConsumed();
    }

    private void Buildup_PlayerActionRequested_QueueAction()
    {
        MainManager.ActionQueue.Add(this.Buildup_PlayerActionRequested);
    }

    private void Buildup_PlayerActionRequested()
    {
        // Turns off the wait indicator set by the log coroutine and makes the window and selectors
        // interactive again.
        this.GameManager.PleaseWait.gameObject.SetActive(false);
        this.Window.EnableInteraction();
        this.ShowControls(true);
    }

    private void Buildup_BuildupEnded_QueueAction()
    {
        MainManager.ActionQueue.Add(this.Buildup_BuildupEnded);
    }

    private void Buildup_BuildupEnded()
    {
        // The flag is cleared before hiding and resetting.
        this.IsInBuildup = false;
        this.HideControls();
        this.Reset();
    }

    private void Reset()
    {
        // With no buildup set, this only clears the fleets and hides the window, so a second call
        // after the buildup has ended unhooks nothing more.
        if (this.Buildup != null)
        {
            this.Buildup.PlayerActionRequested -= this.Buildup_PlayerActionRequested_QueueAction;
            this.Buildup.BuildupEnded -= this.Buildup_BuildupEnded_QueueAction;
            this.Buildup.BuildupEventLogged -= this.Buildup_BuildupEventLogged_QueueAction;
            this.Buildup = null;
        }

        this.AlliedFleet = null;
        this.EnemyFleet = null;
        this.GameManager.TopLevelWindowsManager.Hide(this.Window);
    }

    private void AssignFleets()
    {
        // If the attacker is not player-allied, the defender is taken as the player's side without
        // checking it.
        if (this.Buildup.AttackingFleetView.IsPlayerAllied)
        {
            this.AlliedFleet = this.Buildup.AttackingFleetView;
            this.EnemyFleet = this.Buildup.DefendingFleetView;
        }
        else
        {
            this.AlliedFleet = this.Buildup.DefendingFleetView;
            this.EnemyFleet = this.Buildup.AttackingFleetView;
        }
    }

    /// <summary>
    /// Refreshes the left toolbar, the window and the selectors, then hides everything again when a
    /// player-character leader defends against a surprise attack.
    /// </summary>
    private void ShowControls(bool interactable, StarSystemView highlight = null)
    {
        this.GameManager.ActionManager.BottomLeftToolbarController.UpdateContents();
        this.UpdateShowWindow(interactable);
        this.UpdateShowSelectors(interactable, highlight);
        
        if (this.Buildup.DefendingFleetView.Leader.IsPlayerCharacter && this.Buildup.HasAttackerSurprise)
        {
            this.HideControls();
        }
    }

    /// <summary>
    /// Only deactivates objects, so pooled selectors stay for reuse. This also re-enables the
    /// right-toolbar windows that UpdateShowWindow disabled.
    /// </summary>
    private void HideControls()
    {
        this.Window.gameObject.SetActive(false);

        for (int i = 0; i < this.SelectorList.Count; i++)
        {
            this.SelectorList[i].gameObject.SetActive(false);
        }

        this.GameManager.ActionManager.BottomRightToolbarController.EnableWindows();
    }

    private void UpdateShowWindow(bool interactable)
    {
        this.GameManager.TopLevelWindowsManager.Show(this.Window);

        if (interactable)
        {
            this.Window.EnableInteraction();
        }
        else
        {
            this.Window.DisableInteraction();
        }

        this.GameManager.ActionManager.BottomRightToolbarController.DisableWindows();
    }

    private void UpdateShowSelectors(bool interactable, StarSystemView highlight = null)
    {
        // The list goes back to its pool when the using block ends. Selector i shows system i.
        // Example: with 5 pooled selectors and 3 systems, selectors 0 to 2 are set and shown and 3
        // to 4 are deactivated. With 7 systems, two new selectors are created and added.
        using (PooledList<StarSystemView> list = GetMarkeableSystems())
        {
            for (int i = 0; i < list.Count; i++)
            {
                SystemFleetSelectorController selector;
                if (this.SelectorList.Count <= i)
                {
                    selector = UIFactory.CreateWithComponent<SystemFleetSelectorController>(this.SelectorCanvas.gameObject);
                    selector.InitializeSystemFleetSelectorController(this.GameManager, this);
                    this.SelectorList.Add(selector);
                }
                else
                {
                    selector = this.SelectorList[i];
                }

                selector.gameObject.SetActive(true);
                selector.Set(list[i], this.AlliedFleet, this.EnemyFleet, interactable);

                // A reference comparison, and highlight is null in every interactive call, so only
                // the log coroutine triggers the activity animation.
                if (highlight != null && highlight == list[i])
                {
                    this.GameManager.StartCoroutine(selector.ShowActivity());
                }
            }

            for (int i = list.Count; i < this.SelectorList.Count; i++)
            {
                this.SelectorList[i].gameObject.SetActive(false);
            }
        }
    }

    private PooledList<StarSystemView> GetMarkeableSystems()
    {
        // The two source lists are disposed here, but the returned list belongs to the caller, who
        // must dispose it.
        using (PooledList<StarSystemView> homeSystemsAllied = this.AlliedFleet.GetAllRelevantHomeSystems())
        {
            using (PooledList<StarSystemView> homeSystemsEnemy = this.EnemyFleet.GetAllRelevantHomeSystems())
            {
                PooledList<StarSystemView> copy = MemoryHelper.GetDistinct(homeSystemsAllied, homeSystemsEnemy);
                for (int i = 0; i < copy.Count; i++)
                {
                    if (!copy[i].IsVisible)
                    {
                        copy.RemoveAt(i);
                        // Stepping back re-checks slot i after the shift. Example: [A hidden, B
                        // hidden, C] removes A, then B, which has moved to index 0, and keeps C.
                        i--;
                    }
                }

                return copy;
            }
        }
    }
}

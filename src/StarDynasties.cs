/// <summary>
/// Shows at most one tooltip at a time, near the mouse. The tooltip is built lazily from a factory
/// delegate after a delay. Show hides the current tooltip, stores the factory and records the start
/// time. Each frame, Update calls the factory once the delay has passed and game state may be read,
/// then moves the result under the canvas and keeps it inside the screen. Hide returns the tooltip
/// to the global pool or destroys it, and cancels the pending show. SetTooltip and SetTooltipText
/// hook pointer enter and exit on a target to Show and Hide, keeping one enter handler per target
/// so that registering again replaces the old one.
/// </summary>
internal class TooltipController : ExtendedBehaviour
{
  /// <summary>
  /// When true, Update builds tooltips even while GameManager.CanReadState is false, for every Show
  /// call rather than one.
  /// </summary>
  public bool AllowUnsafeTriggers;
  public bool IsTooltipPermanent;
  /// <summary>
  /// The target whose text trigger last showed the tooltip, so SetTooltipText can refresh that
  /// tooltip in place. Hide clears it.
  /// </summary>
  private UnityEngine.GameObject GameObjectTriggeredTextTooltip;
  private GameManager GameManager;
  private UnityEngine.GameObject CanvasGameObject;
  /// <summary>
  /// The factory stored by Show. Update calls it only while no tooltip exists, so once it returns
  /// non-null it is not called again for that show.
  /// </summary>
  private System.Func<ExtendedBehaviour> GetTooltip;
  /// <summary>
  /// The per-show counterpart of AllowUnsafeTriggers, set by Show.
  /// </summary>
  private bool ShowIfUnsafe;
  private ExtendedBehaviour PreparedTooltip;
  private ExtendedBehaviour Tooltip;
  /// <summary>
  /// Time.time when Show last ran. float.MaxValue means nothing is pending, because the delay test
  /// in Update can then never pass.
  /// </summary>
  private float ShowTime;
  private float TooltipScale;
  /// <summary>
  /// Remembers the exact enter delegate added to each target, so ClearTooltip can unsubscribe that
  /// same instance.
  /// </summary>
  private System.Collections.Generic.Dictionary<UnityEngine.GameObject, PointerEventHandler> PointerEnterHandlers = new System.Collections.Generic.Dictionary<UnityEngine.GameObject, PointerEventHandler>();

  public float TooltipDelayTime { get; set; }

  private UnityEngine.RectTransform TooltipRectTransform
  {
    get
    {
      // Only read while Tooltip is non-null, and it needs the tooltip's transform to be a
      // RectTransform.
      return (UnityEngine.RectTransform) ((UnityEngine.Component) this.Tooltip).transform;
    }
  }

  private void Awake()
  {
    // Starts with nothing pending, so no tooltip appears before the first Show.
    this.ShowTime = float.MaxValue;
    this.TooltipDelayTime = UIFactory._TooltipDelayTime;
  }

  private void InitializeTooltipController(GameManager gameManager, UnityEngine.GameObject canvasGameObject)
  {
    this.CanvasGameObject = canvasGameObject;
    this.GameManager = gameManager;
    // The fields are assigned before the check. GameManager may stay null (see the canvas-only
    // overload), in which case Update skips the CanReadState test.
    if ((UnityEngine.Object) this.CanvasGameObject == (UnityEngine.Object) null)
      throw new System.ArgumentNullException("canvasGameObject");
  }

  public void InitializeTooltipController(GameManager gameManager)
  {
    // The gameManager argument must be non-null, because its TooltipCanvas is read here.
    this.InitializeTooltipController(gameManager, gameManager.TooltipCanvas);
  }

  public void InitializeTooltipController(UnityEngine.GameObject canvasGameObject)
  {
    this.InitializeTooltipController((GameManager) null, canvasGameObject);
  }

  private void Update()
  {
    // A tooltip is built only when a factory is set, none is shown, more than TooltipDelayTime
    // seconds have passed since Show, and unsafe display is allowed or state is readable. For
    // example, with Show at time 10.0 and a delay of 0.5, the first frame with time above 10.5
    // builds it.
    if (this.GetTooltip != null && (UnityEngine.Object) this.Tooltip == (UnityEngine.Object) null && (double) UnityEngine.Time.time > (double) this.ShowTime + (double) this.TooltipDelayTime && (this.AllowUnsafeTriggers || this.ShowIfUnsafe || (UnityEngine.Object) this.GameManager == (UnityEngine.Object) null || this.GameManager.CanReadState))
    {
      // The factory may return null, for example from CreateTooltip on locked data. Tooltip then
      // stays null and, since GetTooltip is kept, the call is retried on the next frame.
      this.Tooltip = this.GetTooltip();
      if ((UnityEngine.Object) this.Tooltip != (UnityEngine.Object) null)
      {
        // The x scale is read before reparenting and applied uniformly afterwards. Reparenting
        // with worldPositionStays can change the local scale to match the canvas.
        float x = ((UnityEngine.Component) this.Tooltip).transform.localScale.x;
        ((UnityEngine.Component) this.Tooltip).transform.SetParent(this.CanvasGameObject.transform, true);
        ((UnityEngine.Component) this.Tooltip).transform.localScale = new UnityEngine.Vector3(x, x, 1f);
      }
    }
    if (!((UnityEngine.Object) this.Tooltip != (UnityEngine.Object) null))
      return;
    // Coordinates are in scaled UI units, measured from the top left, with y going negative
    // downward. x is the mouse position plus the offset, capped so the right edge stays on screen.
    // For example, with a scaled width of 1920, a tooltip 400 wide, a mouse x of 1800 and an
    // offset of 10, min(1810, 1520) gives 1520. y is floored at -height of the screen plus the
    // tooltip height, so the bottom edge stays visible.
    UIFactory.SetPositionFromTopLeft(((UnityEngine.Component) this.Tooltip).gameObject, System.Math.Min(UnityEngine.Input.mousePosition.x / MainManager.UIScaleManager.ScaleMultiplier + UIFactory._OffsetFromMousePosition.x, MainManager.UIScaleManager.ScaledScreenWidth - this.TooltipRectTransform.rect.width), System.Math.Max((float) ((double) UnityEngine.Input.mousePosition.y / (double) MainManager.UIScaleManager.ScaleMultiplier - (double) MainManager.UIScaleManager.ScaledScreenHeight + (double) UIFactory._OffsetFromMousePosition.y), -MainManager.UIScaleManager.ScaledScreenHeight + this.TooltipRectTransform.rect.height), -1f, -1f);
  }

  private void OnDisable()
  {
    // A disabled controller would stop running Update, so the tooltip is removed rather than left
    // stranded.
    this.Hide();
  }

  private void OnApplicationFocus(bool hasFocus)
  {
    if (hasFocus)
      return;
    // Losing focus hides the tooltip. Regaining focus does nothing until the next Show.
    this.Hide();
  }

  public void Hide()
  {
    this.GameObjectTriggeredTextTooltip = (UnityEngine.GameObject) null;
    if ((UnityEngine.Object) this.Tooltip != (UnityEngine.Object) null)
    {
      // Pooled tooltips go back to the pool for reuse. Any other tooltip is destroyed.
      if (MainManager.GlobalObjectPool.IsUsedPooledObject(this.Tooltip))
        MainManager.GlobalObjectPool.Release(this.Tooltip as PooledBehaviour);
      else
        UnityEngine.Object.Destroy((UnityEngine.Object) ((UnityEngine.Component) this.Tooltip).gameObject);
    }
    // GetTooltip is kept, but resetting ShowTime stops Update from rebuilding it.
    this.Tooltip = (ExtendedBehaviour) null;
    this.ShowTime = float.MaxValue;
  }

  public void Show(System.Func<ExtendedBehaviour> getTooltip, bool showIfUnsafe = false)
  {
    // Hiding first makes every Show restart the delay and drop the previous tooltip.
    this.Hide();
    this.GetTooltip = getTooltip;
    this.ShowIfUnsafe = showIfUnsafe;
    this.ShowTime = UnityEngine.Time.time;
  }

  public void Show(Telmetra.StarDynasties.Engine.Views.ViewBase entityView)
  {
    // The view tooltip is built only when the delay expires, not when Show is called.
    this.Show((System.Func<ExtendedBehaviour>) (() => this.CreateTooltip(entityView)), false);
  }

  public void Show(Telmetra.StarDynasties.Engine.Text.LazyText title, Telmetra.StarDynasties.Engine.Text.LazyText description, bool canClickToExpand = false)
  {
    // The method returns without hiding only when both title and description are null or empty, so
    // the previous tooltip stays. An empty title with a non-empty description still shows.
    if (title == null || title.IsEmpty)
    {
      if (description == null || description.IsEmpty)
        return;
    }
    this.Show((System.Func<ExtendedBehaviour>) (() =>
    {
      // The tooltip is taken from the pool inside the factory, so nothing is fetched unless the
      // delay passes.
      RevisedTextTooltip revisedTextTooltip = MainManager.GlobalObjectPool.Get<RevisedTextTooltip>();
      revisedTextTooltip.InitializeRevisedTextTooltip(this.GameManager);
      revisedTextTooltip.SetText(title, description, canClickToExpand);
      return (ExtendedBehaviour) revisedTextTooltip;
    }), false);
  }

  public void Show(Telmetra.StarDynasties.Engine.Text.LazyText description, bool canClickToExpand = false)
  {
    if (description == null || description.IsEmpty)
      return;
    this.Show((System.Func<ExtendedBehaviour>) (() =>
    {
      RevisedTextTooltip revisedTextTooltip = MainManager.GlobalObjectPool.Get<RevisedTextTooltip>();
      revisedTextTooltip.InitializeRevisedTextTooltip(this.GameManager);
      revisedTextTooltip.SetText((Telmetra.StarDynasties.Engine.Text.LazyText) null, description, canClickToExpand);
      return (ExtendedBehaviour) revisedTextTooltip;
    }), false);
  }

  public void Show(string title, string description)
  {
    // The raw strings are wrapped as LazyText with no format arguments. Empty strings then hit the
    // emptiness check of the LazyText overload.
    this.Show(Telmetra.StarDynasties.Engine.Text.LazyText.Get((object) title, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null), Telmetra.StarDynasties.Engine.Text.LazyText.Get((object) description, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null), false);
  }

  public void Show(string description)
  {
    this.Show(Telmetra.StarDynasties.Engine.Text.LazyText.Get((object) description, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null), false);
  }

  public void SetTooltip(UnityEngine.GameObject target, System.Func<ExtendedBehaviour> createTooltipCallback)
  {
    // Each pointer enter calls Show, which hides any current tooltip and restarts the delay.
    this.ReplaceTooltip(target, (PointerEventHandler) ((o, e) => this.Show(createTooltipCallback, false)));
  }

  public void SetTooltip(UnityEngine.GameObject target, Telmetra.StarDynasties.Engine.Views.ViewBase entityView)
  {
    this.SetTooltip(target, (System.Func<ExtendedBehaviour>) (() => this.CreateTooltip(entityView)));
  }

  public void SetTooltipText(UnityEngine.GameObject target, string title, string text)
  {
    this.ReplaceTooltip(target, (PointerEventHandler) ((o, e) =>
    {
      this.Show(title, text);
      // This is set after Show, because the Hide inside Show clears it.
      this.GameObjectTriggeredTextTooltip = target;
    }));
  }

  public void SetTooltipText(UnityEngine.GameObject target, string text)
  {
    this.ReplaceTooltip(target, (PointerEventHandler) ((o, e) =>
    {
      this.Show(text);
      this.GameObjectTriggeredTextTooltip = target;
    }));
  }

  public void SetTooltipText(UnityEngine.GameObject target, Telmetra.StarDynasties.Engine.Text.LazyText text, bool canClickToExpand = false)
  {
    // If this target's text tooltip is on screen, its text is updated now. The new handler would
    // otherwise only apply on the next pointer enter.
    if ((UnityEngine.Object) this.GameObjectTriggeredTextTooltip == (UnityEngine.Object) target && (UnityEngine.Object) (this.Tooltip as RevisedTextTooltip) != (UnityEngine.Object) null)
      (this.Tooltip as RevisedTextTooltip).SetText((Telmetra.StarDynasties.Engine.Text.LazyText) null, text, canClickToExpand);
    // This branch still passes canClickToExpand, unlike the string overloads.
    this.ReplaceTooltip(target, (PointerEventHandler) ((o, e) =>
    {
      this.Show(text, canClickToExpand);
      this.GameObjectTriggeredTextTooltip = target;
    }));
  }

  public void SetTooltipText(UnityEngine.GameObject target, System.Func<Telmetra.StarDynasties.Engine.Text.LazyText> textGenerator, bool canClickToExpand = false)
  {
    if ((UnityEngine.Object) this.GameObjectTriggeredTextTooltip == (UnityEngine.Object) target && (UnityEngine.Object) (this.Tooltip as RevisedTextTooltip) != (UnityEngine.Object) null)
      (this.Tooltip as RevisedTextTooltip).SetText((Telmetra.StarDynasties.Engine.Text.LazyText) null, textGenerator(), canClickToExpand);
    this.ReplaceTooltip(target, (PointerEventHandler) ((o, e) =>
    {
      // The text is produced when the pointer enters, not when the tooltip appears after the
      // delay.
      this.Show(textGenerator(), canClickToExpand);
      this.GameObjectTriggeredTextTooltip = target;
    }));
  }

  public void ClearTooltip(UnityEngine.GameObject target)
  {
    PointerEventHandler pointerEventHandler;
    // Targets that were never registered are ignored.
    if (!this.PointerEnterHandlers.TryGetValue(target, out pointerEventHandler))
      return;
    // The dictionary entry is kept. ReplaceTooltip overwrites it on the next registration.
    target.GetAddComponent<PointerEnterHandler>().PointerEntered -= pointerEventHandler;
    // Each removal of the PointerExited method delegate cancels one earlier addition.
    target.GetAddComponent<PointerExitHandler>().PointerExited -= new PointerEventHandler(this.PointerExited);
  }

  private void ReplaceTooltip(UnityEngine.GameObject target, PointerEventHandler pointerEnteredEventHandler)
  {
    // Clearing first prevents double subscription. Without it, re-registering would fire both the
    // old and new enter handlers and add a second exit handler.
    this.ClearTooltip(target);
    this.PointerEnterHandlers[target] = pointerEnteredEventHandler;
    target.GetAddComponent<PointerEnterHandler>().PointerEntered += pointerEnteredEventHandler;
    target.GetAddComponent<PointerExitHandler>().PointerExited += new PointerEventHandler(this.PointerExited);
  }

  private void PointerExited(object sender, UnityEngine.EventSystems.PointerEventData e)
  {
    this.Hide();
  }

  private ExtendedBehaviour CreateTooltip(Telmetra.StarDynasties.Engine.Views.ViewBase entityView)
  {
    // The tooltip is chosen by the view's runtime type. Each branch takes an instance from the
    // pool and fills it.
    Telmetra.StarDynasties.Engine.Views.CharacterView characterView = entityView as Telmetra.StarDynasties.Engine.Views.CharacterView;
    if (characterView != null)
    {
      RevisedCharacterTooltipController tooltip = MainManager.GlobalObjectPool.Get<RevisedCharacterTooltipController>();
      // If the data is locked while filling, LockedSimulationDataException is caught, the pooled
      // instance is released and null is returned. Update then retries on later frames.
      try
      {
        tooltip.InitializeRevisedCharacterTooltip(this.GameManager);
        tooltip.Set(characterView);
      }
      catch (Telmetra.StarDynasties.Engine.Views.LockedSimulationDataException)
      {
        MainManager.GlobalObjectPool.Release(tooltip);
        tooltip = (RevisedCharacterTooltipController) null;
      }
      return (ExtendedBehaviour) tooltip;
    }
    Telmetra.StarDynasties.Engine.Views.HouseView houseView = entityView as Telmetra.StarDynasties.Engine.Views.HouseView;
    if (houseView != null)
    {
      DomainTooltipController tooltip = MainManager.GlobalObjectPool.Get<DomainTooltipController>();
      try
      {
        tooltip.InitializeDomainTooltipController(this.GameManager);
        tooltip.Set(houseView);
      }
      catch (Telmetra.StarDynasties.Engine.Views.LockedSimulationDataException)
      {
        MainManager.GlobalObjectPool.Release(tooltip);
        tooltip = (DomainTooltipController) null;
      }
      return (ExtendedBehaviour) tooltip;
    }
    Telmetra.StarDynasties.Engine.Views.StarSystemView starSystemView = entityView as Telmetra.StarDynasties.Engine.Views.StarSystemView;
    if (starSystemView != null)
    {
      RevisedStarSystemTooltipController tooltip = MainManager.GlobalObjectPool.Get<RevisedStarSystemTooltipController>();
      try
      {
        tooltip.InitializeRevisedStarSystemTooltipController(this.GameManager);
        tooltip.Set(starSystemView);
      }
      catch (Telmetra.StarDynasties.Engine.Views.LockedSimulationDataException)
      {
        MainManager.GlobalObjectPool.Release(tooltip);
        tooltip = (RevisedStarSystemTooltipController) null;
      }
      return (ExtendedBehaviour) tooltip;
    }
    Telmetra.StarDynasties.Engine.Views.FactionView factionView = entityView as Telmetra.StarDynasties.Engine.Views.FactionView;
    if (factionView != null)
    {
      // A live faction reuses the HouseView branch through its leading house. Only a dead faction
      // gets its own tooltip.
      if (!factionView.IsDead)
        return this.CreateTooltip(factionView.LeadingHouse);
      DeadFactionTooltipController tooltip = MainManager.GlobalObjectPool.Get<DeadFactionTooltipController>();
      try
      {
        tooltip.InitializeDeadFactionTooltipController(this.GameManager);
        tooltip.Set(factionView);
      }
      catch (Telmetra.StarDynasties.Engine.Views.LockedSimulationDataException)
      {
        MainManager.GlobalObjectPool.Release(tooltip);
        tooltip = (DeadFactionTooltipController) null;
      }
      return (ExtendedBehaviour) tooltip;
    }
    Telmetra.StarDynasties.Engine.Views.Views.LeagueView leagueView = entityView as Telmetra.StarDynasties.Engine.Views.Views.LeagueView;
    // A league shows the tooltip of its archon house, through the HouseView branch.
    if (leagueView != null)
      return this.CreateTooltip(leagueView.ArchonHouse);
    // Any other view type yields null, so no tooltip appears while Update keeps calling the
    // factory.
    return (ExtendedBehaviour) null;
  }
}

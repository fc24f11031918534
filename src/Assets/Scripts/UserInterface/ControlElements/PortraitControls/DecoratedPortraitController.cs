/*
 * Builds a 128 by 128 character card: a pooled portrait fills it, an approval bar runs along the
 * bottom 12 reference units, a column of state icons sits along the right 32 units, and a thin
 * border covers it all. Awake creates these children, and InitializeDecoratedPortraitController
 * must run next, because SetCharacter and the refresh code use GameManager and its
 * ContrastedCharacterManager. SetCharacter stores the character, time and local contrast, then
 * UpdateContents shows or hides the approval bar and rebuilds the state icons. A change of the
 * globally contrasted character re-runs only the approval bar for active cards. Update opens the
 * feeling popup once the tooltip delay has passed after ApprovalRequestTime.
 */
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Geography;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class DecoratedPortraitController : PooledGalaxyUpdateLinkedBehaviour, FeelingLayerControl.IParent
{
    private static ILog Log = LogManager.GetLogger(typeof(DecoratedPortraitController));

    /// <summary>
    /// Reference geometry that is passed with RefRect to UIFactory.SetCustomStretch, so children
    /// are placed within a 128 by 128 frame whatever the card's real size is.
    /// </summary>
    public static readonly Vector2 RefSize = new Vector2(128, 128);
    public static readonly Rect RefRect = new Rect(0, 0, RefSize.x, RefSize.y);
    public static readonly Rect BottomBarRefRect = new Rect(0, 0, RefSize.x, 12);

    protected static readonly Vector2 RefStateSize = new Vector2(32, 32);

    private static readonly Rect StateImageRefRect = new Rect(0, 0, RefStateSize.x, RefStateSize.y);
    /// <summary>
    /// The state column is the rightmost 32 units (x from 96 to 128) across the full 128 height.
    /// </summary>
    private static readonly Rect StateColumnRefRect = new Rect(RefSize.x - RefStateSize.x, 0, RefStateSize.x,
        RefSize.y);

    /// <summary>
    /// Contrast character given by the caller. UpdateContrast passes it to DetermineLocalContrast,
    /// which yields ResolvedContrastCharacter; the bar and the popup use only the resolved value.
    /// </summary>
    private CharacterView LocalContrastCharacter;

    private CharacterView ResolvedContrastCharacter;

    /// <summary>
    /// float.MaxValue means no request is pending: MaxValue plus the small tooltip delay is still
    /// MaxValue in float arithmetic, so the comparison in Update stays false.
    /// </summary>
    private float ApprovalRequestTime;

    private bool IsTooltipped;
    private bool IsClickable;
    private bool IsShowingApproval;

    private FeelingLayerControl FeelingControl;

    /// <summary>
    /// Holds icons in pairs, two per state: an even index is the shadow and the next odd index is
    /// the visible icon. The list only grows; ShowStates deactivates the entries it does not use.
    /// </summary>
    private List<StateIcon> StateImageList = new List<StateIcon>();

    public LayoutElement LayoutElement { get; private set; }

    public EntityDragHandler DragHandler { get; private set; }

    protected CharacterView Character { get; private set; }

    protected WorldTime AtTime { get; private set; }

    protected PortraitController Portrait { get; private set; }

    protected BarController BottomBar { get; private set; }

    protected Image Border { get; private set; }

    protected GameObject StateColumn { get; private set; }

    protected TooltipController TooltipController { get; private set; }

    /// <summary>
    /// Set to Time.time when the pointer leaves the bar, float.MinValue on disable and
    /// float.MaxValue once the popup has been shown.
    /// </summary>
    float FeelingLayerControl.IParent.HideRequestTime { get; set; }

    public event DisposableEventHandler<EntityClickedEventArgs> PortraitClicked;

    protected virtual void Awake()
    {
        name = "Character Card";

        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }

        // These components are added on every Awake with no existence check, unlike the
        // RectTransform above.
        LayoutElement = gameObject.AddComponent<LayoutElement>();
        DragHandler = gameObject.AddComponent<EntityDragHandler>();
        TooltipController = gameObject.AddComponent<TooltipController>();

        // The portrait and the bottom bar come from the global pool, and OnDestroy returns both to
        // it.
        Portrait = MainManager.GlobalObjectPool.Get<PortraitController>(gameObject);
        UIFactory.SetCustomStretch(Portrait.gameObject, 0, 0, 1, 1);
        Portrait.PortraitClicked += Portrait_PortraitClicked;

        BottomBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
        UIFactory.SetCustomStretch(BottomBar.gameObject, RefRect, BottomBarRefRect);

        BottomBar.IsShowingBorder = false;

        ApprovalRequestTime = float.MaxValue;
        BottomBar.PointerEntered += BottomBar_PointerEntered;
        BottomBar.PointerExited += BottomBar_PointerExited;

        StateColumn = UIFactory.CreateEmpty("State Icons", gameObject);
        UIFactory.SetCustomStretch(StateColumn, RefRect, StateColumnRefRect);

        // The border is created last, so it is the last sibling and draws over the portrait, bar
        // and icons. Because raycastTarget is false, clicks pass through it to the portrait.
        Border = UIFactory.CreateWithComponent<Image>("Background Border", gameObject).SetConcise(
            ColorManager.HighlightSecondary, UIFactory._TooltipBorderSpriteThin, type: Image.Type.Sliced);
        UIFactory.SetCustomStretch(Border.gameObject, 0, 0, 1, 1);
        Border.raycastTarget = false;
    }

    /// <summary>
    /// Forwards the tooltip, click and hover flags to the portrait and subscribes to contrast
    /// changes. OnDestroy removes that subscription.
    /// </summary>
    public void InitializeDecoratedPortraitController(GameManager gameManager, bool isTooltipped = true,
        bool isClickable = true, bool isHoverSensitive = true,
        bool isShowingApproval = true, bool isHoverTargetWhenUntooltipped = false)
    {
        if (gameManager == null)
        {
            LoggingHelper.ErrorPause(Log, NameAndType + " cannot be initialized with gameManager=null");
        }

        InitializePooledGalaxyUpdateLinkedBehaviour(gameManager);

        // Uses the GameManager property, which InitializePooledGalaxyUpdateLinkedBehaviour has
        // just set, so these two calls must stay in this order.
        DragHandler.InitializeEntityDragHandler(GameManager);

        IsTooltipped = isTooltipped;
        IsClickable = isClickable;
        IsShowingApproval = isShowingApproval;

        Portrait.InitializePortraitController(gameManager, IsTooltipped, IsClickable, isHoverSensitive, isHoverTargetWhenUntooltipped);

        TooltipController.InitializeTooltipController(GameManager);

        GameManager.ContrastedCharacterManager.ContrastedCharacterChanged += ContrastedCharacterManager_ContrastedCharacterChanged;
    }

    /// <summary>
    /// Drops outside subscribers so that a reused card does not raise clicks or drags to its
    /// previous owner.
    /// </summary>
    public override void OnPoolRelease()
    {
        PortraitClicked = null;

        DragHandler.ClearSubscribers();

        base.OnPoolRelease();
    }

    private void Update()
    {
        // Fires once per request: resetting to MaxValue first stops the next frame from opening
        // the popup again.
        if (Time.time > (ApprovalRequestTime + UIFactory._TooltipDelayTime))
        {
            ApprovalRequestTime = float.MaxValue;
            ShowApprovalDetails();
        }
    }

    private void OnDisable()
    {
        ((FeelingLayerControl.IParent)this).HideRequestTime = float.MinValue;
    }

    /// <summary>
    /// The null checks cover a card that is destroyed before initialization or before Awake has
    /// created its children.
    /// </summary>
    public override void OnDestroy()
    {
        if (GameManager != null && GameManager.ContrastedCharacterManager != null)
        {
            GameManager.ContrastedCharacterManager.ContrastedCharacterChanged -= ContrastedCharacterManager_ContrastedCharacterChanged;
        }
        
        if (Portrait != null)
        {
            MainManager.GlobalObjectPool.Release(Portrait);
        }

        if (BottomBar != null)
        {
            BottomBar.PointerEntered -= BottomBar_PointerEntered;
            BottomBar.PointerExited -= BottomBar_PointerExited;

            MainManager.GlobalObjectPool.Release(BottomBar);
        }

        base.OnDestroy();
    }

    public override void UpdateContents()
    {
        // Removes any open feeling popup on each refresh. ShowApprovalDetails creates a new one
        // when the field reads as null.
        Destroy(FeelingControl);

        // A missing or hidden character hides both the bar and the state column. The icons inside
        // the column keep their old state until ShowStates runs again.
        if (Character == null || !Character.IsVisible)
        {
            BottomBar.gameObject.SetActive(false);
            StateColumn.gameObject.SetActive(false);
        }
        else
        {
            UpdateContrast();

            ShowStates();
        }
    }

    private void ContrastedCharacterManager_ContrastedCharacterChanged(object sender,
        ContrastedCharacterChangedEventArgs eventArgs)
    {
        // Inactive cards skip this update.
        if (gameObject.activeInHierarchy)
        {
            UpdateContrast();
        }
    }

    /// <summary>
    /// A null atTime means the present. UpdateContrast shows the bar only at the present galaxy
    /// time. The card's name includes the character so it can be found in the hierarchy.
    /// </summary>
    public void SetCharacter(CharacterView character, WorldTime atTime = null, CharacterView contrastCharacter = null)
    {
        Character = character;
        AtTime = atTime;
        LocalContrastCharacter = contrastCharacter;

        if (Character == null)
        {
            name = "Character Card";
        }
        else
        {
            name = "Character Card (" + Character + ")";
        }

        DragHandler.Set(Character);

        Portrait.SetPortrait(Character, atTime);

        UpdateContents();
    }

    /// <summary>
    /// Same as SetCharacter, but with the contrast argument before the time.
    /// </summary>
    public void Set(CharacterView character, CharacterView contrastCharacter = null, WorldTime atTime = null)
    {
        SetCharacter(character, atTime, contrastCharacter);
    }

    private void BottomBar_PointerEntered(object sender, PointerEventData eventData)
    {
        
    }

    private void BottomBar_PointerExited(object sender, PointerEventData eventData)
    {
        // Leaving the bar cancels any pending popup request and records when hiding was asked for.
        ApprovalRequestTime = float.MaxValue;
        ((FeelingLayerControl.IParent)this).HideRequestTime = Time.time;
    }

    private void Portrait_PortraitClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        // Forwards the click with this card as the sender, unless a handler further down has
        // already requested cancellation.
        if (!eventArgs.CancelRequested)
        {
            if (PortraitClicked != null)
            {
                PortraitClicked(this, eventArgs);
            }
        }
    }

    private void UpdateContrast()
    {
        ResolvedContrastCharacter = GameManager.ContrastedCharacterManager.DetermineLocalContrast(Character, LocalContrastCharacter);

        // The bar is hidden when there is no character, approval display is off, no contrast
        // resolves, a time other than the current galaxy time is shown, the character is hidden,
        // or no relationship exists. Otherwise its value is the character's approval of the
        // contrast character.
        if (Character == null || !IsShowingApproval || ResolvedContrastCharacter == null || ((AtTime != null && AtTime != GameManager.Game.GalaxyView.CurrentTime) || !Character.IsVisible || Character.RelationshipTo(ResolvedContrastCharacter) == null))
        {
            BottomBar.gameObject.SetActive(false);
        }
        else
        {
            BottomBar.gameObject.SetActive(true);

            BottomBar.Value = Character.ApprovalTo(ResolvedContrastCharacter);
        }
    }

    /// <summary>
    /// Opens the feeling popup beside the approval bar, but only when a relationship exists and it
    /// has at least one feeling.
    /// </summary>
    private void ShowApprovalDetails()
    {
        CharacterRelationshipView relationship = Character.RelationshipTo(ResolvedContrastCharacter);

        if (relationship != null)
        {
            List<Feeling> feelingList = relationship.GetOpinionHierarchy(false).ToList();
            
            if (feelingList.Count > 0)
            {
                RectTransform barRectTransform = BottomBar.gameObject.transform as RectTransform;
                Vector3[] corners = new Vector3[4];

                // Unity returns the corners as bottom-left, top-left, top-right, bottom-right, so
                // index 2 is the top-right corner and index 1 is the top-left corner.
                barRectTransform.GetWorldCorners(corners);
                

                // If the bar's right edge lies in the left half of the screen, the popup opens to
                // the right of its top-right corner. Otherwise it opens from 200 units left of its
                // top-left corner.
                bool isPlaceToRight = corners[2].x < Screen.width * 0.5f;
                
                // Screen coordinates are divided by the UI scale to give canvas units, and y is
                // made relative to the canvas top. Example: scale 2, corner (300, 900), canvas
                // height 1080 gives an anchor of (150, -1080 + 450 = -630).
                Vector2 anchorPoint = isPlaceToRight
                    ? new Vector2(corners[2].x / MainManager.UIScaleManager.ScaleMultiplier, -1.0f * GameManager.MainUICanvas.transform.GetComponent<RectTransform>().rect.height + corners[2].y / MainManager.UIScaleManager.ScaleMultiplier)
                    : new Vector2(corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 200f, -1.0f * GameManager.MainUICanvas.transform.GetComponent<RectTransform>().rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier);

                LazyText opinion;

                float approval = Character.ApprovalTo(ResolvedContrastCharacter);

                // The heading names whichever side is the player as "Your" or "You". Otherwise it
                // names the contrast character.
                if (Character.IsPlayerCharacter)
                {
                    opinion = LazyText.Get().AppendInColor(UIFactory._TextInfoColor, "Your")
                        .Append(" opinion of ", ResolvedContrastCharacter, ": ").AppendColorCoded(approval.IntensityToInt());
                }
                else if (ResolvedContrastCharacter.IsPlayerCharacter)
                {
                    opinion = LazyText.Get("This character's opinion of ").AppendInColor(UIFactory._TextInfoColor, "You").Append(": ").AppendColorCoded(approval.IntensityToInt());
                }
                else
                {
                    opinion = LazyText.Get("This character's opinion of ", ResolvedContrastCharacter, ": ").AppendColorCoded(approval.IntensityToInt());
                }

                // For a character who is not an adult, the popup shows only the overall opinion
                // line, with no listed feelings. Because of the Count check above, at least one
                // feeling must still exist for the popup to open.
                if (!Character.IsAdult)
                {
                    feelingList.Clear();
                }

                if (FeelingControl == null)
                {
                    FeelingControl = UIFactory.CreateWithComponent<FeelingLayerControl>(GameManager.MainUICanvas);
                    FeelingControl.InitializeFeelingLayerControl(GameManager, isPlaceToRight, this);
                    FeelingControl.Show(anchorPoint, feelingList, 0, opinion);
                }
                else
                {
                    FeelingControl.Show(anchorPoint, feelingList, 0, opinion);
                }

                ((FeelingLayerControl.IParent)this).HideRequestTime = float.MaxValue;
            }
        }
    }

    /// <summary>
    /// Lays out one shadow and icon pair per important state, creating pairs lazily and hiding
    /// surplus ones.
    /// </summary>
    private void ShowStates()
    {
        List<ITextElement> stateList = Character.GetImportantStates(AtTime).ToList();

        StateColumn.SetActive(stateList.Count > 0);

        for (int x = 0; x < stateList.Count; x++)
        {
            // Pair x is missing when the list holds fewer than 2x+1 entries. The shadow is created
            // before the icon, so the icon draws on top of it.
            if (StateImageList.Count < (x * 2) + 1)
            {
                GameObject shadow = UIFactory.CreateEmpty("State Shadow", StateColumn);
                StateImageList.Add(shadow.AddComponent<StateIcon>());

                GameObject state = UIFactory.CreateEmpty("State", StateColumn);
                StateImageList.Add(state.AddComponent<StateIcon>());
            }

            // Each pair is re-initialized on every refresh, so reused icons always hold the
            // current GameManager and tooltip controller.
            StateImageList[(x * 2)].InitializeEntityStateIcon(GameManager, TooltipController);
            StateImageList[(x * 2) + 1].InitializeEntityStateIcon(GameManager, TooltipController);

            // with more than three states show staggered images
            float yPosition;

            if (stateList.Count <= 3)
            {
                // Up to three states are stacked without overlap: y is 96, 64 and then 32.
                yPosition = (StateColumnRefRect.height) - ((x + 1) * StateImageRefRect.height);
            }
            else
            {
                // With more states they are spread over 94 units and overlap. For 5 states the
                // step is 94/4 = 23.5, giving y values of 96, 72.5, 49, 25.5 and 2.
                yPosition = (StateColumnRefRect.height - StateImageRefRect.height) - (x * (StateColumnRefRect.height - StateImageRefRect.height - 2) / (stateList.Count - 1));
            }

            // The shadow is offset 2 units right of and above the icon, which is at (0, y - 2).
            UIFactory.SetCustomStretch(StateImageList[(x * 2)].gameObject, StateColumnRefRect, new Rect(2, yPosition, StateImageRefRect.width, StateImageRefRect.height));
            UIFactory.SetCustomStretch(StateImageList[(x * 2) + 1].gameObject, StateColumnRefRect, new Rect(0, yPosition - 2, StateImageRefRect.width, StateImageRefRect.height));

            StateImageList[(x * 2)].gameObject.SetActive(true);
            StateImageList[(x * 2)].SetEntityState(stateList[x], true);

            StateImageList[(x * 2) + 1].gameObject.SetActive(true);
            StateImageList[(x * 2) + 1].SetEntityState(stateList[x], false);
        }

        // Hides every entry from index 2n on, where n is the number of states, so shorter state
        // lists leave no stale icons.
        for (int x = stateList.Count * 2; x < StateImageList.Count; x++)
        {
            StateImageList[x].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A state image that shows a tooltip and forwards clicks on the state's context object. A
    /// given index always has the same shadow role.
    /// </summary>
    private class StateIcon : ExtendedBehaviour, IPointerClickHandler
    {
        private GameManager GameManager;
        private TooltipController TooltipController;

        private Image Image;
        private bool IsShadow;

        private ITextElement EntityState;
        
        private void Awake()
        {
            name = "Entity State";

            Image = gameObject.AddComponent<Image>();

            // Applies a state only if one was assigned before Awake ran. Otherwise SetEntityState
            // applies it once Image exists.
            if (EntityState != null && TooltipController != null)
            {
                Image.SetConcise(EntityState.Image);

                if (IsShadow)
                {
                    // Image color multiplies the sprite, so this tint turns the same image into a
                    // 75% opaque black silhouette.
                    Image.color = new Color(0, 0, 0, 0.75f);
                }

                TooltipController.SetTooltipText(gameObject, EntityState.SubText);
            }
        }

        public void InitializeEntityStateIcon(GameManager gameManager, TooltipController tooltipController)
        {
            GameManager = gameManager;
            TooltipController = tooltipController;
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (EntityState != null && EntityState.ContextObject != null)
            {
                try
                {
                    // The click goes to the central entity view manager along with the pointer
                    // data.
                    GameManager.EntityViewManager.HandleClick(EntityState.ContextObject, eventData);
                }
                catch (NullReferenceException)
                {
                    // Builds a path such as "Entity State->State Icons->Character Card (...)" up
                    // to the root, then rethrows with the original stack trace.
                    string message = "this gameObject chain to root: " + gameObject.name;

                    for (GameObject parent = gameObject.GetParent(); parent != null; parent = parent.GetParent())
                    {
                        message += "->" + parent.name;
                    }

                    Log.Error("NullReferenceException when passing click to GameManager.EntityViewManager, " + message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Requires a non-null state whenever Image exists, because it reads Image and SubText
        /// without a check. The color is set only for shadows, which stay correct because a given
        /// index never changes role.
        /// </summary>
        public void SetEntityState(ITextElement entityState, bool isShadow)
        {
            EntityState = entityState;
            IsShadow = isShadow;

            if (Image != null)
            {
                Image.SetConcise(EntityState.Image);

                if (IsShadow)
                {
                    Image.color = new Color(0, 0, 0, 0.75f);
                }

                TooltipController.SetTooltipText(gameObject, EntityState.SubText);
            }
        }
    }
}

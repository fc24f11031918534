using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;


// Speedy.  StarSystemCardBaseController handles all the grunt work, and this control can layer in extra elements at a decent speed.
internal class StarSystemCardController : ExtendedBehaviour
{
    //======================================   Helpers   ======================================

    // Global Fields.
    //,-----------------------------------------------------------------------,
    private static readonly Vector2 RefSize = new(144, 128);
    public static readonly float AspectRatio = RefSize.x / RefSize.y;

    // Card contents
    private static readonly Rect RefRect = new(Vector2.zero, RefSize);
    private static readonly Rect RefBaseCardRect = new(16f, 0f, RefSize.y, RefSize.y);
    private static readonly Rect RefFlagsRect = new(0f, 0f, 32f, 128f);
    //`-----------------------------------------------------------------------'


    //====================================   Fields   =========================================

    // Child components.
    public EntityDragHandler DragHandler { get { return BaseCard.DragHandler; } }


    // Rendering to texture.
    private StarSystemCardBaseController BaseCard;

    // Component fields.
    private CardFlagsController Flags;

    //--------   Event handler declarations   --------
    // Star system card event relays.
    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;


    //====================   Monobehavior Fucntions   =========================

    private void Awake()
    {
        name = $"Star System Card";

        // Fetch a star system card from the pool.
        BaseCard = MainManager.GlobalObjectPool.Get<StarSystemCardBaseController>(gameObject);
        UIFactory.SetCustomStretch(BaseCard.gameObject, RefRect, RefBaseCardRect);
        BaseCard.CardClicked += BaseCard_CardClicked;               // Click events.

        Flags = UIFactory.CreateWithComponent<CardFlagsController>(gameObject);
        UIFactory.SetCustomStretch(Flags.gameObject, RefRect, RefFlagsRect);
    }   // End Awake()


    public void InitializeStarSystemCardController(GameManager gameManager, bool isClickable = true, bool isTooltipped = true)
    {
        BaseCard.InitializeStarSystemCardBaseController(gameManager, isClickable, isTooltipped);
        Flags.InitializeCardFlagsController(gameManager);
    }   // End InitializeStarSystemCardController()


    private void OnDestroy()
    {
        BaseCard.CardClicked -= BaseCard_CardClicked;               // Click events.

        // Release base star system card back to the pool.
        MainManager.GlobalObjectPool.Release(BaseCard);
    }   // End OnDestroy()




    //================================   Public functions   ==================================

    // Sync card with newly selected star system.
    public void Set(StarSystemView starSystem)
    {
        name = $"Star System Card ({starSystem.GetName(false)})";

        // Base card.
        BaseCard.Set(starSystem);

        // Flags left column.
        Flags.Set(starSystem, null);

    }   // End Set()




    //=======================   EventsHandler override functions   =======================
    //================================================================================
    //--------   CardClicked overrides   --------
    // Pass through card click event.
    private void BaseCard_CardClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null) CardClicked(this, eventArgs);
    }   // End BaseCard_CardClicked()
}

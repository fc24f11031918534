using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.UI;


internal class StarSystemCardBaseController : PooledBehaviour,
IPointerClickHandler,
IPointerEnterHandler,
IPointerExitHandler
{
    //====================================   Fields   =========================================

    // Child components.
    public EntityDragHandler DragHandler { get; private set; }
    protected GameManager GameManager { get; private set; }


    // Rendering to texture.
    private Camera Camera = null;
    private RenderTexture RenderTexture = null;

    // Component fields.
    private RawImage Image;

    // Behavior.
    private TooltipController TooltipController;
    private StarSystemView StarSystem;
    private bool IsClickable;
    private bool IsTooltipped;

    // Border, when tooltip is controlled by another instances of this control.
    private Image Border;

    //--------   Event handler declarations   --------
    //  Card click events.
    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;



    //================================   Monobehavior Functions   ===================================

    // Initiate.
    private void Awake()
    {
        name = $"Star System Card";

        // Add required RectTransforms/components.
        if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();

        //--------   Child components   --------
        // Event handling.
        DragHandler = gameObject.AddComponent<EntityDragHandler>();
        TooltipController = gameObject.AddComponent<TooltipController>();

        // Image to display rendered sprite.
        Image = gameObject.AddComponent<RawImage>();

        // Image - Border.
        Border = UIFactory.CreateWithComponent<Image>("Background Border", gameObject)
            .SetConcise(ColorManager.HighlightSecondary, UIFactory._TooltipBorderSpriteThin, null, UnityEngine.UI.Image.Type.Sliced);
        UIFactory.SetCustomStretch(Border.gameObject, 0f, 0f, 1f, 1f);
        Border.raycastTarget = false;
    }


    // Initialize static/persistent variables/flags.
    public void InitializeStarSystemCardBaseController(GameManager gameManager, bool isClickable = true, bool isTooltipped = true)
    {
        GameManager       = gameManager;
        IsClickable     = isClickable;
        IsTooltipped    = isTooltipped;

        // Initialize child components.
        DragHandler.InitializeEntityDragHandler(GameManager);
        TooltipController.InitializeTooltipController(gameManager);
    }


    // Recycled.
    private void OnEnable()
    {
        // Acquire a camera.
        if (Camera == null)
        {
            Camera = MainManager.CameraPool.Get();
            Camera.depth = 1f;                                      // The flag should always be the backmost camera.
            Camera.cullingMask = 1 << 8;                            // Display the player object.

            // Set render texture.
            RenderTexture = new RenderTexture(256, 256, 16);
            Camera.targetTexture = RenderTexture;
            Image.texture = RenderTexture;

            // Initialize star system.
            if (StarSystem != null) Set(StarSystem);
        }
    }   // End OnEnable()


    // Recycled.
    private void OnDisable()
    {
        if (Camera != null) MainManager.CameraPool.Release(Camera);
        Camera = null;

        RenderTexture.Release();
        RenderTexture = null;
    }


    // Released to the pool.
    public override void OnPoolRelease()
    {
        base.OnPoolRelease();
        StarSystem = null;
    }




    //================================   Public Functions   ==================================

    // Sync card with newly selected star system.
    public void Set(StarSystemView starSystem)
    {
        StarSystem = starSystem;

        DragHandler.Set(StarSystem);

        // Set background.
        MainManager.CameraPool.SetCameraBackground(GameManager, Camera, GameManager.StarData.GetBackground(StarSystem), false);
        // Position camera at focus.
        Vector3 pos = StarSystem.GetPosition();
        Camera.transform.position = new Vector3(pos.x, pos.y, 0f) + GameManager.StarData.GetCameraOffset(StarSystem);
    }   // End Set()


    //=======================   EventHandler override functions   ========================
    //====================================================================================
    //--------   IPointerClickHandler overrides  --------
    // Hook point to enable the summary card to highlight a selected star system.
    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsClickable)
        {
            bool clickAllowed = true;

            if (CardClicked != null)
            {
                using (EntityClickedEventArgs eventArgs = EntityClickedEventArgs.Get(StarSystem, eventData))
                {
                    CardClicked.Invoke(this, eventArgs);
                    clickAllowed = !eventArgs.CancelRequested;
                }
            }
            
            // Trigger 'EntityClicked' event handlers if not cancelled by 'CardClicked'.
            if (clickAllowed) GameManager.EntityViewManager.HandleClick(StarSystem, eventData);
        }
    }   // End OnPointerClick()


    //--------   IPointerEnterHandler overrides  --------
    // Tooltip popup events.
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (IsTooltipped) TooltipController.Show(StarSystem);
    }   // End OnPointerEnter()


    //--------   IPointerExitHandler overrides  --------
    // Tooltip popup events.
    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipController.Hide();
    }   // End OnPointerExit()
}

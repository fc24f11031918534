using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Materials;
using Telmetra.StarDynasties.Engine.Views;


internal class StarFlagController : ExtendedBehaviour,
IPointerClickHandler
{
    //======================   Public Properties and Functions   ===========================

    // Drag Handler.
    public EntityDragHandler DragHandler { get; private set; }

    //--------   Event handler declarations   --------
    // Flag events.
    public delegate void PointerEventHandler(IPointerClickHandler sender, PointerEventData eventData);  // Decleration
    public event PointerEventHandler PointerClicked;    // Event handler.


    //============   Component Controls   =============

    // Star system.
    public StarSystemView StarSystem { get; private set; }

    // Star system flag image.
    private RawImage StarIcon;


    //================================   Monobehavior Functions   ===================================

    // Initiate object.
    private void Awake()
    {
        name = $"Star System Icon";

        // Set RectTransform anchors to top-left.
        if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();

        //--------   EntityDragHandler   --------
        DragHandler = gameObject.AddComponent<EntityDragHandler>();

        //--------   RawImage   --------
        StarIcon = gameObject.AddComponent<RawImage>();
    }


    // Initialize object.
    public void InitializeStarFlagController(GameManager gameManager, StarSystemView starSystem)
    {
        StarSystem          = starSystem;

        //--------   EntityDragHandler   --------
        DragHandler.InitializeEntityDragHandler(gameManager);
        DragHandler.Set(StarSystem);

        StarIcon.texture = MainManager.CameraPool.GetFlag(gameManager, StarSystem);
    }




    //==========================   EventHandler override functions   =============================
    //==========================================================================================
    //--------   IPointerClickHandler overrides  --------
    // Tooltip popup events.
    public void OnPointerClick(PointerEventData eventData)
    {
        if (PointerClicked != null)
        {
            PointerClicked.Invoke(this, eventData);
        }
    }   // End OnPointerClick()
}

/*
 * Builds a square domain card out of stacked UI images and tints them from a domain's flag and
 * house type. Awake creates the layers and the pointer handlers once. One of the two initializers
 * then decides whether the card reacts to clicks and tooltips and whether the border shows. Set
 * supplies the domain and repaints through UpdateContents. Clicks are offered to CardClicked
 * subscribers first, and any of them can cancel the default handling by the entity view manager.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;
using System;
using UnityEngine;
using UnityEngine.UI;

internal class DomainCardBaseController : PooledGalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// Reference size of the card, 128 by 128; RefRect covers that size from the origin.
    /// </summary>
    public static readonly Vector2 RefSize = new Vector2(128f, 128f);
    public static readonly Rect RefRect = new Rect(0f, 0f, RefSize.x, RefSize.y);

    private TooltipController TooltipController;

    private Image Background;
    private Image Pattern;
    private Image Symbol;
    private Image Trim;
    private Image Border;

    /// <summary>
    /// Both flags are set by the initializers and gate the click and enter handlers; the
    /// parameterless initializer turns both off.
    /// </summary>
    private bool IsClickable;
    private bool IsTooltipped;

    #region Domain

    private IDomainView Domain;

    #endregion

    #region House

    /// <summary>
    /// Only Set(HouseView) fills this, and clicks, drags and tooltips all use it, so a card fed
    /// through Set(IDomainView) alone keeps whatever house it had before.
    /// </summary>
    private HouseView House;

    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;

    public EntityDragHandler DragHandler { get; private set; }

    #endregion

    protected virtual void Awake()
    {
        base.name = "Domain Card Base";

        gameObject.GetAddComponent<RectTransform>();

        DragHandler = gameObject.AddComponent<EntityDragHandler>();

        TooltipController = gameObject.AddComponent<TooltipController>();

        #region Background

        // The background sits on the root object and stays a raycast target, so it is what
        // receives the pointer events that the handlers added at the end of Awake listen to.
        Background = gameObject.AddComponent<Image>();
        Background.sprite = MainManager.ResourceManager.GetImage("portrait_diagonal_background");

        #endregion

        #region Symbol

        // Children draw in creation order, so symbol, trim and border stack above the background
        // in that sequence; the symbol is inset, while trim and border stretch over the whole
        // card.
        Symbol = UIFactory.CreateWithComponent<Image>("Symbol", gameObject);
        UIFactory.SetCustomStretch(Symbol.gameObject, .1375f, .075f, .8625f, .8f);
        // Raycasting is turned off on each overlay so pointer events fall through to the root
        // background.
        Symbol.raycastTarget = false;

        #endregion

        #region Trim

        Trim = UIFactory.CreateWithComponent<Image>("Trim", gameObject);
        UIFactory.SetCustomStretch(Trim.gameObject, 0f, 0f, 1f, 1f);
        Trim.sprite = MainManager.ResourceManager.GetImage("domain_rank");
        Trim.raycastTarget = false;

        #endregion

        #region Border

        Border = UIFactory.CreateWithComponent<Image>("Border", gameObject)
            .SetConcise(ColorManager.HighlightSecondary,
                sprite: UIFactory._TooltipBorderSpriteThin,
                type: Image.Type.Sliced);
        UIFactory.SetCustomStretch(Border.gameObject, 0f, 0f, 1f, 1f);
        Border.raycastTarget = false;

        #endregion

        gameObject.AddComponent<PointerClickHandler>().PointerClicked += OnPointerClick;
        gameObject.AddComponent<PointerEnterHandler>().PointerEntered += OnPointerEnter;
        gameObject.AddComponent<PointerExitHandler>().PointerExited += OnPointerExit;
    }

    public void InitializeDomainCardBaseController(GameManager gameManager, bool isClickable = true, bool isTooltipped = true)
    {
        // The drag handler below reads the GameManager property rather than the parameter, so this
        // base initialization has to run first.
        InitializePooledGalaxyUpdateLinkedBehaviour(gameManager, false);

        IsClickable = isClickable;
        IsTooltipped = isTooltipped;

        DragHandler.InitializeEntityDragHandler(GameManager);
        TooltipController.InitializeTooltipController(gameManager);
        Border.gameObject.SetActive(true);
    }

    /// <summary>
    /// Display-only setup: clicks and tooltips are ignored and the border is hidden, and no game
    /// manager is passed to the base or the drag handler.
    /// </summary>
    public void InitializeDomainCardBaseController()
    {
        IsClickable = false;
        IsTooltipped = false;
        Border.gameObject.SetActive(false);
    }

    public override void UpdateContents()
    {
        base.UpdateContents();

        float h;
        float s;
        float v;

        Color.RGBToHSV(Domain.Flag.GetPrimaryColor(), out h, out s, out v);

        // Both flag-driven colours come from the primary colour: the background is darkened by 0.5
        // and the symbol brightened by 0.5.
        Background.color = Domain.Flag.GetPrimaryColor().Darken(0.5f);

        Symbol.sprite = MainManager.ResourceManager.GetImage(Domain.Flag.EmblemID);
        Symbol.color = Domain.Flag.GetPrimaryColor().Brighten(0.5f);

        // Archon, Leader and Ruler each get their own trim colour; any other house type falls
        // through to the noble colour.
        if (Domain.HouseType == HouseType.Archon)
        {
            Trim.color = ColorManager.RankArchon;
        }
        else if (Domain.HouseType == HouseType.Leader)
        {
            Trim.color = ColorManager.RankLeader;
        }
        else if (Domain.HouseType == HouseType.Ruler)
        {
            Trim.color = ColorManager.RankRuler;
        }
        else
        {
            Trim.color = ColorManager.RankNoble;
        }
    }

    public void Set(HouseView house)
    {
        // A HouseView is stored both as the domain to draw and as the house used for drags, clicks
        // and tooltips.
        Domain = house;

        House = house;

        DragHandler.Set(House);

        UpdateContents();
    }

    public void Set(IDomainView house)
    {
        Domain = house;

        UpdateContents();
    }

    private void OnPointerClick(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (IsClickable)
        {
            bool handleClick = true;

            if (CardClicked != null)
            {
                // The args are disposed when this block ends, so subscribers should use them only
                // during the call; any subscriber that sets CancelRequested stops the default
                // handling below.
                using (var eventArgs = EntityClickedEventArgs.Get(House, eventData))
                {
                    CardClicked(this, eventArgs);

                    handleClick = !eventArgs.CancelRequested;
                }
            }

            if (handleClick)
            {
                // Reached when there are no subscribers or none of them cancelled.
                GameManager.EntityViewManager.HandleClick(House, eventData);
            }
        }
    }

    private void OnPointerEnter(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (IsTooltipped)
        {
            TooltipController.Show(House);
        }
    }

    private void OnPointerExit(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Hides unconditionally, even when tooltips are off for this card.
        TooltipController.Hide();
    }
}

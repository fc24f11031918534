/*
 * Composes a 144 by 128 domain card from a base card and a strip of flags, and forwards the base
 * card's clicks as its own. Awake lays out the two children; the initializer and Set pass their
 * arguments through to both; OnDestroy unhooks the click forwarding.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;
using System;
using UnityEngine;
using UnityEngine.UI;

internal class DomainCardController : ExtendedBehaviour
{
    private static readonly Vector2 RefSize = new Vector2(144f, 128f);

    /// <summary>
    /// Width over height: 144 / 128 = 1.125.
    /// </summary>
    public static readonly float AspectRatio = RefSize.x / RefSize.y;

    private static readonly Rect RefRect = new Rect(Vector2.zero, RefSize);
    
    /// <summary>
    /// The base card is a 128 square shifted 16 to the right, so it overlaps the 32-wide flags
    /// strip from 16 to 32; the flags are created later and so are drawn above it.
    /// </summary>
    private static readonly Rect RefBaseCardRect = new Rect(16f, 0f, RefSize.y, RefSize.y);
    private static readonly Rect RefFlagsRect = new Rect(0f, 0f, 32f, 128f);

    private DomainCardBaseController BaseCard;
    private CardFlagsController Flags;

    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;
    
    public EntityDragHandler DragHandler { get { return BaseCard.DragHandler; } }

    private void Awake()
    {
        base.name = "Domain Card";

        BaseCard = UIFactory.CreateWithComponent<DomainCardBaseController>(gameObject);
        UIFactory.SetCustomStretch(BaseCard.gameObject, RefRect, RefBaseCardRect);
        BaseCard.CardClicked += BaseCard_CardClicked;

        Flags = UIFactory.CreateWithComponent<CardFlagsController>(gameObject);
        UIFactory.SetCustomStretch(Flags.gameObject, RefRect, RefFlagsRect);
    }

    public void InitializeDomainCardController(GameManager gameManager, bool isClickable = true, bool isTooltipped = true)
    {
        BaseCard.InitializeDomainCardBaseController(gameManager, isClickable, isTooltipped);
        Flags.InitializeCardFlagsController(gameManager);
    }

    private void OnDestroy()
    {
        BaseCard.CardClicked -= BaseCard_CardClicked;
    }

    private void BaseCard_CardClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        // A click already cancelled by a base-card subscriber is not passed on, and listeners here
        // see this card as the sender.
        if (!eventArgs.CancelRequested && CardClicked != null)
        {
            CardClicked(this, eventArgs);
        }
    }

    public void Set(HouseView house, WorldTime atTime = null)
    {
        name = String.Format("Domain Card ({0})", house.GetName());

        BaseCard.Set(house);
        Flags.Set(house, atTime);
    }
}

/*
 * Shows a single card for an entity view and picks the card kind from the view's runtime type: a
 * character card, a domain card, a star system card, or a dead faction card. Set stores the entity
 * and time, then calls UpdateContents, which sends the entity to one of the SetX methods. Each
 * SetX hides the other sub-cards, creates its own card the first time it is needed, and then fills
 * it. On creation, the card is stretched to fill this object, given the stored clickable and
 * tooltip flags, and subscribed so its clicks and drags are re-raised through this controller's
 * own events.
 */
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;
using System;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using EntityView = Telmetra.StarDynasties.Engine.Views.Views.EntityView;

internal class EntityCardController : GalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// Each sub-card stays null until its kind of entity is first shown, and is reused after that.
    /// </summary>
    private RevisedCharacterCardController CharacterCard;
    private DomainCardController DomainCard;
    private StarSystemCardController StarSystemCard;
    private DeadFactionCardController DeadFactionCard;

    /// <summary>
    /// Kept by Set so that any later UpdateContents call can rebuild the card from the same entity
    /// and time.
    /// </summary>
    private EntityView Entity;
    private WorldTime AtTime;
    private bool IsClickable;
    private bool IsTooltipped;

    public event Action DraggedAway;
    public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;

    /// <summary>
    /// Sub-cards that already exist are re-initialized with the new flags, and ones created later
    /// read the stored flags. The character card takes the tooltip flag before the clickable flag,
    /// while the other three take clickable first.
    /// </summary>
    public void InitializeEntityCardController(GameManager gameManager, bool isClickable = true, bool isTooltipped = true)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        IsClickable = isClickable;
        IsTooltipped = isTooltipped;

        if (CharacterCard != null)
        {
            CharacterCard.InitializeRevisedCharacterCardController(gameManager, IsTooltipped, IsClickable);
        }
        if (DomainCard != null)
        {
            DomainCard.InitializeDomainCardController(gameManager, IsClickable, IsTooltipped);
        }
        if (StarSystemCard != null)
        {
            StarSystemCard.InitializeStarSystemCardController(gameManager, IsClickable, IsTooltipped);
        }
        if (DeadFactionCard != null)
        {
            DeadFactionCard.InitializeDeadFactionCardController(gameManager, IsClickable, IsTooltipped);
        }
    }
    private void Awake()
    {
        name = "Entity Card";
    }

    /// <summary>
    /// The character card is the only sub-card taken from the global object pool, so it is the only
    /// one released back to it here.
    /// </summary>
    protected override void OnDestroy()
	{
		if (CharacterCard != null)
		{
			CharacterCard.PortraitClicked -= this.CharacterCard_PortraitClicked;
            CharacterCard.DragHandler.DraggedAway -= DragHandler_DraggedAway;
            MainManager.GlobalObjectPool.Release(CharacterCard);
        }
		if (DomainCard != null)
		{
            DomainCard.CardClicked -= this.DomainCard_CardClicked;
        }
		if (StarSystemCard != null)
		{
			StarSystemCard.CardClicked -= this.StarSystemCard_CardClicked;
		}
		if (DeadFactionCard != null)
		{
			DeadFactionCard.CardClicked -= this.DeadFactionCard_CardClicked;
		}

        base.OnDestroy();
	}

    public override void UpdateContents()
    {
        base.UpdateContents();

        // A living faction and a league have no card of their own and are shown as the domain card
        // of their house. An entity of any other type, including null, hides every sub-card.
        if (Entity is CharacterView)
        {
            SetCharacter(Entity as CharacterView, AtTime);
        }
        else if (Entity is HouseView)
        {
			SetDomain(Entity as HouseView, AtTime);
        }
        else if (Entity is StarSystemView)
        {
            SetStarSystem(Entity as StarSystemView);
        }
        else if (Entity is FactionView)
        {
            // A dead faction gets the dead faction card. A living one falls through to its house's
            // domain card.
            if ((Entity as FactionView).IsDead)
            {
                SetDeadFaction(Entity as FactionView);
            }
            else
            {
				SetDomain(Entity.GetHouse(), AtTime);
            }
        }
        else if (Entity is LeagueView)
        {
            SetDomain(Entity.GetHouse(), AtTime);
        }
        else
        {
            EnableOnly(null);
        }
    }

    /// <summary>
    /// These four handlers re-raise a sub-card's click with this controller as the sender. A click
    /// whose args already ask for cancellation goes no further.
    /// </summary>
    private void CharacterCard_PortraitClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null)
        {
            CardClicked(this, eventArgs);
        }
    }
    private void DomainCard_CardClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null)
        {
            CardClicked(this, eventArgs);
        }
    }
    private void StarSystemCard_CardClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null)
        {
            CardClicked(this, eventArgs);
        }
    }
    private void DeadFactionCard_CardClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (!eventArgs.CancelRequested && CardClicked != null)
        {
            CardClicked(this, eventArgs);
        }
    }
    /// <summary>
    /// For 144 by 128 the ratio is 144 / 128 = 1.125, exposed so layouts can size a card to keep
    /// its shape.
    /// </summary>
    private static readonly Vector2 RefSize = new Vector2(144f, 128f);
    public static readonly float AspectRatio = RefSize.x / RefSize.y;

    private static ILog Log = LogManager.GetLogger(typeof(EntityCardController));

    private void DragHandler_DraggedAway()
    {
        if (DraggedAway != null)
        {
            DraggedAway();
        }
    }

    public void Set(EntityView entity, WorldTime atTime = null)
    {
        // This reads GameManager.Game, so Set needs the game manager and its game to be present
        // before it is called.
        Log.Debug("GameManager.Game = " + GameManager.Game.ID);

        // The object name reflects the shown entity, for example "Entity Card (Empty)" when the
        // entity is null.
        if (entity == null)
        {
            name = "Entity Card (Empty)";
        }
        else
        {
            name = string.Format("Entity Card ({0})", entity.GetName(false));
        }

        Entity = entity;
        AtTime = atTime;
        UpdateContents();
    }

    /// <summary>
    /// Deactivates every existing sub-card other than the one given, then activates that one.
    /// Passing null hides all of them. When a SetX calls this before its card exists, the argument
    /// is null, so all others are hidden and the new card keeps whatever active state it is created
    /// with.
    /// </summary>
    private void EnableOnly(ExtendedBehaviour card)
    {
        if (CharacterCard != card && CharacterCard != null)
        {
            CharacterCard.gameObject.SetActive(false);
        }
        if (DomainCard != card && DomainCard != null)
        {
            DomainCard.gameObject.SetActive(false);
        }
        if (StarSystemCard != card && StarSystemCard != null)
        {
            StarSystemCard.gameObject.SetActive(false);
        }
        if (DeadFactionCard != card && DeadFactionCard != null)
        {
            DeadFactionCard.gameObject.SetActive(false);
        }

        if (card != null)
        {
            card.gameObject.SetActive(true);
        }
    }

    private void SetCharacter(CharacterView character, WorldTime atTime)
    {
        EnableOnly(CharacterCard);

        if (CharacterCard == null)
        {
            // This comes from the global pool rather than UIFactory, which is why OnDestroy
            // releases it.
            CharacterCard = MainManager.GlobalObjectPool.Get<RevisedCharacterCardController>(gameObject);
            CharacterCard.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
            CharacterCard.InitializeRevisedCharacterCardController(GameManager, IsTooltipped, IsClickable);
            CharacterCard.PortraitClicked += this.CharacterCard_PortraitClicked;
            CharacterCard.DragHandler.DraggedAway += DragHandler_DraggedAway;
        }

        // The middle argument is passed as null, and only the character and time are supplied.
        CharacterCard.Set(character, null, atTime);
    }
    /// <summary>
    /// Takes the house rather than the faction or league view, so every domain-style entity shares
    /// this one card.
    /// </summary>
    private void SetDomain(HouseView house, WorldTime atTime)
    {
        EnableOnly(DomainCard);

        if (DomainCard == null)
        {
            DomainCard = UIFactory.CreateWithComponent<DomainCardController>(gameObject);
            DomainCard.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
            DomainCard.InitializeDomainCardController(GameManager, IsClickable, IsTooltipped);
            DomainCard.CardClicked += DomainCard_CardClicked;
            DomainCard.DragHandler.DraggedAway += DragHandler_DraggedAway;
        }

        DomainCard.Set(house, atTime);
    }
    /// <summary>
    /// The star system card is given no time, so AtTime has no effect on it.
    /// </summary>
    private void SetStarSystem(StarSystemView starSystem)
    {
        EnableOnly(StarSystemCard);

        if (StarSystemCard == null)
        {
            StarSystemCard = UIFactory.CreateWithComponent<StarSystemCardController>(gameObject);
            StarSystemCard.InitializeStarSystemCardController(GameManager, IsClickable, IsTooltipped);
            StarSystemCard.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);

            StarSystemCard.CardClicked += StarSystemCard_CardClicked;
            StarSystemCard.DragHandler.DraggedAway += DragHandler_DraggedAway;
        }

        StarSystemCard.Set(starSystem);
    }
    private void SetDeadFaction(FactionView faction)
    {
        EnableOnly(DeadFactionCard);

        if (DeadFactionCard == null)
        {
            DeadFactionCard = UIFactory.CreateWithComponent<DeadFactionCardController>(gameObject);
            DeadFactionCard.InitializeDeadFactionCardController(GameManager, IsClickable, IsTooltipped);
            DeadFactionCard.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
            // No drag subscription is made here, so dragging a dead faction card does not raise
            // DraggedAway.
            DeadFactionCard.CardClicked += DeadFactionCard_CardClicked;
        }

        DeadFactionCard.Set(faction);
    }
}

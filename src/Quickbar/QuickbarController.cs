/*
 * Runs an eight-slot quickbar: slot 0 holds the contrast character, and seven bookmark slots sit
 * in a separate row, each a nested slot controller wrapping an entity card, a drop target and a
 * hover glow. Awake builds the layout and routes each slot's click, drop and drag-away events back
 * to this controller. InitializeQuickbarController must run after Awake, because the slots, the
 * label and Contrast all use the GameManager it stores. Contrast fills slot 0, updates the label
 * beside it and raises ContrastedCharacterChanged, while drops, Add and Contrast clear an entity's
 * earlier slot so it does not show twice.
 */
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

internal class QuickbarController : ExtendedBehaviour
{
    public static readonly Vector2 PanelSize = new Vector2(400, 120);
    public static readonly Vector2 Margin = new Vector2(6, 10);
    public static readonly Vector2 Spacing = new Vector2(5, 10);

    /// <summary>
    /// With the values above this is (120 - 2*10 - 10) / 2 = 45, so two rows of slots plus margins
    /// and spacing fill the panel height.
    /// </summary>
    private static readonly float SlotHeight = (PanelSize.y - Margin.y * 2 - Spacing.y) / 2;
    public static readonly Vector2 SlotSize = new Vector2(SlotHeight * RevisedCharacterCardController.AspectRatio, SlotHeight);

    private const int NumSecondarySlot = 7;
    /// <summary>
    /// One contrast slot plus seven bookmark slots gives 8, which is also the list capacity and the
    /// valid range 0..7 of the indexer.
    /// </summary>
    public const int NumSlots = 1 + NumSecondarySlot;

    private TextRenderer ContrastedCharacterTextRenderer;
    private Image ConnectorImage;

    private GameManager GameManager;

    /// <summary>
    /// Index 0 is the contrast slot and 1..7 are bookmark slots, in the order AddSlot is called in
    /// Awake.
    /// </summary>
    private List<QuickbarSlotController> SlotList = new List<QuickbarSlotController>(NumSlots);

    /// <summary>
    /// Null when slot 0 is empty.
    /// </summary>
    public CharacterView ContrastedCharacter => SlotList[0].Entity as CharacterView;
    public event Action<CharacterView> ContrastedCharacterChanged;

    public EntityView this[int i]
    {
        get
        {
            return SlotList[i].Entity;
        }
    }

    private void Awake()
    {
        name = "Quickbar";

        // Panel
        UIFactory.SetSize(gameObject, PanelSize);

        // Slot 0 sits at x = 6 with y = 10 + 45 + 10 = 65, one row height plus spacing away from
        // the bookmark row at y = 10.
        AddSlot(new Vector2(Margin.x, Margin.y + SlotSize.y + Spacing.y));
        SlotList[0].Card.CardClicked += OnFirstSlotClicked;
        SlotList[0].DragListener.EntityDropped += e => OnEntityDropped(0, e);
        SlotList[0].DraggedAway += QuickbarController_DraggedAway;

        for (int i = 0; i < NumSecondarySlot; i++)
        {
            // Bookmark slot i + 1 starts at x = 6 + i * (slot width + 5), so seven slots sit side
            // by side.
            AddSlot(new Vector2(Margin.x + i * (SlotSize.x + Spacing.x), Margin.y));
            SlotList[i + 1].Card.CardClicked += OnSecondarySlotClicked;
            // A copy is needed because a for-loop variable is shared across iterations, so a
            // lambda capturing i would see 7 for every slot.
            int slot = i + 1;
            SlotList[i + 1].DragListener.EntityDropped += e => OnEntityDropped(slot, e);
            SlotList[i + 1].DraggedAway += QuickbarController_DraggedAway;
        }

        ContrastedCharacterTextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.5f));
        // The label starts past slot 0, the spacing and a 16-unit inset scaled from card reference
        // width to slot width, and its width is chosen so its right edge lines up with the right
        // edge of the seventh bookmark slot.
        UIFactory.SetPositionInFixedParent(ContrastedCharacterTextRenderer.ContainerObject, new Rect(Margin.x + SlotSize.x + Spacing.x + 16 * SlotSize.x / RevisedCharacterCardController.RefRect.width, Margin.y + SlotSize.y + Spacing.y, 6 * (SlotSize.x + Spacing.x) - Spacing.x - 16 * SlotSize.x / RevisedCharacterCardController.RefRect.width, SlotSize.y));

        ConnectorImage = UIFactory.CreateWithComponent<Image>("Connector", gameObject);
        ConnectorImage.color = ColorLibrary.Seperator.ToColor();
        // Bridges the gap from slot 0's right edge to the label's inset left edge, kept 8 units in
        // from the top and bottom of the slot.
        UIFactory.SetPositionInFixedParent(ConnectorImage.gameObject, new Rect(Margin.x + SlotSize.x, Margin.y + SlotSize.y + Spacing.y + 8, Spacing.x + 16 * SlotSize.x / RevisedCharacterCardController.RefRect.width, SlotSize.y - 16));
    }

    /// <summary>
    /// Clears whichever slot holds the dragged entity; slot 0 goes through Contrast(null) so the
    /// label and ContrastedCharacterChanged follow.
    /// </summary>
    private void QuickbarController_DraggedAway(EntityView entity)
    {
        for (int i = 0; i < SlotList.Count; i++)
        {
            if (SlotList[i].Entity == entity)
            {
                if (i == 0)
                    Contrast(null);
                else
                    SlotList[i].SetEntity(null);
                break;
            }
        }
    }

    /// <summary>
    /// Only Ctrl+right-click clears the contrast slot; CancelRequested is set on the event args
    /// only in that case.
    /// </summary>
    private void OnFirstSlotClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (eventArgs.PointerEventData.button == PointerEventData.InputButton.Right)
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
                Contrast(null);

                eventArgs.CancelRequested = true;
            }
        }
    }

    private void OnSecondarySlotClicked(object sender, EntityClickedEventArgs eventArgs)
    {
        if (eventArgs.PointerEventData.button == PointerEventData.InputButton.Right)
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
                // Starts at 1 because slot 0 has its own handler, and only the first slot holding
                // the clicked entity is cleared.
                for (int i = 1; i < SlotList.Count; i++)
                {
                    if (SlotList[i].Entity == eventArgs.Entity)
                    {
                        SlotList[i].SetEntity(null);
                        break;
                    }
                }
                eventArgs.CancelRequested = true;
            }
        }
    }
    /// <summary>
    /// Handles drag and drop into/within toolbar.
    /// </summary>
    /// <param name="slot">Slot being dropped into.</param>
    /// <param name="entity">Entity being dragged.</param>
    private void OnEntityDropped(int slot, EntityView entity)
    {
        // A non-character dropped on slot 0 is ignored.
        if (slot == 0 && entity is CharacterView character)
        {
            Contrast(character);
        }
        else if (slot > 0)
        {
            // The search includes slot 0, so dragging the contrast character into a bookmark slot
            // clears the contrast first.
            for (int i = 0; i < SlotList.Count; i++)
            {
                if (SlotList[i].Entity == entity)
                {
                    if (i == 0)
                        Contrast(null);
                    else
                        SlotList[i].SetEntity(null);
                    break;
                }
            }
            // Whatever the target slot held is replaced, not moved elsewhere.
            SlotList[slot].SetEntity(entity);
        }
    }

    public void InitializeQuickbarController(GameManager gameManager)
    {
        GameManager = gameManager;

        for (int i = 0; i < SlotList.Count; i++)
        {
            SlotList[i].InitializeQuickbarSlotController(gameManager, i == 0);
        }

        ContrastedCharacterTextRenderer.InitializeTextRenderer(GameManager, TextType.Large, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly, null, null, true);
        ContrastedCharacterTextRenderer.margin = new Vector4(4, 0, 0, 0);
        // Sets the initial label from the contrast manager's character without filling slot 0.
        UpdateLabel(GameManager.ContrastedCharacterManager.ContrastCharacter);
    }

    /// <summary>
    /// Builds the name followed by one role line; the first matching branch wins, so a player
    /// character who also leads a faction shows only "You". A null character gives an empty text.
    /// </summary>
    private void UpdateLabel(CharacterView shownCharacter)
    {
        LazyText text;
        if (shownCharacter != null)
        {
            text = LazyText.Get(shownCharacter);

            if (shownCharacter.IsPlayerCharacter)
                text.Append(Environment.NewLine + "You");
            else if (shownCharacter.IsLeader && shownCharacter.Faction.IsMasterFaction)
                text.Append(Environment.NewLine + "Archon of ", shownCharacter.League);
            else if (shownCharacter.IsLeader)
                text.Append(Environment.NewLine + "Leader of ", shownCharacter.Faction);
            else if (shownCharacter.IsRuler)
                text.Append(Environment.NewLine + "Ruler of ", shownCharacter.GetStarSystem());
            else if (shownCharacter.IsHead)
                text.Append(Environment.NewLine + "Head of ", shownCharacter.House);
            else
                text.Append(Environment.NewLine + "Member of ", shownCharacter.House);
        }
        else
        {
            text = LazyText.Get();
        }
        ContrastedCharacterTextRenderer.SetText(text);
    }

    /// <summary>
    /// An invisible character is ignored with no event raised; null clears the slot and the label.
    /// </summary>
    public void Contrast(CharacterView character)
    {
        if (character != null && !character.IsVisible)
            return;

        // Removing the character from any bookmark slot keeps it from showing twice once slot 0
        // takes it.
        for (int i = 1; i < SlotList.Count; i++)
        {
            if (SlotList[i].Entity == character)
            {
                SlotList[i].SetEntity(null);
                break;
            }
        }

        SlotList[0].SetEntity(character);

        UpdateLabel(character);

        ContrastedCharacterChanged?.Invoke(character);

        // Tutorial
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Contrasted);
    }

    /// <summary>
    /// Places an entity in the first free slot it may use; nothing happens if it is invisible,
    /// already present, or no free slot remains.
    /// </summary>
    public void Add(EntityView entity)
    {
        if (!entity.IsVisible)
            return;

        if (entity is FactionView || entity is LeagueView)
        {
            // A faction or league is bookmarked as its house, and the visibility check below is
            // repeated for that house.
            entity = entity.GetHouse();
        }

        if (!entity.IsVisible)
            return;

        if (SlotList.Exists(s => s.Entity == entity))
            return;

        // A character tries slot 0 first and falls through to the first empty bookmark slot when a
        // contrast character is already set; other entities never reach slot 0.
        int index = entity is CharacterView ? 0 : 1;

        for (int i = index; i < SlotList.Count; i++)
        {
            if (SlotList[i].Entity == null)
            {
                if (i == 0)
                    Contrast((CharacterView)entity);
                else
                    SlotList[i].SetEntity(entity);
                break;
            }
        }

    }

    private void AddSlot(Vector2 pos)
    {
        // Slot names are numbered from 1, so slot 0 is named "Slot (1)".
        var slot = UIFactory.CreateWithComponent<QuickbarSlotController>($"Slot ({SlotList.Count + 1})", gameObject);
        UIFactory.SetPositionInFixedParent(slot.gameObject, new Rect(pos, SlotSize));
        SlotList.Add(slot);
    }

    /// <summary>
    /// One quickbar cell: the background under the card is the drop target and tooltip host, the
    /// card shows the entity, and a glow overlay lights up while a dragged entity hovers; the
    /// first-slot flag picks the tooltip and turns off the tutorial counter.
    /// </summary>
    private class QuickbarSlotController : ExtendedBehaviour
    {
        private GameManager GameManager;

        private bool IsFirstSlot;

        private Image BackgroundImage;
        public EntityCardController Card { get; private set; }
        private Image GlowImage;

        private TooltipController TooltipController;

        public EntityView Entity { get; private set; }

        public event Action<EntityView> DraggedAway;

        public EntityDragListener DragListener { get; private set; }

        private void Awake()
        {
            TooltipController = gameObject.AddComponent<TooltipController>();

            BackgroundImage = UIFactory.CreateWithComponent<Image>("Background Test", gameObject);
            BackgroundImage.SetConcise(new Color(0.0f, 0.0f, 0.0f, 0.5f));
            // Stretches the background over the portrait area of the card reference rect, not the
            // whole slot.
            UIFactory.SetCustomStretch(BackgroundImage.gameObject, RevisedCharacterCardController.RefRect, RevisedCharacterCardController.PortraitRefRect);

            DragListener = BackgroundImage.gameObject.AddComponent<EntityDragListener>();

            DragListener.EntityHoverEntered += DragListener_EntityHover;
            DragListener.EntityHoverExited += DragListener_EntityHoverExited;

            BackgroundImage.gameObject.AddComponent<EntityDragListener>();

            Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
            UIFactory.SetCustomStretch(Card.gameObject, 0, 0, 1, 1);
            Card.DraggedAway += Card_DraggedAway;

            GlowImage = UIFactory.CreateWithComponent<Image>("Glow", gameObject);
            UIFactory.SetCustomStretch(GlowImage.gameObject, RevisedCharacterCardController.RefRect, RevisedCharacterCardController.PortraitRefRect);
            GlowImage.color = new Color(1.0f, 1.0f, 1.0f, 0.125f);
            // Keeps the glow from taking pointer events, so the card and background below still
            // get clicks and drops.
            GlowImage.raycastTarget = false;
            GlowImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called from the controller after Awake, since the tooltip and card need the GameManager.
        /// </summary>
        public void InitializeQuickbarSlotController(GameManager gameManager, bool isFirstSlot)
        {
            GameManager = gameManager;
            IsFirstSlot = isFirstSlot;

            TooltipController.InitializeTooltipController(GameManager);

            Card.InitializeEntityCardController(GameManager, true, true);

            if (isFirstSlot)
            {
                TooltipController.SetTooltipText(BackgroundImage.gameObject,
                    "This is the <h>contrast character</h> slot." + Environment.NewLine + Environment.NewLine
                    + "To see the opinions other characters have of a particular character, place that character in this slot using <h>Ctrl+Click</h>." + Environment.NewLine + Environment.NewLine
                    + "You can clear the slot by <h>dragging</h> the character out of it and releasing it, or by using <h>Ctrl+Right-Click</h>."
                    );
            }
            else
            {
                TooltipController.SetTooltipText(BackgroundImage.gameObject,
                    "This is a quickbar slot." + Environment.NewLine + Environment.NewLine
                    + "<h>Drag</h> an object to it to bookmark that object. <h>Ctrl+Right-Click</h> will place an object in the first available slot." + Environment.NewLine + Environment.NewLine
                    + "You can clear a slot by <h>dragging</h> the object out of it and releasing it, or by using <h>Ctrl+Right-Click</h>."
                    );
            }
        }

        /// <summary>
        /// Forwards with the slot's current entity so the controller can find which slot to clear.
        /// </summary>
        private void Card_DraggedAway()
        {
            DraggedAway?.Invoke(Entity);
        }

        private void DragListener_EntityHover(EntityView obj)
        {
            GlowImage.gameObject.SetActive(true);
        }

        private void DragListener_EntityHoverExited(EntityView obj)
        {
            GlowImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Slot 0 is set only through Contrast, so its label and event stay in step with the card.
        /// </summary>
        public void SetEntity(EntityView entity)
        {
            Entity = entity;

            Card.Set(Entity);

            // Counts every non-null placement into a bookmark slot, including putting an entity
            // back into the slot it came from.
            if (!IsFirstSlot && Entity != null)
                GameManager.Game.TutorialStateManager.Increment(TutorialCounter.AddedToQuickbar);
        }
    }
}

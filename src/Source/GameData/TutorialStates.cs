/*
 * Defines a set of tutorial messages. Each is a TutorialMessage subclass bound to a text key that
 * steers the player by unlocking tutorial locks, moving the map camera, and drawing arrows,
 * rectangles and faction or league glows through GameManager.TutorialDisplayManager. Messages hand
 * off to one another in two ways: a ChainedFromMessageType link set in the constructor, or an
 * explicit ShowMessage call made from OnClose or OnTutorialEvent. Annotations drawn in OnShow are
 * usually cleared and redrawn on TutorialEvent.NewPanel so they match whichever panel is now open.
 * All player data is read from GameManager.Game.GalaxyView at the moment each hook runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using log4net;

using Telmetra.StarDynasties.Engine.Data;
using Telmetra.StarDynasties.Engine.Decisions;
using Telmetra.StarDynasties.Engine.Updates;
using Telmetra.StarDynasties.Engine.Events;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;

#region Core - Suggestions

/// <summary>
/// Closing message of the suggestions section; showing it calls UnlockAll on the tutorial state
/// manager, and closing it records it as seen and reports the end of the tutorial to Steam.
/// </summary>
class HaveFunMessage : TutorialMessage
{
    public HaveFunMessage(GameManager gameManager) : base(gameManager, "HaveFunTutorial.HaveFun")
    {
        // Links this message after SuggestionsMessage in the chained sequence.
        ChainedFromMessageType = typeof(SuggestionsMessage);
    }

    public override void OnShow()
    {
        // Unlocks through UnlockAll rather than single TutorialLock values, unlike the other
        // messages here, which each unlock only the locks named in their own OnShow.
        GameManager.Game.TutorialStateManager.UnlockAll();
    }

    public override void OnClose()
    {
        // The seen record is written before the Steam stat, and both happen on close rather than
        // on show.
        GameManager.Game.TutorialStateManager.TrackSeen<HaveFunMessage>();

        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TutorialEnd, true);
    }
}

/// <summary>
/// Points the player at the suggestions panel and unlocks TutorialLock.Suggestions when shown;
/// HaveFunMessage follows it in the chain.
/// </summary>
class SuggestionsMessage : TutorialMessage
{
    public SuggestionsMessage(GameManager gameManager) : base(gameManager, "HaveFunTutorial.Suggestions")
    {
        Alignment = CornerAlignment.BottomLeft;

        // The y offset is the panel y plus 70 plus the icon height, 10 more than the arrow's first
        // point in OnShow. For example, with a panel y of 0 and an icon height of 40, the message
        // y is 110 and the arrow runs from y 100 to y 50.
        Position = new Vector2(440.0f, (BottomLeftToolbarController.SuggestionsPanelPos.y + 70.0f + RevisedSuggestionPanelController.IconSize.y));
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Suggestions);

        // Both arrow points use the panel x plus half the icon width, which centres the arrow on
        // the icon. Their y values differ by 50 (panel y plus icon height plus 60, then plus 10),
        // so the arrow is vertical.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.SuggestionsPanelPos.x + RevisedSuggestionPanelController.IconSize.x * 0.5f, BottomLeftToolbarController.SuggestionsPanelPos.y + 60.0f + RevisedSuggestionPanelController.IconSize.y), new Vector2(BottomLeftToolbarController.SuggestionsPanelPos.x + RevisedSuggestionPanelController.IconSize.x * 0.5f, BottomLeftToolbarController.SuggestionsPanelPos.y + 10.0f + RevisedSuggestionPanelController.IconSize.y));
    }
}
#endregion

#region Core - Health
/// <summary>
/// Unlocks the health and health details locks and, on close, moves on to the vassal limit message.
/// </summary>
class HealthMessage : TutorialMessage
{
    public HealthMessage(GameManager gameManager) : base(gameManager, "HealthTutorial.Health")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Health);
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.HealthDetails);
    }

    public override void OnClose()
    {
        // Opens VassalLimitMessage only when no update panel is current; if one is showing,
        // nothing further is opened from here.
        if (GameManager.UpdatePanelsManager.CurrentUpdate == null)
            GameManager.TutorialDisplayManager.ShowMessage<VassalLimitMessage>();
    }
}
#endregion

#region Core - Houses
/// <summary>
/// Centres the camera on the player's home system; it follows UncolonizedMessage in the chain and
/// is followed by MembersMessage.
/// </summary>
class HousesMessage : TutorialMessage
{
    public HousesMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.House")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ChainedFromMessageType = typeof(UncolonizedMessage);
    }

    public override void OnShow()
    {
        var PHSPosition = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

        // Keeps the home system's x and y but uses a fixed z of -500 and a second argument of 1.0;
        // MembersMessage issues the same request, so the view holds still when it follows.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(PHSPosition.x, PHSPosition.y, -500.0f), 1.0f);
    }
}

/// <summary>
/// Explains inheritance with the player character and the house heir in the text, and keeps an
/// arrow on screen while the player's house panel is open.
/// </summary>
class InheritanceMessage : TutorialMessage
{
    public InheritanceMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.Inheritance")
    {
        Alignment = CornerAlignment.TopLeft;

        Position = new Vector2(440.0f, -400.0f);
    }

    /// <summary>
    /// Besides filling in the text entries, this draws the house panel arrow, so the arrow appears
    /// whenever the text is populated rather than in OnShow.
    /// </summary>
    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // Both points sit at x 43 and are measured down from the scaled screen height so they
        // follow the screen size; at a scaled height of 1080, the arrow runs from y 495 to y 445.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(43.0f, MainManager.UIScaleManager.ScaledScreenHeight - 585.0f), new Vector2(43.0f, MainManager.UIScaleManager.ScaledScreenHeight - 635.0f));

        textDict["PC"] = GameManager.Game.GalaxyView.PlayerCharacter;
        textDict["PCHeir"] = GameManager.Game.GalaxyView.PlayerHouse.Heir;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // A SubPanel event clears the arrow without redrawing it; only a NewPanel event whose left
        // entity is the player's house brings it back.
        if (tutEvent == TutorialEvent.NewPanel || tutEvent == TutorialEvent.SubPanel)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();

            if (tutEvent == TutorialEvent.NewPanel && GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerHouse)
            {
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(43.0f, MainManager.UIScaleManager.ScaledScreenHeight - 585.0f), new Vector2(43.0f, MainManager.UIScaleManager.ScaledScreenHeight - 635.0f));
            }
        }
    }
}

/// <summary>
/// Has no button (ButtonAction is None), so the player moves on through the SelectPanel event,
/// which opens InheritanceMessage.
/// </summary>
class MembersMessage : TutorialMessage
{
    public MembersMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.Members")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ButtonAction = ButtonActions.None;

        ChainedFromMessageType = typeof(HousesMessage);
    }

    public override void OnShow()
    {
        // Clears the left focus only when it holds the player's house, leaving any other focused
        // entity in place.
        if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerHouse)
            GameManager.EntityViewManager.ClearFocused(true);

        // Highlights the player's faction on the map while the camera moves to the home system.
        GameManager.TutorialDisplayManager.ShowFactionGlow(GameManager.Game.GalaxyView.PlayerFaction);

        var PHSPosition = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(PHSPosition.x, PHSPosition.y, -500.0f), 1.0f);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Any SelectPanel event advances to InheritanceMessage; which panel was selected is not
        // checked.
        if (tutEvent == TutorialEvent.SelectPanel)
            GameManager.TutorialDisplayManager.ShowMessage<InheritanceMessage>();
    }
}

#endregion

#region Core - Victory
/// <summary>
/// Covers victory and loss, unlocks the territory tab and points at it; it follows
/// InheritanceMessage in the chain.
/// </summary>
class VictoryMessage : TutorialMessage
{
    public VictoryMessage(GameManager gameManager) : base(gameManager, "HousesTutorial.VictoryLoss")
    {
        Alignment = CornerAlignment.BottomRight;

        Position = new Vector2(-100.0f, 150.0f);

        ChainedFromMessageType = typeof(InheritanceMessage);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.TerritoryTab);

        // Both points are 66 in from the scaled screen width, so the arrow keeps the same distance
        // from the right edge at any width; it runs from y 90 to y 35.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 66.0f, 90.0f), new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 66.0f, 35.0f));
    }

    public override void OnClose()
    {
        // Closing this message reports the Victory stat to Steam as true.
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.Victory, true);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Once SelectBottom arrives, the arrow is removed and not redrawn for the rest of this
        // message.
        if (tutEvent == TutorialEvent.SelectBottom)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();
        }
    }
}

#endregion

#region Core - Key relationships

/// <summary>
/// Points at the home system on the map and at a spot beside the player character's panel; it
/// follows TabPanelsMessage in the chain.
/// </summary>
class ColoniesMessage : TutorialMessage
{
    public ColoniesMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Colonies")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-100.0f, -100.0f);

        ChainedFromMessageType = typeof(TabPanelsMessage);
    }

    public override void OnShow()
    {
        var PHSPosition = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

        // Uses a second argument of 0.5, half that of the other home-system camera moves in this
        // file.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(PHSPosition.x, PHSPosition.y, -500.0f), 0.5f);

        // The anchored arrow is offset 5 units from the system in x and y; its second argument of
        // 100 by 100 matches every other anchored arrow in this file.
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(PHSPosition + new Vector3(5f, 5f, 0.0f), new Vector2(100.0f, 100.0f));
        // Focuses the player character, the same entity that OnTutorialEvent compares with
        // LeftEntity before redrawing the panel arrow.
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true);

        // A horizontal arrow from x 95 to x 45, at 160 below the scaled screen height.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95.0f, MainManager.UIScaleManager.ScaledScreenHeight - 160.0f), new Vector2(45.0f, MainManager.UIScaleManager.ScaledScreenHeight - 160.0f));

        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.RightClickOnNonSystemSpace);

        // Each of the map-pointing messages (Colonies, Factions, Leagues and Uncolonized) ends
        // OnShow by closing the map level container if it is open.
        GameManager.MapLevelContainer.CloseIfOpen();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // On a new panel the annotations are rebuilt: the map arrow always returns, and the panel
        // arrow returns only when the player character is on the left.
        if (tutEvent == TutorialEvent.NewPanel)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();

            var PHSPosition = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

            GameManager.TutorialDisplayManager.ShowAnchoredArrow(PHSPosition + new Vector3(5f, 5f, 0.0f), new Vector2(100.0f, 100.0f));

            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95.0f, MainManager.UIScaleManager.ScaledScreenHeight - 160.0f), new Vector2(45.0f, MainManager.UIScaleManager.ScaledScreenHeight - 160.0f));
        }
    }
}

/// <summary>
/// Shows the player's faction glow and arrows to the home system, the bottom-left card and the
/// character panel; it follows ColoniesMessage in the chain.
/// </summary>
class FactionsMessage : TutorialMessage
{
    public FactionsMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Factions")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-100.0f, -100.0f);

        ChainedFromMessageType = typeof(ColoniesMessage);
    }

    public override void OnShow()
    {
        var PHSPosition = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

        // Uses z -750 here, against -500 in ColoniesMessage and HousesMessage.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(PHSPosition.x, PHSPosition.y, -750.0f), 1.0f);

        GameManager.TutorialDisplayManager.ShowFactionGlow(GameManager.Game.GalaxyView.PlayerFaction);

        // Offset 20 units in x and y here, against 5 in ColoniesMessage.
        GameManager.TutorialDisplayManager.ShowAnchoredArrow(PHSPosition + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
        // A horizontal arrow at y 75, starting 50 before the card rectangle's x and ending 2 past
        // it; LeaguesMessage draws the same shape at y 111.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50.0f, 75f), new Vector2(BottomLeftToolbarController.CardRect.x + 2.0f, 75.0f));
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true);

        // Points at 90 below the scaled screen height, against 160 in ColoniesMessage and 59 in
        // LeaguesMessage.
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95.0f, MainManager.UIScaleManager.ScaledScreenHeight - 90.0f), new Vector2(45.0f, MainManager.UIScaleManager.ScaledScreenHeight - 90.0f));

        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.RightClickOnColonizedSpace);

        GameManager.MapLevelContainer.CloseIfOpen();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.NewPanel)
        {
            // The glow and both map-side arrows are redrawn after ClearAnnotations on every
            // NewPanel event; only the character panel arrow depends on the left entity.
            GameManager.TutorialDisplayManager.ClearAnnotations();

            var PHSPosition = GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

            GameManager.TutorialDisplayManager.ShowFactionGlow(GameManager.Game.GalaxyView.PlayerFaction);

            GameManager.TutorialDisplayManager.ShowAnchoredArrow(PHSPosition + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
            GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50.0f, 75f), new Vector2(BottomLeftToolbarController.CardRect.x + 2.0f, 75.0f));

            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95.0f, MainManager.UIScaleManager.ScaledScreenHeight - 90.0f), new Vector2(45.0f, MainManager.UIScaleManager.ScaledScreenHeight - 90.0f));
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // PCFaction supplies the player's faction to the message text.
        textDict["PCFaction"] = GameManager.Game.GalaxyView.PlayerFaction;
    }
}

/// <summary>
/// Text and placement only; it follows FactionsMessage and is followed by LeaguesMessage.
/// </summary>
class IndependenceMessage : TutorialMessage
{
    public IndependenceMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Independence")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-100.0f, -100.0f);

        ChainedFromMessageType = typeof(FactionsMessage);
    }
}

/// <summary>
/// Same pattern as FactionsMessage, but centred on the player league's capital system instead of
/// the home system, with the league glow in place of the faction glow.
/// </summary>
class LeaguesMessage : TutorialMessage
{
    public LeaguesMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Leagues")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-100.0f, -100.0f);

        ChainedFromMessageType = typeof(IndependenceMessage);
    }

    public override void OnShow()
    {
        // PlayerLeague and its CapitalSystem are dereferenced here and again on each NewPanel
        // event, so the player must belong to a league with a capital.
        var CPosition = GameManager.Game.GalaxyView.PlayerLeague.CapitalSystem.GetPosition();

        // Uses z -850, the most negative of the camera moves in this file.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(CPosition.x, CPosition.y, -850.0f), 1.0f);

        GameManager.TutorialDisplayManager.ShowLeagueGlow(GameManager.Game.GalaxyView.PlayerLeague);

        GameManager.TutorialDisplayManager.ShowAnchoredArrow(CPosition + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50.0f, 111f), new Vector2(BottomLeftToolbarController.CardRect.x + 2.0f, 111.0f));
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true);

        GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95.0f, MainManager.UIScaleManager.ScaledScreenHeight - 59.0f), new Vector2(45.0f, MainManager.UIScaleManager.ScaledScreenHeight - 59.0f));

        GameManager.MapLevelContainer.CloseIfOpen();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.NewPanel)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();

            var CPosition = GameManager.Game.GalaxyView.PlayerLeague.CapitalSystem.GetPosition();

            GameManager.TutorialDisplayManager.ShowLeagueGlow(GameManager.Game.GalaxyView.PlayerLeague);

            GameManager.TutorialDisplayManager.ShowAnchoredArrow(CPosition + new Vector3(20.0f, 20.0f, 0.0f), new Vector2(100.0f, 100.0f));
            GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.CardRect.x - 50.0f, 111f), new Vector2(BottomLeftToolbarController.CardRect.x + 2.0f, 111.0f));

            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
                GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(95.0f, MainManager.UIScaleManager.ScaledScreenHeight - 59.0f), new Vector2(45.0f, MainManager.UIScaleManager.ScaledScreenHeight - 59.0f));
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["PCLeague"] = GameManager.Game.GalaxyView.PlayerLeague;
        // Adds the league's current archon alongside the league itself.
        textDict["PCLeagueArchon"] = GameManager.Game.GalaxyView.PlayerLeague.CurrentArchon;
    }
}

/// <summary>
/// Moves the camera to the first uncolonized system found outward from the home system and points
/// at it; it follows VassalageMessage in the chain.
/// </summary>
class UncolonizedMessage : TutorialMessage
{
    public UncolonizedMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Uncolonized")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-100.0f, -100.0f);

        ChainedFromMessageType = typeof(VassalageMessage);
    }

    public override void OnShow()
    {
        var system = FindFirstUncolonized();

        var systemPosition = system.GetPosition();
        
        // Uses z -300, the least negative camera z here, with a second argument of 2.0.
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(systemPosition.x, systemPosition.y, -300.0f), 2.0f);

        GameManager.TutorialDisplayManager.ShowAnchoredArrow(systemPosition + new Vector3(2.5f, 2.5f, 0.0f), new Vector2(100.0f, 100.0f));

        GameManager.MapLevelContainer.CloseIfOpen();
    }

    /// <summary>
    /// Breadth-first search outward from the player's home system along LinkedSystems; it returns
    /// the first uncolonized system met, or null when none is reachable. The home system itself is
    /// never tested. Example: home links to A and B, both colonized, and A links to C, which is
    /// uncolonized. At i = 0 it scans home and queues A and B; at i = 1 it scans A, passes home as
    /// colonized and already queued, then returns C.
    /// </summary>
    StarSystemView FindFirstUncolonized()
    {
        // The pooled list serves as the queue. It only grows while the index i walks it, so
        // nothing is removed, and the using block disposes it even on the early return.
        using (var queue = Telmetra.StarDynasties.Engine.Memory.Collections.PooledList<StarSystemView>.Get(100))
        {
            queue.Add(GameManager.Game.GalaxyView.PlayerHomeSystem);

            for (int i = 0; i < queue.Count; ++i)
            {
                foreach (var system in queue[i].LinkedSystems)
                {
                    // Tested before the visited check, so an uncolonized system is returned the
                    // first time it is seen.
                    if (system.IsColonized == false)
                        return system;

                    // Contains is a linear scan, so each check costs time in proportion to the
                    // queue length; it keeps systems from being queued twice when links form
                    // cycles.
                    if (queue.Contains(system) == false)
                        queue.Add(system);
                }
            }
        }

        return null;
    }
}

/// <summary>
/// Text and placement only; it follows LeaguesMessage and is followed by UncolonizedMessage.
/// </summary>
class VassalageMessage : TutorialMessage
{
    public VassalageMessage(GameManager gameManager) : base(gameManager, "KeyRelationshipsTutorial.Vassalage")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ChainedFromMessageType = typeof(LeaguesMessage);
    }
}

#endregion

#region Core - Marriage/Family
/// <summary>
/// Opens the player character's Family sub-panel and outlines a spot in it, redrawing that outline
/// on each new panel.
/// </summary>
class FamilyMessage : TutorialMessage
{
    public FamilyMessage(GameManager gameManager) : base(gameManager, "MarriageTutorial.Family")
    {
        Alignment = CornerAlignment.TopLeft;

        Position = new Vector2(440.0f, -300.0f);
    }

    public override void OnShow()
    {
        // The as-cast on the next line yields null unless the left panel controller is a
        // RevisedCharacterPanelController, so SetSubPanel depends on this Focus call having
        // brought up the character panel.
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerCharacter, true);
        (GameManager.PanelManager.LeftPanelController as RevisedCharacterPanelController).SetSubPanel("Family");

        UpdateAnnotations();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.NewPanel)
            UpdateAnnotations();
    }

    /// <summary>
    /// Shared by OnShow and NewPanel events. It always clears first, then outlines a 50 by 50
    /// square at x 37, 318 below the scaled screen height, only while the player character is the
    /// left entity.
    /// </summary>
    void UpdateAnnotations()
    {
        GameManager.TutorialDisplayManager.ClearAnnotations();

        if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            GameManager.TutorialDisplayManager.ShowRectangle(new Rect(37.0f, MainManager.UIScaleManager.ScaledScreenHeight - 318.0f, 50.0f, 50.0f));
    }
}

/// <summary>
/// Has no button; a SystemPanel event opens HouseLimitMessage, and the outline follows house panels
/// as they open.
/// </summary>
class FindingPartnerMessage : TutorialMessage
{
    public FindingPartnerMessage(GameManager gameManager) : base(gameManager, "MarriageTutorial.FindPartner")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerHouse, true);
        // Outlines a 120 by 30 area at x 190, 115 below the scaled screen height, the same
        // rectangle redrawn on NewPanel.
        GameManager.TutorialDisplayManager.ShowRectangle(new Rect(190.0f, MainManager.UIScaleManager.ScaledScreenHeight - 115.0f, 120.0f, 30.0f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Both ifs are checked independently, though a single event value can match only one of
        // them.
        if (tutEvent == TutorialEvent.SystemPanel)
            GameManager.TutorialDisplayManager.ShowMessage<HouseLimitMessage>();
        
        if (tutEvent == TutorialEvent.NewPanel)
        {
            GameManager.TutorialDisplayManager.ClearAnnotations();

            // Redraws for any house on the left, not only the player's, unlike the entity checks
            // in the other messages here.
            if (GameManager.EntityViewManager.LeftEntity is HouseView)
                GameManager.TutorialDisplayManager.ShowRectangle(new Rect(190.0f, MainManager.UIScaleManager.ScaledScreenHeight - 115.0f, 120.0f, 30.0f));
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["Heir"] = GameManager.Game.GalaxyView.PlayerHouse.Heir;
    }
}

/// <summary>
/// Text-only message naming the player's house; MarriageActionsMessage follows it in the chain.
/// </summary>
class HouseLimitMessage : TutorialMessage
{
    public HouseLimitMessage(GameManager gameManager) : base(gameManager, "MarriageTutorial.HouseSizeLimit")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["PCHouse"] = GameManager.Game.GalaxyView.PlayerHouse;
    }
}

/// <summary>
/// On close, fires ProposeMarriageAction through the tutorial state manager instead of opening a
/// message directly.
/// </summary>
class MarriageActionsMessage : TutorialMessage
{
    public MarriageActionsMessage(GameManager gameManager) : base(gameManager, "MarriageTutorial.MarriageActions")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ChainedFromMessageType = typeof(HouseLimitMessage);
    }

    public override void OnClose()
    {
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.ProposeMarriageAction);
    }
}

/// <summary>
/// Has no button; it advances to FindingPartnerMessage only when the character panel opens while
/// the pending update is the partner-choice decision for the player's heir. It follows
/// FamilyMessage in the chain.
/// </summary>
class MarriageMessage : TutorialMessage
{
    public MarriageMessage(GameManager gameManager) : base(gameManager, "MarriageTutorial.Marriage")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ButtonAction = ButtonActions.None;

        ChainedFromMessageType = typeof(FamilyMessage);
    }

    public override void OnShow()
    {
        // Unlocks the marriage report action, then fires the BattleFinished event through the
        // state manager before adjusting the panel.
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.SendMarriageReportAction);
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.BattleFinished);

        // Switches to the Family sub-panel only when the player character is already on the left,
        // so the cast applies to a character panel.
        if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter)
            (GameManager.PanelManager.LeftPanelController as RevisedCharacterPanelController).SetSubPanel("Family");
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // All three conditions must hold: the event is CharacterPanel, the pending update's Name
        // is the partner-choice decision, and the player's heir is among that update's related
        // characters. The && operator stops at the first false test.
        if (tutEvent == TutorialEvent.CharacterPanel && GameManager.UpdatePanelsManager.PendingUpdate.Name == "Marriage.ChooseMarriagePartnerDecisionUpdate" && GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList.Contains(GameManager.Game.GalaxyView.PlayerHouse.Heir))
            GameManager.TutorialDisplayManager.ShowMessage<FindingPartnerMessage>();
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["Heir"] = GameManager.Game.GalaxyView.PlayerHouse.Heir;
    }
}

#endregion

#region Core - Military

/// <summary>
/// Unlocks vassal settlement; closing opens DiplomacyMessage when no update is current.
/// </summary>
class OtherMilitaryMessage : TutorialMessage
{
    public OtherMilitaryMessage(GameManager gameManager) : base(gameManager, "MilitaryTutorial.OtherTools")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.VassalSettlement);
    }

    public override void OnClose()
    {
        if (GameManager.UpdatePanelsManager.CurrentUpdate == null)
            GameManager.TutorialDisplayManager.ShowMessage<DiplomacyMessage>();
    }
}

#endregion

#region Core - Politics

/// <summary>
/// Unlocks the politics panel and laws. On close it opens OtherMilitaryMessage when no update is
/// current, which in turn leads on to DiplomacyMessage the same way.
/// </summary>
class PoliticsMessage : TutorialMessage
{
    public PoliticsMessage(GameManager gameManager) : base(gameManager, "PoliticsTutorial.Politics")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.PoliticsPanel);
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Laws);
    }

    public override void OnClose()
    {
        if (GameManager.UpdatePanelsManager.CurrentUpdate == null)
            GameManager.TutorialDisplayManager.ShowMessage<OtherMilitaryMessage>();
    }
}

#endregion

#region Core - Punishment
/// <summary>
/// Has no button; it unlocks the jail sentence, follows JusticeMessage in the chain, and opens
/// MilitaryMessage on a SystemPanel event.
/// </summary>
class ExecutorMessage : TutorialMessage
{
    public ExecutorMessage(GameManager gameManager) : base(gameManager, "PunishmentTutorial.Executing")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ButtonAction = ButtonActions.None;

        ChainedFromMessageType = typeof(JusticeMessage);
    }

    public override void OnShow()
    {
        GameManager.Game.TutorialStateManager.Unlock(TutorialLock.SentenceJail);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.SystemPanel)
            GameManager.TutorialDisplayManager.ShowMessage<MilitaryMessage>();
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // PCSystem supplies the player's home system to the message text.
        textDict["PCSystem"] = GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
#endregion
#region Expansion - Opinions
/// <summary>
/// Has no button; it advances once the player character is on the left and that character's last
/// spouse is the contrasted character in the quickbar. It follows HappinessMessage in the chain.
/// </summary>
class OpinionsMessage : TutorialMessage
{
    public OpinionsMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.Opinions")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);

        ButtonAction = ButtonActions.None;

        ChainedFromMessageType = typeof(HappinessMessage);
    }

    public override void OnShow()
    {
        // Outlines a 63 by 65 area at x 4, y 55, with fixed coordinates rather than ones measured
        // from the scaled screen height.
        GameManager.TutorialDisplayManager.ShowRectangle(new Rect(4.0f, 55.0f, 63.0f, 65.0f));
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // Enumerable.Last throws on an empty sequence, so the player character must have at least
        // one spouse. The last spouse is both the one named in the text and the one checked in
        // OnTutorialEvent.
        textDict["Target"] = GameManager.Game.GalaxyView.PlayerCharacter.Spouses.Last();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Either a new panel or a change of contrasted character can complete the step, so the
        // player may open the panel and pick the spouse in either order.
        if (tutEvent == TutorialEvent.NewPanel || tutEvent == TutorialEvent.ContrastCharacter)
        {
            if (GameManager.EntityViewManager.LeftEntity == GameManager.Game.GalaxyView.PlayerCharacter && GameManager.Quickbar.ContrastedCharacter == GameManager.Game.GalaxyView.PlayerCharacter.Spouses.Last())
                GameManager.TutorialDisplayManager.ShowMessage<OpinionDetailsMessage>();
        }
    }
}

/// <summary>
/// Text and placement only.
/// </summary>
class ReactionsMessage : TutorialMessage
{
    public ReactionsMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.Reactions")
    {
        Alignment = CornerAlignment.TopRight;

        Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
    }
}
#endregion

/*
 * Shows a popup window near the mouse cursor that lists the actions available for an entity. It
 * has a button to centre the map on the entity and, for characters, a button to lock them as the
 * quickbar contrast. InitializeContextActionsWindow must run before Show: it stores the
 * GameManager, sets up the window frame, moves the object under the context-action canvas and
 * hides it. Show redirects factions and leagues to a house and updates the buttons. It then
 * chooses between the action list and a cannot-act message, sizes and positions the window, and
 * hides it again if there is nothing to show. Leaving the window with the pointer or selecting an
 * action closes it and fires a tutorial event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Actors;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Text;
using Text = UnityEngine.UI.Text;
using TMPro;

internal class ContextActionsWindow : ExtendedBehaviour, IPointerExitHandler
{
    public const float WindowWidth = 400;
    public const float MaxWindowHeight = 718;
    public const float CannotActNowMessageHeight = 64;

    public static readonly Vector2 Spacing = new Vector2(8, 8);
    private static readonly Vector4 ContentMargin = new Vector4(6, 6, 6, 6);
    /// <summary>
    /// How far the window reaches past the cursor: its left edge sits 10 units left of the mouse
    /// and its top 24 units above it (see SetScreenPos).
    /// </summary>
    private static readonly Vector2 MinMouseOverlap = new Vector2(10, 24);
    /// <summary>
    /// List cells are 400 - 6 - 20 = 374 wide; Resize adds the 20 back, giving the list area a
    /// width of 394.
    /// </summary>
    private static readonly float ListCellWidth = WindowWidth - ContentMargin.x - 20;
    /// <summary>
    /// Full-width button row of 400 - 6 - 6 = 388 by 44. When the contrast button shows, Resize
    /// splits this into two 190-wide buttons with an 8-unit gap.
    /// </summary>
    private static Vector2 ButtonSize = new Vector2(WindowWidth - ContentMargin.x - ContentMargin.z, 44);

    private WindowController Window;
    private TextStyledButtonController CentreInMapButton;
    private TextStyledButtonController ContrastButton;
    private RevisedActionListController ActionListController;
    private TextRenderer CannotActNowMessage;

    private GameManager GameManager;
    /// <summary>
    /// Entity whose actions are listed; after HandleFactionsAndLeagues this is a house rather than
    /// a faction or league.
    /// </summary>
    private EntityView Entity;

    void Awake()
    {
        name = "Context Actions Window";

        gameObject.GetAddComponent<RectTransform>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        Window.IsDarkBackground = true;
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        CentreInMapButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
        CentreInMapButton.Clicked += CentreInMapButton_Clicked;

        ContrastButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
        ContrastButton.Clicked += ContrastButton_Clicked;

        ActionListController = UIFactory.CreateWithComponent<RevisedActionListController>(Window.Content);
        ActionListController.ActionSelected += ActionListController_ActionSelected;

        CannotActNowMessage = TextRenderer.CreateWithinContainer(Window.Content);
        CannotActNowMessage.InitializeTextRenderer(null, TextType.TooltipBody, TextAlignmentOptions.Center,
            LazyText.Get("You cannot trigger actions during events, decisions, or when other characters are taking their turn"),
            TextLinkMode.Inactive);
        // Places the message just under the button row: x 6, y 6 + 44 + 8 = 58, 388 wide and 64
        // high.
        UIFactory.SetPositionInFixedParent(CannotActNowMessage.ContainerObject, new Rect(ContentMargin.x, ContentMargin.y + ButtonSize.y + Spacing.y, WindowWidth - ContentMargin.x - ContentMargin.z, CannotActNowMessageHeight));
    }

    public void InitializeContextActionsWindow(GameManager gameManager)
    {
        GameManager = gameManager;

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, false, WindowController.HeaderType.Window, true, false);

        // The window is parented under the context-action canvas and starts hidden; only Show
        // activates it.
        gameObject.SetParent(GameManager.ContextActionWindowCanvas.gameObject);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moving the pointer off the window closes it. SetScreenPos places the window around the
    /// cursor, so it normally starts out hovered.
    /// </summary>
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        Close();
    }

    void CentreInMapButton_Clicked(object sender, PointerEventData eventData)
    {
        if (Entity != null) GameManager.EntityViewManager.MoveCamera(Entity);
    }

    void ContrastButton_Clicked(object sender, PointerEventData eventData)
    {
        // The button is active only for characters (see UpdateContrastButton), so the cast yields
        // a character whenever the button can be clicked.
        GameManager.Quickbar.Contrast(Entity as CharacterView);
    }

    void ActionListController_ActionSelected()
    {
        Close();
    }

    /// <summary>
    /// A null entity leaves the window as it was and only clears Entity. The title and the
    /// centre-map tooltip use the passed entity. The action list, the contrast button and the
    /// camera target use Entity after redirection. For a faction, the title therefore names the
    /// faction while the list belongs to its leading house.
    /// </summary>
    public void Show(EntityView entity)
    {
        Entity = entity;

        if (Entity != null)
        {
            Window.Set("Actions: " + entity.GetName(false));

            HandleFactionsAndLeagues();

            gameObject.transform.SetSiblingIndex(GameManager.TopLevelWindowsCanvas.transform.childCount - 1);
            gameObject.SetActive(true);

            CentreInMapButton.SetTooltip(GameManager,
                LazyText.Get("Moves the map view so that ", entity, " is in the centre" + Environment.NewLine + Environment.NewLine + "You can ")
                    .AppendInColor(ColorLibrary.TextHighlighted, "Middle-Click")
                    .Append(" or ")
                    .AppendInColor(ColorLibrary.TextHighlighted, "Shift+Click")
                    .Append(" to centre the map on any entity without having to bring up the Context Actions menu"));
            CentreInMapButton.LazyText = LazyText.Get("CENTRE LOCATION IN MAP" + Environment.NewLine)
                .AppendInColor(ColorLibrary.TextHighlighted, "<size=75%>(Shortcut: Middle-Click)</size>");

            // Order matters here. Resize reads which of the contrast button, action list and
            // message are active, so both updates must come first, and SetScreenPos reads the size
            // that Resize has just set.
            UpdateContrastButton();
            UpdateListView();
            Resize();
            SetScreenPos();

            // Hides the window again when acting is allowed but the list came back empty, since
            // the window would otherwise show only the buttons.
            if (ActionListController.ListHeight == 0 && !CannotActNowMessage.ContainerObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every close, whether from pointer exit or a chosen action, reports
    /// ClosedContextActionsWindow to the tutorial state manager.
    /// </summary>
    void Close()
    {
        GameManager.Game.TutorialStateManager.Trigger(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialEvent.ClosedContextActionsWindow);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The checks run in sequence: a faction becomes its leading house, then a league becomes its
    /// archon house, and any other entity is left unchanged.
    /// </summary>
    void HandleFactionsAndLeagues()
    {
        FactionView faction = Entity as FactionView;

        if (faction != null)
        {
            Entity = faction.LeadingHouse;
        }
        
        LeagueView league = Entity as LeagueView;

        if (league != null)
        {
            Entity = league.ArchonHouse;
        }
    }

    void UpdateContrastButton()
    {
        // Only characters can be contrasted.
        if (Entity is CharacterView)
        {
            ContrastButton.gameObject.SetActive(true);
            ContrastButton.SetTooltip(GameManager,
                LazyText.Get("Places ", Entity, " in the first quickbar slot, allowing you to see the detailed opinion reasons other characters have of them" + Environment.NewLine + Environment.NewLine + "You can ")
                    .AppendInColor(ColorLibrary.TextHighlighted, "Ctrl+Click").Append(" a character to to contrast them without having to bring up the Context Actions menu"));
            ContrastButton.LazyText = LazyText.Get("LOCK AS CONTRAST" + Environment.NewLine)
                .AppendInColor(ColorLibrary.TextHighlighted, "<size=75%>(Shortcut: Ctrl+Click)</size>");
        }
        else
        {
            ContrastButton.gameObject.SetActive(false);
        }
    }

    void UpdateListView()
    {
        // Actions are listed only when the game is static and the action manager allows acting;
        // otherwise the message replaces the list. The list is rebuilt for the current entity on
        // every Show.
        if (GameManager.Game.IsStatic && GameManager.ActionManager.IsActingEnabled)
        {
            ActionListController.gameObject.SetActive(true);
            ActionListController.InitializeRevisedActionListController(GameManager, Entity, ListCellWidth);

            CannotActNowMessage.ContainerObject.SetActive(false);
        }
        else
        {
            CannotActNowMessage.ContainerObject.SetActive(true);

            ActionListController.gameObject.SetActive(false);
        }
    }

    void Resize()
    {
        float listWidth = ListCellWidth + 20;

        float windowHeight;

        if (ActionListController.gameObject.activeSelf)
        {
            // Height is top margin, button row, gap, list, bottom margin and header: 6 + 44 + 8 +
            // ListHeight + 6 + HeaderHeight, capped at 718 so that long lists are cut to fit.
            windowHeight = Math.Min(MaxWindowHeight, ContentMargin.y + ButtonSize.y + Spacing.y + ActionListController.ListHeight + ContentMargin.w + WindowController.HeaderHeight);
        }
        else
        {
            // Same stack, with the fixed 64-high message in place of the list.
            windowHeight = Math.Min(MaxWindowHeight, ContentMargin.y + ButtonSize.y + Spacing.y
                + CannotActNowMessageHeight + ContentMargin.w + WindowController.HeaderHeight);
        }

        Vector2 windowDimensions = new Vector2(WindowWidth, windowHeight);
        UIFactory.SetSize(gameObject, windowDimensions);

        Rect centreInMapRect;
        if (ContrastButton.gameObject.activeSelf)
        {
            centreInMapRect = new Rect(ContentMargin.x, ContentMargin.y, (ButtonSize.x - Spacing.x) / 2, ButtonSize.y);
            Rect contrastButtonRect = new Rect(centreInMapRect.xMax + Spacing.x, centreInMapRect.yMin, centreInMapRect.width, ButtonSize.y);
            UIFactory.SetPositionInFixedParent(ContrastButton.gameObject, contrastButtonRect);
        }
        else
        {
            centreInMapRect = new Rect(ContentMargin.x, ContentMargin.y, ButtonSize.x, ButtonSize.y);
        }
        UIFactory.SetPositionInFixedParent(CentreInMapButton.gameObject, centreInMapRect);

        if (ActionListController.gameObject.activeSelf)
        {
            // The list gets whatever height remains below the button row. Without the cap this
            // equals ListHeight. With a ListHeight of 800 the window caps at 718 and the list area
            // shrinks to 718 - HeaderHeight - 64.
            float listHeight = windowDimensions.y - WindowController.HeaderHeight - centreInMapRect.yMax - Spacing.y - ContentMargin.w;
            UIFactory.SetPositionInFixedParent(ActionListController.gameObject, new Rect(ContentMargin.x, centreInMapRect.yMax + Spacing.y, listWidth, listHeight));
        }
    }

    void SetScreenPos()
    {
        Vector2 size = gameObject.GetComponent<RectTransform>().rect.size;

        // Mouse coordinates are divided by ScaleMultiplier to get scaled UI units before the
        // offset is applied. At a multiplier of 2 and mouse x 1000, the left edge is 500 - 10 =
        // 490. It is then pulled left if the window would pass the scaled screen width.
        float targetXLeft = ((Input.mousePosition.x / MainManager.UIScaleManager.ScaleMultiplier) - MinMouseOverlap.x);
        targetXLeft = Math.Min(targetXLeft, MainManager.UIScaleManager.ScaledScreenWidth - size.x);

        // The bottom is placed so the top sits 24 units above the cursor, then clamped at 0. At
        // mouse y 600, multiplier 2 and height 400 this gives 300 + 24 - 400 = -76, which is
        // clamped to 0.
        float targetYBottom = (Input.mousePosition.y / MainManager.UIScaleManager.ScaleMultiplier) + MinMouseOverlap.y - size.y;
        targetYBottom = Math.Max(targetYBottom, 0);

        UIFactory.SetPositionFromBottomLeft(gameObject, targetXLeft, targetYBottom);
    }
}

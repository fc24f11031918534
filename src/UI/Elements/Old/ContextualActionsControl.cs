/*
 * Shows a 32 by 32 icon for a focus object. Hovering it opens a panel listing actions related to
 * that focus, or a message saying that acting is blocked. InitializeContextualActionsControl
 * stores the GameManager and focus, enables interaction and registers the control with the action
 * manager. The control can then be switched with DisableInteraction and EnableInteraction. On
 * hover the panel moves onto the main UI canvas and is sized and placed against the icon's
 * bottom-left corner. Leaving the panel, disabling the object or disabling interaction hides the
 * panel and returns it under the icon.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;

internal class ContextualActionsControl : ExtendedBehaviour, IPointerEnterHandler
{
    private static readonly Vector2 IconSize = new Vector2(32, 32);
    internal static readonly Color IconColorEnabled = UIFactory._ButtonColorNormal;
    internal static readonly Color IconColorDisabled = UIFactory._ButtonColorDisabled;
    internal static readonly string ControlIconSpritePath = "Icons/revolt";
    private const float ActionListWidth = 300;

    private GameManager GameManager;

    /// <summary>
    /// Object whose actions are listed; it is passed to GetActions and appears through its ToString
    /// in the panel title and name.
    /// </summary>
    private object Focus;

    private Image ControlIcon;
    private GameObject ExpandedPanel;
    private TextRenderer ExpandedTitle;
    private ActionListController ActionList;
    private GameObject CantActNowMsgObject;
    private TextRenderer CantActNowMsg;

    /// <summary>
    /// When true, hovering shows the cannot-act message instead of the list, and Refresh keeps the
    /// icon in the disabled colour.
    /// </summary>
    public bool IsInteractionDisabled;

    void Awake()
    {
        name = "Contextual Actions Control";

        if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();
        UIFactory.SetSize(gameObject, IconSize);

        // Control icon
        ControlIcon = gameObject.AddComponent<Image>();
        ControlIcon.sprite = MainManager.ResourceManager.GetImage("contextactions");

        // Expanded Panel
        ExpandedPanel = UIFactory.CreateEmpty("Expanded Actions Window", gameObject);
        UIFactory.AddGeneralBackground(ExpandedPanel);
        ExpandedPanel.SetActive(false);
        ExpandedPanel.AddComponent<ExtendedPointerExitHandler>().PointerExited += ExpandedPanel_PointerExited;

        ExpandedTitle = TextRenderer.CreateWithinContainer(ExpandedPanel);
        UIFactory.SetPositionFromTopLeft(ExpandedTitle.ContainerObject, 4, -2, ActionListWidth - 28, 14);

        ActionList = UIFactory.CreateWithComponent<ActionListController>(ExpandedPanel);

        // Cant Act Now Message
        CantActNowMsgObject = UIFactory.CreateEmpty("Cant Act Now Message", ExpandedPanel);
        UIFactory.AddBorder(CantActNowMsgObject, false);

        CantActNowMsg = TextRenderer.CreateWithinContainer(CantActNowMsgObject);
    }

    public void InitializeContextualActionsControl(GameManager gameManager, object focus)
    {
        GameManager = gameManager;
        Focus = focus;

        // The panel's object name includes the focus so that separate instances can be told apart
        // in the hierarchy.
        ExpandedPanel.name = "Expanded Actions Window (" + focus + ")";

        EnableInteraction();

        if (!GameManager.ActionManager.IsNull()) GameManager.ActionManager.TrackContextualActionControl(this);
    }

    /// <summary>
    /// Hides the panel and puts it back under the icon, so a panel moved to the main canvas does
    /// not stay visible after the icon is disabled.
    /// </summary>
    void OnDisable()
    {
        ExpandedPanel.SetActive(false);
        ExpandedPanel.SetParent(gameObject);
    }

    /// <summary>
    /// The panel may be parented to the main canvas rather than this object, so it is destroyed
    /// explicitly instead of with the icon's children.
    /// </summary>
    void OnDestroy()
    {
        Destroy(ExpandedPanel);
    }

    public void Refresh()
    {
		// In story mode neither the icon colour nor the list changes.
		if (!GameManager.Game.IsInStoryMode)
		{
			if (IsInteractionDisabled)
			{
				ControlIcon.color = IconColorDisabled;
			}
			else
			{
				// Only sets to enabled icon color if actions exist.
				if (GameManager.Game.GalaxyView.GetActions(Focus).Any()) ControlIcon.color = IconColorEnabled;
				else ControlIcon.color = IconColorDisabled;

				// Only a visible panel's list is refreshed; a hidden list is rebuilt on the next
				// hover.
				if (ExpandedPanel.activeInHierarchy) ActionList.Refresh();
			}
		}
    }

    /// <summary>
    /// Hides any open panel at once, so a list opened before acting was blocked is not left on
    /// screen.
    /// </summary>
    internal void DisableInteraction()
    {
        IsInteractionDisabled = true;

        ExpandedPanel.SetActive(false);
        ExpandedPanel.SetParent(gameObject);

        ControlIcon.color = IconColorDisabled;
    }

    internal void EnableInteraction()
    {
        IsInteractionDisabled = false;
        // Refresh recomputes the icon colour from the focus's current actions.
        Refresh();
    }

    // The expand actions panel appears when hover mouse over the icon,
    // and disappears when you unhover
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Disabled branch: shows a fixed 300 by 64 panel holding the title and a 300 by 48 message
        // in place of the list.
        if (IsInteractionDisabled)
        {
            ExpandedPanel.SetParent(GameManager.MainUICanvas);
            ExpandedPanel.SetActive(true);

            ActionList.gameObject.SetActive(false);
            CantActNowMsgObject.SetActive(true);

            UIFactory.SetSize(ExpandedPanel, ActionListWidth, 64);

            // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
            // bottom-right. Only the bottom-left corner is used, divided by ScaleMultiplier into
            // scaled units.
            Vector3[] corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);

            // Place the actions in a box on top
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                Vector2 xy = new Vector2(corners[0].x / MainManager.UIScaleManager.ScaleMultiplier, corners[0].y / MainManager.UIScaleManager.ScaleMultiplier);
                // The prototype layout moves the panel 56 units below the icon's bottom edge.
                UIFactory.SetPositionFromBottomLeft(ExpandedPanel, xy.x, xy.y - 56);
            }
            // Place the actions to the right (default)
            else
            {
                Vector2 xy = new Vector2(corners[0].x / MainManager.UIScaleManager.ScaleMultiplier, corners[0].y / MainManager.UIScaleManager.ScaleMultiplier);
                UIFactory.SetPositionFromBottomLeft(ExpandedPanel, xy.x, xy.y);
            }

            UIFactory.SetCustomStretch(ExpandedTitle.gameObject, 0, 0, 1, 1);
            ExpandedTitle.InitializeTextRenderer(GameManager, TextType.TooltipHeading, TextAlignmentOptions.Left,
                LazyText.Get("Actions Related to ").AppendInColor(UIFactory._TextInfoColor, Focus.ToString()), TextLinkMode.Inactive);

            UIFactory.SetPositionInFixedParent(CantActNowMsgObject, new Rect(0, 0, ActionListWidth, 48));

            UIFactory.SetCustomStretch(CantActNowMsg.ContainerObject, 0, 0, 1, 1);

            UIFactory.SetCustomStretch(CantActNowMsg.gameObject, 0, 0, 1, 1);
            CantActNowMsg.InitializeTextRenderer(GameManager, TextType.TooltipMainText, TextAlignmentOptions.Center,
                LazyText.Get("You cannot trigger actions during events, decisions, or when other characters are taking their turn"), TextLinkMode.Inactive);
            CantActNowMsg.margin = new Vector4(4, 4, 4, 4);
        }
        else
        {
            // With interaction enabled and no actions for the focus, hovering opens nothing.
            int actions = GameManager.Game.GalaxyView.GetActions(Focus).Count();

            if (actions > 0)
            {
                ExpandedPanel.SetParent(GameManager.MainUICanvas);
                ExpandedPanel.SetActive(true);

                CantActNowMsgObject.SetActive(false);

                // Each visible row adds CellHeight - 2, plus 2 overall, with at most 7 rows. For
                // example, with a CellHeight of 24 and 10 actions this gives 22 * 7 + 2 = 156, and
                // the panel is 16 taller for the title, at 172.
                float height = (ActionListController.CellHeight - 2) * Math.Min(actions, 7) + 2;

                // Expand to fit the number of actions, set a max height
                UIFactory.SetSize(ExpandedPanel, ActionListWidth, height + 16);

                Vector3[] corners = new Vector3[4];
                ((RectTransform)transform).GetWorldCorners(corners);

                // Place the actions in a box on top
                if (Settings.UIType == Settings.UITypeSetting.Prototype)
                {
                    Vector2 xy = new Vector2(corners[0].x / MainManager.UIScaleManager.ScaleMultiplier, corners[0].y / MainManager.UIScaleManager.ScaleMultiplier);
                    // The prototype layout shifts the bottom down by the list height minus 18, so
                    // taller lists reach further below the icon.
                    UIFactory.SetPositionFromBottomLeft(ExpandedPanel, xy.x, xy.y - height + 18);
                }
                // Place the actions to the right (default)
                else
                {
                    Vector2 xy = new Vector2(corners[0].x / MainManager.UIScaleManager.ScaleMultiplier, corners[0].y / MainManager.UIScaleManager.ScaleMultiplier);
                    UIFactory.SetPositionFromBottomLeft(ExpandedPanel, xy.x, xy.y);
                }

                UIFactory.SetCustomStretch(ExpandedTitle.gameObject, 0, 0, 1, 1);
                ExpandedTitle.InitializeTextRenderer(GameManager, TextType.TooltipHeading, TextAlignmentOptions.Left,
                    LazyText.Get("Actions Related to ").AppendInColor(UIFactory._TextInfoColor, Focus.ToString()), TextLinkMode.Inactive);

                UIFactory.SetPositionInFixedParent(ActionList.gameObject, new Rect(0, 0, ActionListWidth, height));

                // The list is initialized again on every hover so that it shows the focus's
                // current actions.
                ActionList.InitializeActionListController(GameManager, Focus, TextLinkMode.TooltipOnly);
                ActionList.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Leaving the panel, not the icon, closes it and returns it under the icon, as OnDisable does.
    /// </summary>
    void ExpandedPanel_PointerExited(object sender, PointerEventData eventData)
    {
        ExpandedPanel.SetActive(false);
        ExpandedPanel.SetParent(gameObject);
    }
}

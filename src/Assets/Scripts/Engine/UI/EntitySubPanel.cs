/*
 * Builds a sub-panel whose title area depends on the UI type setting: Awake creates the title text
 * for every type, and only the Standard type adds a subtitle, a hidden help icon and a close icon.
 * InitializeEntitySubPanel must run after Awake, once a game manager is available. It sets the
 * width, registers the canvas with the map camera and configures the text renderers that Awake
 * only created. Clicking the close icon plays a click sound and asks the panel manager to close
 * this panel.
 */
using System;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
internal class EntitySubPanel : EntityPanel
{
    /// <summary>
    /// Title row height used only under the Prototype UI type; every other type takes
    /// UIFactory._TitleHeight instead.
    /// </summary>
    public const float TitleHeightPrototype = 28;
    private const float SubTitleHeight = 16;

    public EntitySubPanel() : base() { }

    protected TextRenderer TitleText { get; private set; }

    protected TextRenderer SubTitleText { get; private set; }

    protected Image HelpIcon { get; private set; }

    protected Image CloseIcon { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        name = "Entity Sub-Panel (Uninitialized)";

        TitleText = TextRenderer.CreateWithinContainer(gameObject);
        if (Settings.UIType == Settings.UITypeSetting.Prototype)
        {
            TitleText.ContainerLayoutElement.SetConcise(0f, TitleHeightPrototype, 0f, 0f, 0f, 0f);
        }
        else
        {
            TitleText.ContainerLayoutElement.SetConcise(0f, UIFactory._TitleHeight, 0f, 0f, 0f, 0f);
        }
        // Only the Standard type gets a subtitle and icons, so under any other type SubTitleText,
        // HelpIcon and CloseIcon stay null.
        if (Settings.UIType == Settings.UITypeSetting.Standard)
        {
            gameObject.GetComponent<VerticalLayoutGroup>().SetConcise(
                new RectOffset(2, 2, 0, 2),
                TextAnchor.UpperLeft,
                true,
                true,
                true,
                true,
                0f);

            SubTitleText = TextRenderer.CreateWithinContainer(gameObject);
            SubTitleText.ContainerLayoutElement.SetConcise(0f, SubTitleHeight, 0f, 0f, 0f, 0f);

            HelpIcon = UIFactory.CreateWithComponent<Image>(gameObject);
            HelpIcon.SetConcise(Color.gray,
                MainManager.ResourceManager.GetImage("helpicon"),
                null, Image.Type.Simple);
            // ignoreLayout takes the icon out of the vertical layout so it is placed by the
            // explicit offsets below rather than stacked as another row; the offsets are a quarter
            // of the combined title and subtitle height and the size is half of it.
            HelpIcon.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            UIFactory.SetPositionFromTopLeft(HelpIcon.gameObject, (UIFactory._TitleHeight + SubTitleHeight) * 0.25f, -(UIFactory._TitleHeight + SubTitleHeight) * 0.25f, (UIFactory._TitleHeight + SubTitleHeight) * 0.5f, (UIFactory._TitleHeight + SubTitleHeight) * 0.5f);

            // Created hidden; nothing in this class shows it.
            HelpIcon.gameObject.SetActive(false);

            CloseIcon = UIFactory.CreateWithComponent<Image>(gameObject);
            CloseIcon.SetConcise(UIFactory._BorderColor,
                MainManager.ResourceManager.GetImage("Close"),
                null, Image.Type.Simple);
            CloseIcon.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            UIFactory.SetPositionFromTopRight(CloseIcon.gameObject, (UIFactory._TitleHeight + SubTitleHeight) * 0.25f, -(UIFactory._TitleHeight + SubTitleHeight) * 0.25f, (UIFactory._TitleHeight + SubTitleHeight) * 0.5f, (UIFactory._TitleHeight + SubTitleHeight) * 0.5f);

            CloseIcon.gameObject.AddComponent<PointerClickHandler>().PointerClicked += CloseIcon_PointerClicked;
        }
    }

    public void InitializeEntitySubPanel(GameManager gameManager, int widthInSlots)
    {
        InitializeEntityPanel(gameManager);

        GameManager.MapCameraMovement.RegisterBlockingCanvas(GetComponent<Canvas>());

        // Width is 320 units per slot, so widthInSlots 2 gives 640.
        UIFactory.SetSize(gameObject, widthInSlots * 320f, -1);
        
        if (Settings.UIType == Settings.UITypeSetting.Prototype)
        {
            TitleText.InitializeTextRenderer(GameManager, TextType.RegularBig1, TMPro.TextAlignmentOptions.TopLeft, textLinkMode: TextLinkMode.TooltipOnly, underlineColor: ColorManager.Highlight,
                fitToContent: true);
        }
        else
        {
            TitleText.InitializeTextRenderer(GameManager, TextType.RegularBold, TMPro.TextAlignmentOptions.Center, textLinkMode: TextLinkMode.Active,
                fitToContent: true);
        }

        // Null unless the Standard UI type created it in Awake.
        if (SubTitleText != null)
        {
            SubTitleText.InitializeTextRenderer(GameManager, TextType.RegularSmall, TMPro.TextAlignmentOptions.Center, textLinkMode: TextLinkMode.Active,
                fitToContent: true);
        }

        name = "Entity Sub-Panel (Initialized)";
    }

    public void Reset(GameManager gameManager)
    {
        // Only an uninitialized panel is touched, and only the base panel setup runs; sizing,
        // canvas registration and text setup from InitializeEntitySubPanel are not redone.
        if (GameManager == null)
        {
            InitializeEntityPanel(gameManager);
        }
    }

    private void CloseIcon_PointerClicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

        // Logged with this game object as the context object, so the console entry points at the
        // panel.
        if (GameManager == null)
        {
            Debug.LogError("GameManager is null", gameObject);
        }

        GameManager.PanelManager.ClosePanel(this);
    }
}

/*
 * A base panel for entity views that lives on its own Canvas with a GraphicRaycaster. Its width is
 * fixed at 320 and its height comes from its content through a fitter and a vertical layout. A
 * blurred background image is added only under the standard UI type. Initialization registers the
 * canvas with map camera movement as a blocking canvas, and OnDestroy unregisters it.
 */
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

internal class EntityPanel : PooledGalaxyUpdateLinkedBehaviour
{
    protected virtual void Awake()
    {
        name = "Entity Panel";

        // A RectTransform is added only when it is not already present, so an existing one is
        // kept.
        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();

        gameObject.SetSize(320f, -1f);

        if (Settings.UIType == Settings.UITypeSetting.Standard)
        {
            gameObject.AddComponent<Image>().material = UIFactory._DarkBlur;
        }

        gameObject.AddContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        gameObject.AddComponent<VerticalLayoutGroup>();
    }
    public void InitializeEntityPanel(GameManager gameManager)
    {
        InitializePooledGalaxyUpdateLinkedBehaviour(gameManager);

        GameManager.MapCameraMovement.RegisterBlockingCanvas(GetComponent<Canvas>());
        // The object's name changes once initialization has run, which marks initialized panels in
        // the hierarchy.
        name = "Entity Panel (Initialized)";
    }
    public override void OnDestroy()
    {
        // The null checks cover a panel destroyed before InitializeEntityPanel ran, when
        // GameManager was never assigned.
        if (GameManager != null && GameManager.MapCameraMovement != null)
        {
            GameManager.MapCameraMovement.UnregisterBlockingCanvas(GetComponent<Canvas>());
        }

        base.OnDestroy();
    }
}

/*
 * Builds a row with an icon and a horizontal bar that show how the public views one character, and
 * a hover popup that breaks that opinion down. Awake creates the child objects.
 * InitializeGeneralOpinionController must run before the first hover, because the pointer handlers
 * use GameManager. Set fills the bar and icon and destroys any old popup. Hovering the bar creates
 * one FeelingLayerControl, or reuses it, placed beside this control. The popup gets this object as
 * its IParent, and HideRequestTime, shared through that interface, is raised while the pointer is
 * over the bar and set back to the current time when it leaves.
 */
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class GeneralOpinionController : ExtendedBehaviour, FeelingLayerControl.IParent
{
    // Components
    public LayoutElement LayoutElement { get; private set; }
    Image GeneralOpinionIcon;
    BarController GeneralOpinionBar;
    GameManager GameManager;
    CharacterView Character;
    bool IsDirectionLeft;
    FeelingLayerControl FeelingControl;

    TooltipController TooltipController;

    #region FeelingLayerControl.IParent properties

    /// <summary>
    /// Explicit interface property, so this class reads and writes it through a cast. It holds
    /// float.MaxValue while the pointer is over the bar and the Time.time of the last exit or
    /// disable otherwise.
    /// </summary>
    float FeelingLayerControl.IParent.HideRequestTime { get; set; }

    #endregion

    void Awake()
    {
        this.name = "General Opinion Control";
        LayoutElement = this.gameObject.AddComponent<LayoutElement>();

        this.gameObject.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(2, 4, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 2);

        GameObject leftIconObject = UIFactory.CreateEmpty("Left Icon", this.gameObject);
        GeneralOpinionIcon = leftIconObject.AddComponent<Image>();
        leftIconObject.AddComponent<LayoutElement>().SetConcise(20, 20, 0, 0, 0, 0);

        GameObject barContainerObject = UIFactory.CreateEmpty("Bar Container", this.gameObject);
        barContainerObject.AddComponent<LayoutElement>().SetConcise(0, 0, 0, 0, 100000, 100000);
        barContainerObject.AddComponent<VerticalLayoutGroup>().SetConcise(new RectOffset(0, 0, 3, 3), TextAnchor.UpperLeft, true, true, true, true);
        GeneralOpinionBar = UIFactory.CreateWithComponent<BarController>(barContainerObject);
        GeneralOpinionBar.IsVertical = false;
        // Only the bar opens the breakdown popup; the icon gets a plain text tooltip in Set
        // instead.
        GeneralOpinionBar.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += GeneralOpinionBar_PointerEntered;
        GeneralOpinionBar.gameObject.AddComponent<PointerExitHandler>().PointerExited += GeneralOpinionBar_PointerExited;

        this.TooltipController = this.gameObject.AddComponent<TooltipController>();
    }

    /// <summary>
    /// Must be called after Awake and before Set or any hover, since the tooltip controller and the
    /// popup code both need the GameManager.
    /// </summary>
    public void InitializeGeneralOpinionController(GameManager gameManager)
    {
        GameManager = gameManager;
        TooltipController.InitializeTooltipController(gameManager);
    }

    /// <summary>
    /// Math.Min only ever moves a hide request earlier. If the control is disabled while hovered
    /// (float.MaxValue), the request becomes the current time, so the popup still gets a hide time
    /// even without a pointer-exit event. An earlier exit at 3.0 stays 3.0 when the control is
    /// disabled at 5.0.
    /// </summary>
    void OnDisable()
    {
        (this as FeelingLayerControl.IParent).HideRequestTime = Math.Min((this as FeelingLayerControl.IParent).HideRequestTime, Time.time);
    }

    public void Set(CharacterView character, bool isDirectionLeft)
    {
        this.Character = character;
        this.IsDirectionLeft = isDirectionLeft;

        // The old popup was built for the previous character and side, so it is destroyed; the
        // next hover creates a new one.
        if (FeelingControl != null)
        {
            GameObject.Destroy(FeelingControl.gameObject);
        }

        GeneralOpinionBar.Value = character.GeneralOpinion;
        // Zero counts as non-negative and gets the ThouShalt icon.
        if (character.GeneralOpinion >= 0f)
        {
            GeneralOpinionIcon.SetConcise(MoralActOutcomeView.ThouShaltElement.Image);
        }
        else
        {
            GeneralOpinionIcon.SetConcise(MoralActOutcomeView.ThouShaltNotElement.Image);
        }
        TooltipController.SetTooltipText(GeneralOpinionIcon.gameObject, LazyText.Get(
            "The public's general opinion of this character gives you a good idea whether a character is generally liked or disliked.  Of course, even " +
            "generally hated characters will be liked by some characters, and even saints will be resented by a few characters.", Environment.NewLine, Environment.NewLine)
            .AppendInColor(UIFactory._TextInfoColor, "Mouse-over the bar to see a breakdown of the opinion"), false);
    }

    void GeneralOpinionBar_PointerEntered(object sender, PointerEventData eventData)
    {
        // Materialized once so that Count, Sum and Show all work on the same snapshot of the
        // hierarchy. An empty hierarchy shows no popup and leaves HideRequestTime unchanged.
        var hierarchy = Character.GetGeneralOpinionHierarchy().ToList();
        if (hierarchy.Count > 0)
        {
            RectTransform parentRectTransform = this.gameObject.transform as RectTransform;
            Vector3[] parentCorners = new Vector3[4];
            parentRectTransform.GetWorldCorners(parentCorners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 2 is
            // the top-right corner and index 1 the top-left. Dividing by ScaleMultiplier turns
            // world units into canvas units. The y value is the corner height plus 20, taken from
            // the top of the canvas as a negative offset. With a 1080-high canvas, a corner y of
            // 500 and scale 1, y = -1080 + 520 = -560.
            Vector2 pivotCorner = IsDirectionLeft ?
                new Vector2(parentCorners[2].x / MainManager.UIScaleManager.ScaleMultiplier - 5f, ((GameManager.MainUICanvas.transform as RectTransform).rect.height) * -1f + ((parentCorners[2].y + 20) / MainManager.UIScaleManager.ScaleMultiplier)) :
                new Vector2(parentCorners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 175f, ((GameManager.MainUICanvas.transform as RectTransform).rect.height) * -1f + ((parentCorners[1].y + 20) / MainManager.UIScaleManager.ScaleMultiplier));

            if (FeelingControl == null)
            {
                // Created once under the main canvas, not under this control, and reused on later
                // hovers until Set destroys it.
                FeelingControl = UIFactory.CreateWithComponent<FeelingLayerControl>(GameManager.MainUICanvas);
                FeelingControl.InitializeFeelingLayerControl(GameManager, IsDirectionLeft, rootControl: this);

                // The header total is the sum of intensities scaled to percent and rounded;
                // intensities 0.25 and -0.1 give 15.
                FeelingControl.Show(pivotCorner, hierarchy, 0, LazyText.Get("Public's General Opinion of this character: ").AppendColorCoded((int)Math.Round(hierarchy.Sum(f => f.Intensity * 100))));
            }
            else
            {
                FeelingControl.Show(pivotCorner, hierarchy.ToList(), 0, LazyText.Get("Public's General Opinion of this character: ").AppendColorCoded((int)Math.Round(hierarchy.Sum(f => f.Intensity * 100))));
            }
            (this as FeelingLayerControl.IParent).HideRequestTime = float.MaxValue;
        }
    }

    /// <summary>
    /// Stores the exit time instead of hiding the popup directly.
    /// </summary>
    void GeneralOpinionBar_PointerExited(object sender, PointerEventData eventData)
    {
        (this as FeelingLayerControl.IParent).HideRequestTime = Time.time;
    }
}

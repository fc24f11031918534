/*
 * Draws one star system on the galaxy map and routes pointer input on it. InitializeStarController
 * binds the view, tints the particle systems and a per-star copy of the mesh material from the
 * star data, subscribes to hover changes, and then calls UpdateContents. UpdateContents sets
 * visibility, size and the focus glow ring. Pointer enter and exit show or hide a tooltip and
 * report hover to the system chooser, and clicks go to the entity view manager once the tutorial
 * has unlocked systems. The glow ring lights when the star is in the chooser's list or when the
 * hovered entity is related to this system.
 */
using log4net;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

internal class StarController : MapUpdateLinkedBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IHoveredEntityChangedHandler
{
    [Header("References")]
    [Tooltip("Glow Particles Game Object")]
    public GameObject GlowParticles;

    [Tooltip("Flare Particles Game Object")]
    public GameObject FlareParticles;

    [Tooltip("Big Flare Particles Game Object")]
    public GameObject BigFlareParticles;

    private static readonly ILog Log = LogManager.GetLogger(typeof(StarController));

    private MapManager MapManager;

    private TooltipController TooltipController;

    private Material Material;

    private GameObject FocusedGlow;

    private SpriteRenderer FocusedGlowSprite;

    private EntityDragHandler DragHandler;

    public StarSystemView StarSystem
    {
        get;
        private set;
    }

    /// <summary>
    /// Radius is half the uniform scale. The setter gives the ring a local scale of 5 / radius, so
    /// its world scale is 2r × 5/r = 10 whatever the star size; for r = 0.5 the star scale is 1 and
    /// the ring scale is 10. The setter touches FocusedGlow, so it can only run after Awake.
    /// </summary>
    public float Radius
    {
        get
        {
            return transform.localScale.x / 2f;
        }
        private set
        {
            transform.localScale = new Vector3(value * 2f, value * 2f, value * 2f);
            FocusedGlow.transform.localScale = new Vector3(5f / value, 5f / value, 5f / value);
        }
    }

    /// <summary>
    /// Adds the drag and tooltip components and builds the glow ring child with a Billboard
    /// component, hidden until UpdateContents turns it on.
    /// </summary>
    private void Awake()
    {
        gameObject.SetLayerRecursively(8);
        this.DragHandler = gameObject.AddComponent<EntityDragHandler>();
        this.TooltipController = gameObject.AddComponent<TooltipController>();
        this.FocusedGlow = new GameObject(name);
        this.FocusedGlow.transform.SetParent(gameObject.transform);
        this.FocusedGlow.transform.localScale = new Vector3(1f, 1f, 1f);
        this.FocusedGlowSprite = this.FocusedGlow.AddComponent<SpriteRenderer>();
        this.FocusedGlowSprite.sprite = MainManager.ResourceManager.GetImage("glowring");
        this.FocusedGlow.AddComponent<Billboard>();
        this.FocusedGlow.SetActive(false);
    }

    /// <summary>
    /// A null gameManager is reported through ErrorPause, but initialization still continues.
    /// Unsubscribing from the current GameManager first lets this run again on a reused star
    /// without leaving a second hover subscription.
    /// </summary>
    public void InitializeStarController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem)
    {
        if (gameManager == null)
        {
            LoggingHelper.ErrorPause(StarController.Log, this.NameAndType + " cannot be initialized with gameManager=null");
        }
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }
        InitializeMapUpdateLinkedBehaviour(gameManager, true);
        this.DragHandler.InitializeEntityDragHandler(gameManager);
        this.TooltipController.InitializeTooltipController(GameManager);
        this.MapManager = mapManager;
        this.StarSystem = starSystem;
        this.DragHandler.Set(this.StarSystem);
        transform.position = this.StarSystem.GetPosition();
        var main = GlowParticles.GetComponent<ParticleSystem>().main;
        main.startColor = GameManager.StarData.GetPrimaryColor(this.StarSystem);
        var main2 = FlareParticles.GetComponent<ParticleSystem>().main;
        main2.startColor = GameManager.StarData.GetSecondaryColor(this.StarSystem);
        var main3 = BigFlareParticles.GetComponent<ParticleSystem>().main;
        main3.startColor = GameManager.StarData.GetSecondaryColor(this.StarSystem);
        // Reading .material gives this renderer its own material instance, so the shader values
        // set below affect only this star.
        Material = GetComponent<MeshRenderer>().material;
        Material.SetFloat("_Hue", GameManager.StarData.GetHue(this.StarSystem));
        Material.SetFloat("_Saturation", GameManager.StarData.GetSaturation(this.StarSystem));
        Material.SetFloat("_Brightness", GameManager.StarData.GetBrightness(this.StarSystem));
        Material.SetFloat("_Contour", GameManager.StarData.GetContour(this.StarSystem));
        Material.SetFloat("_Contrast", GameManager.StarData.GetContrast(this.StarSystem));
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Subscribe(this);
        }
        UpdateContents();
    }

    protected override void OnDestroy()
    {
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }
        base.OnDestroy();
    }

    public override void UpdateContents()
    {
        // A star the player cannot see is deactivated entirely unless the map shows non-visible
        // systems.
        bool isVisible = this.StarSystem.IsVisible || MapManager.ShowNonVisible;
        gameObject.SetActive(isVisible);
        if (isVisible)
        {
            // Colonized stars scale a base radius by the star's relative size; a capital radius of
            // 2 with relative size 1.5 gives radius 3 and a scale of 6. Uncolonized stars all use
            // the same empty radius.
            if (StarSystem.IsColonized)
            {
                if (StarSystem.IsCapitalSystem)
                {
                    Radius = MapManager.CapitalStarRadius * GameManager.StarData.GetRelativeSize(StarSystem);
                }
                else
                {
                    Radius = MapManager.ColonizedStarRadius * GameManager.StarData.GetRelativeSize(StarSystem);
                }
            }
            else
            {
                Radius = MapManager.EmptyStarRadius;
            }
            // A system in the chooser's list gets the brightened positive colour, which takes
            // precedence over the faction colour and hover rule below.
            bool isHighlighted = false;
            for (int i = 0; i < GameManager.ChooseSystemController.ChooseSystemList.Count; i++)
            {
                if (GameManager.ChooseSystemController.ChooseSystemList[i] == StarSystem)
                {
                    FocusedGlowSprite.color = ColorLibrary.Positive.ToColor().Brighten(0.5f);
                    FocusedGlow.SetActive(true);
                    isHighlighted = true;
                    break;
                }
            }
            if (!isHighlighted)
            {
                // Otherwise the ring takes the brightened flag colour of the owning faction, or
                // white if there is none, and shows only while the hovered entity is related to
                // this system.
                FocusedGlowSprite.color = StarSystem.FactionEvenIfEmpty == null ? Color.white : StarSystem.FactionEvenIfEmpty.Flag.GetPrimaryColor().Brighten(0.5f);
                FocusedGlow.SetActive(IsRelated(GameManager.HoveredEntityManager.HoveredEntity));
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Systems))
        {
            GameManager.EntityViewManager.HandleClick(StarSystem, eventData);
        }
    }

    /// <summary>
    /// In the prototype UI only colonized systems get a tooltip and a hover report to the chooser;
    /// in the other UI every system gets the classic tooltip. The factory passed to Show takes a
    /// controller from the global object pool and binds it to this system.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Systems) && GameManager.CanReadState)
        {
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                if (StarSystem.IsColonized)
                {
                    TooltipController.Show(() =>
                    {
                        RevisedStarSystemTooltipController behaviour = MainManager.GlobalObjectPool.Get<RevisedStarSystemTooltipController>();
                        behaviour.InitializeRevisedStarSystemTooltipController(GameManager);
                        behaviour.Set(StarSystem);
                        return behaviour;
                    });
                    GameManager.ChooseSystemController.OnHoverStarSystem(StarSystem, true);
                }

            }
            else
            {
                TooltipController.Show(delegate
                {
                    StarSystemTooltipController starSystemTooltipController = MainManager.GlobalObjectPool.Get<StarSystemTooltipController>();
                    starSystemTooltipController.InitializeStarSystemTooltipController(GameManager);
                    starSystemTooltipController.SetStarSystem(this.StarSystem);
                    return starSystemTooltipController;
                });
            }

        }
    }


    /// <summary>
    /// Hiding is unconditional, but the chooser is told that hovering has ended only 0.25 seconds
    /// later, through OffHoverAfter.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipController.Hide();
        StartCoroutine(OffHoverAfter(0.25f));
    }

    IEnumerator OffHoverAfter(float time)
    {
        yield return new WaitForSeconds(time);
        GameManager.ChooseSystemController.OnHoverStarSystem(StarSystem, false);
    }

    /// <summary>
    /// Acts only while the game is static. A newly hovered related entity turns the ring on, and
    /// leaving a related entity turns it off. Hover changes between unrelated entities leave the
    /// ring as UpdateContents set it.
    /// </summary>
    void IHoveredEntityChangedHandler.HoveredEntityChanged(HoveredEntityChangedEventArgs obj)
    {
        if (GameManager.Game.IsStatic)
        {
            if (IsRelated(obj.NextEntity))
            {
                FocusedGlow.SetActive(true);
            }
            else if (IsRelated(obj.PrevEntity))
            {
                FocusedGlow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A hovered entity counts as related when it is visible and is one of these: this system, a
    /// character whose Location is this system, or any other entity whose GetStarSystem returns
    /// this system.
    /// </summary>
    private bool IsRelated(EntityView hoveredEntity)
    {
        if (hoveredEntity == null || !hoveredEntity.IsVisible)
        {
            return false;
        }
        if (hoveredEntity == StarSystem)
        {
            return true;
        }
        if (hoveredEntity is CharacterView)
        {
            return (hoveredEntity as CharacterView).Location == StarSystem;
        }
        return hoveredEntity.GetStarSystem() == StarSystem;
    }

    private class Range
    {
        public readonly float Min;

        public readonly float Max;

        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}

/*
 * Builds and refreshes the galaxy map view. InitializeMapManager computes a Voronoi diagram from
 * the star positions plus a ring of padding points. From it, the method creates one region object
 * per star system and one lane object per linked pair of systems. It also centres the camera on
 * the player's home system and ties the map canvases to the UI scale. UpdateContents, also reached
 * through UpdateMap, then refreshes faction decorators, regions and lanes, creating decorators for
 * living factions that lack one and destroying those of dead factions. ValidateMap repeats the
 * Voronoi construction as a static check that a star list yields cells whose edges can be ordered.
 */
using log4net;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoronoiNS;

internal class MapManager : GalaxyUpdateLinkedBehaviour
{
    private static ILog Log = LogManager.GetLogger(typeof(MapManager));

    [Header("References")]
    [Tooltip("Prefab for each star-containing region")]
    public GameObject RegionPrefab;
    [Tooltip("Prefab for the lanes between stars")]
    public GameObject StarLanePrefab;
    [Tooltip("Prefab for the faction decorators")]
    public GameObject FactionDecoratorPrefab;
    [Tooltip("The UI canvas on which star names will be rendered")]
    public GameObject StarNamesCanvas;

    [Header("Parameters")]
    [Tooltip("If true, will render the starmap in full.  Otherwise will render only the parts visible to the player character.")]
    public bool ShowNonVisible;
    [Tooltip("Radius of stars that are empty")]
    public float EmptyStarRadius;
    [Tooltip("Radius of stars that are colonized")]
    public float ColonizedStarRadius;
    [Tooltip("Radius of stars that are capital systems of their faction (or independent systems)")]
    public float CapitalStarRadius;
    [Tooltip("Texture to be used in drawing region border lines")]
    public Texture2D RegionBorderLineTexture;
    [Tooltip("1 to repeat the texture across a border line relative to it's scale, 0 to render normally")]
    public float RegionBorderLineTextureScale;
    [Tooltip("If true, will add a cap to the end of region border lines to smoothen rendering")]
    public bool RegionBorderLineDoEndCap;
    [Tooltip("Texture to be used for capping region border lines")]
    public Texture2D RegionBorderLineCapTexture;

    /// <summary>
    /// Uses the same point set as InitializeMapManager: the stars plus the 36 edge points, clipped
    /// to a rectangle spanning -100 to 2300 on both axes. It returns false only when ordering a
    /// star cell's edges throws VoronoiGenerationException; any other exception propagates.
    /// </summary>
    public static bool ValidateMap(IList<Telmetra.StarDynasties.Engine.Views.StarSystemView> starList)
    {
        var pointList = new List<Vector2>();
        for (int i = 0; i < starList.Count; ++i)
        {
            pointList.Add(new Vector2(starList[i].X, starList[i].Y));
        }
        var edgePoints = AddPointsAroundGalaxyEdges(2200.0f, 2200.0f, 10, new Vector2(50.0f, 50.0f));
        for (int p = 0; p < edgePoints.Count; ++p)
        {
            pointList.Add(edgePoints[p]);
        }

        var voronoi = new Delaunay.Voronoi(pointList, null, new Rect(-100.0f, -100.0f, 2200.0f + 200.0f, 2200.0f + 200.0f));
        var voronoiCellDictionary = VoronoiDiagramMemory.CreateDiagramFromVoronoiOutput(voronoi);

        try
        {
            for (int i = 0; i < starList.Count; ++i)
            {
                // Cells are looked up by the exact star coordinates the diagram was built from.
                voronoiCellDictionary[new Vector2(starList[i].X, starList[i].Y)].CalculateOrderedPathAroundEdges();
            }
            return true;
        }
        catch (VoronoiGenerationException)
        {
            return false;
        }
    }

    public TooltipController MapTooltipController
    {
        get;
        private set;
    }

    /// <summary>
    /// Static, so the Vectrosity end cap named BorderLine is registered at most once, even if
    /// several map managers are initialized.
    /// </summary>
    private static bool RegionBorderLineEndCapSet = false;

    private List<FactionDecoratorController> FactionDecoratorControllerList = new List<FactionDecoratorController>();
    /// <summary>
    /// Factions that currently have a decorator, kept in step with FactionDecoratorControllerList;
    /// created in InitializeMapManager, so UpdateContents depends on that call having run.
    /// </summary>
    private HashSet<Telmetra.StarDynasties.Engine.Views.FactionView> FactionsWithCreatedDecorators;

    public Camera Camera { get; private set; }

    public Canvas UpdateBubbleCanvas { get; private set; }

    private Canvas MapDecorationCanvas;

    public Telmetra.StarDynasties.Engine.Simulation.Map.MapModeView MapMode { get; set; }

    private void Awake()
    {
        this.Camera = FindObjectOfType<Camera>();

        // Full-screen overlay canvas with its own GraphicRaycaster; Start raises its sorting order
        // to 1.
        this.UpdateBubbleCanvas = UIFactory.CreateWithComponent<Canvas>("Update Bubble Canvas", this.gameObject);
        this.UpdateBubbleCanvas.gameObject.AddComponent<GraphicRaycaster>();
        UIFactory.SetCustomStretch(this.UpdateBubbleCanvas.gameObject, 0, 0, 1, 1);
        this.UpdateBubbleCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        this.UpdateBubbleCanvas.pixelPerfect = false;

        this.MapTooltipController = gameObject.AddComponent<TooltipController>();

        // Read-only view over _RegionControllerList, so regions added later in
        // InitializeMapManager appear in it.
        this.RegionControllerList = _RegionControllerList.AsReadOnly();
    }

    private void Start()
    {
        this.UpdateBubbleCanvas.sortingOrder = 1;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the scale handler added at the end of InitializeMapManager.
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    private Telmetra.StarDynasties.Engine.Views.GalaxyView Galaxy
    {
        get
        {
            return this.GameManager.Game.GalaxyView;
        }
    }

    /// <summary>
    /// Created on the first SetHasRenderingBug call with true; null means no system is marked.
    /// </summary>
    private HashSet<Telmetra.StarDynasties.Engine.Views.StarSystemView> HaveRenderingBug;

    public IList<RegionController> RegionControllerList
    {
        get;
        private set;
    }

    private List<RegionController> _RegionControllerList = new List<RegionController>();
    private List<StarLaneController> StarLaneControllerList = new List<StarLaneController>();

    /// <summary>
    /// Unordered pair of systems: (A, B) equals (B, A), and the XOR of the two hashes is the same
    /// in either order. A lane listed from both of its systems is therefore created once.
    /// </summary>
    private class StarSystemPair
    {
        public readonly Telmetra.StarDynasties.Engine.Views.StarSystemView A;
        public readonly Telmetra.StarDynasties.Engine.Views.StarSystemView B;

        public StarSystemPair(Telmetra.StarDynasties.Engine.Views.StarSystemView a, Telmetra.StarDynasties.Engine.Views.StarSystemView b)
        {
            A = a;
            B = b;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StarSystemPair);
        }

        private bool Equals(StarSystemPair obj)
        {
            return (obj != null && ((obj.A == A && obj.B == B) || (obj.A == B && obj.B == A)));
        }

        public override int GetHashCode()
        {
            return A.GetHashCode() ^ B.GetHashCode();
        }
    }

    public void InitializeMapManager(GameManager gameManager)
    {
        this.InitializeGalaxyUpdateLinkedBehaviour(gameManager, true);

        this.MapTooltipController.InitializeTooltipController(gameManager);

        // Starts in the first map mode the game lists; First throws if the game has none.
        this.MapMode = this.GameManager.Game.MapModes.First();

        if (RegionBorderLineDoEndCap &&
            RegionBorderLineEndCapSet == false)
        {
            RegionBorderLineEndCapSet = true;
            Vectrosity.VectorLine.SetEndCap("BorderLine", Vectrosity.EndCap.Mirror, new Texture2D[] { RegionBorderLineTexture, RegionBorderLineCapTexture });
        }

        // Same points and clip rectangle as ValidateMap, so this builds the same diagram that
        // check examined.
        var pointList = Galaxy.StarSystems.Select(s => new Vector2(s.X, s.Y)).ToList();
        pointList.AddRange(AddPointsAroundGalaxyEdges(2200.0f, 2200.0f, 10, new Vector2(50.0f, 50.0f)));
        var voronoi = new Delaunay.Voronoi(pointList, null, new Rect(-100.0f, -100.0f, 2200.0f + 200.0f, 2200.0f + 200.0f));
        var voronoiCellDictionary = VoronoiDiagramMemory.CreateDiagramFromVoronoiOutput(voronoi);

        {
            //Instantiate our regions
            var regionContainer = new GameObject("Regions");
            regionContainer.transform.SetParent(this.transform, false);
            foreach (var system in Galaxy.StarSystems)
            {
                var regionObject = GameObject.Instantiate(RegionPrefab);
                regionObject.transform.SetParent(regionContainer.transform, true);
                var regionController = regionObject.GetComponent<RegionController>();
                // Each region receives the Voronoi cell keyed by its system's position.
                regionController.InitializeRegionController(this.GameManager, this, system, voronoiCellDictionary[system.GetPosition()]);
                _RegionControllerList.Add(regionController);
            }
        }

        {
            //Instantiate our lanes
            var lanesGameObjectContainer = new GameObject("Star Lanes");
            lanesGameObjectContainer.transform.SetParent(this.transform, false);
            // Holds pairs that already have a lane. Because StarSystemPair ignores order, the
            // reverse link met later from the other system is skipped.
            var lanesAlreadyCreatedSet = new HashSet<StarSystemPair>();
            foreach (var system in Galaxy.StarSystems)
            {
                foreach (var link in system.LinkedSystems)
                {
                    var pair = new StarSystemPair(system, link);
                    if (lanesAlreadyCreatedSet.Contains(pair) == false)
                    {
                        var starLaneObject = Instantiate(StarLanePrefab);
                        starLaneObject.name = "Star Lane Controller (" + system.GetName(true) + " - " + link.GetName(true) + ")";
                        starLaneObject.transform.SetParent(lanesGameObjectContainer.transform, true);
                        var starLaneController = starLaneObject.GetComponent<StarLaneController>();
                        starLaneController.InitializeStarLaneController(this.GameManager, this, system, link);
                        StarLaneControllerList.Add(starLaneController);
                        lanesAlreadyCreatedSet.Add(pair);
                    }
                }
            }
        }

        this.FactionsWithCreatedDecorators = new HashSet<Telmetra.StarDynasties.Engine.Views.FactionView>();

        // Centres the camera on the player's home system instantly: a zero duration makes
        // FixedUpdate jump straight to the target.
        this.GameManager.MapCameraMovement.MoveParallelTo(new Vector3(Galaxy.PlayerHomeSystem.GetPosition().x,
            Galaxy.PlayerHomeSystem.GetPosition().y, this.Camera.transform.position.z), 0);

        // Finds the decoration canvas as a direct child with this name; if no such child exists,
        // Find returns null and this line throws.
        this.MapDecorationCanvas = transform.Find("Map Decoration Canvas").gameObject.GetComponent<Canvas>();
        this.MapDecorationCanvas.pixelPerfect = false;
        // Both map canvases take the current UI scale here and again on every later ScaleChanged
        // event.
        this.MapDecorationCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        this.UpdateBubbleCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    }

    public override void UpdateContents()
    {
        {
            // Removing a dead faction's decorator shifts the list down, so --i revisits the same
            // index. The faction also leaves the set, and the creation loop below skips dead
            // factions, so no replacement is made.
            for (int i = 0; i < this.FactionDecoratorControllerList.Count; ++i)
            {
                var controller = this.FactionDecoratorControllerList[i];
                if (controller.Faction.IsDead)
                {
                    this.FactionsWithCreatedDecorators.Remove(controller.Faction);
                    this.FactionDecoratorControllerList.Remove(controller);
                    Destroy(controller.gameObject);
                    --i;
                }
                else
                {
                    controller.UpdateContents();
                }
            }
        }

        // Regions and lanes are refreshed before new decorators are created, so a decorator made
        // in this call only gets its initialize call here.
        for (int i = 0; i < _RegionControllerList.Count; ++i)
        {
            _RegionControllerList[i].UpdateContents();
        }

        for (int i = 0; i < StarLaneControllerList.Count; ++i)
        {
            StarLaneControllerList[i].UpdateContents();
        }

        foreach (var faction in Galaxy.Factions)
        {
            // HashSet.Add returns true only for a faction not yet decorated, so this both tests
            // and records it.
            if (!faction.IsDead && this.FactionsWithCreatedDecorators.Add(faction))
            {
                var newDecorator = GameObject.Instantiate(FactionDecoratorPrefab);
                // SetParent keeps the world transform by default, which can change the local scale
                // under the canvas, so the scale is reset to 1 afterwards.
                newDecorator.transform.SetParent(this.StarNamesCanvas.transform);
                newDecorator.transform.localScale = new Vector3(1, 1, 1);
                var newDecoratorController = newDecorator.GetComponent<FactionDecoratorController>();
                newDecoratorController.InitializeFactionDecoratorController(this.GameManager, this, faction);
                FactionDecoratorControllerList.Add(newDecoratorController);
            }
        }
    }

    public void UpdateMap()
    {
        UpdateContents();
    }

    /// <summary>
    /// A map-mode change refreshes only regions; lanes and decorators are left as they are.
    /// </summary>
    public void UpdateOnMapModeChange()
    {
        for (int i = 0; i < _RegionControllerList.Count; ++i)
        {
            _RegionControllerList[i].UpdateOnMapModeChange();
        }
    }

    public void FactionDecorateRemoved(FactionDecoratorController controller)
    {
        // Clearing both records lets the next UpdateContents create a fresh decorator if the
        // faction is still alive.
        this.FactionsWithCreatedDecorators.Remove(controller.Faction);
        this.FactionDecoratorControllerList.Remove(controller);
    }

    public bool HasRenderingBug(Telmetra.StarDynasties.Engine.Views.StarSystemView starSystem)
    {
        // False for every system until one is marked.
        return (this.HaveRenderingBug != null && this.HaveRenderingBug.Contains(starSystem));
    }

    public void SetHasRenderingBug(Telmetra.StarDynasties.Engine.Views.StarSystemView starSystem, bool value)
    {
        if (value)
        {
            if(this.HaveRenderingBug == null)
            {
                this.HaveRenderingBug = new HashSet<Telmetra.StarDynasties.Engine.Views.StarSystemView>();
            }
            this.HaveRenderingBug.Add(starSystem);
        }
        else
        {
            if (this.HaveRenderingBug != null)
            {
                this.HaveRenderingBug.Remove(starSystem);
            }
        }
    }

    /// <summary>
    /// Returns a square ring of padding points around the graphWidth by graphHeight area, pushed
    /// outward by padding. With 2200, 2200, 10 and (50, 50), the corners are (-50, -50) and (2250,
    /// 2250), spacing is 2300 / 9 (about 255.6), and the result has 36 points. pointsPerSide must
    /// be at least 2 for the spacing to be finite.
    /// </summary>
    private static List<Vector2> AddPointsAroundGalaxyEdges(float graphWidth, float graphHeight, int pointsPerSide, Vector2 padding)
    {
        var toReturn = new List<Vector2>();
        Vector2 bottomLeft = new Vector2(0, 0) + new Vector2(-padding.x, -padding.y);
        Vector2 topLeft = new Vector2(0, graphHeight) + new Vector2(-padding.x, padding.y);
        Vector2 bottomRight = new Vector2(graphWidth, 0) + new Vector2(padding.x, -padding.y);
        float width = Vector2.Distance(bottomLeft, bottomRight);
        float height = Vector2.Distance(bottomLeft, topLeft);

        float pointWidth = width / (pointsPerSide - 1);
        // Bottom and top rows run from index 0 to pointsPerSide - 1, so they include all four
        // corners.
        for (int i = 0; i < pointsPerSide; i++)
        {
            toReturn.Add(bottomLeft + new Vector2(pointWidth, 0) * i);
            toReturn.Add(topLeft + new Vector2(pointWidth, 0) * i);
        }

        float pointHeight = height / (pointsPerSide - 1);
        // Side columns skip the first and last index so the corners are not added twice.
        for (int i = 1; i < pointsPerSide - 1; i++)
        {
            toReturn.Add(bottomLeft + new Vector2(0, pointHeight) * i);
            toReturn.Add(bottomRight + new Vector2(0, pointHeight) * i);
        }

        return toReturn;
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        // Applies the manager's current multiplier to both map canvases.
        this.MapDecorationCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        this.UpdateBubbleCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
    }
}

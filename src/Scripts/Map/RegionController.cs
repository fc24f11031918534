/*
 * Builds and maintains one star system's map region, made from its Voronoi cell. It draws a filled
 * mesh over the region, border lines along the cell edges, and a star decorator on the names
 * canvas. InitializeRegionController turns the cell into an ordered ring of RegionEdge pieces,
 * some of them subdivided. UpdateContents then decides visibility and rebuilds the fill and
 * borders. Rebuilding first pulls every corner toward nearby systems of the same faction or
 * league, which gives the edges a jagged, retracted look. Update rescales border widths and fades
 * internal league borders as the camera moves, and hover and map-mode changes only recolour the
 * shared fill material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using UnityEngine;
using Vectrosity;
using VoronoiNS;
using Random = UnityEngine.Random;

/// <summary>
/// Receives hover changes through IHoveredEntityChangedHandler. It subscribes in
/// InitializeRegionController and unsubscribes in OnDestroy or when initialised a second time.
/// </summary>
internal class RegionController : MapUpdateLinkedBehaviour, IHoveredEntityChangedHandler
{
    private static readonly ILog Log = LogManager.GetLogger(typeof (RegionController));


    [Header("References"), Tooltip("Reference to Star game object attached to this game object")] public GameObject StarGameObject;

    [Tooltip("Reference to game object that will be populated with the region fill mesh")] public GameObject RegionFillGameObject;

    [Tooltip("Reference to Prefab that will be instantiated to decorate the star with information for the user")]
    public GameObject StarDecoratorPrefab;


    [Header("Parameters"), Tooltip("Alpha value of region fill")] public float RegionFillAlpha;

    [Tooltip("Highlight the borders of a region with a line")] public bool DrawBorders;

    /// <summary>
    /// Border width used when the camera z sits at MapCameraMovement.MinBounds.z. Update blends
    /// linearly toward RegionBorderWidthNear at MaxBounds.z, and new VectorLines are created with
    /// this width.
    /// </summary>
    [Tooltip("Width of the border line around the region when the camera is at it's farthest point")] public float RegionBorderWidthFar;

    [Tooltip("Width of the border line around the region when the camera is at it's closest point")] public float RegionBorderWidthNear;

    /// <summary>
    /// For each qualifying neighbour, a corner moves a distance between the min and max toward that
    /// neighbour's position. The seed depends on the neighbour and the corner, so the distance is
    /// the same on every rebuild.
    /// </summary>
    [Tooltip("Minimum Distance by which to retract a vertex on the region border to create the jagged effect")]
    public float VertexRetractionRangeMin;

    [Tooltip("Maximum Distance by which to retract a vertex on the region border to create the jagged effect")]
    public float VertexRetractionRangeMax;

    /// <summary>
    /// Caps the number of pieces FromVoronoiCell cuts one Voronoi edge into, even when
    /// MinSubdivisionSize would allow more.
    /// </summary>
    [Tooltip("Maximum number of subdivisions of each border edge of a region to create the jagged effect")]
    public int MaxSubdividionsPerEdge;

    /// <summary>
    /// An edge only gets extra pieces when it is at least twice this long, because the piece count
    /// is floor(length / size), with a minimum of 1.
    /// </summary>
    [Tooltip("The minimum size that a border subdivision can be")]
    public float MinSubdivisionSize;

    [Tooltip("The distance over which the label will fade in/out")]
    public float FadeInOutOverDistance;

    /// <summary>
    /// Used as a negative camera z. Internal border alpha reaches its full 0.4 at
    /// -|FadeOutDistanceVassal| and drops to 0 a further FadeInOutOverDistance away.
    /// </summary>
    [Tooltip("Distance from camera when the decorater will start to fade out if the faction is a vassal")]
    public float FadeOutDistanceVassal;


    private MapManager MapManager;
    public StarSystemView StarSystem { get; private set; }
    private StarController StarController;
    private StarDecoratorController StarDecoratorController;
    private GameObject NameLabel;

    private GameObject BorderSegmentsGameObject;
    /// <summary>
    /// Mutable edge ring in walk order around the cell. Index i+1 follows index i, and the last
    /// entry wraps to the first; UpdateRetractedVertices relies on this order.
    /// </summary>
    private List<RegionEdge> _RegionEdgeList;
    /// <summary>
    /// Read-only wrapper over _RegionEdgeList, so outside callers see the same edges but cannot add
    /// or remove them.
    /// </summary>
    public IList<RegionEdge> RegionEdgeList { get; private set; }
    private List<VectorLine> VectorLineList;
    private List<RegionBorderType> BorderTypeList;
    private MeshRenderer MeshRenderer;
    private Mesh RegionFillMesh;

    /// <summary>
    /// Scratch buffers reused on each fill rebuild to avoid allocating. They are cleared before
    /// every use.
    /// </summary>
    private readonly List<Vector3> Vector3List = new List<Vector3>(512);
    private readonly List<Vector2> Vector2List = new List<Vector2>(512);
    private readonly List<int> TriangleList = new List<int>(512);


    private GalaxyView Galaxy
    {
        get { return GameManager.Game.GalaxyView; }
    }

    // Start/initialization code
    public void InitializeRegionController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem, VoronoiCell voronoiCell)
    {
        // On re-initialisation, the old subscription is dropped first so this handler is not
        // registered twice.
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }

        InitializeMapUpdateLinkedBehaviour(gameManager);

        // Adds an EntityDragHandler if the object has none. UpdateContents later points it at the
        // owning faction or at nothing.
        DragHandler = gameObject.GetAddComponent<EntityDragHandler>();
        DragHandler.InitializeEntityDragHandler(gameManager);


        MapManager = mapManager;
        StarSystem = starSystem;
        name = StarSystem.GetName() + " Region";

        // The star controller and the decorator must exist before UpdateContents runs, because
        // UpdateContents calls UpdateContents on both of them.
        StarController = StarGameObject.GetComponent<StarController>();
        StarController.InitializeStarController(GameManager, MapManager, StarSystem);

        CreateStarDecorator();

        // Edges are built once per initialisation. Later rebuilds only recompute the retracted
        // points and lines on these same RegionEdge objects.
        _RegionEdgeList = RegionEdge.FromVoronoiCell(GameManager.Game.GalaxyView.StarSystems, voronoiCell, MaxSubdividionsPerEdge, MinSubdivisionSize);
        RegionEdgeList = _RegionEdgeList.AsReadOnly();

        // Every border VectorLine is parented under this child object. Deactivating it hides all
        // borders at once, and Update skips the per-frame work.
        BorderSegmentsGameObject = new GameObject("Border Segments");
        BorderSegmentsGameObject.transform.SetParent(transform, false);

        GameManager.HoveredEntityManager.Subscribe(this);

        // Runs the first visibility pass and the first mesh and border build.
        UpdateContents();
    }

    void Update()
    {
        if (BorderSegmentsGameObject.activeInHierarchy)
        {
            // Maps camera z from the camera bounds onto the far and near widths. For example, with
            // MinBounds.z -100, MaxBounds.z -10, a far width of 2 and a near width of 0.5, a
            // camera at z -55 gives a width of 1.25.
            var retractionRange = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z, MapCameraMovement.MinBounds.z, MapCameraMovement.MaxBounds.z, RegionBorderWidthFar, RegionBorderWidthNear);

            // With FadeOutDistanceVassal 50 and FadeInOutOverDistance 20, this gives alpha 0 at z
            // -70 or below, 0.2 at z -60 and 0.4 at z -50 or above.
            float regionBorderAlpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z, -1*Math.Abs(FadeOutDistanceVassal) - Math.Abs(FadeInOutOverDistance), -1*Math.Abs(FadeOutDistanceVassal), 0, 0.4f);
            foreach (var regionEdge in _RegionEdgeList)
            {
                if (regionEdge.VectorLine != null)
                {
                    // League borders are drawn 1.5 times wider than the other kinds of border.
                    regionEdge.VectorLine.lineWidth = retractionRange * (regionEdge.BorderType == RegionBorderType.League ? 1.5f : 1.0f);
                    regionEdge.VectorLine.Draw3D();
                    if (regionEdge.BorderType == RegionBorderType.Internal)
                    {
                        // Only the alpha changes here; the RGB set in RecreateBorder is kept. With
                        // regionBorderAlpha 0.4, the byte alpha becomes 102.
                        regionEdge.VectorLine.color = new Color32(regionEdge.VectorLine.color.r, regionEdge.VectorLine.color.g, regionEdge.VectorLine.color.b, (byte)(regionBorderAlpha * 255));
                    }
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        GameManager.HoveredEntityManager.Unsubscribe(this);

        base.OnDestroy();
    }


    /// <summary>
    /// Fill colours cached by RecreateRegionFill or UpdateOnMapModeChange, so the hover handler can
    /// brighten them and later restore them without asking the map mode again.
    /// </summary>
    private RGBColor Color;
    private RGBColor ContrastColor;
    private EntityDragHandler DragHandler;
    private bool IsStarVisible;

    /// <summary>
    /// Shows the region and rebuilds its fill and borders if the player can see the system, or its
    /// owner, or the owner's league master. An owned region also counts as seen if any nearby
    /// system's owner is visible.
    /// </summary>
    public override void UpdateContents()
    {
        var starSystemVisible = MapManager.ShowNonVisible
                || StarSystem.IsVisible
                || (StarSystem.FactionEvenIfEmpty != null
                    && (StarSystem.FactionEvenIfEmpty.IsVisible
                        || (StarSystem.FactionEvenIfEmpty.League != null
                            && StarSystem.FactionEvenIfEmpty.League.MasterFaction != null
                            && StarSystem.FactionEvenIfEmpty.League.MasterFaction.IsVisible)));

        if (!starSystemVisible
            && StarSystem.FactionEvenIfEmpty != null)
        {
            // AppendNearbySystems(null) is cast to PooledList so that the using block disposes it
            // after the scan.
            using (var adjacentSystems = (PooledList<StarSystemView>) StarSystem.AppendNearbySystems(null))
            {
                for (var index = 0; index < adjacentSystems.Count; index++)
                {
                    StarSystemView adjacentSystem = adjacentSystems[index];
                    if (adjacentSystem.FactionEvenIfEmpty != null && adjacentSystem.FactionEvenIfEmpty.IsVisible)
                    {
                        starSystemVisible = true;
                        break;
                    }
                }
            }
        }

        // A hidden region skips the rebuild. Its mesh and lines are left as they were until the
        // region becomes visible again.
        gameObject.SetActive(starSystemVisible);

        if (starSystemVisible)
        {
            RecreateRegionFill();

            if (DrawBorders)
            {
                RecreateBorder();
            }
        }

        // Dragging is only enabled when the owner's leading house is visible. Otherwise the drag
        // handler is cleared.
        if (StarSystem.FactionEvenIfEmpty != null
            && StarSystem.FactionEvenIfEmpty.LeadingHouse != null
            && StarSystem.FactionEvenIfEmpty.LeadingHouse.IsVisible)
        {
            DragHandler.Set(StarSystem.FactionEvenIfEmpty);
        }
        else
        {
            DragHandler.Set(null);
        }

        StarController.UpdateContents();
        StarDecoratorController.UpdateContents();
    }

    /// <summary>
    /// Recolours the fill and rebuilds the borders for a new map mode without rebuilding the mesh.
    /// It uses the MeshRenderer cached by RecreateRegionFill, so an owned, visible region must have
    /// gone through UpdateContents first.
    /// </summary>
    public void UpdateOnMapModeChange()
    {
        var starSystemVisible = MapManager.ShowNonVisible
                || StarSystem.IsVisible
                || (StarSystem.FactionEvenIfEmpty != null
                    && (StarSystem.FactionEvenIfEmpty.IsVisible
                        || (StarSystem.FactionEvenIfEmpty.League != null
                            && StarSystem.FactionEvenIfEmpty.League.MasterFaction != null
                            && StarSystem.FactionEvenIfEmpty.League.MasterFaction.IsVisible)));

        if (starSystemVisible)
        {
            // Unowned regions keep their current fill colours. Their borders are hidden by
            // RecreateBorder.
            if (StarSystem.FactionEvenIfEmpty != null)
            {
                if (StarSystem.FactionEvenIfEmpty != null && StarSystem.FactionEvenIfEmpty.IsVisible)
                {
                    GameManager.MapManager.MapMode.GetColors(StarSystem, out Color, out ContrastColor, GameManager.EntityViewManager.LeftEntity);
                }
                else
                {
                    Color = new RGBColor(RGBColors.Gray, 0.3f);
                    ContrastColor = RGBColors.Transparent;
                }

                // A hovered entity that is not a LeagueView and belongs to this region's faction
                // brightens the fill by 0.25, the same way the hover handler does.
                if (GameManager.HoveredEntityManager.HoveredEntity != null && !(GameManager.HoveredEntityManager.HoveredEntity is LeagueView) && GameManager.HoveredEntityManager.HoveredEntity.GetFaction() == StarSystem.FactionEvenIfEmpty)
                {
                    MeshRenderer.material.SetColor("_Color", Color.ToColor().Add(0.25f));
                    MeshRenderer.material.SetColor("_StripeColor", ContrastColor.ToColor().Add(0.25f));
                }
                else
                {
                    MeshRenderer.material.SetColor("_Color", Color.ToColor());
                    MeshRenderer.material.SetColor("_StripeColor", ContrastColor.ToColor());
                }
            }

            if (DrawBorders)
            {
                RecreateBorder();
            }
        }

        StarDecoratorController.UpdateContents();
    }

    /// <summary>
    /// Works only when GameManager.Game.IsStatic is true and a fill mesh has been built. NextEntity
    /// is checked before PrevEntity, so moving the hover between two entities of the same faction
    /// keeps the fill bright.
    /// </summary>
    void IHoveredEntityChangedHandler.HoveredEntityChanged(HoveredEntityChangedEventArgs obj)
    {
        if (MeshRenderer != null && GameManager.Game.IsStatic)
        {
            if (obj.NextEntity != null && !(obj.NextEntity is LeagueView) && obj.NextEntity.GetFaction() == StarSystem.FactionEvenIfEmpty && obj.NextEntity.IsVisible)
            {
                MeshRenderer.material.SetColor("_Color", Color.ToColor().Add(0.25f));
                MeshRenderer.material.SetColor("_StripeColor", ContrastColor.ToColor().Add(0.25f));
            }
            else if (obj.PrevEntity != null && !(obj.PrevEntity is LeagueView) && obj.PrevEntity.GetFaction() == StarSystem.FactionEvenIfEmpty && obj.PrevEntity.IsVisible)
            {
                // The previously hovered entity belonged to this faction and the new one does not,
                // so the unbrightened cached colours are restored.
                MeshRenderer.material.SetColor("_Color", Color.ToColor());
                MeshRenderer.material.SetColor("_StripeColor", ContrastColor.ToColor());
            }
        }
    }

    /// <summary>
    /// The decorator is parented to MapManager.StarNamesCanvas instead of this object. Passing
    /// false lets it take the canvas's layout instead of keeping its world position.
    /// </summary>
    private void CreateStarDecorator()
    {
        NameLabel = Instantiate(StarDecoratorPrefab);
        NameLabel.name = StarSystem.GetName() + " Decorator";
        NameLabel.transform.SetParent(MapManager.StarNamesCanvas.transform, false);

        StarDecoratorController = NameLabel.GetComponent<StarDecoratorController>();
        StarDecoratorController.InitializeStarDecoratorController(GameManager, MapManager, StarSystem, StarController);
    }

    /// <summary>
    /// Computes RetractedVertexA for every edge, then chains each edge's RetractedVertexB to the
    /// next edge's A to close the ring. Only neighbours of VertexA that share this region's
    /// faction, or its league, pull the point. If any of them is flagged by
    /// MapManager.HasRenderingBug, every pull uses only VertexRetractionRangeMin.
    /// </summary>
    public void UpdateRetractedVertices()
    {
        if (StarSystem.FactionEvenIfEmpty != null)
        {
            using (PooledList<Vector3> retractedVertices = PooledList<Vector3>.Get())
            {
                for (int i = 0; i < _RegionEdgeList.Count; i++)
                {
                    var regionEdge = _RegionEdgeList[i];

                    bool renderingBug = false;
                    // The first pass only decides renderingBug. The second pass needs that answer
                    // before it places any point.
                    foreach (StarSystemView nearbySystem in regionEdge.VertexANeighbourSystemList)
                    {
                        if (nearbySystem.FactionEvenIfEmpty == StarSystem.FactionEvenIfEmpty ||
                            (nearbySystem.FactionEvenIfEmpty != null && StarSystem.FactionEvenIfEmpty.League != null && StarSystem.FactionEvenIfEmpty.League == nearbySystem.FactionEvenIfEmpty.League))
                        {
                            if (MapManager.HasRenderingBug(nearbySystem))
                            {
                                renderingBug = true;
                                break;
                            }
                        }
                    }

                    // The pooled list is reused for each edge, so it is cleared before collecting
                    // that edge's points.
                    retractedVertices.Clear();
                    foreach (StarSystemView nearbySystem in regionEdge.VertexANeighbourSystemList)
                    {
                        if (nearbySystem.FactionEvenIfEmpty == StarSystem.FactionEvenIfEmpty ||
                            (nearbySystem.FactionEvenIfEmpty != null && StarSystem.FactionEvenIfEmpty.League != null && StarSystem.FactionEvenIfEmpty.League == nearbySystem.FactionEvenIfEmpty.League))
                        {
                            if (renderingBug)
                            {
                                retractedVertices.Add(Vector3.MoveTowards(regionEdge.VertexA, nearbySystem.GetPosition(), VertexRetractionRangeMin));
                            }
                            else
                            {
                                // Reseeds UnityEngine.Random globally from the neighbour ID and
                                // the truncated corner position. For example, with a min of 0.5, a
                                // max of 1.5 and a draw of 0.3, the corner moves 0.8 toward the
                                // neighbour, capped at the distance between them.
                                Random.InitState(nearbySystem.ID + (int) (regionEdge.VertexA.x) + (int) (regionEdge.VertexA.y));
                                float retractionDistance = VertexRetractionRangeMin + (VertexRetractionRangeMax - VertexRetractionRangeMin) * Random.Range(0, 1f);
                                retractedVertices.Add(Vector3.MoveTowards(regionEdge.VertexA, nearbySystem.GetPosition(), retractionDistance));
                            }
                        }
                    }

                    // The corner's final point is the Centre of the points pulled toward each
                    // qualifying neighbour.
                    regionEdge.RetractedVertexA = retractedVertices.Centre();
                }
            }

            // Each edge ends where the next edge starts, and the last edge wraps around to the
            // first. This keeps the outline closed and free of gaps.
            for (int i = 0; i < _RegionEdgeList.Count - 1; i++)
            {
                _RegionEdgeList[i].RetractedVertexB = _RegionEdgeList[i + 1].RetractedVertexA;
            }
            _RegionEdgeList[_RegionEdgeList.Count - 1].RetractedVertexB = _RegionEdgeList[0].RetractedVertexA;
        }
    }

    /// <summary>
    /// Builds a new fill mesh from the retracted ring, or clears the fill when nobody owns the
    /// system. It also sets up click detection and picks the colours for the current map mode and
    /// hover state.
    /// </summary>
    private void RecreateRegionFill()
    {
        // With no owner, the mesh is removed and the PolygonCollider2D is switched off, if one
        // exists.
        if (StarSystem.FactionEvenIfEmpty == null)
        {
            RegionFillGameObject.GetComponent<MeshFilter>().mesh = null;
            var collider = RegionFillGameObject.GetComponent<PolygonCollider2D>();
            if (collider != null)
            {
                collider.enabled = false;
            }
        }
        else
        {
            // The same ring of retracted points becomes the mesh vertices and, through
            // Vector2List, both the triangulation input and the UVs.
            Vector3List.Clear();
            Vector2List.Clear();
            TriangleList.Clear();

            UpdateRetractedVertices();

            foreach (var regionEdge in _RegionEdgeList)
            {
                // Recreate the vertices
                Vector3List.Add(regionEdge.RetractedVertexA);
                Vector2List.Add(regionEdge.RetractedVertexA); // take x and y only, ignore z
            }

            //NOTE: it's OK to use index buffers provided they are pointing at distinct vertices
            //meaning there can be multiple vertices defined with the same position and colour, and index buffers
            //used to link a triangle to the distinct vertices. Triangle graphics faces the wrong way because triangle
            //faces must be clockwise on screen.
            //https://answers.unity.com/questions/1134648/flipping-vs-inverting-normals.html
            //https://answers.unity.com/questions/1094528/calculatecalculate-normals-for-triangles-in-opposi.html

            Triangulator.Triangulate(Vector2List, TriangleList);
            // Takes the normal of the first triangle. A positive z component means the triangles
            // are wound the wrong way for the camera.
            if (Vector3.Cross(Vector3List[TriangleList[1]] - Vector3List[TriangleList[0]], Vector3List[TriangleList[2]] - Vector3List[TriangleList[0]]).z > 0)
            {
                Log.Warn("Mesh for " + StarSystem.GetName() + " was triangulated facing the wrong way, trying a less retracted configuration");
                // Flagging this system makes the next UpdateRetractedVertices pull by only the
                // minimum distance wherever this system is a qualifying neighbour. The ring is
                // then rebuilt and triangulated once more.
                MapManager.SetHasRenderingBug(StarSystem, true);

                Vector3List.Clear();
                Vector2List.Clear();
                TriangleList.Clear();

                UpdateRetractedVertices();

                foreach (var regionEdge in _RegionEdgeList)
                {
                    // Recreate the vertices
                    Vector3List.Add(regionEdge.RetractedVertexA);
                    Vector2List.Add(regionEdge.RetractedVertexA); // take x and y only, ignore z
                }

                Triangulator.Triangulate(Vector2List, TriangleList);
                if (Vector3.Cross(Vector3List[TriangleList[1]] - Vector3List[TriangleList[0]], Vector3List[TriangleList[2]] - Vector3List[TriangleList[0]]).z > 0)
                {
                    LoggingHelper.ErrorPause(Log, "Mesh for " + StarSystem.GetName() + " was triangulated facing the wrong way");
                }
            }

            // The previous mesh is destroyed explicitly, because Unity Mesh objects created in
            // code are not freed by the garbage collector.
            if (RegionFillMesh != null)
            {
                Destroy(RegionFillMesh);
            }
            Mesh mesh = new Mesh();
            RegionFillMesh = mesh;
            mesh.SetVertices(Vector3List);
            mesh.SetTriangles(TriangleList, 0);
            mesh.SetUVs(0, Vector2List);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            RegionFillGameObject.GetComponent<MeshFilter>().mesh = mesh;
            // Adds a RegionClickDetector if the fill object has none, and re-initialises it on
            // every rebuild.
            RegionFillGameObject.GetAddComponent<RegionClickDetector>().InitializeRegionClickDetector(GameManager, StarSystem);
            if (StarSystem.FactionEvenIfEmpty != null && StarSystem.FactionEvenIfEmpty.IsVisible)
            {
                GameManager.MapManager.MapMode.GetColors(StarSystem, out Color, out ContrastColor, GameManager.EntityViewManager.LeftEntity);
            }
            else
            {
                Color = new RGBColor(RGBColors.Gray, 0.3f);
                ContrastColor = RGBColors.Transparent;
            }

            // Accessing MeshRenderer.material gives this renderer its own copy of the material, so
            // the colour changes below affect only this region.
            MeshRenderer = RegionFillGameObject.GetComponent<MeshRenderer>();
            // A sorting order of -10 draws the fill behind renderers in the same sorting layer
            // that have a higher order.
            MeshRenderer.sortingOrder = -10;

            if (GameManager.HoveredEntityManager.HoveredEntity != null && !(GameManager.HoveredEntityManager.HoveredEntity is LeagueView) && GameManager.HoveredEntityManager.HoveredEntity.GetFaction() == StarSystem.FactionEvenIfEmpty)
            {
                MeshRenderer.material.SetColor("_Color", Color.ToColor().Add(0.25f));
                MeshRenderer.material.SetColor("_StripeColor", ContrastColor.ToColor().Add(0.25f));
            }
            else
            {
                MeshRenderer.material.SetColor("_Color", Color.ToColor());
                MeshRenderer.material.SetColor("_StripeColor", ContrastColor.ToColor());
            }
        }
    }


    /// <summary>
    /// Classifies every edge by the owners on its two sides and creates, updates or removes its
    /// VectorLine. Borders are hidden as a group when this region's owner is missing or not
    /// visible.
    /// </summary>
    private void RecreateBorder()
    {
        if (StarSystem.FactionEvenIfEmpty == null || !StarSystem.FactionEvenIfEmpty.IsVisible)
        {
            BorderSegmentsGameObject.SetActive(false);
            return;
        }

        BorderSegmentsGameObject.SetActive(true);

        foreach (var regionEdge in _RegionEdgeList)
        {
            var starSystemA = regionEdge.StarSystemA;
            var starSystemB = regionEdge.StarSystemB;

            RegionBorderType borderType = RegionBorderType.None;

            // A border exists when exactly one side has a system, or when the two sides have
            // different owners. Edges between systems of the same owner stay None.
            if ((starSystemA == null && starSystemB != null) || (starSystemA != null && starSystemB == null) || (starSystemA.FactionEvenIfEmpty != starSystemB.FactionEvenIfEmpty))
            {
                // One side is empty or unowned and the other is owned. The border is League if
                // that owner belongs to a league, otherwise Faction.
                if ((starSystemA == null || starSystemA.FactionEvenIfEmpty == null) && (starSystemB != null && starSystemB.FactionEvenIfEmpty != null))
                {
                    if (starSystemB.FactionEvenIfEmpty.League == null)
                    {
                        borderType = RegionBorderType.Faction;
                    }
                    else
                    {
                        borderType = RegionBorderType.League;
                    }
                }
                else if ((starSystemB == null || starSystemB.FactionEvenIfEmpty == null) && (starSystemA != null && starSystemA.FactionEvenIfEmpty != null))
                {
                    if (starSystemA.FactionEvenIfEmpty.League == null)
                    {
                        borderType = RegionBorderType.Faction;
                    }
                    else
                    {
                        borderType = RegionBorderType.League;
                    }
                }
                else if (starSystemA.FactionEvenIfEmpty.League == null && starSystemB.FactionEvenIfEmpty.League == null)
                {
                    borderType = RegionBorderType.Faction;
                }
                else if (starSystemA.FactionEvenIfEmpty.League != null && starSystemA.FactionEvenIfEmpty.League == starSystemB.FactionEvenIfEmpty.League)
                {
                    borderType = RegionBorderType.Internal;
                }
                else if (StarSystem.FactionEvenIfEmpty.League == null)
                {
                    borderType = RegionBorderType.Faction;
                }
                else
                {
                    borderType = RegionBorderType.League;
                }
            }

            // The border type is stored on the edge so that Update can choose the width and the
            // per-frame alpha.
            regionEdge.BorderType = borderType;
            if (borderType == RegionBorderType.None)
            {
                if (regionEdge.VectorLine != null)
                {
                    // VectorLine.Destroy takes the field by ref, so the edge's line is destroyed
                    // and the field is cleared.
                    VectorLine.Destroy(ref regionEdge.VectorLine);
                    regionEdge.VectorLine = null;
                }
                continue;
            }

            // Every border of this region uses its own faction's border colour from the current
            // map mode.
            Color color = GameManager.MapManager.MapMode.GetBorderColor(StarSystem.FactionEvenIfEmpty, false, GameManager.EntityViewManager.LeftEntity).ToColor();

            if (borderType == RegionBorderType.Internal)
            {
                // Internal league borders start at 40% of the map-mode alpha. Update then
                // overwrites their alpha as the camera moves.
                color = color.SetAlpha(color.a * 0.4f);
            }

            // A fully transparent colour creates no line. An existing line is kept but set to
            // transparent black instead of being destroyed.
            if (color.a != 0)
            {
                // The line style is chosen from MapManager settings: either an end cap called
                // "BorderLine" or the region border texture. A texture scale is applied only when
                // it is non-zero.
                if (regionEdge.VectorLine == null)
                {
                    if (MapManager.RegionBorderLineDoEndCap)
                    {
                        regionEdge.VectorLine = new VectorLine("Border Segment", new List<Vector3> {regionEdge.RetractedVertexA, regionEdge.RetractedVertexB}, RegionBorderWidthFar);
                        regionEdge.VectorLine.endCap = "BorderLine";
                    }
                    else
                    {
                        regionEdge.VectorLine = new VectorLine("Border Segment", new List<Vector3> {regionEdge.RetractedVertexA, regionEdge.RetractedVertexB}, MapManager.RegionBorderLineTexture, RegionBorderWidthFar);
                    }

                    if (MapManager.RegionBorderLineTextureScale != 0)
                    {
                        regionEdge.VectorLine.textureScale = MapManager.RegionBorderLineTextureScale;
                    }
                }
                else
                {
                    // An existing line has its two points replaced, because the retracted ring may
                    // have moved since the last build.
                    regionEdge.VectorLine.points3.Clear();
                    regionEdge.VectorLine.points3.Add(regionEdge.RetractedVertexA);
                    regionEdge.VectorLine.points3.Add(regionEdge.RetractedVertexB);
                }

                regionEdge.VectorLine.color = color;

                regionEdge.VectorLine.Draw3D();
                // Parenting with true keeps the line's world placement. The line still moves under
                // BorderSegmentsGameObject, so it is shown or hidden along with it.
                regionEdge.VectorLine.rectTransform.SetParent(BorderSegmentsGameObject.transform, true);
            }
            else if (regionEdge.VectorLine != null)
            {
                regionEdge.VectorLine.color = new Color32(0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// None means no line is drawn. Internal is between different factions of the same league and
    /// is faded by camera distance. League borders are drawn 1.5 times wider in Update.
    /// </summary>
    public enum RegionBorderType
    {
        None,
        Internal,
        Faction,
        League
    }


    /// <summary>
    /// One straight piece of the cell outline, running from VertexA to VertexB in the walk order of
    /// its ring. StarSystemA and StarSystemB are the systems of the two cells sharing the
    /// underlying Voronoi edge, or null when no system's 2D position matches that cell.
    /// </summary>
    public class RegionEdge
    {
        public readonly Vector3 VertexA;
        public readonly Vector3 VertexB;
        public readonly StarSystemView StarSystemA;
        public readonly StarSystemView StarSystemB;
        /// <summary>
        /// The systems whose cells meet at VertexA; these decide how far and where the corner is
        /// pulled. On inner subdivision pieces this is only StarSystemA and StarSystemB, in one
        /// list shared by all of that edge's pieces.
        /// </summary>
        public readonly List<StarSystemView> VertexANeighbourSystemList;

        /// <summary>
        /// Set by UpdateRetractedVertices. B is copied from the next edge's A, so both are only
        /// valid after a full ring pass.
        /// </summary>
        public Vector3 RetractedVertexA;
        public Vector3 RetractedVertexB;

        /// <summary>
        /// Each edge owns its own border line. RecreateBorder creates it or reuses it, and destroys
        /// it when the type becomes None.
        /// </summary>
        public VectorLine VectorLine;
        public RegionBorderType BorderType;

        public RegionEdge(Vector3 vertexA, Vector3 vertexB, StarSystemView starSystemA, StarSystemView starSystemB, List<StarSystemView> vertexANeighbourSystemList)
        {
            VertexA = vertexA;
            VertexB = vertexB;
            StarSystemA = starSystemA;
            StarSystemB = starSystemB;
            VertexANeighbourSystemList = vertexANeighbourSystemList;
        }

        /// <summary>
        /// Walks the cell's ordered path. A vertex node records the current corner, and each edge
        /// node adds pieces running from that corner to the edge's other end. The path must reach a
        /// vertex node before its first edge node, because lastVertex is read right away.
        /// </summary>
        public static List<RegionEdge> FromVoronoiCell(IEnumerable<StarSystemView> allStarSystems, VoronoiCell cell, int maxSubdivisions, float minDistancePerSubdivision)
        {
            List<VoronoiEdgePathNode> pathAroundCell = cell.CalculateOrderedPathAroundEdges().pathNodes;

            List<RegionEdge> regionEdges = new List<RegionEdge>();

            VoronoiCellVertex lastVertex = null;
            foreach (VoronoiEdgePathNode node in pathAroundCell)
            {
                if (node.nodeType == VoronoiEdgePathNodeType.VERTEX)
                {
                    lastVertex = node.vertex;
                    continue;
                }

                // Systems are matched to cells by exact equality between the system's 2D position
                // and the cell position.
                var starSystemA = allStarSystems.FirstOrDefault(s => (Vector2) s.GetPosition() == node.edge.cell1.position);
                var starSystemB = allStarSystems.FirstOrDefault(s => (Vector2) s.GetPosition() == node.edge.cell2.position);

                // Whichever end of the Voronoi edge is not the current corner becomes the far end,
                // so pieces follow the walk direction regardless of how the edge stores its
                // vertices.
                var nextVertex = node.edge.edgeVertexA.positionInDiagram == lastVertex.positionInDiagram ? node.edge.edgeVertexB : node.edge.edgeVertexA;


                float edgeLength = Vector3.Distance(lastVertex.positionInDiagram, nextVertex.positionInDiagram);
                // For example, an edge of length 10 with a minimum size of 3 and a cap of 4 gives
                // floor(3.33) = 3 pieces of about 3.33 each. An edge shorter than 3 gives 1 piece.
                int subdivisions = Mathf.Min(maxSubdivisions, Mathf.Max(1, Mathf.FloorToInt(edgeLength / minDistancePerSubdivision)));

                // A single piece spans the whole Voronoi edge. Its start corner is a true Voronoi
                // vertex, so it gets up to three neighbouring systems.
                if (subdivisions == 1)
                {
                    var vertexANeighbourSystemList = new List<StarSystemView>();

                    AddStarSystemFromPosition(allStarSystems, vertexANeighbourSystemList, lastVertex.cell1);
                    AddStarSystemFromPosition(allStarSystems, vertexANeighbourSystemList, lastVertex.cell2);
                    AddStarSystemFromPosition(allStarSystems, vertexANeighbourSystemList, lastVertex.cell3);

                    regionEdges.Add(new RegionEdge(lastVertex.positionInDiagram, nextVertex.positionInDiagram, starSystemA, starSystemB, vertexANeighbourSystemList));
                }
                else
                {
                    // The first piece ends one piece-length along the edge. Only this first piece
                    // starts at a real Voronoi vertex.
                    Vector3 endVertex = Vector3.MoveTowards(lastVertex.positionInDiagram, nextVertex.positionInDiagram, edgeLength / subdivisions);

                    List<StarSystemView> firstVertexNeighbourSystemList = new List<StarSystemView>();
                    AddStarSystemFromPosition(allStarSystems, firstVertexNeighbourSystemList, lastVertex.cell1);
                    AddStarSystemFromPosition(allStarSystems, firstVertexNeighbourSystemList, lastVertex.cell2);
                    AddStarSystemFromPosition(allStarSystems, firstVertexNeighbourSystemList, lastVertex.cell3);

                    regionEdges.Add(new RegionEdge(lastVertex.positionInDiagram, endVertex, starSystemA, starSystemB, firstVertexNeighbourSystemList));

                    // When we subdivide the border edge, only subdivisions between it, and the 2 star systems on either side
                    // can possibly have border rendering bugs, so only populate it with the 2 star systems ineither side
                    List<StarSystemView> subSubdivisionVertexNeighbourSystemList = new List<StarSystemView>();
                    if (starSystemA != null) subSubdivisionVertexNeighbourSystemList.Add(starSystemA);
                    if (starSystemB != null) subSubdivisionVertexNeighbourSystemList.Add(starSystemB);

                    for (int i = 1; i < subdivisions; i++)
                    {
                        // Piece i ends at (i+1)/subdivisions of the length. On the last step that
                        // fraction is 1, which lands exactly on the edge's far vertex.
                        Vector3 nextVertexSubdivision = Vector3.MoveTowards(lastVertex.positionInDiagram, nextVertex.positionInDiagram, edgeLength * (i + 1) / subdivisions);
                        regionEdges.Add(new RegionEdge(endVertex, nextVertexSubdivision, starSystemA, starSystemB, subSubdivisionVertexNeighbourSystemList));

                        endVertex = nextVertexSubdivision;
                    }
                }
            }

            return regionEdges;
        }


        /// <summary>
        /// Adds the system sitting at the cell's position. A null cell, or a cell with no system at
        /// its position, adds nothing.
        /// </summary>
        private static void AddStarSystemFromPosition(IEnumerable<StarSystemView> allStarSystems, List<StarSystemView> systemList, VoronoiCell cell)
        {
            if (cell != null)
            {
                var starSystem = allStarSystems.FirstOrDefault(s => (Vector2) s.GetPosition() == cell.position);
                if (starSystem != null)
                {
                    systemList.Add(starSystem);
                }
            }
        }
    }
}

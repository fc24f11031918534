/*
 * Builds a PolygonCollider2D outline from the attached mesh so the region can receive pointer
 * events, then passes clicks and hovers on it to the star system's faction and to the map
 * tooltips. InitializeRegionClickDetector must run before any pointer event, because the handlers
 * read the GameManager and StarSystem it stores. It keeps the triangle edges that belong to only
 * one triangle, chains them into loops through a vertex-to-next map, and writes each loop as one
 * collider path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;

class RegionClickDetector : ExtendedBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    GameManager GameManager;
    StarSystemView StarSystem;
    /// <summary>
    /// Keyed by the edge with its smaller vertex index first, so both windings of a shared edge
    /// land on one key; the value keeps the direction the edge had in its triangle.
    /// </summary>
    Dictionary<VertPair, VertPair> edges = new Dictionary<VertPair, VertPair>();
    /// <summary>
    /// Maps each outline vertex to the vertex that follows it along the outline.
    /// </summary>
    Dictionary<int, int> lookup = new Dictionary<int, int>();
    List<Vector2> colliderPath = new List<Vector2>();
    List<int> triangles = new List<int>();
    List<Vector3> vertices = new List<Vector3>();
    struct VertPair : IEquatable<VertPair> {
        public readonly int Vert1;
        public readonly int Vert2;
        public VertPair(int vert1, int vert2) {
            Vert1 = vert1;
            Vert2 = vert2;
        }

        public bool Equals(VertPair other) {
            return other.Vert1==Vert1 && other.Vert2==Vert2;
        }

        public override int GetHashCode() {
            int hash = 17;
            // The hash depends on order, so (1,2) and (2,1) differ; the edge keys avoid this by
            // always putting the smaller index first.
            hash = hash * 23 + Vert1.GetHashCode();
            hash = hash * 23 + Vert2.GetHashCode();
            return hash;
        }
    }

    public void InitializeRegionClickDetector(GameManager gameManager, StarSystemView starSystem) {
        GameManager = gameManager;
        StarSystem = starSystem;
        GetComponent<MeshFilter>().mesh.GetTriangles(triangles, 0);
        GetComponent<MeshFilter>().mesh.GetVertices(vertices);
        edges.Clear();
        for (int i=0; i<triangles.Count; i+=3) {
            for (int j=0; j<3; j++) {
                int root = triangles[i+j];
                // For the third corner, i+j+1 would be i+3, so it wraps back to i: triangle
                // (4,7,9) yields edges 4→7, 7→9 and 9→4.
                int next = triangles[(i+j+1)>i+2? i: i+j+1];
                VertPair pair = new VertPair(Math.Min(root, next), Math.Max(root, next));
                // An edge seen a second time is shared by two triangles and so lies inside the
                // region; removing it leaves only outline edges.
                if(edges.ContainsKey(pair)) {
                    edges.Remove(pair);
                } else {
                    edges.Add(pair, new VertPair(root, next));
                }
            }
        }
        lookup.Clear();
        foreach (var pair in edges.Values) {
            // If a vertex starts two outline edges, only the first one met is kept.
            if (!lookup.ContainsKey(pair.Vert1))
                lookup.Add(pair.Vert1, pair.Vert2);
        }
        PolygonCollider2D collider = gameObject.GetAddComponent<PolygonCollider2D>();
        // Clears the paths left by an earlier call before new ones are added.
        collider.pathCount=0;
        // The walk begins at vertex 0; if no outline edge leaves it, the collider is left with no
        // paths.
        int start = 0;
        if (lookup.ContainsKey(start)) {
            //start path
            int current= start;
            int max = start;
            colliderPath.Clear();
            while(true) {
                colliderPath.Add(vertices[current]);
                current = lookup[current];
                // Tracks the highest index seen on this loop, because the next loop is taken to
                // start at max + 1, as if each loop's vertices follow the previous loop's in index
                // order.
                if(current>max) {
                    max = current;
                }
                if (current == start) {
                    collider.pathCount++;
                    collider.SetPath(collider.pathCount-1, colliderPath.ToArray());
                    //end of a path, start a new one
                    colliderPath.Clear();
                    if (lookup.ContainsKey(max + 1)) {
                        //start a new path
                        start = max + 1;
                        current = start;
                        //start path
                    } else {
                        //end
                        break;
                    }
                } else {
                    //keep going
                }
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        UnityEngine.Debug.Log("Clicked on region containing "+StarSystem.GetName(true), gameObject);
        // Passes the click on only when the controllable-star-systems lock is open, the pointer
        // moved less than 4 units between press and release, the game is static and the system has
        // a faction.
        if (GameManager.Game.TutorialStateManager.IsUnlocked(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.ControllableStarSystems) && Vector2.Distance(eventData.position, eventData.pressPosition)<4 && GameManager.Game.IsStatic && StarSystem.FactionEvenIfEmpty != null) {
            GameManager.EntityViewManager.HandleClick(StarSystem.FactionEvenIfEmpty, eventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (GameManager.Game.TutorialStateManager.IsUnlocked(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.ControllableStarSystems)) {
            // A tooltip from the current map mode comes first; the faction tooltip is shown only
            // when the map mode gives none and the faction is visible.
            LazyText tooltip = GameManager.MapManager.MapMode.GetTooltip(StarSystem, GameManager.EntityViewManager.LeftEntity);
            if (tooltip != null) {
                GameManager.MapManager.MapTooltipController.Show(tooltip, false);
            } else if (GameManager.Game.IsStatic && StarSystem.FactionEvenIfEmpty != null && StarSystem.FactionEvenIfEmpty.IsVisible) {
                GameManager.MapManager.MapTooltipController.Show(StarSystem.FactionEvenIfEmpty);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Hides without the tutorial check that the enter handler uses.
        GameManager.MapManager.MapTooltipController.Hide();
    }
}

// Stand-in for the Delaunay asset-store package (Delaunay.Voronoi): the Voronoi diagram of a set of sites.
// Each cell is the part of the bounding rectangle nearer its site than any other site, found by clipping
// the rectangle with the perpendicular bisector of the site and each other site, nearest first.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Delaunay
{
    public partial class Voronoi
    {
        internal readonly List<Vector2> Sites;
        // Per site, its cell as a counter-clockwise polygon; side k runs from Cells[i][k] to Cells[i][k + 1]
        // and lies on the bisector with site Sides[i][k], or on the bounds when that is -1.
        internal readonly List<List<Vector2>> Cells = new();
        internal readonly List<List<int>> Sides = new();

        public Voronoi(List<Vector2> points, List<uint> colors, Rect plotBounds)
        {
            Sites = new List<Vector2>(points);
            for (int i = 0; i < Sites.Count; i++)
            {
                var site = Sites[i];
                var poly = new List<Vector2> { new(plotBounds.xMin, plotBounds.yMin), new(plotBounds.xMax, plotBounds.yMin),
                                               new(plotBounds.xMax, plotBounds.yMax), new(plotBounds.xMin, plotBounds.yMax) };
                var sides = new List<int> { -1, -1, -1, -1 };
                foreach (int j in Enumerable.Range(0, Sites.Count).OrderBy(j => (Sites[j] - site).sqrMagnitude))
                {
                    float d2 = (Sites[j] - site).sqrMagnitude;
                    if (j == i || d2 == 0f) continue;
                    // A site farther than twice the farthest corner of the cell cannot cut it, nor can any after it.
                    if (poly.Count == 0 || d2 > 4f * poly.Max(p => (p - site).sqrMagnitude)) break;
                    (poly, sides) = Clip(poly, sides, site, Sites[j], j);
                }
                Cells.Add(poly);
                Sides.Add(sides);
            }
        }

        // Keeps the part of the polygon on the site's side of its bisector with the other site.
        static (List<Vector2>, List<int>) Clip(List<Vector2> poly, List<int> sides, Vector2 site, Vector2 other, int otherIndex)
        {
            double nx = other.x - site.x, ny = other.y - site.y, mx = (site.x + other.x) * 0.5, my = (site.y + other.y) * 0.5;
            var outPoly = new List<Vector2>();
            var outSides = new List<int>();
            for (int k = 0; k < poly.Count; k++)
            {
                Vector2 p = poly[k], q = poly[(k + 1) % poly.Count];
                double dp = (p.x - mx) * nx + (p.y - my) * ny, dq = (q.x - mx) * nx + (q.y - my) * ny;
                if (dp <= 0)
                {
                    outPoly.Add(p);
                    outSides.Add(sides[k]);
                }
                if ((dp <= 0) != (dq <= 0))
                {
                    double t = dp / (dp - dq);
                    outPoly.Add(new Vector2((float)(p.x + (q.x - p.x) * t), (float)(p.y + (q.y - p.y) * t)));
                    outSides.Add(dp <= 0 ? otherIndex : sides[k]);
                }
            }
            return outPoly.Count < 3 ? (new(), new()) : (outPoly, outSides);
        }
    }
}

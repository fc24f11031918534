/*
 * Checks that Triangulator.Triangulate cuts a five-point concave polygon into three triangles
 * whose areas add up to the polygon's own area of 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace StarDynasties.Tests.Map
{
    public class TriangulatorTests
    {
        [Fact]
        public void ConcavePolygonGivesNMinusTwoTrianglesCoveringItsArea()
        {
            // An arrow-head: concave at (2, 1).
            var points = new List<Vector2> { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(2, 1), new Vector2(0, 4) };
            var indices = new List<int>();

            Triangulator.Triangulate(points, indices);

            Assert.Equal((points.Count - 2) * 3, indices.Count);
            float area = 0;
            for (int i = 0; i < indices.Count; i += 3)
            {
                Vector2 a = points[indices[i]], b = points[indices[i + 1]], c = points[indices[i + 2]];
                // Half the absolute cross product is a triangle's area whatever its winding. By
                // the shoelace formula the arrow-head's area is 20 / 2 = 10, so the sum matches
                // only if the triangles cover it once.
                area += Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
            }
            Assert.Equal(10f, area, 3);
        }
    }
}

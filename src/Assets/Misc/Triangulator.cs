using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using UnityEngine;

internal static class Triangulator
{
    public static void Triangulate(List<Vector2> points, List<int> indices)
    {
        int numPoints = points.Count;

        if (numPoints < 3)
            return;

        using (var PooledV = PooledList<int>.Get(numPoints))
        {
            //we want a counter-clockwise polygon in V
            if (Area(points) > 0)
            {
                for (int v = 0; v < numPoints; v++)
                    PooledV.Add(v);
            }
            else
            {
                for (int v = 0; v < numPoints; v++)
                    PooledV.Add((numPoints - 1) - v);
            }

            int nv = numPoints;

            //remove nv-2 Vertices, creating 1 triangle every time
            int count = 2 * nv;   //error detection

            int m = 0;
            for (int v = nv - 1; nv > 2; )
            {
                //if we loop, it is probably a non-simple polygon
                if (0 >= (count--))
                {
                    return;
                }

                //three consecutive vertices in current polygon, <u,v,w>
                int u = v;
                if (nv <= u)
                    u = 0;     //previous
                v = u + 1;
                if (nv <= v)
                    v = 0;     //new v    
                int w = v + 1;
                if (nv <= w)
                    w = 0;     //next

                if (Snip(u, v, w, nv, PooledV, points))
                {
                    int a, b, c, s, t;

                    //true names of the vertices
                    a = PooledV[u];
                    b = PooledV[v];
                    c = PooledV[w];

                    //output triangle
                    indices.Add(a);
                    indices.Add(b);
                    indices.Add(c);

                    m++;

                    //remove v from remaining polygon
                    for (s = v, t = v + 1; t < nv; s++, t++)
                    {
                        PooledV[s] = PooledV[t];
                    }

                    nv--;

                    //resest error detection counter
                    count = 2 * nv;
                }
            }
        }

        indices.Reverse();

        return;
    }

    /// <summary>
    /// The function to determine the area of a polygon
    /// </summary>
    /// <param name="points">The points of the polygon</param>
    /// <returns>The area of the polygon</returns>
    static float Area(List<Vector2> points)
    {
        int n = points.Count;

        float A = 0.0f;

        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            var pval = points[p];
            var qval = points[q];

            A += pval.x * qval.y - qval.x * pval.y;
        }

        return (A * 0.5f);
    }

    /// <summary>
    /// The function to calculate whether the point of a given triangle contains
    /// other given points
    /// </summary>
    /// <param name="u">A given point.</param>
    /// <param name="v">Another given point.</param>
    /// <param name="w">Another given point.</param>
    /// <param name="n">The points' number status.</param>
    /// <param name="V">Pooled list of vector 2</param>
    /// <param name="points">The points.</param>
    /// <returns>A boolean value for the determination of the point which 
    /// contains the triangle points.</returns>
    static bool Snip(int u, int v, int w, int n, IList<int> V, List<Vector2> points)
    {
        int p;
        Vector2 A = points[V[u]];
        Vector2 B = points[V[v]];
        Vector2 C = points[V[w]];

        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;

            Vector2 P = points[V[p]];

            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    /// <summary>
    /// The function to determine whether a given point is inside the outline of
    /// a given triangle.
    /// </summary>
    /// <param name="A">The triangle vertex located the first place in the list.</param>
    /// <param name="B">The triangle vertex located the second place in the list.</param>
    /// <param name="C">The triangle vertex located the third place in the list.</param>
    /// <param name="P">The given point.</param>
    /// <returns>A boolean value for the determination if the given point is 
    /// located in the outline area of a given triangle.</returns>
    static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
}

// Stand-in for the VoronoiNS asset-store package (VoronoiNS.VoronoiDiagramMemory): turns the Delaunay.Voronoi
// output into a graph of cells, shared vertices and shared edges, keyed by site position.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoronoiNS
{
    public static partial class VoronoiDiagramMemory
    {
        const float MergeDistance = 0.01f;

        public static Dictionary<Vector2, VoronoiCell> CreateDiagramFromVoronoiOutput(Delaunay.Voronoi voronoi)
        {
            var cells = voronoi.Sites.ConvertAll(s => new VoronoiCell(s));
            var grid = new Dictionary<(int, int), List<VoronoiCellVertex>>();
            var edges = new Dictionary<(int, int), VoronoiCellEdge>();
            var result = new Dictionary<Vector2, VoronoiCell>();
            for (int i = 0; i < cells.Count; i++)
            {
                result[cells[i].position] = cells[i];
                // The ring of shared vertices around the cell; sides shorter than the merge distance vanish.
                var ring = new List<VoronoiCellVertex>();
                var sides = new List<int>();
                for (int k = 0; k < voronoi.Cells[i].Count; k++)
                {
                    var vertex = VertexAt(grid, voronoi.Cells[i][k]);
                    if (ring.Count > 0 && ring[^1] == vertex) sides[^1] = voronoi.Sides[i][k];
                    else
                    {
                        ring.Add(vertex);
                        sides.Add(voronoi.Sides[i][k]);
                    }
                }
                if (ring.Count > 1 && ring[^1] == ring[0])
                {
                    ring.RemoveAt(ring.Count - 1);
                    sides.RemoveAt(sides.Count - 1);
                }
                for (int k = 0; k < ring.Count; k++)
                {
                    ring[k].AddCell(cells[i]);
                    int j = sides[k];
                    if (j < 0 || ring.Count < 3) continue;
                    var key = (Math.Min(i, j), Math.Max(i, j));
                    if (!edges.TryGetValue(key, out var edge))
                        edges[key] = edge = new VoronoiCellEdge(cells[key.Item1], cells[key.Item2], ring[k], ring[(k + 1) % ring.Count]);
                    cells[i].edges.Add(edge);
                }
            }
            return result;
        }

        static VoronoiCellVertex VertexAt(Dictionary<(int, int), List<VoronoiCellVertex>> grid, Vector2 position)
        {
            int gx = (int)Math.Floor(position.x / MergeDistance), gy = (int)Math.Floor(position.y / MergeDistance);
            for (int x = gx - 1; x <= gx + 1; x++)
                for (int y = gy - 1; y <= gy + 1; y++)
                    if (grid.TryGetValue((x, y), out var bucket))
                        foreach (var v in bucket)
                            if (Vector2.Distance(v.positionInDiagram, position) < MergeDistance) return v;
            var vertex = new VoronoiCellVertex(position);
            if (!grid.TryGetValue((gx, gy), out var list)) grid[(gx, gy)] = list = new List<VoronoiCellVertex>();
            list.Add(vertex);
            return vertex;
        }
    }
}

// Stand-in for the VoronoiNS asset-store package (VoronoiNS.VoronoiCell and its vertices, edges and paths):
// a cell knows its site and edges and walks them into a closed path of alternating vertices and edges.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoronoiNS
{
    public partial class VoronoiCell
    {
        public readonly Vector2 position;
        internal readonly List<VoronoiCellEdge> edges = new();

        internal VoronoiCell(Vector2 position) => this.position = position;

        // Throws when the edges do not close around the cell (a cell open to the bounds, or a broken diagram).
        public VoronoiEdgePath CalculateOrderedPathAroundEdges()
        {
            if (edges.Count < 3) throw new VoronoiGenerationException("The cell at " + position + " has only " + edges.Count + " edges");
            var path = new VoronoiEdgePath();
            VoronoiCellEdge start = edges[0], edge = start;
            var vertex = start.edgeVertexA;
            do
            {
                path.pathNodes.Add(new VoronoiEdgePathNode(vertex, null));
                path.pathNodes.Add(new VoronoiEdgePathNode(null, edge));
                vertex = edge.edgeVertexA == vertex ? edge.edgeVertexB : edge.edgeVertexA;
                var previous = edge;
                edge = edges.Find(e => e != previous && (e.edgeVertexA == vertex || e.edgeVertexB == vertex));
                if (edge == null || path.pathNodes.Count > 2 * edges.Count)
                    throw new VoronoiGenerationException("The edges of the cell at " + position + " do not close at " + vertex.positionInDiagram);
            } while (edge != start);
            if (path.pathNodes.Count != 2 * edges.Count) throw new VoronoiGenerationException("The cell at " + position + " has stray edges");
            return path;
        }
    }

    public partial class VoronoiCellVertex
    {
        public readonly Vector2 positionInDiagram;
        // The cells that meet at the vertex (up to three; null where fewer meet, as on the bounds).
        public VoronoiCell cell1, cell2, cell3;

        internal VoronoiCellVertex(Vector2 position) => positionInDiagram = position;

        internal void AddCell(VoronoiCell cell)
        {
            if (cell1 == cell || cell2 == cell || cell3 == cell) return;
            if (cell1 == null) cell1 = cell;
            else if (cell2 == null) cell2 = cell;
            else cell3 ??= cell;
        }
    }

    public partial class VoronoiCellEdge
    {
        public readonly VoronoiCell cell1, cell2;
        public readonly VoronoiCellVertex edgeVertexA, edgeVertexB;

        internal VoronoiCellEdge(VoronoiCell cell1, VoronoiCell cell2, VoronoiCellVertex a, VoronoiCellVertex b)
        {
            this.cell1 = cell1;
            this.cell2 = cell2;
            edgeVertexA = a;
            edgeVertexB = b;
        }
    }

    public partial class VoronoiEdgePath
    {
        public readonly List<VoronoiEdgePathNode> pathNodes = new();
    }

    public enum VoronoiEdgePathNodeType { VERTEX, EDGE }

    public partial class VoronoiEdgePathNode
    {
        public readonly VoronoiEdgePathNodeType nodeType;
        public readonly VoronoiCellVertex vertex;
        public readonly VoronoiCellEdge edge;

        internal VoronoiEdgePathNode(VoronoiCellVertex vertex, VoronoiCellEdge edge)
        {
            nodeType = edge == null ? VoronoiEdgePathNodeType.VERTEX : VoronoiEdgePathNodeType.EDGE;
            this.vertex = vertex;
            this.edge = edge;
        }
    }

    public partial class VoronoiGenerationException : Exception
    {
        public VoronoiGenerationException(string message) : base(message) { }
    }
}

/*
 * Draws a pulsing glow along the outer border of either one faction's regions or one league's
 * regions. Instances come from a pool through Get. Set picks the faction or the league and
 * triggers Redraw. Redraw gathers the region edges where ownership changes, then chains edges that
 * share endpoints into as few VectorLines as it can. Update must run every frame to pulse the
 * width and redraw the lines. OnRelease empties all state so a pooled instance can be reused.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine;

internal class BorderGlow : DisposablePooledObject
{
    private const float GlowLineMinWidth = 12f;
    private const float GlowLineMaxWidth = 16f;

    private Canvas Canvas;
    private FactionView Faction;
    private LeagueView League;

    private readonly List<RegionController> RegionList = new List<RegionController>();
    private readonly List<VectorLine> VectorLineList = new List<VectorLine>();

    private BorderGlow()
    {
    }

    public static BorderGlow Get(Canvas canvas, IList<RegionController> regionList)
    {
        // The constructor is private, so the factory lambda here is the only place a BorderGlow is
        // built.
        var instance = Get<BorderGlow>(() => new BorderGlow(), 128);
        instance.Canvas = canvas;
        // AddFromList appends to RegionList, so a reused instance relies on OnRelease having
        // cleared the list first.
        instance.RegionList.AddFromList(regionList);
        return instance;
    }

    protected override void OnRelease()
    {
        Canvas = null;
        Faction = null;
        League = null;
        RegionList.Clear();
        Clear();
    }

    public void Set(FactionView faction)
    {
        Faction = faction;
        // Faction and League are mutually exclusive; clearing the other one keeps the filter in
        // Redraw and AppendEdges in a single mode.
        League = null;
        Redraw();
    }
    public void Set(LeagueView league)
    {
        League = league;
        Faction = null;
        Redraw();
    }
    public void Redraw()
    {
        Clear();
        using (var allEdgeList = PooledList<RegionController.RegionEdge>.Get(1000))
        {
            for (var i = 0; i < RegionList.Count; i++)
            {
                // && binds tighter than ||. A region counts when its system belongs to Faction,
                // or, in league mode, when its owner is non-null and in League. With neither set,
                // no edges are gathered and nothing is drawn.
                if (Faction != null && RegionList[i].StarSystem.FactionEvenIfEmpty == Faction ||
                    League != null && RegionList[i].StarSystem.FactionEvenIfEmpty != null && RegionList[i].StarSystem.FactionEvenIfEmpty.League == League)
                {
                    AppendEdges(RegionList[i], allEdgeList);
                }
            }

            DrawMinimumLines(allEdgeList);
        }
    }

    public void Update()
    {
        for (var i = 0; i < VectorLineList.Count; i++)
        {
            // This is a triangle wave with a two-second period. Time.time % 2 lies in [0,2), so
            // after subtracting 1 and taking the absolute value it lies in [0,1], giving widths
            // from 12 to 16. For example, at 0.5 s the width is 12 + 0.5 * 4 = 14.
            VectorLineList[i].lineWidth = GlowLineMinWidth + Mathf.Abs((Time.time % 2) - 1) * 4;
            VectorLineList[i].Draw();
        }
    }
    public void Clear()
    {
        // The lines are destroyed before their references are dropped from the list.
        VectorLine.Destroy(VectorLineList);
        VectorLineList.Clear();
    }

    private void AppendEdges(RegionController region, IList<RegionController.RegionEdge> edgeList)
    {
        for (var i = 0; i < region.RegionEdgeList.Count; i++)
        {
            var edge = region.RegionEdgeList[i];
            var starA = edge.StarSystemA;
            var starB = edge.StarSystemB;

            // An edge is kept when ownership changes across it: either only one side has a star
            // system, or the two systems have different owners.
            if (starA == null && starB != null || (starA != null && starB == null || starA.FactionEvenIfEmpty != starB.FactionEvenIfEmpty))
            {
                // In faction mode every such edge is kept. In league mode, edges between two
                // owners of the same league are dropped, so only the league's outer border glows.
                if (Faction != null || starA == null || starB == null || starA.FactionEvenIfEmpty == null && starB.FactionEvenIfEmpty != null || (starA.FactionEvenIfEmpty != null && starB.FactionEvenIfEmpty == null || starA.FactionEvenIfEmpty.League != starB.FactionEvenIfEmpty.League))
                {
                    edgeList.Add(edge);
                }
            }
        }
    }

    private void DrawMinimumLines(IList<RegionController.RegionEdge> edgeList)
    {
        // This is a greedy chaining pass. Each round tries to append any remaining edge to the end
        // of any existing line. If nothing attaches, a new line is started from the first
        // remaining edge. Every round removes at least one edge, so the loop ends.
        while (edgeList.Count > 0)
        {
            var foundMatch = false;

            for (var i = 0; i < VectorLineList.Count; i++)
            {
                for (var j = 0; j < edgeList.Count; j++)
                {
                    // Only a line's last point is checked. Given a line A→B, an edge (B,C) extends
                    // it to C, but an edge (D,A) starts a separate line.
                    if (CheckExtendExistingSegment(edgeList[j], VectorLineList[i]))
                    {
                        edgeList.RemoveAt(j);
                        // Stepping j back makes up for the removal, so the element that slid into
                        // slot j is not skipped.
                        j--;
                        foundMatch = true;
                    }
                }
            }

            if (!foundMatch)
            {
                // A new line starts as a two-point segment between the edge's retracted vertices,
                // at the minimum glow width.
                var vectorLine = new VectorLine("Border Glow Segment", new List<Vector3> { edgeList[0].RetractedVertexA, edgeList[0].RetractedVertexB }, GlowLineMinWidth);
                edgeList.RemoveAt(0);

                // Set properties
                vectorLine.lineType = LineType.Continuous;
                vectorLine.joins = Joins.Weld;
                vectorLine.color = ColorLibrary.Yellow.ToColor();
                vectorLine.texture = MainManager.ResourceManager.GetTexture("GlowBig");

                vectorLine.SetCanvas(Canvas); // Required when using ScreenSpaceOverlay
                // This draws once on creation; Update redraws every frame after changing the
                // width.
                vectorLine.Draw();

                VectorLineList.Add(vectorLine);
            }
        }
    }

    private bool CheckExtendExistingSegment(RegionController.RegionEdge edge, VectorLine line)
    {
        if (line.points3[line.points3.Count - 1] == edge.RetractedVertexA)
        {
            // Edges may face either way, so either vertex can match the end, and the opposite one
            // is appended.
            line.points3.Add(edge.RetractedVertexB);
            return true;
        }
        if (line.points3[line.points3.Count - 1] == edge.RetractedVertexB)
        {
            line.points3.Add(edge.RetractedVertexA);
            return true;
        }
        return false;
    }
}

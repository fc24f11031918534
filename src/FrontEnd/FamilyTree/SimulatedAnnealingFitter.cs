/*
 * Reorders the vertices within each layer of a layered graph to reduce edge crossings by simulated
 * annealing, then records each vertex's final position and sorts its link lists. Plan drives the
 * work: it counts crossings in full with Efast, then repeatedly proposes swapping two vertices of
 * one layer that take part in crossings. It computes the new total incrementally into scratch
 * count arrays and accepts by the Metropolis rule. On acceptance it applies the swap to the layers
 * and copies the scratch counts back. Vertices refer to their neighbours by position in the
 * adjacent layer, so every swap also rewrites the link lists above and below it.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using log4net;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    /// <summary>
    /// Attempts to reduce the number of crossings in a graph using Simulated Annealing.
    /// 
    /// i.e., take a Directional Acyclic Graph (DAG) that is locally ordered
    /// and shuffle vertices that are in the same layer so as to eliminate as many crossings as possible, while retaining the original directionality of the DAG.
    /// </summary>
    class SimulatedAnnealingFitter
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SimulatedAnnealingFitter));
 
        public SimulatedAnnealingFitter() { }

        /// <summary>
        /// Vertex count over all layers, set by SetParams; Plan scales the restart scramble by it,
        /// using four random swaps per vertex.
        /// </summary>
        private int NumVertex;
        /// <summary>
        /// Sum of DownList lengths over all layers, so each link counts once; only logged.
        /// </summary>
        private int NumEdge;
        /// <summary>
        /// Annealing step limit per try: NumVertex raised to KMaxFactor and truncated, e.g. 10
        /// vertices give 10^2.125 ≈ 133.4, so 133 steps.
        /// </summary>
        private int KMax;

        /// <summary>
        /// Swap of the vertices at two positions of one layer. The fields are positions, not vertex
        /// ids; the incremental counters need VertexLeft &lt; VertexRight, which GetMove ensures,
        /// while Apply treats the two symmetrically.
        /// </summary>
        struct Move
        {
            public readonly int Layer;
            public readonly int VertexLeft;
            public readonly int VertexRight;

            public Move(int layer, int vertexA, int vertexB)
            {
                Layer = layer;
                VertexLeft = vertexA;
                VertexRight = vertexB;
            }

            public override string ToString()
            {
                return Layer + " {" + VertexLeft + "->" + VertexRight + "}";
            }
        }


        /// <summary>
        /// Working layers for one Plan call: S[i][j] is the vertex at position j of layer i, and
        /// link lists hold positions in the adjacent layer. Swaps change it in place, so the
        /// caller's lists end up reordered; helpers that read S only work while Plan runs.
        /// </summary>
        private List<List<Vertex>> S;
        /// <summary>
        /// Seeded from the central character's ID, so the same character and input layout give a
        /// repeatable result.
        /// </summary>
        private System.Random Random;
        /// <summary>
        /// Largest increase in crossings proposed during a try; only logged.
        /// </summary>
        private int MaxESDelta;
        private const double KMaxFactor = 2.125;
        /// <summary>
        /// Temperature scale in P: a move adding d crossings at temperature t is accepted with
        /// probability exp(-d / (3t)).
        /// </summary>
        private const float ESDivisor = 3f;
        /// <summary>
        /// Number of tries; between tries a layout that still has crossings is scrambled to leave a
        /// local optimum.
        /// </summary>
        private const int NumRestarts = 4;

        //entry point
        public void Plan(CharacterView centralCharacter, List<List<Vertex>> layerList)
        {
            S = layerList;
            Random = new Random((int)centralCharacter.ID);
            Log.Debug("Starting new run (" + centralCharacter + ", " + centralCharacter.ID + ")");
            for (int r = 0; r < NumRestarts; r++)
            {
                int[] cnLayers;
                int[][] cnVertsByLayer;
                // Full recount each try, because the scramble after the previous try moved
                // vertices without keeping the counts.
                int eS = Efast(S, out cnLayers, out cnVertsByLayer);
                int[] newCNLayers;
                int[][] newCNVertsByLayer;
                // Each candidate's counts go into this scratch copy, so a rejected move leaves
                // cnLayers and cnVertsByLayer untouched.
                MakeCopy(
                    cnLayers,
                    cnVertsByLayer,
                    out newCNLayers,
                    out newCNVertsByLayer);
                // Sets NumVertex and KMax from S; it must run before the loop, which uses KMax as
                // its bound.
                SetParams();
                MaxESDelta = 0;
                Log.Debug("NumVertex = " + NumVertex + ", NumEdge = " + NumEdge + ", KMax = " + KMax + ", eS = " + eS + ", eSMultiplier = " + ESDivisor);
                float t;
                int k = 0;
                int accepted = 0;
                // Stops early once no crossings remain; GetMove needs eS > 0, since with no
                // crossing layer its search would not end.
                for (; k < KMax && eS > 0; k++)
                {
                    // Temperature falls linearly from 1 at k = 0 toward 1/KMax, e.g. KMax = 133
                    // and k = 100 give t = 33/133 ≈ 0.25.
                    t = (float)(KMax - k) / KMax;
                    //Setup and perform a move
                    var move = GetMove(cnLayers, cnVertsByLayer);
                    // Resets the scratch counts of the move's layer and its two neighbours to the
                    // accepted values, discarding what an earlier rejected move wrote there; only
                    // these three layers are read or written for this move.
                    UpdateTempCrossingsMatrix(cnLayers, cnVertsByLayer, newCNLayers, newCNVertsByLayer, move);
                    // Must run before Apply: it reads S in its pre-swap order and updates the
                    // scratch arrays as it goes.
                    int eSNew = Efast(S, eS, newCNLayers, newCNVertsByLayer, move);
                    MaxESDelta = Math.Max(MaxESDelta, eSNew - eS);
                    // Improvements and equal counts give P = 1, which always beats NextDouble's
                    // [0, 1) value.
                    if (P(eS, eSNew, t) > Random.NextDouble())
                    {
                        accepted++;
                        // Apply also exchanges the two scratch vertex counts so they follow the
                        // vertices; it must precede the copy back below, or the accepted counts
                        // would sit at pre-swap positions.
                        Apply(S, move, newCNVertsByLayer);
                        eS = eSNew;
                        UpdateCrossingsMatrix(cnLayers, cnVertsByLayer, newCNLayers, newCNVertsByLayer, move);
                    }
                }
                Log.Debug("Try complete, k = " + k + ", eS = " + eS + ", MaxESDelta = " + MaxESDelta + ", am = " + accepted);
                // With zero crossings or on the last try the loop ends, and the layout kept is the
                // one this try finished with.
                if (eS > 0 && r < NumRestarts - 1)
                //escaping a local optimum
                {
                    Log.Debug("Restarting #" + (r + 1));
                    // Passing null skips count upkeep, since the next try recounts from scratch.
                    for (int i = 0; i < NumVertex * 4; i++)
                    {
                        Move rm = GetRandomMove();
                        Apply(S, rm, null);
                    }
                }
                else
                    break;
            }
            Log.Debug("Run complete");
            // Runs while S is still set, before it is released.
            SortLinks();

            S = null;
        }

        /// <summary>
        /// Deep copy: every row is a new array, so writes into the scratch side never reach the
        /// accepted counts.
        /// </summary>
        private void MakeCopy(int[] cnLayers, int[][] cnVertsByLayer, out int[] newCNLayers, out int[][] newCNVertsByLayer)
        {
            newCNLayers = new int[cnLayers.Length];
            newCNVertsByLayer = new int[cnVertsByLayer.Length][];
            for (int i = 0; i < newCNVertsByLayer.Length; i++)
                newCNVertsByLayer[i] = new int[cnVertsByLayer[i].Length];
            cnLayers.CopyTo(newCNLayers, 0);
            for (int r = 0; r < newCNVertsByLayer.Length; r++)
                cnVertsByLayer[r].CopyTo(newCNVertsByLayer[r], 0);
        }

        //Update cnLayers_new and cn_Verts_by_Layer_new
        private void UpdateTempCrossingsMatrix(
                    int[] cnLayers,
                    int[][] cnVertsByLayer,
                    int[] newCNLayers,
                    int[][] newCNVertsByLayer,
                    Move m)
        {
            newCNLayers[m.Layer] = cnLayers[m.Layer];
            cnVertsByLayer[m.Layer].CopyTo(newCNVertsByLayer[m.Layer], 0);
            // Layer 0 has no layer above and the last layer none below; these three layers are
            // exactly the ones the delta updaters touch.
            if (m.Layer > 0)
            {
                newCNLayers[m.Layer - 1] = cnLayers[m.Layer - 1];
                cnVertsByLayer[m.Layer - 1].CopyTo(newCNVertsByLayer[m.Layer - 1], 0);
            }
            if (m.Layer < S.Count - 1)
            {
                newCNLayers[m.Layer + 1] = cnLayers[m.Layer + 1];
                cnVertsByLayer[m.Layer + 1].CopyTo(newCNVertsByLayer[m.Layer + 1], 0);
            }
        }

        //Copy cnLayers_new and cn_Verts_by_Layer_new into cnLayers and cn_Verts_by _Layer
        private void UpdateCrossingsMatrix(
                            int[] cnLayers,
                            int[][] cnVertsByLayer,
                            int[] newCNLayers,
                            int[][] newCNVertsByLayer,
                            Move m)
        {
            // Runs only for accepted moves and copies back the same three layers, so stale scratch
            // values left elsewhere by rejected moves never reach the accepted counts.
            cnLayers[m.Layer] = newCNLayers[m.Layer];
            newCNVertsByLayer[m.Layer].CopyTo(cnVertsByLayer[m.Layer], 0);
            if (m.Layer > 0)
            {
                cnLayers[m.Layer - 1] = newCNLayers[m.Layer - 1];
                newCNVertsByLayer[m.Layer - 1].CopyTo(cnVertsByLayer[m.Layer - 1], 0);
            }
            if (m.Layer < S.Count - 1)
            {
                cnLayers[m.Layer + 1] = newCNLayers[m.Layer + 1];
                newCNVertsByLayer[m.Layer + 1].CopyTo(cnVertsByLayer[m.Layer + 1], 0);
            }
        }

        private void SetParams()
        {
            NumVertex = 0;
            NumEdge = 0;
            for (int i = 0; i < S.Count; i++)
            {
                NumVertex += S[i].Count;
                for (int j = 0; j < S[i].Count; j++)
                {
                    // Each link appears once in its upper vertex's DownList, so this sum counts
                    // every edge once.
                    NumEdge += S[i][j].DownList.Count;
                }
            }
            KMax = (int)Math.Pow(NumVertex, KMaxFactor);
        }

        // --------------------------------------------------------------- e2
        private int E2(List<List<Vertex>> s, out int[] eByLayer)
        {
            // eByLayer[i] counts crossings among links from layer i down to layer i+1. For
            // vertices at positions j < k, a link pair crosses when the right vertex's target lies
            // left of the left vertex's target, e.g. targets 2 and 0. Equal targets share an
            // endpoint and do not count.
            int e = 0;
            eByLayer = new int[s.Count];
            for (int i = 0; i < s.Count; i++)
            {
                for (int j = 0; j < s[i].Count - 1; j++)
                {
                    Vertex vertX = s[i][j];
                    for (int k = j + 1; k < s[i].Count; k++)
                    {
                        Vertex vertY = s[i][k];
                        for (int ndx1 = 0; ndx1 < vertX.DownList.Count; ndx1++)
                            for (int ndx2 = 0; ndx2 < vertY.DownList.Count; ndx2++)
                                if (vertY.DownList[ndx2] < vertX.DownList[ndx1])
                                    eByLayer[i]++;
                    }
                }
                e = e + eByLayer[i];
            }

            return e;
        }

        // --------------------------------------------------------------- eFast_1
        private int E1(List<List<Vertex>> s, int eS, int[] eSByLayer, Move m)
        {
            //the optimization comes from just recording the number of crossings (eS_layer[i]) for each layer, and updating only those that need to be updated.

            int l;
            // Recounts the two link bands touching the move's layer as if the swap had happened,
            // without changing s. The band above sees its targets at the two positions exchanged;
            // the band below sees the two vertices exchanged. Each band's old count leaves eS and
            // the fresh one is added.
            if (m.Layer > 0)
            {
                l = m.Layer - 1;
                eS -= eSByLayer[l];
                eSByLayer[l] = 0;
                for (int j = 0; j < s[l].Count - 1; j++)
                {
                    Vertex vertX = s[l][j];
                    for (int k = j + 1; k < s[l].Count; k++)
                    {
                        Vertex vertY = s[l][k];
                        for (int ndx1 = 0; ndx1 < vertX.DownList.Count; ndx1++)
                        {
                            for (int ndx2 = 0; ndx2 < vertY.DownList.Count; ndx2++)
                            {
                                // Targets pointing at either swapped position are exchanged to
                                // mirror the move.
                                int i1 = vertX.DownList[ndx1];
                                if (i1 == m.VertexLeft)
                                    i1 = m.VertexRight;
                                else if (i1 == m.VertexRight)
                                    i1 = m.VertexLeft;
                                int i2 = vertY.DownList[ndx2];
                                if (i2 == m.VertexLeft)
                                    i2 = m.VertexRight;
                                else if (i2 == m.VertexRight)
                                    i2 = m.VertexLeft;
                                if (i2 < i1)
                                    eSByLayer[l]++;
                            }
                        }
                    }
                }
                eS = eS + eSByLayer[l];
            }
            if (m.Layer < s.Count - 1)
            {
                l = m.Layer;
                eS -= eSByLayer[l];
                eSByLayer[l] = 0;
                for (int j = 0; j < s[l].Count - 1; j++)
                {
                    // Reads the vertex from the other swapped position in place of j or k, keeping
                    // s in its pre-move order.
                    Vertex vertX = j == m.VertexLeft ? s[l][m.VertexRight] :
                                            (j == m.VertexRight ? s[l][m.VertexLeft] : s[l][j]);
                    for (int k = j + 1; k < s[l].Count; k++)
                    {
                        Vertex vertY = k == m.VertexLeft ? s[l][m.VertexRight] :
                                              (k == m.VertexRight ? s[l][m.VertexLeft] : s[l][k]);
                        for (int ndx1 = 0; ndx1 < vertX.DownList.Count; ndx1++)
                        {
                            for (int ndx2 = 0; ndx2 < vertY.DownList.Count; ndx2++)
                            {
                                if (vertY.DownList[ndx2] < vertX.DownList[ndx1])
                                    eSByLayer[l]++;
                            }
                        }
                    }
                }
                eS = eS + eSByLayer[l];
            }
            return eS;
        }

        //faster implementation of e1.  Just sees how the swap changes the number of crossings in a layer.
        private int E2(List<List<Vertex>> s, int eS, int[] eSByLayer, Move m)
        {
            //for each vertex between left and right calc how swapping left and right will change the number of crossings which can occur between it and the layer beneath it
            //Do the same for all vertices between left and right and the layer above it

            if (m.Layer > 0)
            {
                // Swapping positions a < b only flips the relative order of pairs (a, m) for a < m
                // ≤ b and (m, b) for a < m < b. For a = 1, b = 3 the first loop gives (1,2), (1,3)
                // and the second gives (2,3). Summing each flipped pair's change gives the total
                // change.
                int deltaDownwardCrossings = 0;
                for (int nextVert = m.VertexLeft + 1; nextVert <= m.VertexRight; nextVert++)//inclusive![so if right is one to the right of lev it is considered.
                    deltaDownwardCrossings += GetDeltaInUpwardsCrossingsFromSwap(s[m.Layer][m.VertexLeft], s[m.Layer][nextVert]);
                for (int nextVert = m.VertexLeft + 1; nextVert < m.VertexRight; nextVert++)//exclusive!
                    deltaDownwardCrossings += GetDeltaInUpwardsCrossingsFromSwap(s[m.Layer][nextVert], s[m.Layer][m.VertexRight]);

                // The band above the move's layer is stored under the upper layer's index,
                // matching E2's full count.
                eSByLayer[m.Layer - 1] += deltaDownwardCrossings;
                eS += deltaDownwardCrossings;
            }

            if (m.Layer < s.Count - 1)
            {
                int deltaUpwardCrossings = 0;
                for (int nextVert = m.VertexLeft + 1; nextVert <= m.VertexRight; nextVert++)//inclusive![so if right is one to the right of lev it is considered.
                    deltaUpwardCrossings += GetDeltaInDownwardsCrossingsFromSwap(s[m.Layer][m.VertexLeft], s[m.Layer][nextVert]);
                for (int nextVert = m.VertexLeft + 1; nextVert < m.VertexRight; nextVert++)//exclusive!
                    deltaUpwardCrossings += GetDeltaInDownwardsCrossingsFromSwap(s[m.Layer][nextVert], s[m.Layer][m.VertexRight]);

                eSByLayer[m.Layer] += deltaUpwardCrossings;
                eS += deltaUpwardCrossings;
            }
            return eS;
        }

        private int GetDeltaInUpwardsCrossingsFromSwap(Vertex vert, Vertex nextVert)
        {
            //calc the crossings involving vert and the vertices above it
            //recalc the crossings involving vert and the vertices above it with vert and nextVert swapped
            //return the difference
            int newCrossings = 0;
            // For each pair of upward links, one from each vertex, with vert to the left: a
            // nextVert target left of vert's is a crossing now that vanishes after the swap (−1),
            // one to the right appears (+1), and equal targets stay uncrossed. E.g. targets {2}
            // and {0} give −1.
            for (int upListNdx = 0; upListNdx < vert.UpList.Count; upListNdx++)
            {
                for (int nextUpListNdx = 0; nextUpListNdx < nextVert.UpList.Count; nextUpListNdx++)
                {
                    if (nextVert.UpList[nextUpListNdx] < vert.UpList[upListNdx])
                        newCrossings--;
                    else if (nextVert.UpList[nextUpListNdx] > vert.UpList[upListNdx])
                        newCrossings++;
                }
            }
            return newCrossings;
        }
        private int GetDeltaInDownwardsCrossingsFromSwap(Vertex vert, Vertex nextVert)
        {
            //calc the crossings involving vert and the vertices below it
            //recalc the crossings involving vert and the vertices below it with vert and nextVert swapped
            //return the difference
            int newCrossings = 0;
            // Same rule applied to links into the layer below.
            for (int downListNdx = 0; downListNdx < vert.DownList.Count; downListNdx++)
            {
                for (int nextDownListNdx = 0; nextDownListNdx < nextVert.DownList.Count; nextDownListNdx++)
                {
                    if (nextVert.DownList[nextDownListNdx] < vert.DownList[downListNdx])
                        newCrossings--;
                    else if (nextVert.DownList[nextDownListNdx] > vert.DownList[downListNdx])
                        newCrossings++;
                }
            }
            return newCrossings;
        }

        private int Efast(List<List<Vertex>> s, out int[] cnLayers, out int[][] cnVertsByLayer)
        {
            // Each crossing in band i is charged to layers i and i+1 in cnLayers and to all four
            // endpoint positions in cnVertsByLayer. So cnLayers[l] covers the bands above and
            // below layer l, each row sums to twice its layer's entry, and summing cnLayers counts
            // every crossing twice, hence e / 2.
            int e = 0;
            cnLayers = new int[s.Count];
            cnVertsByLayer = new int[s.Count][];
            for (int i = 0; i < s.Count; i++)
                cnVertsByLayer[i] = new int[s[i].Count];
            for (int i = 0; i < s.Count; i++)
            {
                for (int j = 0; j < s[i].Count - 1; j++)
                {
                    Vertex vertX = s[i][j];
                    for (int k = j + 1; k < s[i].Count; k++)
                    {
                        Vertex vertY = s[i][k];
                        for (int ndx1 = 0; ndx1 < vertX.DownList.Count; ndx1++)
                            for (int ndx2 = 0; ndx2 < vertY.DownList.Count; ndx2++)
                                if (vertY.DownList[ndx2] < vertX.DownList[ndx1])
                                {
                                    cnLayers[i]++;
                                    // Vertices in the last layer must have no downward links, or
                                    // this index runs past the array.
                                    cnLayers[i + 1]++;
                                    cnVertsByLayer[i][j]++;
                                    cnVertsByLayer[i][k]++;
                                    cnVertsByLayer[i + 1][vertX.DownList[ndx1]]++;
                                    cnVertsByLayer[i + 1][vertY.DownList[ndx2]]++;
                                }
                    }
                }
                // Both bands touching layer i are counted by now, since band i−1 was handled in
                // the previous pass.
                e += cnLayers[i];
            }

            return e / 2;
        }

        private int Efast(
                List<List<Vertex>> s,
                int eS,
                int[] cnLayers,
                int[][] cnVertsByLayer,
                Move m)
        {
            // Same flipped-pair enumeration as E2's incremental form, but also keeps layer and
            // vertex counts in step by writing into the arrays passed in, which Plan supplies as
            // the scratch copy.
            if (m.Layer > 0)
            {
                int deltaUpwardCrossings = 0;
                for (int nextVert = m.VertexLeft + 1; nextVert <= m.VertexRight; nextVert++)//inclusive!
                    deltaUpwardCrossings += UpdateDeltaInUpwardsCrossingsFromSwap(s, m.Layer, m.VertexLeft, nextVert,
                        cnLayers, cnVertsByLayer[m.Layer], cnVertsByLayer[m.Layer - 1]);
                for (int nextVert = m.VertexLeft + 1; nextVert < m.VertexRight; nextVert++)//exclusive!
                    deltaUpwardCrossings += UpdateDeltaInUpwardsCrossingsFromSwap(s, m.Layer, nextVert, m.VertexRight,
                        cnLayers, cnVertsByLayer[m.Layer], cnVertsByLayer[m.Layer - 1]);
                eS += deltaUpwardCrossings;
            }
            if (m.Layer < s.Count - 1)
            {
                int deltaDownwardCrossings = 0;
                for (int nextVert = m.VertexLeft + 1; nextVert <= m.VertexRight; nextVert++)//inclusive!
                    deltaDownwardCrossings += UpdateDeltaInDownwardsCrossingsFromSwap(s, m.Layer, m.VertexLeft, nextVert,
                            cnLayers, cnVertsByLayer[m.Layer], cnVertsByLayer[m.Layer + 1]);
                for (int nextVert = m.VertexLeft + 1; nextVert < m.VertexRight; nextVert++)//exclusive!
                    deltaDownwardCrossings += UpdateDeltaInDownwardsCrossingsFromSwap(s, m.Layer, nextVert, m.VertexRight,
                            cnLayers, cnVertsByLayer[m.Layer], cnVertsByLayer[m.Layer + 1]);
                eS += deltaDownwardCrossings;
            }
            return eS;
        }

        private int UpdateDeltaInUpwardsCrossingsFromSwap(List<List<Vertex>> s, int l, int vl, int vr,
                    int[] cnLayers, int[] cnVertsLayer, int[] cnVertsUpLayer)
        {
            // vl and vr are positions in layer l before the swap, vl left of vr. Each link pair
            // that stops crossing lowers both upper endpoints' counts by one, and one that starts
            // crossing raises them. The net change goes to layers l and l−1, which both carry this
            // band, and to vl and vr.
            int deltaDownwardCrossings = 0;
            Vertex vert1 = s[l][vl];
            Vertex vert2 = s[l][vr];
            List<int> vert1UpList = vert1.UpList;
            List<int> vert2UpList = vert2.UpList;
            if (vert1UpList.Count > 0 && vert2UpList.Count > 0)
            {
                for (int ndx1 = 0; ndx1 < vert1UpList.Count; ndx1++)
                {
                    for (int ndx2 = 0; ndx2 < vert2UpList.Count; ndx2++)
                    {
                        if (vert2UpList[ndx2] < vert1UpList[ndx1])
                        {
                            cnVertsUpLayer[vert1UpList[ndx1]]--;
                            cnVertsUpLayer[vert2UpList[ndx2]]--;
                            deltaDownwardCrossings--;
                        }
                        else if (vert2UpList[ndx2] > vert1UpList[ndx1])
                        {
                            cnVertsUpLayer[vert1UpList[ndx1]]++;
                            cnVertsUpLayer[vert2UpList[ndx2]]++;
                            deltaDownwardCrossings++;
                        }
                    }
                }
                cnLayers[l] += deltaDownwardCrossings;
                cnLayers[l - 1] += deltaDownwardCrossings;
                // These are pre-swap positions; a vertex between the swapped pair keeps its place,
                // and the entries of the two swapped positions are exchanged later by Apply.
                cnVertsLayer[vl] += deltaDownwardCrossings;
                cnVertsLayer[vr] += deltaDownwardCrossings;
            }
            return deltaDownwardCrossings;
        }

        private int UpdateDeltaInDownwardsCrossingsFromSwap(List<List<Vertex>> s, int l, int vl, int vr,
            int[] cnLayers, int[] cnVertsLayer, int[] cnVertsDownLayer)
        {
            // Mirror of the upward version for links into layer l+1, charging the change to layers
            // l and l+1.
            int deltaUpwardCrossings = 0;
            Vertex vert1 = s[l][vl];
            Vertex vert2 = s[l][vr];
            List<int> vert1DownList = vert1.DownList;
            List<int> vert2DownList = vert2.DownList;
            if (vert1DownList.Count > 0 && vert2DownList.Count > 0)
            {
                for (int ndx1 = 0; ndx1 < vert1DownList.Count; ndx1++)
                {
                    for (int ndx2 = 0; ndx2 < vert2DownList.Count; ndx2++)
                    {
                        if (vert2DownList[ndx2] < vert1DownList[ndx1])
                        {
                            cnVertsDownLayer[vert1DownList[ndx1]]--;
                            cnVertsDownLayer[vert2DownList[ndx2]]--;
                            deltaUpwardCrossings--;
                        }
                        else if (vert2DownList[ndx2] > vert1DownList[ndx1])
                        {
                            cnVertsDownLayer[vert1DownList[ndx1]]++;
                            cnVertsDownLayer[vert2DownList[ndx2]]++;
                            deltaUpwardCrossings++;
                        }
                    }
                }
                cnLayers[l] += deltaUpwardCrossings;
                cnLayers[l + 1] += deltaUpwardCrossings;
                cnVertsLayer[vl] += deltaUpwardCrossings;
                cnVertsLayer[vr] += deltaUpwardCrossings;
            }
            return deltaUpwardCrossings;
        }

        private Move GetMove(int[] cnLayers, int[][] cnVertsByLayer)
        {
            // Picks only layers and vertices involved in at least one crossing. A crossing needs
            // two distinct vertices in each of its layers, so a layer with a crossing has at least
            // two such vertices and the second search ends.
            int randomLayer;
            do
                randomLayer = Random.Next(S.Count);//[0,n)
            while (cnLayers[randomLayer] == 0);
            int xA;
            do
                xA = Random.Next(S[randomLayer].Count);
            while (cnVertsByLayer[randomLayer][xA] == 0);
            int xB;
            do
                xB = Random.Next(S[randomLayer].Count);
            while ((xB == xA) || (cnVertsByLayer[randomLayer][xB] == 0));//don't want to move vertex into itself

            // Ordered so VertexLeft < VertexRight, as the incremental counters need.
            if (xA > xB)
            {
                int temp = xA;
                xA = xB;
                xB = temp;
            }
            return new Move(randomLayer, xA, xB);
        }

        private Move GetRandomMove()
        {
            // Single-vertex layers are skipped since they have no pair to swap; positions are left
            // unordered, which Apply accepts.
            int randomLayer;
            do
                randomLayer = Random.Next(S.Count); //[0,n)
            while (S[randomLayer].Count == 1);
            int xA = Random.Next(S[randomLayer].Count);
            int xB;
            do
                xB = Random.Next(S[randomLayer].Count);
            while (xB == xA);//don't want to move vertex into itself
            return new Move(randomLayer, xA, xB);
        }

        private double P(int eS, int eSNew, float t)
        {
            // Metropolis rule: equal counts give exp(0) = 1; e.g. 3 extra crossings at t = 0.5
            // give exp(−3 / 1.5) ≈ 0.14.
            if (eS > eSNew)
                return 1;
            return Math.Exp((eSNew - eS) * -1 / (t * ESDivisor));
        }

        private void Apply(List<List<Vertex>> s, Move m, int[][] cnVertsByLayers)
        {
            //need to alter the DownList of vertices in the layer above the vertices to the right of left
            if (m.Layer > 0)
            {
                // DownList entries in the layer above are positions in this layer, so references
                // to the two swapped positions are exchanged; every upper vertex is scanned since
                // any may link to either.
                for (int setDownLevel = m.Layer - 1, l = 0; l < s[setDownLevel].Count; l++)
                    for (int v = 0; v < s[setDownLevel][l].DownList.Count; v++)
                        if (s[setDownLevel][l].DownList[v] == m.VertexLeft)
                            s[setDownLevel][l].DownList[v] = m.VertexRight;
                        else if (s[setDownLevel][l].DownList[v] == m.VertexRight)
                            s[setDownLevel][l].DownList[v] = m.VertexLeft;
            }

            //need to swap left and right vertices
            Vertex tmp = s[m.Layer][m.VertexLeft];
            // The Vertex objects themselves move; their own link lists stay valid because the
            // neighbouring layers keep their order.
            s[m.Layer][m.VertexLeft] = s[m.Layer][m.VertexRight];
            s[m.Layer][m.VertexRight] = tmp;

            // Null during restart scrambles, where counts are rebuilt later; otherwise the
            // per-position counts are exchanged to follow the vertices.
            if (cnVertsByLayers != null)
            {
                int tempCrossingCount = cnVertsByLayers[m.Layer][m.VertexLeft];
                cnVertsByLayers[m.Layer][m.VertexLeft] = cnVertsByLayers[m.Layer][m.VertexRight];
                cnVertsByLayers[m.Layer][m.VertexRight] = tempCrossingCount;
            }
            //need to alter the UpList of vertices in the layer below the vertices to the right of left
            if (m.Layer < s.Count - 1)
            {
                // Same rewrite for UpList entries in the layer below.
                for (int setUpLevel = m.Layer + 1, l = 0; l < s[setUpLevel].Count; l++)
                    for (int v = 0; v < s[setUpLevel][l].UpList.Count; v++)
                        if (s[setUpLevel][l].UpList[v] == m.VertexLeft)
                            s[setUpLevel][l].UpList[v] = m.VertexRight;
                        else if (s[setUpLevel][l].UpList[v] == m.VertexRight)
                            s[setUpLevel][l].UpList[v] = m.VertexLeft;
            }
        }

        private void SortLinks()
        {
            for (int i = 0; i < S.Count; i++)
            {
                for (int l = 0; l < S[i].Count; l++)
                {
                    // X becomes the final position; the link lists are then ordered by position.
                    S[i][l].X = l;
                    Sorting.QuickSort<int>(S[i][l].UpList);
                    Sorting.QuickSort<int>(S[i][l].DownList);
                }
            }
        }


        private void HaltIfInvalidState(int eS, int[] cnLayers, int[][] cnVertsByLayer, int[] newCNLayers, int[][] newCNVertsByLayer)
        {
            // Checks the count arrays: the accepted and scratch sets must share no array, each set
            // must pass IsInvalid's row rule, and the accepted layer totals must sum to twice eS.
            // Any breach throws.
            if (cnLayers != null && newCNLayers != null)
            {
                if (cnLayers == newCNLayers)
                    throw new Exception("WTF");
                for (int i = 0; i < cnLayers.Length; i++)
                {
                    for (int l = 0; l < newCNLayers.Length; l++)
                    {
                        // Reference comparison: a shared row would let scratch writes leak into
                        // the accepted counts.
                        if (cnVertsByLayer[i] == newCNVertsByLayer[l])
                            throw new Exception("WTF");
                    }
                }
            }
            if (cnLayers != null && IsInvalid(cnLayers, cnVertsByLayer))
                throw new Exception("WTF");
            if (newCNLayers != null && IsInvalid(newCNLayers, newCNVertsByLayer))
                throw new Exception("WTF");
            if (cnLayers != null)
            {
                int cycs = 0;
                for (int i = 0; i < cnLayers.Length; i++)
                    cycs += cnLayers[i]; //cycs per layer (don't double count)
                if ((cycs / 2) != eS)
                    throw new Exception("WTF");
            }
        }

        private bool IsInvalid(int[] cnLayers, int[][] cnVertsByLayer)
        {
            // Each crossing adds two to a layer's vertex row and one to its total, so the row sum
            // halved, rounding down, must equal the total; returns true at the first layer where
            // it does not.
            for (int layer = 0; layer < cnLayers.Length; layer++)
            {
                int vertexCount = 0;
                for (int vertex = 0; vertex < S[layer].Count; vertex++)
                    vertexCount += cnVertsByLayer[layer][vertex];
                if (cnLayers[layer] != (vertexCount / 2))
                    return true;
            }
            return false;
        }
    }
}

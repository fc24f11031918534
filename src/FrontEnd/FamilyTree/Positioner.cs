using log4net;
using System;
using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    /// <summary>
    /// Fourth of the 4 steps to generate the DAG
    /// Position the vertices so as best align couples and their children as identified in the wiring step
    ///
    /// 0. Wireup all the links in the DAG between ever increasing layers
    /// 1. Resort each layer in the DAG to maximise single family parent blocks on each layer
    /// 2. Remove links for heiarchies before spouses come of age (age 18)
    /// 3. Adjust positions on each layer to attempt to center each child group below parent(s) and vice versa
    /// </summary>
    class Positioner {
        #region Private classvariables
        /// <summary>
        /// List of vertex layers - each containing a List of Vertex(s), each Vertex or dummy has
        /// links to the vertex in the next layer with the index being the X position in the Vertex class
        /// </summary>
        private List<List<Vertex>> LayerList;

        /// <summary>
        /// Log handling
        /// </summary>
        static private ILog Log = LogManager.GetLogger(typeof(Positioner));
        #endregion

        #region Public constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Positioner() {
        }
        #endregion

        #region Public interface
        /// Position linked vertices in the DAG so as to align them as best as possible
        /// taking the linked parents and the linked children into account
        /// sweep the layers top to bottom repeatedly until nothing changes or the iteration limit is reached
        ///
        /// The way this algorithm works
        /// * On the first pass parent groups that are off centre from their child groups are shifted right
        ///   so that they are centred over the children
        /// * On the first pass child groups that are off centre from their parent groups are shifted right
        ///   so that they are centred below the parent(s)
        /// * On later passes groups are only shifted so that parents and children at least partially overlap
        ///
        /// @Note This does not move anything above or below the vertex, but does take into account the vertices to the side when shifting the
        /// subject vertices
        ///
        public void Position(List<List<Vertex>> layerList) {
            #region localvariables
            // number of iterations
            int iterationCnt = 0;
            // main loop repeat flag - change in this pass
            bool isChange;
            // offset
            int offset;
            // Vertex references
            Vertex vertex;
            // parent block bounds
            int leftParent;
            int rightParent;

            // parent position
            float parentPosition;
            // child position
            float childPosition;
            #endregion
            // Kept in a field so the shift helpers can reach the layers. Position is the only
            // method that sets it, so the helpers only work while Position is running.
            LayerList = layerList;

            do {
                iterationCnt++;
                // Caps the sweep at 8 passes even if shifts keep happening. When the cap is hit,
                // the logged count reads 9.
                if (iterationCnt > 8) {
                    break;
                }
                // Reset at the start of each pass. Any shift with a non-zero offset sets it and
                // forces another sweep.
                isChange = false;
                // vertical sweep - top to bottom
                for (int l = 0; l < LayerList.Count - 1; l++) {
                    // loop through vertices in layer
                    for (int v = 0; v < LayerList[l].Count; v++) {
                        vertex = LayerList[l][v];
                        // Only vertices with children drive a shift. The last layer is never
                        // visited as a parent layer because the loop stops one layer short.
                        if (vertex.DownList.Count > 0) {
                            // only consider vertex that are parent - not leafs or dummys ...

                            // identify child group
                            int leftChild = vertex.DownList[0];
                            // The first and last entries are taken as the outermost children,
                            // which relies on DownList being in ascending index order.
                            int rightChild = vertex.DownList[vertex.DownList.Count - 1];

                            // identify parent block containing parent
                            IdentifyParentBlock(l, v, out leftParent, out rightParent);

                            // get weighted positions of parent and child groups
                            parentPosition = (LayerList[l][leftParent].X + LayerList[l][rightParent].X) * 0.5f;
                            // Midpoints of the outermost X values. E.g. children at X 4 and 8 give
                            // 6.0, and the parent block midpoint is taken the same way.
                            childPosition = (LayerList[l + 1][leftChild].X + LayerList[l + 1][rightChild].X) * 0.5f;

                            // check if child block is to the left of the parent block by a space
                            // @Note<  only check for on first pass
                            if (iterationCnt == 1) {
                                // The half-slot tolerance leaves blocks within 0.5 of each other
                                // in place. Both branches only shift right, moving whichever block
                                // lies further left, so X values never decrease.
                                if (parentPosition < childPosition - 0.5f) {
                                    // shift right the parent block so that it is centered over the child block
                                    offset = (int)(childPosition - parentPosition);
                                    // The offset truncates toward zero. E.g. parent 3.5 and
                                    // children 6.0 give 2, leaving the parent half a slot off
                                    // centre.
                                    Log.DebugFormat("Shifting parent block {{{0}, {1}->{2}}} right by {3} to be centred over child block", l, leftParent, rightParent, offset);
                                    ShiftAll(l, leftParent, rightParent, offset, ref isChange);
                                }
                                else if (parentPosition > childPosition + 0.5f) {
                                    // shift right the child block so that it is centered under the parent block
                                    offset = (int)(parentPosition - childPosition);
                                    Log.DebugFormat("Shifting child block {{{0}, {1}->{2}}} right by {3} to be centred over parent block", l + 1, leftChild, rightChild, offset);
                                    // ShiftAll also pushes later vertices on that layer so X stays
                                    // strictly increasing. This can move other groups, which is
                                    // why the sweep repeats.
                                    ShiftAll(l + 1, leftChild, rightChild, offset, ref isChange);
                                }
                            }
                            else {
                                // only move the partially overlapped child blocks or shift the parent block so 
                                // that it overlaps the child block partially
                                if (parentPosition < childPosition
                                    && parentPosition < LayerList[l + 1][leftChild].X
                                ) {
                                    // shift right the parent block so that it is centered partially over the child block
                                    offset = (int)(LayerList[l + 1][leftChild].X - parentPosition);
                                    // Later passes only aim for overlap: the parent midpoint moves
                                    // to the leftmost child's X, not to the child midpoint. E.g.
                                    // parent 2.0 with children at 5 and 9 gives an offset of 3.
                                    Log.DebugFormat("Shifting parent block {{{0}, {1}->{2}}} right by {3} to be partially over child block", l, leftParent, rightParent, offset);
                                    ShiftAll(l, leftParent, rightParent, offset, ref isChange);
                                }
                                else if (parentPosition > childPosition
                                    && parentPosition > LayerList[l + 1][rightChild].X
                                ) {
                                    // shift right the child block so that it is centered partially under the parent block
                                    offset = (int)(parentPosition - LayerList[l + 1][rightChild].X);
                                    // Mirror case: the child block moves until its rightmost child
                                    // reaches the parent midpoint. E.g. parent 8.5 with rightmost
                                    // child 6 gives 2 after truncation.
                                    Log.DebugFormat("Shifting child block {{{0}, {1}->{2}}} right by {3} to be partially under parent block", l + 1, leftChild, rightChild, offset);
                                    ShiftAll(l + 1, leftChild, rightChild, offset, ref isChange);
                                }
                            }
                        }
                    }
                }
            }
            while (isChange);
            Log.Debug("Iters needed = " + iterationCnt);
            // Dropped so the instance holds no reference to the caller's layers after positioning.
            LayerList = null;
        }

        /// <summary>
        /// Identify a Parent block in the layer from location of parent
        /// </summary>
        /// <param name="l">The Layer</param>
        /// <param name="v">The vertex/parent</param>
        /// <param name="lv">The Left most vertex of the parent block</param>
        /// <param name="rv">The Right most vertex of the parent block</param>
        private void IdentifyParentBlock(int l, int v, out int lv, out int rv) {
            Vertex vertex;
            Vertex childVertex;
            int minIndex, maxIndex;

            // The block starts as the vertex alone and widens to cover every parent of every
            // child. E.g. parent 3 whose child has UpList {3, 5} gives block 3..5.
            lv = v;
            rv = v;
            vertex = LayerList[l][v];
            for (int d = 0; d < vertex.DownList.Count; d++) {
                // Needs a layer below and a non-empty UpList on each child. The first and last
                // UpList entries are taken as the outer parents, so UpList must be ascending.
                childVertex = LayerList[l + 1][vertex.DownList[d]];

                minIndex = Math.Min(lv, childVertex.UpList[0]);
                maxIndex = Math.Max(rv, childVertex.UpList[childVertex.UpList.Count - 1]);

                lv = minIndex;
                rv = maxIndex;
            }
        }
        #endregion

        #region Private helpers
        /// shift the passed vertex & all the other vertices to the right of the vertex in the layer along
        /// returns isChange if change has been made
        private void ShiftCoupled(int l, int v, int xOffset, ref bool isChange) {
            ShiftAllCoupled(l, v, v, xOffset, ref isChange);
        }

        /// Shift the passed vertex(s) and all other vertices to the right in the layer along
        /// spanning the 2 params l, r Eg shift vertices 3..5 + 5 .. (end of the layer vertices to the right)
        /// returns isChange if change has been made
        /// 
        /// @Note< Partial coupling counts - this is different to the standard shift
        private void ShiftAllCoupled(int l, int lv, int rv, int xOffset, ref bool isChange) {
            // Partial coupling counts: the range grows left over each Human neighbour that is
            // coupled to the vertex on its right. It stops at the first non-Human or uncoupled
            // one.
            if (LayerList[l][lv].VertexType == VertexType.Human) {
                for (int i = lv - 1; i >= 0; i--) {
                    Vertex vertex = LayerList[l][i];
                    if (vertex.VertexType != VertexType.Human || !vertex.Character.IsFamilyTreeCoupled(LayerList[l][i + 1].Character)) {
                        lv = i + 1;
                        break;
                    }
                }
            }
            // Same widening to the right, stopping at the first vertex not coupled to its left
            // neighbour.
            if (LayerList[l][rv].VertexType == VertexType.Human) {
                for (int i = rv + 1; i < LayerList[l].Count; i++) {
                    Vertex vertex = LayerList[l][i];
                    if (vertex.VertexType != VertexType.Human || !vertex.Character.IsFamilyTreeCoupled(LayerList[l][i - 1].Character)) {
                        rv = i - 1;
                        break;
                    }
                }
            }

            ShiftAll(l, lv, rv, xOffset, ref isChange);
        }

        /// shift the passed vertex & all the other vertices to the right of the vertex in the layer along
        /// returns isChange if change has been made (param: isChanged should be false on the way in)
        private void Shift(int l, int v, int xOffset, ref bool isChange) {
            if (xOffset != 0) {
                isChange = true;
            }
            // Only this vertex moves by the full offset; vertices to its right move just enough to
            // stay at least one unit apart. E.g. X 2, 3, 5 shifted by 2 at the first gives 4, 5,
            // 6.
            LayerList[l][v].X += xOffset;
            // shift all vertices to keep the old relative sweep
            for (int i = v + 1; i < LayerList[l].Count; i++) {
                LayerList[l][i].X = Math.Max(LayerList[l][i].X, LayerList[l][i - 1].X + 1);
            }
        }

        /// Shift the passed vertices sv - ev and all other vertices to the right in the layer along
        /// and returns isChange if change has been made (param: isChanged should be false on the way in)
        private void ShiftAll(int l, int sv, int ev, int xOffset, ref bool isChange) {
            if (xOffset != 0) {
                isChange = true;
            }
            // move vertices as well
            for (int i = sv; i <= ev; i++) {
                // Every vertex in sv..ev moves by the full offset, which keeps the block's
                // internal spacing.
                LayerList[l][i].X += xOffset;
            }
            // shift all vertices to keep the old relative sweep
            for (int i = ev + 1; i < LayerList[l].Count; i++) {
                // Push-only pass: a later vertex moves only if it would sit closer than one unit
                // to its left neighbour. E.g. a block end moved to 7 pushes a neighbour at 7 to 8
                // but leaves one at 9 alone.
                LayerList[l][i].X = Math.Max(LayerList[l][i].X, LayerList[l][i - 1].X + 1);
            }
        }

        /// <summary>
        /// attempt to shift a vertex and only shift it right the difference between itself and the 
        /// right - 1
        /// </summary>
        private void AttemptToShift(int l, int v, int xOffset, ref bool isChange) {
            // Left unbounded for the last vertex in the layer, which has nothing to its right.
            int calcOffset = int.MaxValue;

            // check if already at the maximum right position
            if (LayerList[l].Count > v + 1) {
                // Free slots before the right neighbour. E.g. X 4 with the neighbour at 7 gives 2.
                calcOffset = LayerList[l][v + 1].X - LayerList[l][v].X - 1;
            }
            // No room means no move. Otherwise the request is capped so the vertex never reaches
            // its neighbour.
            if (calcOffset != 0) {
                xOffset = Math.Min(xOffset, calcOffset);
                if (xOffset != 0) {
                    isChange = true;
                }
                LayerList[l][v].X += xOffset;
            }
        }

        /// <summary>
        /// attempt to shift the child links of a vertex and only shift it right the difference between 
        /// itself and the right - 1
        /// </summary>
        private void AttemptShiftChildren(int l, int v, int xOffset, ref bool isChange) {

            Vertex vertex = LayerList[l][v];

            // identify child group
            int leftChild = vertex.DownList[0];
            // Requires at least one child. The first and last entries are taken as the outer
            // children, assuming DownList is ascending.
            int rightChild = vertex.DownList[vertex.DownList.Count - 1];

            // if there is a vertex inside the child group that is not one of the children
            // and is not coupled to one of them, stop movement
            if (vertex.DownList.Count != rightChild - leftChild + 1) {
                for (int c = leftChild + 1; c < rightChild; c++) {
                    if (vertex.DownList.Contains(c)) {
                        continue;
                    }
                    bool isLink = false;
                    Vertex childVertex = LayerList[l + 1][c];
                    // Only a vertex without parents can count as a married-in spouse; one with
                    // parents always stops the move.
                    if (childVertex.UpList.Count == 0) {
                        for (int vc = 0; vc < vertex.DownList.Count; vc++) {
                            Vertex vcVertex = LayerList[l + 1][vertex.DownList[vc]];
                            if (childVertex.Character.IsFamilyTreeCoupled(vcVertex.Character)) {
                                isLink = true;
                                break;
                            }
                        }
                    }

                    if (!isLink) {
                        // not a coupling and is not a parent - stop shuffling
                        return;
                    }
                }
            }

            /// look for spouses that are to the left of the coupling / vertex
            /// that don't have links and that are a coupling with a right vertex
            /// until none are found
            bool isFound;
            // Grows the group by at most one vertex per side per round, adding unparented Human
            // spouses of any member. Repeats until neither side grows, so chains of spouses join
            // too.
            do {
                isFound = false;
                if (leftChild > 0 &&
                    LayerList[l + 1][leftChild - 1].UpList.Count == 0) {
                    Vertex childVertex = LayerList[l + 1][leftChild - 1];
                    if (childVertex.VertexType == VertexType.Human) {
                        for (int c = leftChild; c <= rightChild; c++) {
                            Vertex vc = LayerList[l + 1][c];
                            // if they are a couples add it to the group
                            if (childVertex.Character.IsFamilyTreeCoupled(vc.Character)) {
                                // add a new spouse to the left of the group
                                leftChild--;
                                isFound = true;
                                break;
                            }
                        }
                    }
                }

                /// look for spouses that are to the right of the coupling / prog vertex
                /// that don't have links and that are a coupling with a right vertex
                if (rightChild < LayerList[l + 1].Count - 1 &&
                    LayerList[l + 1][rightChild + 1].UpList.Count == 0) {
                    Vertex childVertex = LayerList[l + 1][rightChild + 1];
                    if (childVertex.VertexType == VertexType.Human) {
                        for (int c = leftChild; c <= rightChild; c++) {
                            Vertex vc = LayerList[l + 1][c];
                            // if they are a couples add it to the group
                            if (childVertex.Character.IsFamilyTreeCoupled(vc.Character)) {
                                // add a new spouse to the right of the group
                                rightChild++;
                                isFound = true;
                                break;
                            }
                        }
                    }
                }
            }
            while (isFound);

            int calcOffset = int.MaxValue;

            // check if already at the maximum right position
            int v2Index = rightChild + 1;
            if (LayerList[l + 1].Count > v2Index) {
                calcOffset = LayerList[l + 1][v2Index].X - LayerList[l + 1][v2Index - 1].X - 1;
            }
            // Zero room leaves everything in place. Shift moves the leftmost member by the offset
            // and pushes the rest only as needed to keep one unit apart.
            if (calcOffset != 0) {
                xOffset = Math.Min(xOffset, calcOffset);
                Shift(l + 1, leftChild, xOffset, ref isChange);
            }
        }
        #endregion
    }
}

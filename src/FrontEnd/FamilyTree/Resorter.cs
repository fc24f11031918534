using System.Collections.Generic;

using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    /// <summary>
    /// Second of the 4 steps to generate the DAG
    /// 
    /// 0. Wireup all the links in the DAG between ever increasing layers
    /// 1. Resort each layer in the DAG to maximise single family parent blocks on each layer
    /// 2. Remove links for heiarchies before spouses come of age (age 18)
    /// 3. Adjust positions on each layer to attempt to center each child group below parent(s) and vice versa
    /// </summary>
    class Resorter
    {

        /// <summary>
        /// Reused across vertices rather than allocated per vertex; cleared before each use.
        /// </summary>
        private List<int> ChildIndexList = new List<int>();

        // constructor
        public Resorter() {
        }

        /// resort each layer in the DAG to maximize single parent block groups
        /// - Seperate child groups
        /// - Seperate parent groups
        /// - Move parents of child groups next to child group but not pulling away
        ///   other child groups
        /// Moves each vertex in the group in the same
        /// direction so that the layer is not distributed too much
        public void Resort(List<List<Vertex>> layerList) {
            bool isChange;
            // Input to output DAG
            for (int l = 0; l < layerList.Count; l++) {
                // Must recalc count for each pass as may remove dead vertices
                for (int v = 0; v < layerList[l].Count; v++) {
                    Vertex vertex = layerList[l][v];

                    isChange = false;
                    // Search out peeling parents and peel the whole coupling away from doing so
                    if (vertex.VertexType == VertexType.Human) {
                        for (int d = 0; d < vertex.DownList.Count && !isChange; d++) {
                            // Reading the layer below needs one to exist whenever the vertex has
                            // down links.
                            Vertex childVertex = layerList[l + 1][vertex.DownList[d]];

                            // identify partial coupled parent
                            // if a vertex in our layer is a coupled that is peeling and is not already immediately to our left or right try to peel it so that it is next to the child group
                            if (childVertex.VertexType != VertexType.Coupling) {
                                // Only Coupling children join two parents, so only they identify a
                                // partner to pull alongside.
                                continue;
                            }

                            // The partner is the Coupling's other parent, which needs at least two
                            // entries in its UpList.
                            int cv = childVertex.UpList[0] == v
                                ? childVertex.UpList[1]
                                : childVertex.UpList[0];

                            // Only a Human partner more than one slot to the right is handled. An
                            // adjacent partner, or one to the left, is skipped.
                            if (cv <= v + 1 ||
                                layerList[l][cv].VertexType != VertexType.Human) {
                                continue;
                            }

                            // A vertex with its own parents is moved toward its partner first;
                            // otherwise the partner is pulled first. The second call only runs
                            // when the first moved nothing, and each call overwrites isChange.
                            if (vertex.UpList.Count > 0) {
                                // 2nd attempt at resolution is in opposite direction of first
                                if (v < cv) {
                                    AttemptToShuffleRightward(layerList, l, v, cv - 1, ref isChange);
                                }
                                else {
                                    AttemptToShuffleLeftward(layerList, l, v, cv + 1, ref isChange);
                                }

                                if (!isChange) {
                                    if (v < cv) {
                                        AttemptToShuffleLeftward(layerList, l, cv, v + 1, ref isChange);
                                    }
                                    else {
                                        AttemptToShuffleRightward(layerList, l, cv, v - 1, ref isChange);
                                    }
                                }
                            }
                            else {
                                // 2nd attempt at resolution is in opposite direction of first
                                if (v < cv) {
                                    AttemptToShuffleLeftward(layerList, l, cv, v + 1, ref isChange);
                                }
                                else {
                                    AttemptToShuffleRightward(layerList, l, cv, v - 1, ref isChange);
                                }

                                if (!isChange) {
                                    if (v < cv) {
                                        AttemptToShuffleRightward(layerList, l, v, cv - 1, ref isChange);
                                    }
                                    else {
                                        AttemptToShuffleLeftward(layerList, l, v, cv + 1, ref isChange);
                                    }
                                }
                            }

                        }

                    }

                    /// search to see if the current layer index has been moved / changed
                    /// can be moved by the colapser
                    if (isChange) {
                        // need to search from this point again
                        // as it has been modified
                        v--;
                        // The shuffle reorders the layer, so slot v may now hold another vertex.
                        // Decrementing re-examines the same slot.
                        continue;
                    }

                    // Separate child groups by looking for 'some peeling children and shuffling them left or right
                    // to be with their other child group' - unless there is a linked couple
                    if (vertex.VertexType == VertexType.Coupling &&
                        vertex.DownList.Count > 1
                    ) {
                        /// check for previously minimized child groups (eg 2 couples having children and partitioning them into distinct groups
                        /// but places both groups one next to the other but now with twined parents pulling them apart)
                        for (int c = 1; c < vertex.DownList.Count; c++) {
                            // find hole in child list
                            if (vertex.DownList[c] <= vertex.DownList[c - 1] + 1) {
                                // Adjacent indices leave no gap. This relies on DownList being
                                // ascending, which SortLinks maintains after every shuffle.
                                continue;
                            }
                            for (int ci = vertex.DownList[c - 1] + 1; ci < vertex.DownList[c]; ci++) {
                                // check if there are any coupling links to the group
                                bool hasLink = false;
                                for (int lel = 0; lel < vertex.DownList.Count; lel++) {
                                    // A stranger sharing a Coupling child with any sibling is a
                                    // partner and stays where it is.
                                    if (AreCoupleLinked(layerList, l + 1, vertex.DownList[lel], ci)) {
                                        hasLink = true;
                                        break;
                                    }
                                }
                                if (hasLink) {
                                    continue;
                                }
                                bool canShift = true;
                                // Moving left is only allowed when none of the siblings left of
                                // the gap has children of its own. Otherwise the right side is
                                // tried under the same rule.
                                for (int cl = 0; cl <= c - 1; cl++) {
                                    if (layerList[l + 1][vertex.DownList[cl]].DownList.Count > 0) {
                                        canShift = false;
                                        break;
                                    }
                                }
                                // ShuffleLeftward to DownList[0] places the stranger at the first
                                // child's slot and moves the siblings one place right, so it ends
                                // just left of the group.
                                if (canShift) {
                                    // then move left as it means that it was an island duplicate child
                                    ShuffleLeftward(layerList, l + 1, ci, vertex.DownList[0]);
                                }
                                else {
                                    canShift = true;
                                    for (int cr = c; cr < vertex.DownList.Count; cr++) {
                                        if (layerList[l + 1][vertex.DownList[cr]].DownList.Count > 0) {
                                            canShift = false;
                                            break;
                                        }
                                    }
                                    if (canShift) {
                                        // Moving to the last child's slot puts the stranger just
                                        // right of the group. If siblings on both sides have
                                        // children, the stranger stays.
                                        ShuffleRightward(layerList, l + 1, ci, vertex.DownList[vertex.DownList.Count - 1]);
                                    }
                                }
                            }
                        }
                    }

                    // look for child groups that only have peeling children and shuffle them left or right to be with their other child group'
                    if (vertex.VertexType == VertexType.Human &&
                        vertex.DownList.Count > 1
                    ) {
                        // Dummy children stand in for grandchildren two layers down. Their first
                        // down link gives the grandchild index on layer l + 2, so each Dummy needs
                        // at least one down link.
                        ChildIndexList.Clear();
                        for (int c = 0; c < vertex.DownList.Count; c++) {
                            if (layerList[l + 1][vertex.DownList[c]].VertexType == VertexType.Dummy) {
                                ChildIndexList.Add(layerList[l + 1][vertex.DownList[c]].DownList[0]);
                            }
                        }
                        for (int c = 1; c < ChildIndexList.Count; c++) {
                            // find hole in child list
                            if (ChildIndexList[c] <= ChildIndexList[c - 1] + 1) {
                                // Holes are only found between consecutive entries where the later
                                // index is at least two greater, so out-of-order entries never
                                // count as a hole.
                                continue;
                            }
                            for (int ci = ChildIndexList[c - 1] + 1; ci < ChildIndexList[c]; ci++) {
                                // Vertices with parents are left alone; only unparented ones in
                                // the gap can be moved out.
                                if (layerList[l + 2][ci].UpList.Count > 0) {
                                    continue;
                                }

                                // check if there are any coupling links to the group
                                bool hasLink = false;
                                for (int lel = 0; lel < ChildIndexList.Count; lel++) {
                                    if (AreCoupleLinked(layerList, l + 2, ChildIndexList[lel], ci)) {
                                        hasLink = true;
                                        break;
                                    }
                                }
                                if (hasLink) {
                                    continue;
                                }
                                bool canShift = true;
                                // This checks every vertex from the gap back to the first
                                // grandchild, not only group members. Any one with children blocks
                                // the left move.
                                for (int cl = ci - 1; cl >= ChildIndexList[0]; cl--) {
                                    if (layerList[l + 2][cl].DownList.Count > 0) {
                                        canShift = false;
                                        break;
                                    }
                                }
                                if (canShift) {
                                    // then move left as it means that it was an island duplicate child
                                    ShuffleLeftward(layerList, l + 2, ci, ChildIndexList[0]);
                                }
                                else {
                                    canShift = true;
                                    for (int cr = ci + 1; cr <= ChildIndexList[ChildIndexList.Count - 1]; cr++) {
                                        if (layerList[l + 2][cr].DownList.Count > 0) {
                                            canShift = false;
                                            break;
                                        }
                                    }
                                    if (canShift) {
                                        ShuffleRightward(layerList, l + 2, ci, ChildIndexList[ChildIndexList.Count - 1]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// Check if Left and Right Vertices have the same child
        // @params: lv - index on vertex on layer l to check
        // @params: rv - index on vertex on layer l to check
        /// </summary>
        private bool AreCoupleLinked(List<List<Vertex>> layerList, int l, int lv, int rv) {
            // True only when both vertices share a down link to a Coupling vertex on layer l + 1;
            // a shared non-Coupling child does not count.
            Vertex vertex = layerList[l][lv];
            Vertex vertex2 = layerList[l][rv];
            for (int c = 0; c < vertex.DownList.Count; c++) {
                for (int c2 = 0; c2 < vertex2.DownList.Count; c2++) {
                    if (vertex.DownList[c] == vertex2.DownList[c2] &&
                        layerList[l + 1][vertex.DownList[c]].VertexType == VertexType.Coupling) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// ShuffleLeft or Right from sv - 1 (for Left - Sv + 1 for right) by comparing the up and down links on a vertex
        /// to the vertex at the param:v index.
        /// The idea is to localize child groups by shuffling children for a layer
        /// Vertex is not moved if there is already linked children in the next layer
        /// see ShuffleLeftward / Rightward bith of these can be ammended to allow partial linkage of siblings
        /// so that 1 can be shuffled out of the way or added to a group
        /// </summary>
        private void AttemptToShuffleLeftward(List<List<Vertex>> layerList, int l, int sv, int tv, ref bool isChange) {
            Vertex sourceVertex = layerList[l][sv];
            // Walks left from sv - 1 down to tv and stops at the first vertex that fails either
            // link test. The source lands on the furthest vertex that passed.
            int newTargetIndex = sv;
            for (int v = sv - 1; v >= tv; v--) {
                Vertex targetVertex = layerList[l][v];

                // Down-link test: passes if either side has no children, or both have the same
                // single child.
                if ((sourceVertex.DownList.Count == 0 || targetVertex.DownList.Count == 0) || (
                       sourceVertex.DownList.Count == 1 && targetVertex.DownList.Count == 1 && sourceVertex.DownList[0] == targetVertex.DownList[0]
                   )
                ) {
                    // Up-link test: passes if either side has no up links, or the source has one
                    // down link, the target has one up link and their first up links match.
                    if ((sourceVertex.UpList.Count == 0 || targetVertex.UpList.Count == 0) || (
                           sourceVertex.DownList.Count == 1 && targetVertex.UpList.Count == 1 && sourceVertex.UpList[0] == targetVertex.UpList[0]
                       )
                    ) {
                        newTargetIndex = v;
                        continue;
                    }
                }
                break;
            }

            // isChange is assigned, not merged, so no move reports false even if the caller had it
            // set.
            if (newTargetIndex == sv) {
                isChange = false;
            }
            else {
                ShuffleLeftward(layerList, l, sv, newTargetIndex);
                isChange = true;
            }
        }

        /// <summary>
        /// Mirror of AttemptToShuffleLeftward: walks right from sv + 1 up to tv with the same two
        /// link tests.
        /// </summary>
        private void AttemptToShuffleRightward(List<List<Vertex>> layerList, int l, int sv, int tv, ref bool isChange) {
            Vertex sourceVertex = layerList[l][sv];
            int newTargetIndex = sv;
            for (int v = sv + 1; v <= tv; v++) {
                Vertex targetVertex = layerList[l][v];

                if ((sourceVertex.DownList.Count == 0 || targetVertex.DownList.Count == 0) || (
                       sourceVertex.DownList.Count == 1 && targetVertex.DownList.Count == 1 && sourceVertex.DownList[0] == targetVertex.DownList[0]
                   )
                ) {
                    if ((sourceVertex.UpList.Count == 0 || targetVertex.UpList.Count == 0) || (
                           sourceVertex.DownList.Count == 1 && targetVertex.UpList.Count == 1 && sourceVertex.UpList[0] == targetVertex.UpList[0]
                       )
                    ) {
                        newTargetIndex = v;
                        continue;
                    }
                }
                break;
            }

            if (newTargetIndex == sv) {
                isChange = false;
            }
            else {
                ShuffleRightward(layerList, l, sv, newTargetIndex);
                isChange = true;
            }
        }

        /// <summary>
        /// Moves the vertex at sv to tv (tv &lt; sv) and slides tv..sv - 1 one place right. Links
        /// on both neighbouring layers are rewritten so they still point at the same vertices. E.g.
        /// sv 5, tv 2: links to 5 become 2, and links to 2, 3 and 4 become 3, 4 and 5.
        /// </summary>
        private void ShuffleLeftward(List<List<Vertex>> layerList, int l, int sv, int tv) {
            // Modify the layer we are moving down links
            if (l > 0) {
                for (int v = 0; v < layerList[l - 1].Count; v++) {
                    Vertex vertex = layerList[l - 1][v];
                    for (int d = 0; d < vertex.DownList.Count; d++) {
                        if (vertex.DownList[d] == sv) {
                            vertex.DownList[d] = tv;
                        }
                        else if (vertex.DownList[d] >= tv && vertex.DownList[d] < sv) {
                            vertex.DownList[d]++;
                        }
                    }
                }
            }

            // Shift the vertex left in layer
            Vertex toMove = layerList[l][sv];
            for (int v = sv; v > tv; v--) {
                layerList[l][v] = layerList[l][v - 1];
            }
            layerList[l][tv] = toMove;

            // change layer we are moving up links to be updated
            if (l < layerList.Count - 1) {
                for (int v = 0; v < layerList[l + 1].Count; v++) {
                    Vertex vertex = layerList[l + 1][v];
                    for (int u = 0; u < vertex.UpList.Count; u++) {
                        if (vertex.UpList[u] == sv) {
                            vertex.UpList[u] = tv;
                        }
                        else if (vertex.UpList[u] >= tv && vertex.UpList[u] < sv) {
                            vertex.UpList[u]++;
                        }
                    }
                }
            }

            // SortLinks resets X to the index on every layer and re-sorts all link lists. Each
            // shuffle therefore costs a pass over the whole DAG and discards earlier X values.
            SortLinks(layerList);
        }

        /// <summary>
        /// Mirror of ShuffleLeftward for tv &gt; sv: vertices sv + 1..tv slide one place left. E.g.
        /// sv 2, tv 5: links to 2 become 5, and links to 3, 4 and 5 become 2, 3 and 4.
        /// </summary>
        private void ShuffleRightward(List<List<Vertex>> layerList, int l, int sv, int tv) {
            // Modify the layer we are moving down links
            if (l > 0) {
                for (int v = 0; v < layerList[l - 1].Count; v++) {
                    Vertex vertex = layerList[l - 1][v];
                    for (int d = 0; d < vertex.DownList.Count; d++) {
                        if (vertex.DownList[d] == sv) {
                            vertex.DownList[d] = tv;
                        }
                        else if (vertex.DownList[d] > sv && vertex.DownList[d] <= tv) {
                            vertex.DownList[d]--;
                        }
                    }
                }
            }

            // Shift the vertex right in layer
            Vertex toMove = layerList[l][sv];
            for (int v = sv; v < tv; v++) {
                layerList[l][v] = layerList[l][v + 1];
            }
            layerList[l][tv] = toMove;

            // change layer we are moving up links to be updated
            if (l < layerList.Count - 1) {
                for (int v = 0; v < layerList[l + 1].Count; v++) {
                    Vertex vertex = layerList[l + 1][v];
                    for (int u = 0; u < vertex.UpList.Count; u++) {
                        if (vertex.UpList[u] == sv) {
                            vertex.UpList[u] = tv;
                        }
                        else if (vertex.UpList[u] > sv && vertex.UpList[u] <= tv) {
                            vertex.UpList[u]--;
                        }
                    }
                }
            }

            SortLinks(layerList);
        }

        /// <summary>
        /// Link lists must stay ascending because callers take the first and last entries as the
        /// outer ends of a group.
        /// </summary>
        private void SortLinks(List<List<Vertex>> layerList) {
            // and resort the links to the new indexes
            for (int idx = 0; idx < layerList.Count; idx++) {
                for (int v = 0; v < layerList[idx].Count; v++) {
                    // X becomes the layer index, so positions restart as consecutive integers
                    // before any later shifting.
                    layerList[idx][v].X = v;
                    Sorting.QuickSort(layerList[idx][v].UpList);
                    Sorting.QuickSort(layerList[idx][v].DownList);
                }
            }
        }

    }
}

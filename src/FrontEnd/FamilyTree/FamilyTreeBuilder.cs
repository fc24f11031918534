/*
 * Builds a layered family-tree graph around one character, either directly or on a background
 * thread. GetFamilyTree starts from the character and all kin at distance three or less, lays them
 * out and counts edge crossings as a baseline. It then tries the remaining visible kin one at a
 * time, in the order KinComparer sorts them, and keeps each one whose layout has no more crossings
 * than that baseline. The layout parts, the comparer and both layer lists are instance fields
 * reused by every call. The async path therefore runs generation under GenerateLock and publishes
 * a result only for the most recent request.
 */
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Utility;
using System.Collections.Generic;
using System.Threading;
using System;
using log4net;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    internal class FamilyTreeBuilder
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FamilyTreeBuilder));

        /// <summary>
        /// Only used to give each generator thread a numbered name.
        /// </summary>
        private int ThreadID = 0;

        /// <summary>
        /// Guards RequestedAsyncCharacter and AsyncFamilyTree, which both the calling thread and
        /// the generator threads read and write.
        /// </summary>
        private object LockObj = new object();

        /// <summary>
        /// Held for a whole generation so that two generator threads never run GetFamilyTree on
        /// this builder's shared fields at the same time.
        /// </summary>
        private readonly object GenerateLock = new object();

        #region Public API

        /// <summary>
        /// Null while a requested tree is still being built or after generation threw; otherwise
        /// holds the tree for the latest requested character.
        /// </summary>
        public Graph AsyncFamilyTree { get; private set; }
        private CharacterView RequestedAsyncCharacter;
        /// <summary>
        /// Clears the previous result, records the request and returns at once; the finished graph
        /// appears later in AsyncFamilyTree.
        /// </summary>
        public void PrepareFamilyTreeAsync(CharacterView character, int maxKinDistance)
        {
            // This object gets modified by the thread
            lock(LockObj)
            {
                RequestedAsyncCharacter = character;

                AsyncFamilyTree = null;
            }

            var ft = new Thread(() => 
            {
                try
                {
                    Graph newGraph;
                    lock(GenerateLock)
                    {
                        newGraph = GetFamilyTree(character, maxKinDistance);
                    }

                    lock(LockObj)
                    {
                        // Drops a stale result: if a newer request arrived while this thread
                        // waited for GenerateLock or worked, the requested character no longer
                        // matches and only the newer thread may publish.
                        if(RequestedAsyncCharacter == character)
                        {
                            AsyncFamilyTree = newGraph;
                        }
                    }
                }
                catch(Exception ex)
                {
                    // On failure AsyncFamilyTree stays null, since the request already cleared it.
                    Log.Error("Crashed while generating family tree asynchronously", ex);
                }
            });

            ft.Name = $"Family Tree Generator #{ThreadID++}";
            // Background threads do not keep the process alive on exit.
            ft.IsBackground = true;
            ft.Start();
        }

        /// <summary>
        /// Gets a list of characters to put into the graph
        /// </summary>
        public Graph GetFamilyTree(CharacterView character, int maxKinDistance)
        {
            Log.Debug($"Generating family tree for {character}");
            var kinList = new List<CharacterView>();
            character.AppendVisibleKin(maxKinDistance, kinList);

            // All visible (not just recent)
            // generations are needed for saving generation numbers
            var fullKinMasterList = Generationalizer.GetGenerations(kinList);

            var kinSubsetList = new List<CharacterView>();

            // Add the character and anyone they are immediately related to
            for(int i = kinList.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited; each match
                // moves from the candidate list into the initial subset.
                if(kinList[i] == character || kinList[i].KinDistanceTo(character) <= 3)
                {
                    kinSubsetList.Add(kinList[i]);
                    kinList.RemoveAt(i);
                }
            }

            Log.Debug($"Generating baseline tree for {character}");

            // Generate generations
            var genMask = Generationalizer.GetGenerations(kinSubsetList);

            // Generate initial graph & baseline for comparison
            GenToLayer.Convert(genMask, BestLayerList);
            SimulatedAnnealingFitter.Plan(character, BestLayerList);
            // Every later candidate is judged against this one number, and it is not updated when
            // a candidate is accepted.
            var minCrossings = GetCrossingNumber(BestLayerList);

            Log.Debug($"Generated baseline tree for {character}");

            bool improvementMade = false;
            // Each pass either accepts one candidate and restarts, or finishes without accepting
            // anyone, which ends the loop; every accepted or rejected candidate leaves kinList, so
            // the loop terminates.
            do
            {
                // Resort list of candidates to add into list
                Log.Debug("Finding character to add");
                // Re-sorted every pass because the comparer is reset with the current subset, so
                // rankings can change after each addition.
                Comparer.Reset(character, maxKinDistance, kinSubsetList);
                Sorting.QuickSort(kinList, Comparer);
                Log.Debug("Resorted candidate list");

                // Checks for characters to add
                improvementMade = false;
                for(int i = 0; i < kinList.Count; ++i)
                {
                    // Candidates with no parent, child or spouse in the graph are skipped but
                    // kept, because a later addition may connect them.
                    if(!HasLinkToGraph(kinList[i], kinSubsetList))
                    {
                        continue;
                    }

                    if(!IsNotThirdSpouseOfSpouse(kinList[i], kinSubsetList))
                    {
                        Log.Debug($"Removing {kinList[i]} from candidates as they are the third spouse of a character currently in the graph");
                        kinList.RemoveAt(i);
                        --i;
                        continue;
                    }

                    // The candidate is appended last, which is why a rejection removes index Count
                    // - 1.
                    kinSubsetList.Add(kinList[i]);
                    Log.Debug($"Trying to add {kinList[i]} to graph (Importance: {Comparer.GetImportanceHeuristic(kinList[i])})");

                    // Generation slots come from the master list of all visible kin, so each
                    // character keeps the same generation however small the subset is.
                    genMask = GenMask(kinSubsetList, fullKinMasterList);

                    // Plan graph with tentative character and baseline
                    // and check if number of crossings increases
                    GenToLayer.Convert(genMask, LayerList);
                    SimulatedAnnealingFitter.Plan(character, LayerList);
                    int newCrossings = GetCrossingNumber(LayerList);
                    // Ties are accepted: equal crossings count as no worse.
                    if(newCrossings > minCrossings)
                    {
                        kinSubsetList.RemoveAt(kinSubsetList.Count - 1);
                        Log.Debug($"Failed to add {kinList[i]} to graph");
                        // A rejected candidate is removed for good and never retried.
                        kinList.RemoveAt(i);
                        --i;
                    }
                    else
                    {
                        Log.Debug($"Successfully added {kinList[i]} to graph, saving new baseline");
                        // LayerList is reused as scratch on the next try, so the accepted layout
                        // is copied out rather than referenced.
                        Copy(LayerList, BestLayerList);
                        improvementMade = true;
                        kinList.RemoveAt(i);
                        // Breaking out restarts the outer loop, so the remaining candidates are
                        // re-sorted against the enlarged subset.
                        break;
                    }
                }
            } while(improvementMade);

            Log.Debug("Generation complete");

            // Resort at the end
            Resorter.Resort(BestLayerList);

            Log.Debug("Layers resorted");

            // Reposition vertices with respect to its position to it's parent and child
            Positioner.Position(BestLayerList);

            Log.Debug("Layers repositioned");

            return new Graph(character, BestLayerList, kinSubsetList);
        }

        #endregion
        #region Utility

        /// <summary>
        /// True when any parent, child or spouse is already in the subset; father and mother count
        /// only when not null.
        /// </summary>
        static bool HasLinkToGraph(CharacterView character, List<CharacterView> kinSubsetList)
        {
            var links = new List<CharacterView>();
            if(character.Father != null) links.Add(character.Father);
            if(character.Mother != null) links.Add(character.Mother);
            links.AddRange(character.Children);
            links.AddRange(character.Spouses);

            for(int i = 0; i < links.Count; ++i)
            {
                if(kinSubsetList.Contains(links[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// False when some spouse already in the tree has two or more of their own spouses in the
        /// tree. Example: A is in the tree with spouses B and C, so for a new spouse D of A the
        /// count is 2 and D is refused.
        /// </summary>
        static bool IsNotThirdSpouseOfSpouse(CharacterView character, List<CharacterView> kinSubsetList)
        {
            foreach(var spouse in character.Spouses)
            {
                if(kinSubsetList.Contains(spouse))
                {
                    int spousesInTree = 0;
                    foreach(var otherSpouses in spouse.Spouses)
                    {
                        if(kinSubsetList.Contains(otherSpouses))
                        {
                            ++spousesInTree;
                        }
                    }

                    if(spousesInTree >= 2)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the target, then fills it layer by layer with a new Vertex built from each source
        /// vertex, so the two lists share no Vertex instances.
        /// </summary>
        void Copy(List<List<Vertex>> fromList, List<List<Vertex>> toList)
        {
            toList.Clear();

            for(int level = 0; level < fromList.Count; ++level)
            {
                toList.Add(new List<Vertex>());
                for(int i = 0; i < fromList[level].Count; ++i)
                {
                    toList[level].Add(new Vertex(fromList[level][i]));
                }
            }
        }

        /// <summary>
        /// Copies the order of characters in masterGenList to each generation existing in charsInTree as a list of characters
        /// without null characters nor generations. charsInTree is not modified.
        /// </summary>
        List<List<CharacterView>> GenMask(List<CharacterView> charsInTree, List<List<CharacterView>> masterGenList)
        {
            var masked = new List<List<CharacterView>>();

            // "Copy" masterGenList to our masked generations
            for(int i = 0; i < charsInTree.Count; ++i)
            {
                bool found = false;
                for(int j = 0; !found && j < masterGenList.Count; ++j)
                {
                    for(int k = 0; !found && k < masterGenList[j].Count; ++k)
                    {
                        // Within a generation, characters keep their order in charsInTree, not
                        // their order in the master list; characters not found in the master list
                        // are left out.
                        if(masterGenList[j][k] == charsInTree[i])
                        {
                            // Grows masked to j + 1 lists so the character lands at its master
                            // generation index; gaps stay as empty lists until removed below.
                            // Example: master [[a,b],[c],[d]] with tree [d,a] fills [[a],[],[d]],
                            // which becomes [[a],[d]].
                            while(masked.Count <= j)
                            {
                                masked.Add(new List<CharacterView>());
                            }
                            masked[j].Add(charsInTree[i]);
                            found = true;
                        }
                    }
                }
            }

            // Remove empty generations
            for(int genIndex = 0; genIndex < masked.Count; genIndex++)
            {
                if(masked[genIndex].Count == 0)
                {
                    masked.RemoveAt(genIndex);
                    // Steps back so the list that shifted into this index is also checked.
                    --genIndex;
                }
            }

            return masked;
        }

        /// <summary>
        /// Counts, for each layer and each ordered pair of vertices, pairs of downward edges whose
        /// lower ends are swapped. Example: left DownList [2,4] and right DownList [1,3] give 1
        /// crossing for 2 and 2 for 4, 3 in all.
        /// </summary>
        int GetCrossingNumber(List<List<Vertex>> layerList)
        {
            int leftInd, rightInd;
            int numCrossings = 0;

            for(int gen = 0; gen < layerList.Count; gen++)
            {
                for(leftInd = 0; leftInd < layerList[gen].Count - 1; leftInd++)
                {
                    var leftVertex = layerList[gen][leftInd];
                    for(rightInd = leftInd + 1; rightInd < layerList[gen].Count; rightInd++)
                    {
                        var rightVertex = layerList[gen][rightInd];
                        for(int k = 0; k < leftVertex.DownList.Count; ++k)
                        {
                            for(int h = 0; h < rightVertex.DownList.Count; ++h)
                            {
                                if(rightVertex.DownList[h] < leftVertex.DownList[k])
                                {
                                    ++numCrossings;
                                }
                                else
                                {
                                    // Relies on each DownList being in ascending order: once the
                                    // right index is no smaller than the left one, later ones are
                                    // no smaller either.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return numCrossings;
        }

        #endregion
        #region Famiy Tree Parts

        private Generationalizer Generationalizer = new Generationalizer();
        private GenToLayer GenToLayer = new GenToLayer();
        private SimulatedAnnealingFitter SimulatedAnnealingFitter = new SimulatedAnnealingFitter();
        private Resorter Resorter = new Resorter();
        private Positioner Positioner = new Positioner();

        /// <summary>
        /// Reset before each sort with the current subset.
        /// </summary>
        private KinComparer Comparer = new KinComparer();

        /// <summary>
        /// Scratch layout for the candidate currently being tried.
        /// </summary>
        private List<List<Vertex>> LayerList = new List<List<Vertex>>();
        /// <summary>
        /// Layout of the last accepted subset; it is resorted, positioned and handed to the
        /// returned Graph.
        /// </summary>
        private List<List<Vertex>> BestLayerList = new List<List<Vertex>>();

        #endregion
    }
}

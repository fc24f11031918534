/*
 * Sorts a list of characters into generation layers for a family tree, using simulated annealing
 * to keep spouses in one layer and parents just above their children. GetGenerations builds a
 * starting layering with GetBase, which pushes each character below any parent. It then repeatedly
 * asks GetMove for a random legal one-layer shift, prices it with EFast and accepts it through P.
 * The working layering lives in GenerationList, alongside index permutations and a position cache
 * that Apply keeps in step after each accepted move. The lowest-energy layering seen is copied
 * into SBest and returned; since all of this is per-run instance state, calls on one instance must
 * not overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    class SimulatedAnnealingGenerationalizer
    {
        private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(SimulatedAnnealingGenerationalizer));

        /// <summary>
        /// Recreated each run from the central character's ID, so runs for the same character draw
        /// the same random sequence.
        /// </summary>
        private Random Random;
        /// <summary>
        /// Holds generation indices 0..n-1; GetMove shuffles it in place to visit generations in
        /// random order.
        /// </summary>
        private readonly List<int> GenIndexList = new List<int>();
        /// <summary>
        /// For each generation, holds a shuffled list of the character indices in it; Apply keeps
        /// each list at one entry per character in its generation.
        /// </summary>
        private readonly List<List<int>> CharInGenIndexList = new List<List<int>>();
        /// <summary>
        /// GenerationList is the working layering, with parents always at lower indices than their
        /// children; SBest is the best copy so far. Both are set to null when a run ends.
        /// </summary>
        private List<List<CharacterView>> GenerationList, SBest;
        /// <summary>
        /// Caches each character's generation and index in GenerationList, including NotPresent for
        /// characters outside it. It is cleared each run and patched by Apply.
        /// </summary>
        private Dictionary<CharacterView, Position> CharPosMap = new Dictionary<CharacterView, Position>();
        /// <summary>
        /// Scales the temperature in P; a larger value makes worse moves more likely to be
        /// accepted.
        /// </summary>
        private float ESDivisor;

        public SimulatedAnnealingGenerationalizer() { }

        /// <summary>
        /// Runs one annealing pass over charList and returns the best layering found. The loop
        /// stops after kMax steps, when the energy reaches 0, or when GetMove finds no legal move.
        /// </summary>
        public List<List<CharacterView>> GetGenerations(CharacterView centralCharacter, List<CharacterView> charList)
        {
            Random = new Random(centralCharacter.ID);

            Log.Debug(string.Format("Starting new run ({0}, {1})", centralCharacter, centralCharacter.ID));

            // Runs right after GetBase so SBest holds a valid layering even if no move is ever
            // accepted; this is also where SBest is allocated at the right generation count.
            GenerationList = GetBase(charList);
            StoreSBest();
            // Cleared after GetBase, because cached positions index into the new GenerationList.
            CharPosMap.Clear();
            GenIndexList.Clear();
            CharInGenIndexList.Clear();
            for (var g = 0; g < GenerationList.Count; g++)
            {
                GenIndexList.Add(g);
                CharInGenIndexList.Add(new List<int>());
                for (var c = 0; c < GenerationList[g].Count; c++)
                    CharInGenIndexList[g].Add(c);
            }

            float eS = E();
            ESDivisor = 12f;

            float eSBest = eS;
            // The step budget is the square of the character count; for example, 10 characters
            // give 100 steps.
            var kMax = (int)Math.Pow(charList.Count, 2d);

            Log.Debug(string.Format("NumChars = {0}, NumGens = {1}, KMax = {2}, eS = {3}, ESDivisor = {4}", charList.Count, GenerationList.Count, kMax, eS, ESDivisor));

            int k = 0, am = 0;
            // Because parents always sit at least one layer above children, no term of E is
            // negative, so an energy of 0 cannot be improved and the run can stop.
            for (k = 0; k < kMax && eS > 0; k++)
            {
                // Temperature falls linearly from 1 at k = 0 to 1/kMax on the last step and never
                // reaches 0, so P never divides by zero.
                var t = ((float)kMax - k) / kMax;
                var m = GetMove();
                // Generation -1 means no character can shift without landing in a parent's or
                // child's layer.
                if (m.Generation == -1) break;
                
                var eSNew = EFast(eS, m);
                // Moves that lower or keep the energy always pass; worse moves pass with the
                // probability from P.
                if (P(eS, eSNew, t) > Random.NextDouble())
                {
                    // Counts accepted moves and is used only in the final log line.
                    am++;
                    Apply(m);
                    eS = eSNew;

                    if (eS < eSBest)
                    {
                        StoreSBest();
                        eSBest = eS;
                    }
                }
            }

            Log.Debug(string.Format("Run complete, k = {0}, eSBest = {1}, am = {2}", k, eSBest, am));

            // The fields are nulled so the next run allocates fresh SBest lists rather than
            // clearing the lists just handed to the caller.
            var result = SBest;
            GenerationList = null;
            SBest = null;
            return result;
        }

        /// <summary>
        /// Copies the current layering into SBest, allocating the lists on first use and clearing
        /// and refilling them afterwards. This assumes the generation count is unchanged since
        /// allocation, which holds within a run because Apply never adds or removes generations.
        /// </summary>
        private void StoreSBest()
        {
            if (SBest == null)
            {
                SBest = new List<List<CharacterView>>();
                for (int g = 0; g < GenerationList.Count; g++)
                    SBest.Add(new List<CharacterView>());
            }
            else
            {
                for (int g = 0; g < GenerationList.Count; g++)
                    SBest[g].Clear();
            }

            for (int g = 0; g < GenerationList.Count; g++)
            {
                for (int c = 0; c < GenerationList[g].Count; c++)
                    SBest[g].Add(GenerationList[g][c]);
            }
        }

        /// <summary>
        /// Starts everyone in generation 0, then pushes any character with a parent in the same or
        /// a later generation one layer down, appending generations as needed. Newly added
        /// generations are processed in turn, so a grandparent, parent and child chain ends in
        /// generations 0, 1 and 2.
        /// </summary>
        private List<List<CharacterView>> GetBase(List<CharacterView> charList)
        {
            var genList = new List<List<CharacterView>>();
            genList.Add(charList.ToList());

            for (var g = 0; g < genList.Count; g++)
            {
                // Walks backwards so that RemoveAt does not shift characters not yet visited.
                for (var c = genList[g].Count - 1; c >= 0; c--)
                {
                    if (genList[g][c] != null && IsParentInSameOrLaterGen(genList[g][c], genList, g))
                    {
                        if (g == genList.Count - 1) genList.Add(new List<CharacterView>());
                        genList[g + 1].Add(genList[g][c]);
                        genList[g].RemoveAt(c);
                    }
                }
            }

            return genList;
        }

        /// <summary>
        /// Returns true when the character's Father or Mother appears in generation genIndex or any
        /// later generation.
        /// </summary>
        private bool IsParentInSameOrLaterGen(CharacterView character, List<List<CharacterView>> genList, int genIndex)
        {
            for (int g = genIndex; g < genList.Count; g++)
            {
                for (int c = 0; c < genList[g].Count; c++)
                {
                    if (genList[g][c] != null)
                    {
                        if (genList[g][c] == character.Father || genList[g][c] == character.Mother)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tries generations, then characters within each, in shuffled order and returns the first
        /// character that can shift one layer. Up is barred when a parent is directly above, and
        /// down when a child is directly below, which keeps every parent strictly above its
        /// children. When both directions are open, a coin flip decides.
        /// </summary>
        private Move GetMove()
        {
            GenIndexList.Shuffle(Random);
            for (var rI = 0; rI < GenIndexList.Count; rI++)
            {
                var g = GenIndexList[rI];
                CharInGenIndexList[g].Shuffle(Random);
                for (var rC = 0; rC < CharInGenIndexList[g].Count; rC++)
                {
                    var c = CharInGenIndexList[g][rC];
                    var character = GenerationList[g][c];
                    var up = g > 0;
                    var down = g < GenerationList.Count - 1;
                    for (var pG = 0; pG < GenerationList.Count; pG++)
                    {
                        for (var pC = 0; pC < GenerationList[pG].Count; pC++)
                        {
                            var parent = GenerationList[pG][pC];
                            if (parent == character.Father || parent == character.Mother)
                            {
                                if (g - pG == 1) up = false;
                            }
                            else if (parent.Father == character || parent.Mother == character)
                            {
                                if (pG - g == 1) down = false;
                            }
                        }
                    }

                    if (up && down) return new Move(g, c, Random.Next(2) == 0);
                    if (up) return new Move(g, c, true);
                    if (down) return new Move(g, c, false);
                }
            }

            return new Move(-1, -1, false);
        }

        /// <summary>
        /// Appends the character to the adjacent generation and removes it from its own. RemoveAt
        /// shifts every later character in the old generation down one index, so their cache
        /// entries are rewritten. The target generation keeps its indices because the mover goes at
        /// the end.
        /// </summary>
        private void Apply(Move m)
        {
            var character = GenerationList[m.Generation][m.Character];

            var newGen = m.Generation + (m.MoveUpOrDown ? -1 : 1);
            GenerationList[newGen].Add(GenerationList[m.Generation][m.Character]);
            GenerationList[m.Generation].RemoveAt(m.Character);

            // The source list loses one entry and the target gains index Count; for example,
            // moving from a 4-character generation to a 2-character one leaves 3 entries and adds
            // index 2.
            CharInGenIndexList[m.Generation].QuickSort();
            CharInGenIndexList[m.Generation].RemoveAt(CharInGenIndexList[m.Generation].Count - 1);
            CharInGenIndexList[newGen].Add(CharInGenIndexList[newGen].Count);

            CharPosMap[character] = new Position(newGen, GenerationList[newGen].Count - 1);
            for (int c = m.Character; c < GenerationList[m.Generation].Count; c++)
            {
                CharPosMap[GenerationList[m.Generation][c]] = new Position(m.Generation, c);
            }
        }

        /// <summary>
        /// Computes the total energy: each listed spouse adds twice the layer gap, and each present
        /// parent adds its gap minus 1, so a parent directly above costs nothing. For example, a
        /// father two layers up adds 1 and a spouse one layer away adds 2. Characters outside the
        /// layering add nothing.
        /// </summary>
        private float E()
        {
            var eS = 0f;
            for (int g = 0; g < GenerationList.Count; g++)
            {
                for (int c = 0; c < GenerationList[g].Count; c++)
                {
                    var character = GenerationList[g][c];
                    foreach (var spouse in character.Spouses)
                    {
                        var diff = GetLayerDiff(g, c, spouse);
                        if (diff != -1)
                            eS += diff * 2;
                    }

                    var father = GetLayerDiff(g, c, character.Father);
                    if (father != -1)
                        eS += father - 1;

                    var mother = GetLayerDiff(g, c, character.Mother);
                    if (mother != -1)
                        eS += mother - 1;
                }
            }

            return eS;
        }

        /// <summary>
        /// Computes the same sum as E, but with distances measured as if move m had been applied;
        /// the lists are left unchanged.
        /// </summary>
        private float E(Move m)
        {
            var eS = 0f;
            for (var g = 0; g < GenerationList.Count; g++)
            {
                for (var c = 0; c < GenerationList[g].Count; c++)
                {
                    var character = GenerationList[g][c];
                    foreach (var spouse in character.Spouses)
                    {
                        var diff = GetLayerDiff(g, c, spouse, m);
                        if (diff != -1)
                            eS += diff * 2;
                    }

                    var father = GetLayerDiff(g, c, character.Father, m);
                    if (father != -1)
                        eS += father - 1;

                    var mother = GetLayerDiff(g, c, character.Mother, m);
                    if (mother != -1)
                        eS += mother - 1;
                }
            }

            return eS;
        }

        /// <summary>
        /// Adjusts eS only for the terms that involve the mover: its spouses, its parents and its
        /// children. Spouse changes are weighted 4 to match E, which counts a couple from each
        /// partner at weight 2 when both list each other. Parent and child terms count once, since
        /// E adds each parent-child pair only from the child's side.
        /// </summary>
        private float EFast(float eS, Move m)
        {
            var character = GenerationList[m.Generation][m.Character];
            foreach (var spouse in character.Spouses)
            {
                // oldD is already doubled, so -2 here marks an absent spouse.
                int oldD = GetLayerDiff(m.Generation, m.Character, spouse) * 2;
                if (oldD != -2)
                {
                    int newD = GetLayerDiff(m.Generation, m.Character, spouse, m) * 2;
                    eS += (newD - oldD) * 2;
                }
            }

            // Subtracting 1 turns the absent marker -1 into -2, the value tested next.
            var oldFatherD = GetLayerDiff(m.Generation, m.Character, character.Father) - 1;
            if (oldFatherD != -2)
            {
                var newFatherD = GetLayerDiff(m.Generation, m.Character, character.Father, m) - 1;
                eS += newFatherD - oldFatherD;
            }

            var oldMotherD = GetLayerDiff(m.Generation, m.Character, character.Mother) - 1;
            if (oldMotherD != -2)
            {
                var newMotherD = GetLayerDiff(m.Generation, m.Character, character.Mother, m) - 1;
                eS += newMotherD - oldMotherD;
            }

            // For example, a child one layer below a mover going up goes from term 0 to term 1,
            // adding 1.
            foreach (var child in character.Children)
            {
                var oldChildD = GetLayerDiff(m.Generation, m.Character, child) - 1;
                if (oldChildD != -2)
                {
                    var newChildD = GetLayerDiff(m.Generation, m.Character, child, m) - 1;
                    eS += newChildD - oldChildD;
                }
            }

            return eS;
        }

        /// <summary>
        /// Returns 1 when the energy drops, and otherwise exp of minus the increase over t times
        /// ESDivisor. For example, an increase of 2 at t = 0.5 gives exp(-2/6), about 0.72, and
        /// equal energy gives 1.
        /// </summary>
        private double P(float eS, float eSNew, float t)
        {
            if (eS > eSNew) return 1d;
            return Math.Exp(-(eSNew - eS) / (t * ESDivisor));
        }

        /// <summary>
        /// Returns the absolute layer gap between generation g and target, or -1 when target is
        /// null or outside the layering.
        /// </summary>
        private int GetLayerDiff(int g, int c, CharacterView target)
        {
            if (target == null) return -1;
            var position = GetPosition(target);
            return position.IsPresent ? Math.Abs(g - position.Generation) : -1;
        }

        /// <summary>
        /// Works like GetLayerDiff, but whichever end is the mover has its generation shifted by -1
        /// for up or +1 for down. For example, a character in generation 2 moving up, with its
        /// father in generation 0, gives |2 - 1 - 0| = 1.
        /// </summary>
        private int GetLayerDiff(int g, int c, CharacterView target, Move m)
        {
            if (target == null) return -1;
            var position = GetPosition(target);
            if (!position.IsPresent) return -1;

            if (m.Generation == g && m.Character == c)
            {
                if (m.MoveUpOrDown)
                    return Math.Abs(g - 1 - position.Generation);
                else
                    return Math.Abs(g + 1 - position.Generation);

            }
            else if (m.Generation == position.Generation && m.Character == position.Character)
            {
                if (m.MoveUpOrDown)
                    return Math.Abs(g - (position.Generation - 1));
                else
                    return Math.Abs(g - (position.Generation + 1));

            }
            else
            {
                return Math.Abs(g - position.Generation);
            }
        }

        /// <summary>
        /// Looks target up in CharPosMap, otherwise scans GenerationList and caches the result,
        /// including NotPresent. Results are only correct while Apply keeps the cache current.
        /// </summary>
        private Position GetPosition(CharacterView target)
        {
            Position p;

            if (CharPosMap.TryGetValue(target, out p)) return p;

            for (var g = 0; g < GenerationList.Count; g++)
            {
                for (var c = 0; c < GenerationList[g].Count; c++)
                {
                    if (GenerationList[g][c] == target)
                    {
                        p = new Position(g, c);
                        CharPosMap[target] = p;
                        return p;
                    }
                }
            }

            CharPosMap[target] = Position.NotPresent;
            return Position.NotPresent;
        }

        /// <summary>
        /// Describes a one-layer shift of the character at index Character in generation
        /// Generation; a true MoveUpOrDown means toward generation 0.
        /// </summary>
        struct Move
        {
            public readonly int Generation, Character;
            public readonly bool MoveUpOrDown;

            public Move(int generation, int character, bool moveUpOrDown)
            {
                Generation = generation;
                Character = character;
                MoveUpOrDown = moveUpOrDown;
            }

            public override string ToString()
            {
                return string.Format("{0} {{{1}->{2}}}", Generation, Character, MoveUpOrDown ? "Up" : "Down");
            }
        }

        /// <summary>
        /// Gives a character's place in GenerationList; a negative Generation marks a character
        /// outside the layering.
        /// </summary>
        struct Position
        {
            public readonly int Generation, Character;
            public Position(int generation, int character)
            {
                Generation = generation;
                Character = character;
            }
            public bool IsPresent { get { return Generation >= 0; } }
            public static Position NotPresent = new Position(-1, -1);
        }
    }
}

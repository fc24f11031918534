using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	/// <summary>
	/// This class is responsible for assigning each of the possible characters to their generation layers based on a few criteria:
	/// 1) Child must be one generation below parent
	/// 2) Child must be one generation below spouse of parent (eg, the spouse who is NOT the other parent)
	/// 3) Siblings must be on the same layer
	/// 4) Spouses should be on the same layer if possible (they are the lowest priority criteria)
	/// 
	/// It uses a critical path method, where the critical path is characters who have no children or spouses with children.
	/// Then it works up in generations to locate parents and locks them, then works down in generations to fill in spouses and siblings.
	/// Characters think they are being successful if they can meet more than their minimum requirements, but if they fail any requirement,
	/// the other characters incrementally shift down.
	/// 
	/// It works fairly well, though there is one issue: Siblings don't always placed together.  I had planned on end of pass to shift some layers, but it's not placing
	/// them adjacent to each other in all cases, meaning my end of pass needs to be more robust.  Fortunately, the algorithm does the correct thing in the vast majority
	/// of cases (actually, since going to incremental key character checks, I think all cases where a character has children).
	/// </summary>
	internal class Generationalizer
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(Generationalizer));

		private Dictionary<CharacterView, bool> Locked = new Dictionary<CharacterView, bool>();
		private Dictionary<CharacterView, int> CharGenMap = new Dictionary<CharacterView, int>();

		/// <summary>
		/// Sorts the characters into generational buckets.
		/// </summary>
		public List<List<CharacterView>> GetGenerations(List<CharacterView> charList)
		{
			Log.Debug("Ordering character candidates into generational layers");

			Locked.Clear();
			CharGenMap.Clear();

			// start by placing all of the characters into the top level, then cascade them down and lock
			List<List<CharacterView>> genList = new List<List<CharacterView>>();
			genList.Add(charList.ToList());

			for (int i = 0; i < charList.Count; i++)
			{
				Locked[charList[i]] = false;
				CharGenMap[charList[i]] = 0;
			}

			ShuffleDownwards(genList);
			LockCharacters(genList);

			// we have to be sure to keep spouses on the same generation layer; it is the lowest criteria but the only one we can shift the layer on
			for (int i = 0; i < genList.Count; i++)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					if (Locked[genList[i][j]])
					{
						foreach (CharacterView cv in genList[i][j].Spouses)
						{
							int thisgen = GetGen(cv);
							if (thisgen == -1)	continue;
							if (Locked[cv]) continue;

							if (thisgen != i)
							{
								AttemptShiftDownwardsAndLock(genList, cv, i - thisgen);
							}
							
							Locked[cv] = true;
						}
					}
				}
			}

			// ensure spouse pass doesn't mess up child placements - if it does, shift the couple down (or attempt to shift the children down)
			// repeat the outer list, as the inner list might have changed
			for (int i = 0; i < genList.Count; i++)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					if (Locked[genList[i][j]])
					{
						using (var siblings = PooledList<CharacterView>.Get(32))
						{
							if (genList[i][j].Mother != null)
							{
								if (GetGen(genList[i][j].Mother) != -1)
								{
									foreach (CharacterView cv in genList[i][j].Mother.Children)
									{
										if (cv == genList[i][j])
											continue;

										if (siblings.Contains(cv) == true)
											continue;

										siblings.Add(cv);
									}
								}
							}

							if (genList[i][j].Father != null)
							{
								if (GetGen(genList[i][j].Father) != -1)
								{
									foreach (CharacterView cv in genList[i][j].Father.Children)
									{
										if (cv == genList[i][j])
											continue;

										if (siblings.Contains(cv) == true)
											continue;

										siblings.Add(cv);
									}
								}
							}

							for (int k = 0; k < siblings.Count; k++)
							{
								int thisgen = GetGen(siblings[k]);
								if (thisgen == -1) continue;
								if (Locked[siblings[k]]) continue;

								if (thisgen < i)
								{
									AttemptShiftDownwardsAndLock(genList, siblings[k], i - thisgen);
								}
								
								if (thisgen <= i)
									Locked[siblings[k]] = true;
							}
						}
					}
				}
			}

			// finally, move unlocked characters that are at or above their children down
			for (int i = (genList.Count - 2); i >= 0; i--)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					if (Locked[genList[i][j]]) continue;

					var hasKids = false;
					foreach (CharacterView cv in genList[i][j].Children)
					{
						if (GetGen(cv) != -1)
						{
							hasKids = true;
							break;
						}
					}

					if (!hasKids)
					{
						Locked[genList[i][j]] = true;
						continue;
					}

					var c = genList[i][j];
					var level = i;
					using (var charToShift = PooledList<CharacterView>.Get(1))
					{
						charToShift.Add(genList[i][j]);
						while (AttemptShiftDownwardsIncrementally(genList, charToShift, level))
						{
							level++;
						}
					}
					Locked[c] = true;
				}
			}

			Log.Debug("Ordering " + charList.Count + " character candidates into " + genList.Count + " generational layers");
			return genList;
		}

		// end result looks more presentable if characters are at the highest-possible layer
		private void ShuffleDownwards(List<List<CharacterView>> genList)
		{
			for (int i = 0; i < genList.Count; i++)
			{
				for (int j = genList[i].Count - 1; j >= 0; j--)
				{
					// try to place a character on the next layer down if their parent is on this, or lower, layer
					if (!IsParentInSameOrLaterGen(genList[i][j], genList, i))
						continue;

					CharGenMap[genList[i][j]] = i + 1;

					if (i == genList.Count - 1)
						genList.Add(new List<CharacterView>());

					genList[i + 1].Add(genList[i][j]);
					genList[i].RemoveAt(j);
				}
			}
		}

		private void LockCharacters(List<List<CharacterView>> genList)
		{
			// lock in critical path characters - the ones with no children
			for (int i = 0; i < genList[genList.Count - 1].Count; i++)
			{
				Locked[genList[genList.Count - 1][i]] = true;
			}

			// iterate backwards in generations, locking parents on the lower level that aren't locked
			for (int i = genList.Count - 1; i > 0; i--)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					if (!Locked[genList[i][j]])
						continue;

					CharacterView mother = genList[i][j].Mother;
					if (mother != null)
					{
						if (GetGen(mother) == i - 1)
							Locked[mother] = true;
					}

					CharacterView father = genList[i][j].Father;
					if (father != null)
					{
						if (GetGen(father) == i - 1)
							Locked[father] = true;
					}
				}
			}

			// lock any characters that share a mother or a father with a locked character
			// iterate to find successively higher locked characters
			for (int i = (genList.Count - 2); i >= 0; i--)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					if (!Locked[genList[i][j]])
						continue;

					for (int k = 0; k < genList[i].Count; k++)
					{
						if (j == k)
							continue;

						if (Locked[genList[i][k]])
							continue;

						if (genList[i][j].Mother != null && genList[i][j].Mother == genList[i][k].Mother
						    || genList[i][j].Father != null && genList[i][j].Father == genList[i][k].Father)
						{
							Locked[genList[i][k]] = true;
						}
					}
				}
			}
		}

		private bool IsParentInSameOrLaterGen(CharacterView character, List<List<CharacterView>> genList, int genIndex)
		{
			for (int i = genIndex; i < genList.Count; i++)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					if (genList[i][j] == null)
						continue;

					if (genList[i][j] == character.Father
						|| genList[i][j] == character.Mother)
					{
						return true;
					}
				}
			}
			return false;
		}

		private int GetGen(CharacterView character)
		{
			int gen;
			if (character != null && CharGenMap.TryGetValue(character, out gen))
			{
				return gen;
			}
			return -1;
		}

		// start with an already locked character and move X forwards generations, incrementally
		private void AttemptShiftDownwardsAndLock(List<List<CharacterView>> genList, CharacterView character, int delta)
		{
			int gen = CharGenMap[character];
			bool success = false;
			using (var charToShift = PooledList<CharacterView>.Get(1))
			{
				charToShift.Add(character);
				for (int i = 0; i < delta; i++)
				{
					if (!AttemptShiftDownwardsIncrementally(genList, charToShift, gen + i)) break; // if true, we are done with this transaction; we don't want to kill the locks on those we moved forwards, but we don't need to move them all the way forwards
					success = true;
				}
			}
			if (success)
			{
				LockCharacters(genList); // locks in moved characters as appropriate
			}
		}

		// not the most elegant way to shift key characters forwards; best possible would be to use a full critical path algorithm, but this is much simpler
		private bool AttemptShiftDownwardsIncrementally(List<List<CharacterView>> genList, IList<CharacterView> characterList, int g)
		{
			if (g == genList.Count - 1)
				return false;

			using (var children = PooledList<CharacterView>.Get(characterList.Count * 8))
			{
				for (int i = 0; i < characterList.Count; i++)
				{
					foreach (CharacterView cv in characterList[i].Children)
					{
						if (GetGen(cv) != g + 1)
							continue;

						if (Locked[cv])
							return false;

						if (children.Contains(cv))
							continue;

						children.Add(cv);
					}
				}

				if (children.Count == 0 || AttemptShiftDownwardsIncrementally(genList, children, g + 1))
				{
					for (int i = 0; i < characterList.Count; i++)
					{
						genList[g].Remove(characterList[i]);
						genList[g + 1].Add(characterList[i]);
						CharGenMap[characterList[i]] = g + 1;
					}
					return true;
				}

				return false;
			}
		}

		private int GetGenOfLowestDescendant(CharacterView character)
		{
			int gen = -1;
			foreach (CharacterView cv in character.Children)
			{
				if (CharGenMap.ContainsKey(cv))
				{
					gen = Math.Max(gen, GetGenOfLowestDescendant(cv));
				}
			} 
			if (gen == -1)
			{
				gen = CharGenMap[character];
			}
			return gen;
		}
	}
}

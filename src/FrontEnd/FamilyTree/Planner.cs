using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	class Planner
	{
		private const int MaxUntangleIterations = 10;

		private List<List<Vertex>> LayerList;

		// it was a lot more convenient for me to separate out these heuristics into separate classes
		private MedianHeuristic MedianHeuristic = new MedianHeuristic();

		// preallocated lists to make it more optimized
		private List<float> HeuristicValueList = new List<float>();
		private List<float> HeuristicValueListCopy = new List<float>();
		private List<int> IndexList = new List<int>();
		private List<int> IndexMapList = new List<int>();
		private List<Vertex> TempList = new List<Vertex>();

		public void Plan(List<List<Vertex>> layerList)
		{
			LayerList = layerList;

			Untangle();

			SortLinks();

			LayerList = null;
		}

		private void Untangle()
		{
			bool changed = true;
			for (int l = 0; l < MaxUntangleIterations && changed; l++)
			{
				changed = false;
				for (int i = 1; i < LayerList.Count; i++)
				{
					if (Reorder(i, true))
						changed = true;
				}
				for (int i = LayerList.Count - 2; i >= 0; i--)
				{
					if (Reorder(i, false))
						changed = true;
				}
			}
		}

		private bool Reorder(int l, bool relativeToPrevLayer)
		{
			bool retval = false;
			if (LayerList[l].Count > 1)
			{
				if ((relativeToPrevLayer && LayerList[l - 1].Count > 1) || (!relativeToPrevLayer && LayerList[l + 1].Count > 1))
				{
					for (int j = 0; j < LayerList[l].Count; j++)
					{
						IndexList.Add(j);
						HeuristicValueList.Add(MedianHeuristic.Calculate(LayerList, l, j, relativeToPrevLayer));
					}
					if (!IsOrdered(HeuristicValueList))
					{
						MemoryHelper.AddFromList(HeuristicValueListCopy, HeuristicValueList);

						Engine.Utility.Sorting.QuickSort(HeuristicValueList, IndexList);

						for (int i = 0; i < HeuristicValueListCopy.Count; i++)
						{
							// insert -1 values appropriately, since quicksort can't do that
							if (HeuristicValueListCopy[i] >= 0 && HeuristicValueList[i] < 0)
							{
								for (int j = i + 1; j < HeuristicValueList.Count; j++)
								{
									if (HeuristicValueList[j] >= 0)
									{
										float h = HeuristicValueList[j];
										int k = IndexList[j];
										for (int l2 = j; l2 > i; l2--)
										{
											HeuristicValueList[l2] = HeuristicValueList[l2 - 1];
											IndexList[l2] = IndexList[l2 - 1];
										}
										HeuristicValueList[i] = h;
										IndexList[i] = k;
										break;
									}
								}
							}
						}

						for (int j = 0; j < IndexList.Count; j++)
						{
							// build our mapping from the new order to the old; mapping is index:oldLocation and value:newLocation
							if (IndexList[j] != j)
								retval = true;

							IndexMapList.Add(0);
							TempList.Add(LayerList[l][j]);
						}

						if (retval)
						{
							for (int j = 0; j < IndexList.Count; j++)
							{
								IndexMapList[IndexList[j]] = j;
							}

							// And then use our mapping to change the values for our linked nodes
							// NOTE: In Tunkelang's book he mentions that vertices must be modified as
							// to not be swapped, but I don't remember seeing anywhere how to actually do this
							// I'm going to trust that this version is correct.
							if (l > 0)
							{
								for (int j = 0; j < LayerList[l - 1].Count; j++)
								{
									Vertex v = LayerList[l - 1][j];
									for (int k = 0; k < v.DownList.Count; k++)
									{
										v.DownList[k] = IndexMapList[v.DownList[k]];
									}
								}
							}
							if (l < LayerList.Count - 1)
							{
								for (int j = 0; j < LayerList[l + 1].Count; j++)
								{
									Vertex v = LayerList[l + 1][j];
									for (int k = 0; k < v.UpList.Count; k++)
									{
										v.UpList[k] = IndexMapList[v.UpList[k]];
									}
								}
							}

							LayerList[l].Clear(); // paradoxically, faster than reusing existing nodes while swapping them

							for (int i = 0; i < TempList.Count; i++)
							{
								LayerList[l].Add(null);
							}

							for (int i = 0; i < TempList.Count; i++)
							{
								LayerList[l][IndexMapList[i]] = TempList[i];
							}
						}
					}
					HeuristicValueList.Clear();
					HeuristicValueListCopy.Clear();
					IndexList.Clear();
					IndexMapList.Clear();
					TempList.Clear();
				}
			}
			return retval;
		}

		private float CalculateMedian(int lj, int j, bool fromPrevLayer)
		{
			Vertex v = LayerList[lj][j];
			List<int> subList = fromPrevLayer ? v.UpList : v.DownList;

			if (subList.Count == 0)
			{
				return (j) / (LayerList[lj].Count * 10f);
			}
			else
			{
				int sum = 0;
				for (int i = 0; i < subList.Count; i++)
				{
					sum += (subList[i] + 1);
				}
				return ((float)sum / subList.Count) + (j / (LayerList[lj].Count * 10f));
			}
		}

		private bool IsOrdered(IList<float> list)
		{
			if (list.Count > 1)
			{
				float firstNotNeg = -1;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] >= 0)
					{
						firstNotNeg = list[i];
						break;
					}
				}

				if (firstNotNeg >= 0) // -1 values, as we are using, don't matter for ordering
				{
					for (int i = 1; i < list.Count; i++)
					{
						if (list[i] >= 0)
						{
							if (firstNotNeg > list[i])
								return false;

							firstNotNeg = list[i];
						}
					}
				}
			}
			return true;
		}

		private void SortLinks()
		{
			for (int i = 0; i < LayerList.Count; i++)
			{
				for (int j = 0; j < LayerList[i].Count; j++)
				{
					LayerList[i][j].X = j;
					Engine.Utility.Sorting.QuickSort(LayerList[i][j].UpList);
					Engine.Utility.Sorting.QuickSort(LayerList[i][j].DownList);
				}
			}
		}
	}
}

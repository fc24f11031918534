using System.Collections.Generic;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	/// <summary>
	/// This calculates the median index for our graph planner.  Finding a median is simple for odd-counted
	/// lists; use the "middle" value.  For even-counted lists, use the middle-left value plus one half.
	/// Then, add a small fraction based on the vertex's own index within its layer so that ties keep their
	/// current order, and return the result as a float.
	/// 
	/// It also cheats - we say that a median of -1 means you don't connect to the layer you are measuring.
	/// This means you shouldn't be moved.  If you are already in the right spot, you stay there; otherwise, follow
	/// the base heuristic (which shifts you to the left).
	/// </summary>
	class MedianHeuristic
	{
		private List<int> MedianList = new List<int>();

		public float Calculate(List<List<Vertex>> layerList, int lj, int j, bool fromPrevLayer)
		{
			Vertex v = layerList[lj][j];
			List<int> subList = fromPrevLayer ? v.UpList : v.DownList;

			if (subList.Count == 0)	return -1f + (j / (layerList[lj].Count * 10f));
			else
			{
				for (int i = 0; i < subList.Count; i++)
				{
					MedianList.Add(subList[i] + 1);
				}
				Engine.Utility.Sorting.QuickSort(MedianList);
				float medianResult = MedianList[(MedianList.Count - 1) / 2] + (j / (layerList[lj].Count * 10f)) + (((subList.Count % 2) == 0) ? 0.5f : 0);
				MedianList.Clear();
				return medianResult;
			}
		}
	}
}

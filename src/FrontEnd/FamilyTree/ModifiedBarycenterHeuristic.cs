using System.Collections.Generic;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	/// <summary>
	/// This calculates the barycenter heuristic for our graph planner.  Finding a barycenter is to find the
	/// average value of your linked nodes and add a calculated decimal (less than one) representing your left-
	/// movement-priority.  For example, if you are located at index [4] and your averaged linked node value is
	/// 2.0, you are now located at 2.4.  This way items can all be equally placed without colliding horizontally.
	/// 
	/// It also cheats - we say that a value of +1 means you don't connect to the layer you are measuring.
	/// This means you shouldn't be moved.  If you are already in the right spot, you stay there; otherwise, follow
	/// the base heuristic (which shifts you to the left).
	/// </summary>
	class ModifiedBarycenterHeuristic
	{
		public float Calculate(List<List<Vertex>> layerList, int lj, int j, bool fromPrevLayer)
		{
			Vertex v = layerList[lj][j];
			List<int> subList = fromPrevLayer ? v.UpList : v.DownList;

			if (subList.Count == 0)	return 1f + (j / (layerList[lj].Count * 10f));
			else
			{
				int sum = 0;
				for (int i = 0; i < subList.Count; i++)
				{
					sum += (subList[i] + 1);
				}
				return ((float)sum / subList.Count) + (j / (layerList[lj].Count * 10f));
			}
		}
	}
}

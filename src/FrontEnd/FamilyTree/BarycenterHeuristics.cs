using System.Collections.Generic;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    internal class BarycenterHeuristic
    {
        public BarycenterHeuristic()
        {

        }

        public float Calculate(List<List<Vertex>> layerList, int lj, int j, bool fromPrevLayer)
        {
            var data = layerList[lj][j];
            var adjList = fromPrevLayer ? data.UpList : data.DownList;
            if(adjList.Count == 0)
            {
                return 0; // returning zero keeps them in their current position
            }

            // Sum of indices of vertices in neighbouring layer
            var sum = 0;
            for(int i = 0; i < adjList.Count; ++i)
            {
                // Shifting by one keeps a lone neighbour at index 0 from scoring the 0 returned
                // for no neighbours.
                sum += adjList[i] + 1;
            }

            // Neighbours at indices 0 and 2 give (1+3)/2 = 2.
            return (float)sum / (float)adjList.Count;
        }
    }
}

using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	/// <summary>
	/// This class converts the CharacterView-based generations into Vertex-based layers.
	/// Vertex is used for subsequent steps, such as link untangling and graph layout.
	/// 
	/// Vertex layers are interchangeable - each Vertex is a graph item and has no GameObject representation;
	/// essentially, it's a giant pointer in one of two ways: each vertex knows its character and the vertices
	/// this way above them, and vice versa.  Vertices may also be movable and markable, and they are
	/// slotted into layers.  Every other layer is a node layer, which contains character vertices, which have
	/// valid characters.  The other layers are link layers, which are filled with link vertices which connect
	/// character vertices below and above them via their and the character vertex's indices.
	/// </summary>
	class GenToLayer
	{
		private List<List<Vertex>> LayerList;

		public void Convert(List<List<CharacterView>> genList, List<List<Vertex>> layerList)
		{
			LayerList = layerList;

			// initialize layer list - we need all our layers before we try to assign links to them
			LayerList.Clear();
			for (int i = 0; i < genList.Count; i++)
			{
				LayerList.Add(new List<Vertex>());
				for (int j = 0; j < genList[i].Count; j++)
				{
					AddVertex(i, new Vertex(genList[i][j]));
				}
			}

			// add new intermediate layers between the character layers
			for (int i = 0; i < LayerList.Count; i += 2)
			{
				LayerList.Insert(i + 1, new List<Vertex>());
			}

			// this is a pretty brute force way of doing this, but no need to build fancy mapping structures
			// build layers lower than the current one mapping from parents, assuming we have non-dummy character locked
			// vertices in the layer below, only add the first occurrence of coupling
			for (int i = 0; i < genList.Count; i++)
			{
				for (int j = 0; j < genList[i].Count; j++)
				{
					for (int k2 = i; k2 < genList.Count; k2++)
					{
						for (int j2 = 0; j2 < genList[k2].Count; j2++)
						{
							if (k2 == i && j2 <= j)
								continue;
							
							if (!genList[i][j].IsFamilyTreeCoupled(genList[k2][j2]))
								continue;

							AddVertex((k2 * 2) + 1, new Vertex(genList[i][j], genList[k2][j2]));
							AddEdge(i * 2, j, (k2 * 2) + 1, LayerList[k2 * 2 + 1].Count - 1);
							AddEdge(k2 * 2, j2, (k2 * 2) + 1, LayerList[k2 * 2 + 1].Count - 1);
						}
					}
				}
			}

			// build links between the character layers
			for (int k = 2; k < LayerList.Count; k += 2)
			{
				for (int j = 0; j < LayerList[k].Count; j++)
				{
					if (LayerList[k][j].VertexType != VertexType.Character)
						break;

					CharacterView character = LayerList[k][j].Character;
					bool done = false;

					// find the next vertex higher up we can point our upper link to
					for (int k2 = k - 1; k2 >= 0 && !done; k2--)
					{
						for (int j2 = 0; j2 < LayerList[k2].Count; j2++)
						{
							Vertex v = LayerList[k2][j2];

							if ((v.VertexType == VertexType.Coupling && ((v.Character == character.Father && v.Partner == character.Mother) || (v.Character == character.Mother && v.Partner == character.Father)))
								|| (v.VertexType == VertexType.Character && (v.Character == character.Father || v.Character == character.Mother)))
							{
								AddEdge(k, j, k2, j2);
								done = true;
								break;
							}
						}
					}
				}
			}

			// remove a blank last row
			if (LayerList[LayerList.Count - 1].Count == 0)
			{
				LayerList.RemoveAt(LayerList.Count - 1);
			}

			LayerList = null;
		}

		private void AddVertex(int l, Vertex v)
		{
			LayerList[l].Add(v);
		}

		private void AddEdge(int l, int v, int l2, int v2)
		{
			if (l > l2)
			{
				int l3 = l;
				l = l2;
				l2 = l3;

				l3 = v;
				v = v2;
				v2 = l3;
			}
			if (l2 == l + 1)
			{
				AddShortOrderedEdge(l, v, v2);
			}
			else
			{
				int v3 = v;
				for (int j = l + 1; j <= l2; j++)
				{
					if (j == l2)
					{
						AddShortOrderedEdge(j - 1, v3, v2);
					}
					else
					{
						AddVertex(j, new Vertex());
						AddShortOrderedEdge(j - 1, v3, LayerList[j].Count - 1);
						v3 = LayerList[j].Count - 1;
					}
				}
			}
		}

		private void AddShortOrderedEdge(int l, int v, int v2)
		{
			LayerList[l][v].DownList.Add(v2);
			LayerList[l + 1][v2].UpList.Add(v);
		}
	}
}

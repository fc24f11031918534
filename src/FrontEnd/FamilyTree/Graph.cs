/*
 * Turns planned vertex layers into drawable geometry: the constructor walks the layers top to
 * bottom, adds a Card for each character vertex and an Edge for each downward link, then Populate
 * freezes both lists and records their extent. Horizontal positions come from each vertex's X slot
 * and vertical positions from the layer index, so one unit is one column or one layer. Coupling
 * vertices get half-column offsets so that lines meet between the two partners rather than on one
 * of them.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	class Graph
	{
		public enum EdgeType
		{
			S,		// simple edge - line character to character in ideal cases
			L,		// edge to last - dummy to coupling in ideal cases
			CtD, 	// character to dummy edge - line character to dummy in ideal cases
			DtC, 	// dummy edge to character - line dummy the character in ideal cases
			DtD, 	// dummy edge to dummy - line dummy to dummy in ideal cases
			DtL,	// dummy to last edge - line dummy to coupling in ideal cases
		}

		/// <summary>
		/// A character drawn at column X and layer Y; HasMissingConnections is true when some of
		/// its visible kin are not in the drawn set.
		/// </summary>
		public class Card
		{
			public readonly CharacterView Character;
			public readonly float X;
			public readonly float Y;
			public readonly bool HasMissingConnections;

			public Card(CharacterView character, float x, float y, bool hasMissingConnections)
			{
				Character = character;
				X = x;
				Y = y;
				HasMissingConnections = hasMissingConnections;
			}
		}

		/// <summary>
		/// A segment from (X1, Y1) on one layer to (X2, Y2) on the layer directly below, in the
		/// same column and layer units as Card.
		/// </summary>
		public class Edge
		{
			public readonly float X1;
			public readonly float Y1;
			public readonly float X2;
			public readonly float Y2;
			public readonly EdgeType EdgeType;

			public Edge(float x1, float y1, float x2, float y2, EdgeType edgeType)
			{
				X1 = x1;
				Y1 = y1;
				X2 = x2;
				Y2 = y2;
				EdgeType = edgeType;
			}
		}

		public CharacterView CentralCharacter { get; private set; }

		public IList<Card> CardList { get; private set; }

		public IList<Edge> EdgeList { get; private set; }

		/// <summary>
		/// MaxX and MaxY start at zero and only grow in Populate, so they are never negative.
		/// </summary>
		public float MaxX { get; private set; }

		public float MaxY { get; private set; }

		public Graph(CharacterView centralCharacter, List<List<Vertex>> layerList, List<CharacterView> charsInGraphList)
		{
			CentralCharacter = centralCharacter;

			var cardList = new List<Card>();
			var edgeList = new List<Edge>();

			string l = null;
			for (int i = 0; i < layerList.Count; i++)
			{
				for (int j = 0; j < layerList[i].Count; j++)
				{
					Vertex v = layerList[i][j];
					l += "[" + v + "]      ";

					if (v.VertexType == VertexType.Character)
					{
						cardList.Add(new Card(v.Character, v.X, i, !AllDirectConnectionsPresent(v.Character, charsInGraphList)));
					}

					// A coupling's offset reads its first two up links and relies on UpList[0]
					// being the partner further left; if that partner is further right, neither
					// branch matches and the offset stays 0.
					float vOffset = 0;
					if (v.VertexType == VertexType.Coupling)
					{
						// Example: partners at X 2 and 4 with the coupling at X 2 gives +0.5, so
						// 2.5; the coupling at X 4 fails this test but passes the next, giving
						// -0.5, so 3.5.
						if (layerList[i - 1][v.UpList[0]].X <= v.X && layerList[i - 1][v.UpList[1]].X > v.X)
						{
							vOffset += 0.5f;
						}
						else if (layerList[i - 1][v.UpList[0]].X < v.X && layerList[i - 1][v.UpList[1]].X >= v.X)
						{
							vOffset -= 0.5f;
						}
					}

					for (int k = 0; k < v.DownList.Count; k++)
					{
						// bOffset moves the lower end onto the shifted coupling point, and aOffset
						// pulls a character's line start 0.05 toward that point.
						float aOffset = 0;
						float bOffset = 0;

						Vertex v2 = layerList[i + 1][v.DownList[k]];
						if (v2.VertexType == VertexType.Coupling)
						{
							if (layerList[i][v2.UpList[0]].X <= v2.X && layerList[i][v2.UpList[1]].X > v2.X)
							{
								bOffset += 0.5f;
								if (v.VertexType == VertexType.Character)
								{
									if (v.X > (v2.X + bOffset))
									{
										aOffset -= 0.05f;
									}
									else
									{
										aOffset += 0.05f;
									}
								}
							}
							else if (layerList[i][v2.UpList[0]].X < v2.X && layerList[i][v2.UpList[1]].X >= v2.X)
							{
								bOffset -= 0.5f;
								if (v.VertexType == VertexType.Character)
								{
									if (v.X > (v2.X + bOffset))
									{
										aOffset -= 0.05f;
									}
									else
									{
										aOffset += 0.05f;
									}
								}
							}
						}

						EdgeType e;

						// A coupling with no children is tested first, so it always gets L or DtL,
						// even when it is reached from a dummy.
						if (v2.VertexType == VertexType.Coupling && v2.DownList.Count == 0)
						{
							if (v.VertexType == VertexType.Dummy)
							{
								e = EdgeType.DtL;
							}
							else
							{
								e = EdgeType.L; // last
							}
						}
						else if (v.VertexType != VertexType.Dummy && v2.VertexType == VertexType.Dummy)
						{
							e = EdgeType.CtD;
						}
						else if (v.VertexType == VertexType.Dummy && v2.VertexType != VertexType.Dummy)
						{
							e =  EdgeType.DtC;
						}
						else if (v.VertexType == VertexType.Dummy && v2.VertexType == VertexType.Dummy)
						{
							e = EdgeType.DtD;
						}
						else
						{
							e = EdgeType.S; // simple
						}

						// Edges leaving a coupling downward start at its shifted point, because
						// vOffset is added here.
						edgeList.Add(new Edge(v.X + vOffset + aOffset, i, layerList[i + 1][v.DownList[k]].X + bOffset, i + 1, e));
					}
				}
				l += System.Environment.NewLine;
			}

			Populate(cardList, edgeList);
		}

		/// <summary>
		/// Extents include edge endpoints as well as cards, since offset endpoints such as 2.5 can
		/// lie beyond any card column.
		/// </summary>
		private void Populate(List<Card> cardList, List<Edge> edgeList)
		{
			CardList = cardList.AsReadOnly();
			EdgeList = edgeList.AsReadOnly();

			for (int i = 0; i < CardList.Count; i++)
			{
				MaxX = System.Math.Max(MaxX, CardList[i].X);
				MaxY = System.Math.Max(MaxY, CardList[i].Y);
			}
			for (int i = 0; i < EdgeList.Count; i++)
			{
				MaxX = System.Math.Max(MaxX, EdgeList[i].X1);
				MaxY = System.Math.Max(MaxY, EdgeList[i].Y1);
				MaxX = System.Math.Max(MaxX, EdgeList[i].X2);
				MaxY = System.Math.Max(MaxY, EdgeList[i].Y2);
			}
		}

		// since we are basing the kinship graph on the candidate list, which is often longer than the actual drawn graph, I need to compare the list
		// with the visible kinship
		private bool AllDirectConnectionsPresent(CharacterView character, List<CharacterView> charsInGraphList)
		{
			List<CharacterView> charList = new List<CharacterView>();
			// Returns false at the first collected kin member that is not in charsInGraphList; if
			// none are collected, the result is true.
			character.AppendVisibleKin(3, charList);
			for (int i = 0; i < charList.Count; i++)
			{
				if (charsInGraphList.Contains(charList[i]) == false)
					return false;
			}
			return true;
		}

		private static void WriteToFile(string filename, string text)
		{
			// Spaces are removed, and names longer than 8 characters lose "Show" and "Dump" and
			// are then cut to 8; the text goes to tmp/<name>.txt, whose path is then passed to
			// Process.Start.
			filename = filename.Replace(" ", string.Empty);
			if (filename.Length > 8)
			{
				filename = filename.Replace("Show", string.Empty);
				filename = filename.Replace("Dump", string.Empty);
				if (filename.Length > 8)
					filename = filename.Substring(0, 8);
			}
			
			string filepath = "tmp/" + filename + ".txt";
			System.IO.File.WriteAllText(filepath, text);
			System.Diagnostics.Process.Start(filepath);
		}
	}
}

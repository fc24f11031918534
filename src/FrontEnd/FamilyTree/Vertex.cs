/*
 * Represents one layout node, which is either a dummy with no character, a single character, or a
 * character coupled with a partner. Each node carries integer up and down lists and a mutable X
 * value, and can be copied.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Memory;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    class Vertex
    {
        public readonly VertexType VertexType;
        public readonly CharacterView Character, Partner;
        public readonly List<int> UpList = new List<int>(), DownList = new List<int>();
        public int X;

        /// <summary>
        /// Builds a dummy node; its ToString reads UpList[0] and DownList[0], so both lists need an
        /// entry first.
        /// </summary>
        public Vertex() { this.VertexType = VertexType.Dummy; }

        public Vertex(CharacterView character)
        {
            this.VertexType = VertexType.Character;
            this.Character = character;
        }

        public Vertex(CharacterView character, CharacterView partner)
        {
            this.VertexType = VertexType.Coupling;
            this.Character = character;
            this.Partner = partner;
        }

        /// <summary>
        /// Fills this vertex's own new lists from the other's, so later additions to either
        /// vertex's lists do not reach the other.
        /// </summary>
        public Vertex(Vertex other)
        {
            this.VertexType = other.VertexType;
            this.Character = other.Character;
            this.Partner = other.Partner;
            UpList.AddFromList(other.UpList);
            DownList.AddFromList(other.DownList);
            this.X = other.X;
        }

        /// <summary>
        /// Dummies print as "up-&gt;down" from their first entries. Other vertices print the
        /// character, or "character + partner", followed by DownList in braces; for example,
        /// entries 3 and 5 give " {3,5}".
        /// </summary>
        public override string ToString()
        {
            string result = null;

            if (VertexType == VertexType.Character)
                result = Character.ToString();

            else if (VertexType == VertexType.Dummy)
                return string.Format("{0}->{1}", UpList[0], DownList[0]);

            else result = Character.ToString() + " + " + Partner.ToString();

            result += " {";
            for (int i = 0; i < DownList.Count; i++)
                result += DownList[i] + (i == DownList.Count - 1 ? string.Empty : ",");
            result += "}";

            return result;
        }
    }
}

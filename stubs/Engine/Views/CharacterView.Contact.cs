// Stand-in for the Star Dynasties engine: the player's contact with a character, by closeness: close kin,
// the same house, the same faction, the same league, or strangers.
using Telmetra.StarDynasties.Engine.Relationships.Contact;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        /// <summary>Null for the player's own character.</summary>
        public ContactLevel? ContactFromPC
        {
            get
            {
                var player = State.PlayerCharacter;
                if (player == null || player == this) return null;
                if (player.KinDistanceTo(this) <= 1) return ContactLevel.Highest;
                if (House != null && House == player.House) return ContactLevel.High;
                if (Faction != null && Faction == player.Faction) return ContactLevel.Medium;
                if (League != null && League == player.League) return ContactLevel.Low;
                return ContactLevel.Lowest;
            }
        }
    }
}

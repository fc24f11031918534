// Stand-in for the Star Dynasties engine: the menu of the player's actions: every kind (the star system
// chosen when done) with no focus, else the actions on the focused entity.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.OrdersBuildMenus
{
    internal static class ActionMenu
    {
        public static IEnumerable<CharacterActionView> For(CharacterView actor, object focus)
        {
            if (actor == null || !actor.IsAlive) return Enumerable.Empty<CharacterActionView>();
            var items = new List<(ActionKind Kind, EntityView Target)>();
            switch (focus)
            {
                case null:
                    foreach (var kind in new[] { ActionKind.Attack, ActionKind.LevyTax, ActionKind.SendGift, ActionKind.HoldFeast }) items.Add((kind, null));
                    break;
                case StarSystemView system:
                    items.Add((ActionKind.Attack, system));
                    items.Add((ActionKind.LevyTax, system));
                    if (system.CurrentRuler != null) items.Add((ActionKind.SendGift, system.CurrentRuler));
                    break;
                case CharacterView character when character == actor:
                    items.Add((ActionKind.HoldFeast, null));
                    break;
                case CharacterView character:
                    items.Add((ActionKind.SendGift, character));
                    break;
                case HouseView house when house.CurrentHead != null && house != actor.House:
                    items.Add((ActionKind.SendGift, house.CurrentHead));
                    break;
            }
            return items.Select(i => new CharacterActionView(i.Kind, actor, i.Target)).ToList();
        }
    }
}

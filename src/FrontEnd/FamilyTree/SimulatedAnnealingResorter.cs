/*
 * Declares an empty class with no fields or methods.
 */
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
    class SimulatedAnnealingResorter
    {
    }
}

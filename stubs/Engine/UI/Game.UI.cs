// Stand-in for the Star Dynasties engine: the game's interface manager (see UIManager).
using Telmetra.StarDynasties.Engine.UI;

namespace Telmetra.StarDynasties.Engine
{
    public partial class Game
    {
        private UIManager uiManager;

        public UIManager UIManager => uiManager ??= new UIManager();
    }
}

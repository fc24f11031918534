// Stand-in for the Star Dynasties engine: what the interface contracts pass besides geometry (ribbon parts, value changes).
using System;

namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>The parts a character ribbon shows, in the order given.</summary>
    public enum CharacterRibbonSection { Name, House, State, States, Text, LongText }

    public partial class SliderValueChangedEventArgs : EventArgs
    {
        public SliderValueChangedEventArgs(float value) => Value = value;
        public float Value { get; }
    }

    public partial class ToggleValueChangedEventArgs : EventArgs
    {
        public ToggleValueChangedEventArgs(bool isOn) => IsOn = isOn;
        public bool IsOn { get; }
    }
}

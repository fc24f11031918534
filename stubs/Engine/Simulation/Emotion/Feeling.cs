// Stand-in for the Star Dynasties engine: a feeling (a part of a character's happiness or opinion): what it is
// about, how strong, the feelings it is made of and the modifiers (with icons) behind it.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Emotion
{
    public partial class Feeling
    {
        private static readonly IList<IFeelingModifier> NoModifiers = new IFeelingModifier[0];

        public Feeling(LazyText description, float intensity, IList<Feeling> childFeelingList = null, IList<IFeelingModifier> modifierList = null)
        {
            Description = description;
            Intensity = intensity;
            ChildFeelingList = childFeelingList ?? new List<Feeling>();
            ModifierList = modifierList ?? NoModifiers;
        }

        public LazyText Description { get; }

        /// <summary>From -1 (strongly against) to 1 (strongly for).</summary>
        public float Intensity { get; }

        public IList<Feeling> ChildFeelingList { get; }

        public IList<IFeelingModifier> ModifierList { get; }

        public string IntensityAsStr() => (Intensity * 100f).ToString("+0;-0;0");

        /// <summary>The description, with the count of the feelings it is made of.</summary>
        public LazyText GetAppendedDescription() =>
            ChildFeelingList.Count == 0 ? LazyText.Get(Description) : LazyText.Get(Description, " (", ChildFeelingList.Count, ")");

        /// <summary>A feeling grouping a list of feelings; collapsing takes their summed intensity as its own.</summary>
        public static Feeling FromList(LazyText description, List<Feeling> feelingList, bool collapseIntensity) =>
            new Feeling(description, collapseIntensity ? feelingList.Sum(f => f.Intensity) : 0f, feelingList);
    }

    /// <summary>A cause behind a feeling, with the icon that shows it.</summary>
    public interface IFeelingModifier
    {
        IImage Image { get; }
    }
}

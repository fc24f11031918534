// Stand-in for the Star Dynasties engine: the markup tags that engine texts carry (the front-end translates them).
namespace Telmetra.StarDynasties.Engine.Text.Mokens
{
    public static partial class MarkupTags
    {
        public const string Neutral = "v", Positive = "pv", Negative = "nv", Tooltipped = "tt", ColorCoded = "cv", Signed = "av";

        public static string Open(string tag) => "<" + tag + ">";

        public static string Close(string tag) => "</" + tag + ">";
    }
}

// Stand-in for the Star Dynasties engine: pieces of text with an icon or a tooltip, and how texts show links.
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>An image by resource name, tinted.</summary>
    public partial interface IImage
    {
        string ID { get; }
        RGBColor Color { get; }
    }

    /// <summary>What a LazyText appends by its name and link (the views).</summary>
    public partial interface ITextAppendable
    {
    }

    /// <summary>A short text or icon with a longer text shown on hover, about an object (a view) that a click goes to.</summary>
    public partial interface ITextElement
    {
        string Text { get; }
        IImage Image { get; }
        LazyText SubText { get; }
        object ContextObject { get; }
    }

    public partial class SimpleTextElement : ITextElement
    {
        public SimpleTextElement(string text, LazyText subText)
        {
            Text = text;
            SubText = subText;
        }

        public SimpleTextElement(string text, IImage image)
        {
            Text = text;
            Image = image;
        }

        public string Text { get; }
        public IImage Image { get; }
        public LazyText SubText { get; }
        public object ContextObject => null;
    }

    /// <summary>Where a text is shown, which decides how much it says about its context.</summary>
    public enum TextContext { Default }
}

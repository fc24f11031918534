// Stand-in for the Star Dynasties engine: a text kept as its parts (strings, numbers, views, other texts) and written out,
// with the engine's markup tags (see MarkupTags), only when it is shown, so that names always read as they are now.
using System.Collections.Generic;
using System.Text;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text.Mokens;

namespace Telmetra.StarDynasties.Engine.Text
{
    public partial class LazyText
    {
        private readonly List<object> parts = new List<object>();

        private LazyText() { }

        public static LazyText Empty => new LazyText();

        /// <summary>A text made of the given parts, in order; null parts are skipped.</summary>
        public static LazyText Get(params object[] parts) => new LazyText().Append(parts);

        public LazyText Append(params object[] parts)
        {
            if (parts == null) return this;
            foreach (var part in parts)
            {
                // A text builder is pooled and reused by its owner: keep what it holds now.
                if (part is TextBuilder builder) this.parts.Add(builder.ToString());
                else if (part != null && part != this) this.parts.Add(part);
            }
            return this;
        }

        /// <summary>Appends the parts between an opening and a closing markup tag.</summary>
        internal LazyText AppendTagged(string tag, params object[] parts) => Append(MarkupTags.Open(tag)).Append(parts).Append(MarkupTags.Close(tag));

        public bool IsEmpty => ToString().Length == 0;

        public override string ToString()
        {
            var text = new StringBuilder();
            WriteTo(text);
            return text.ToString();
        }

        private void WriteTo(StringBuilder text)
        {
            foreach (var part in parts)
            {
                switch (part)
                {
                    case LazyText lazyText: lazyText.WriteTo(text); break;
                    // An element with a tooltip reads in the tooltipped colour.
                    case ITextElement element when element.SubText != null: text.Append(MarkupTags.Open(MarkupTags.Tooltipped)).Append(element.Text).Append(MarkupTags.Close(MarkupTags.Tooltipped)); break;
                    case ITextElement element: text.Append(element.Text); break;
                    default: text.Append(part); break;
                }
            }
        }
    }
}

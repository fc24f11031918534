// Stand-in for the Star Dynasties engine: a text kept as its parts (strings, numbers, views, other texts) and written out,
// with the engine's markup tags (see MarkupTags), only when it is shown, so that names always read as they are now.
using System;
using System.Collections.Generic;
using System.Text;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.ViewMemories;
using Telmetra.StarDynasties.Engine.Text.Mokens;

namespace Telmetra.StarDynasties.Engine.Text
{
    public partial class LazyText : IDisposable
    {
        private readonly List<object> parts = new List<object>();
        private bool inPool;

        private LazyText() { }

        public static LazyText Empty => Get();

        /// <summary>A text (from the pool) made of the given parts, in order; null parts are skipped.</summary>
        public static LazyText Get(params object[] parts)
        {
            var text = ObjectMemory<LazyText>.Take(() => new LazyText());
            text.inPool = false;
            return text.Append(parts);
        }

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

        /// <summary>Drops the parts and gives the text back to the pool: its owner must not use it any more.</summary>
        public void Dispose()
        {
            if (inPool) return;
            parts.Clear();
            inPool = true;
            ObjectMemory<LazyText>.Give(this);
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

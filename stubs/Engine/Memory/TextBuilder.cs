// Stand-in for the Star Dynasties engine: a pooled, editable text buffer (search, replace, insert, remove).
using System;
using System.Text;
using Telmetra.StarDynasties.Engine.Memory.ViewMemories;

namespace Telmetra.StarDynasties.Engine.Memory
{
    public sealed partial class TextBuilder : IDisposable
    {
        private readonly StringBuilder buffer = new StringBuilder();
        private bool inPool;

        private TextBuilder() { }

        public static TextBuilder Get()
        {
            var text = ObjectMemory<TextBuilder>.Take(() => new TextBuilder());
            text.inPool = false;
            return text;
        }

        public int Length => buffer.Length;

        public char this[int index] => buffer[index];

        public TextBuilder Append(string text) { buffer.Append(text); return this; }

        public TextBuilder Append(char c) { buffer.Append(c); return this; }

        public TextBuilder Append(TextBuilder text) { buffer.Append(text.buffer); return this; }

        public TextBuilder Insert(int index, string text) { buffer.Insert(index, text); return this; }

        public TextBuilder Insert(int index, TextBuilder text) => Insert(index, text.ToString());

        public TextBuilder Remove(int index, int length) { buffer.Remove(index, length); return this; }

        /// <summary>Index of the first occurrence of the text at or after start, or -1.</summary>
        public int IndexOf(string text, int start = 0)
        {
            for (int i = Math.Max(0, start); i <= buffer.Length - text.Length; i++)
            {
                int j = 0;
                while (j < text.Length && buffer[i + j] == text[j]) j++;
                if (j == text.Length) return i;
            }
            return -1;
        }

        public int IndexOf(TextBuilder text, int start = 0) => IndexOf(text.ToString(), start);

        /// <summary>Finds the first start text and the first end text after it.</summary>
        public bool IndicesOf(TextBuilder startText, TextBuilder endText, out int startIndex, out int endIndex)
        {
            startIndex = IndexOf(startText);
            endIndex = startIndex < 0 ? -1 : IndexOf(endText, startIndex + startText.Length);
            return endIndex >= 0;
        }

        /// <summary>Replaces every occurrence of the old text with the new one.</summary>
        public TextBuilder Replace(TextBuilder oldText, TextBuilder newText)
        {
            if (oldText.Length > 0) buffer.Replace(oldText.ToString(), newText.ToString());
            return this;
        }

        public override string ToString() => buffer.ToString();

        /// <summary>Clears the buffer and gives it back to the pool.</summary>
        public void Dispose()
        {
            if (inPool) return;
            buffer.Clear();
            inPool = true;
            ObjectMemory<TextBuilder>.Give(this);
        }
    }
}

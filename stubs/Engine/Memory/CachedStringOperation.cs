// Stand-in for the Star Dynasties engine: a string function whose results are kept, so that building keys allocates once.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory
{
    public sealed partial class CachedStringOperation
    {
        private readonly Func<string, string> operation;
        private readonly Dictionary<string, string> results = new Dictionary<string, string>();

        public CachedStringOperation(Func<string, string> operation) => this.operation = operation;

        public string Map(string input)
        {
            lock (results)
            {
                if (!results.TryGetValue(input, out var result)) results[input] = result = operation(input);
                return result;
            }
        }
    }
}

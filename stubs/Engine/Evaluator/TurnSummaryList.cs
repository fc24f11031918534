// Stand-in for the Star Dynasties engine: the updates of a turn as the turn summary reads them: counted,
// filtered and sorted, each step giving the same kind of list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telmetra.StarDynasties.Engine.Evaluator
{
    public sealed partial class TurnSummaryList : IEnumerable<VisibleUpdate>
    {
        private readonly IEnumerable<VisibleUpdate> updates;

        internal TurnSummaryList(IEnumerable<VisibleUpdate> updates) => this.updates = updates;

        public int Count => updates.Count();

        public TurnSummaryList Where(Func<VisibleUpdate, bool> predicate) => new TurnSummaryList(updates.Where(predicate));

        public TurnSummaryList OrderByDescending<TKey>(Func<VisibleUpdate, TKey> key) => new TurnSummaryList(updates.OrderByDescending(key));

        /// <summary>A further key after OrderByDescending; on an unsorted list, the first key.</summary>
        public TurnSummaryList ThenBy<TKey>(Func<VisibleUpdate, TKey> key) =>
            new TurnSummaryList(updates is IOrderedEnumerable<VisibleUpdate> ordered ? ordered.ThenBy(key) : updates.OrderBy(key));

        public IEnumerator<VisibleUpdate> GetEnumerator() => updates.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

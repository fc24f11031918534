// Stand-in for the Star Dynasties engine: the developer tools' hold on the game: debug actions and data on
// entities, and the event that tells the front-end the state changed under it.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Diagnostics
{
    public enum DebugVisibility { Standard, Internal }

    public sealed partial class DebugAction
    {
        internal readonly Action Act;

        internal DebugAction(string name, Action act)
        {
            Name = name;
            Act = act;
        }

        public string Name { get; }
    }

    public sealed partial class DebugGetData
    {
        private readonly Func<LazyText> get;

        internal DebugGetData(string name, Func<LazyText> get)
        {
            Name = name;
            this.get = get;
        }

        public string Name { get; }

        public LazyText GetData() => get();
    }

    public sealed partial class GameDebug
    {
        internal readonly HashSet<EntityView> Aware = new HashSet<EntityView>();

        /// <summary>Set once a debug action has been done: the game has been tampered with.</summary>
        public bool IsDebugMode { get; private set; }

        public event Action DebugEventTriggered;

        public void Do(DebugAction action)
        {
            IsDebugMode = true;
            action.Act();
            Triggered();
        }

        public void DoOnCurrentThread(DebugAction action) => Do(action);

        /// <summary>Makes the player know of the entity (kept for the views that show what the player knows).</summary>
        public void EnsureAwarenessOf(EntityView entity)
        {
            if (entity != null && Aware.Add(entity)) Triggered();
        }

        internal void Triggered() => DebugEventTriggered?.Invoke();
    }
}

// Stand-in for Unity (UnityEngine.Events): events with listeners added at run time, and their delegates; a prefab's
// persistent calls (a method of a component, with no arguments) are called first.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract partial class UnityEventBase
    {
        public abstract void RemoveAllListeners();

        internal readonly List<(Object target, string method)> persistent = new();

        protected void InvokePersistent()
        {
            foreach (var (target, method) in persistent.ToArray())
                if (target) target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes)?.Invoke(target, null);
        }
    }

    public partial class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        /// <summary>
        /// Removes only the first equal entry, so a listener added twice still runs once after one
        /// removal; Unity removes every matching runtime call. UnityEvent&lt;T0&gt; behaves the
        /// same way.
        /// </summary>
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke() { InvokePersistent(); foreach (var call in calls.ToArray()) call(); }
    }

    public partial class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (var call in calls.ToArray()) call(arg0); }
    }
}

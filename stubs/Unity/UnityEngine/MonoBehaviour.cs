// Stand-in for Unity (UnityEngine.MonoBehaviour): a script component with its messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, run by Lifecycle and Player), coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, liveEnabled, started;
        internal long enabledAt;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Player.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) => Player.coroutines.ForEach(c => { if (c.owner == this && c.Runs(routine)) c.done = true; });
        public void StopAllCoroutines() => Player.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });

        /// <summary>Calls the method named so after the delay (in game time), unless this is destroyed by then.</summary>
        public void Invoke(string methodName, float time) => Player.After(time, () => { if (this) Lifecycle.Send(this, methodName); });

        internal override void OnRemoved()
        {
            if (liveEnabled) { liveEnabled = false; Lifecycle.Send(this, "OnDisable"); }
            StopAllCoroutines();
            if (awoken) Lifecycle.Send(this, "OnDestroy");
        }
    }

    /// <summary>A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly System.Collections.Generic.Stack<IEnumerator> stack = new();
        internal bool done;
        float resumeAt;
        int resumeFrame;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Runs(IEnumerator routine) => stack.Contains(routine);
        internal bool Ready => !done && Time.frameCount >= resumeFrame && Time.time >= resumeAt - 1e-4f && (waitFor == null || waitFor.done);

        internal void Step()
        {
            waitFor = null;
            resumeFrame = Time.frameCount + 1;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                try
                {
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
                    // Real-time waits count game time in this stub, the same clock WaitForSeconds
                    // uses. Unity measures them in unscaled real time.
                    case WaitForSecondsRealtime w: resumeAt = Time.time + w.seconds; return;
                    case Coroutine c: waitFor = c; return;
                    default: return;
                }
            }
            done = true;
        }
    }

    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed partial class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }
}

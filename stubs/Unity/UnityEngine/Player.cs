// Stand-in for Unity's player loop: runs frames with a fixed Time.deltaTime (Start, Update, coroutines,
// Invoke timers, LateUpdate, end-of-frame Destroy) and reads typed commands (see Run). As in Unity, the
// behaviours of a pass run in the order they were (last) enabled; one enabled during a pass joins the next one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Player
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>The behaviours in the order they were enabled, each with the count of that enabling (an entry
        /// whose behaviour was enabled again since is left behind).</summary>
        static readonly List<(MonoBehaviour mb, long at)> live = new();
        /// <summary>Counts enablings; a behaviour keeps the count of its last one.</summary>
        static long enablings;
        internal static readonly List<MonoBehaviour> pendingStart = new();
        internal static readonly List<Coroutine> coroutines = new();
        static readonly List<(float at, Action action)> timers = new();
        static readonly List<Object> toDestroy = new();

        internal static void After(float seconds, Action action) => timers.Add((Time.time + seconds, action));
        internal static void QueueDestroy(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in batch)
                    if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Lifecycle.Send(mb, "Start"); }
            }
        }

        /// <summary>A behaviour was enabled: it goes last in the order of the passes.</summary>
        internal static void Enabled(MonoBehaviour mb)
        {
            mb.enabledAt = ++enablings;
            live.Add((mb, mb.enabledAt));
        }

        static void SendAll(string message)
        {
            live.RemoveAll(e => e.mb.destroyed || e.at != e.mb.enabledAt);
            foreach (var (mb, at) in live.ToArray())
                if (mb.started && mb.enabledAt == at && Lifecycle.Handles(mb, message) && mb.isActiveAndEnabled) Lifecycle.Send(mb, message);
        }

        /// <summary>Runs one frame; input (pointer events) is handled after Start, before Update.</summary>
        public static void RunFrame() => RunFrame(null);

        static void RunFrame(Action input)
        {
            Time.BeginFrame();
            RunStarts();
            input?.Invoke();
            RecheckHover();
            SendAll("FixedUpdate");
            SendAll("Update");
            RunStarts();
            coroutines.RemoveAll(c => c.done || !c.owner || !c.owner.gameObject.activeInHierarchy);
            foreach (var c in coroutines.ToArray()) if (c.Ready) c.Step();
            foreach (var t in timers.Where(t => t.at <= Time.time).ToArray()) { timers.Remove(t); t.action(); }
            SendAll("LateUpdate");
            GUI.shown.Clear();
            GUI.depth = 0;
            SendAll("OnGUI");
            GUI.pendingClick = null;
            EndFrame();
            Input.EndFrame();
        }

        static void EndFrame()
        {
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in batch) Object.DestroyImmediate(o);
            }
        }
    }
}

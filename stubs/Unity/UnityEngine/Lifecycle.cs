// Stand-in for Unity's messaging: calls a script's message methods (Awake, OnEnable, ...) by name, as Unity
// does, and follows activation and enabling; an exception in a message is logged and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        static MethodInfo Find(Type type, string message)
        {
            if (methods.TryGetValue((type, message), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, message)] = m;
        }

        internal static bool Handles(Component c, string message) => Find(c.GetType(), message) != null;

        internal static void Send(Component c, string message)
        {
            var m = Find(c.GetType(), message);
            if (m == null) return;
            // A message that returns an IEnumerator, such as an IEnumerator Start, is only invoked
            // here, so its body never runs. Unity runs such a Start as a coroutine.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Send(GameObject go, string message)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Send(c, message);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.liveEnabled || mb.destroyed) return;
            mb.liveEnabled = true;
            Player.Enabled(mb);
            Send(mb, "OnEnable");
            if (!mb.started) Player.pendingStart.Add(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.liveEnabled) return;
            mb.liveEnabled = false;
            Send(mb, "OnDisable");
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>A component was added to an active object.</summary>
        internal static void Added(Component c)
        {
            c.OnAttached();
            if (c is not MonoBehaviour mb) return;
            Wake(mb);
            if (mb.isActiveAndEnabled) Enable(mb);
        }

        /// <summary>The object and its active children became active (Awake, OnEnable) or inactive (OnDisable).</summary>
        internal static void ActivationChanged(GameObject go, bool active)
        {
            var objects = new List<GameObject>();
            void Collect(GameObject g)
            {
                objects.Add(g);
                foreach (var child in g.transform.children) if (child.gameObject.activeSelf) Collect(child.gameObject);
            }
            Collect(go);
            foreach (var g in objects)
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed || g.activeInHierarchy != active) continue;
                    if (active) c.OnAttached();
                    if (c is not MonoBehaviour mb) continue;
                    if (active)
                    {
                        Wake(mb);
                        if (mb.isActiveAndEnabled) Enable(mb);
                    }
                    else
                    {
                        Disable(mb);
                        mb.StopAllCoroutines();
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b is not MonoBehaviour mb) return;
            if (enabled) Enable(mb); else Disable(mb);
        }
    }
}

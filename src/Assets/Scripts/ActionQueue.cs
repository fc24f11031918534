using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs work on the front-end's thread: actions added from any thread (the engine raises its events on its own)
/// are run in order in the next Update. What another thread adds is taken in at the end of a frame, so it never
/// runs in the frame it arrived in, before that frame's own work (objects it destroys, say) is done.
/// </summary>
internal class ActionQueue : MonoBehaviour
{
    private readonly ConcurrentQueue<Action> Actions = new ConcurrentQueue<Action>();
    private readonly ConcurrentQueue<Action> FromOtherThreads = new ConcurrentQueue<Action>();
    private readonly Thread FrontEndThread = Thread.CurrentThread;

    public void Add(Action action)
    {
        (Thread.CurrentThread == FrontEndThread ? Actions : FromOtherThreads).Enqueue(action);
    }

    private void Update()
    {
        // Only what was queued before this frame; actions queued meanwhile wait for the next one.
        for (int count = Actions.Count; count > 0 && Actions.TryDequeue(out Action action); count--)
        {
            action();
        }
    }

    private void LateUpdate()
    {
        while (FromOtherThreads.TryDequeue(out Action action))
        {
            Actions.Enqueue(action);
        }
    }
}

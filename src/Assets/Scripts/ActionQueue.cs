using System;
using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// Runs work on the front-end's thread: actions added from any thread (the engine raises its events on its own)
/// are run in order in the next Update.
/// </summary>
internal class ActionQueue : MonoBehaviour
{
    private readonly ConcurrentQueue<Action> Actions = new ConcurrentQueue<Action>();

    public void Add(Action action)
    {
        Actions.Enqueue(action);
    }

    private void Update()
    {
        // Only what was queued before this frame; actions queued meanwhile wait for the next one.
        for (int count = Actions.Count; count > 0 && Actions.TryDequeue(out Action action); count--)
        {
            action();
        }
    }
}

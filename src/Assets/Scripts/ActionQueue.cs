using System;
using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// Runs work on the front-end's thread: actions added from any thread (the engine raises its events on its own)
/// are run in order, one each Update (so that what one creates has started before the next runs).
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
        if (Actions.TryDequeue(out Action action))
        {
            action();
        }
    }
}

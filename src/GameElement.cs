using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the game's own behaviours (world elements, UI elements). tr is the element's
/// transform, looked up once. Invoke and CancelInvoke take the method itself rather than its
/// name: a call runs after the delay (game time) unless cancelled first.
/// </summary>
public class GameElement : MonoBehaviour
{
    private Transform cachedTransform;

    private Dictionary<Action, List<PendingInvoke>> pendingInvokes;

    public Transform tr
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }

    public void Invoke(Action action, float delay)
    {
        if (pendingInvokes == null)
        {
            pendingInvokes = new Dictionary<Action, List<PendingInvoke>>();
        }
        List<PendingInvoke> pending;
        if (!pendingInvokes.TryGetValue(action, out pending))
        {
            pending = new List<PendingInvoke>();
            pendingInvokes[action] = pending;
        }
        PendingInvoke invoke = new PendingInvoke();
        pending.Add(invoke);
        invoke.routine = StartCoroutine(InvokeCO(action, delay, pending, invoke));
    }

    /// <summary>
    /// Cancels every pending call of the action.
    /// </summary>
    public void CancelInvoke(Action action)
    {
        List<PendingInvoke> pending;
        if (pendingInvokes == null || !pendingInvokes.TryGetValue(action, out pending))
        {
            return;
        }
        for (int i = 0; i < pending.Count; i++)
        {
            if (pending[i].routine != null)
            {
                StopCoroutine(pending[i].routine);
            }
        }
        pendingInvokes.Remove(action);
    }

    private IEnumerator InvokeCO(Action action, float delay, List<PendingInvoke> pending, PendingInvoke invoke)
    {
        yield return new WaitForSeconds(delay);
        pending.Remove(invoke);
        action();
    }

    private class PendingInvoke
    {
        public Coroutine routine;
    }
}

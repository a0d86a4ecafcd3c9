using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Calls its action once, seconds (game time) after Start. Starting it again restarts the wait;
/// Stop cancels the pending call. The waits run on one hidden runner object.
/// </summary>
public class DelayedAction
{
    public Action action;
    public float seconds;

    private Coroutine pending;

    public void Start()
    {
        Stop();
        pending = Runner.Instance.StartCoroutine(WaitAndCall());
    }

    public void Stop()
    {
        if (pending != null)
        {
            if (Runner.Exists)
            {
                Runner.Instance.StopCoroutine(pending);
            }
            pending = null;
        }
    }

    private IEnumerator WaitAndCall()
    {
        yield return new WaitForSeconds(seconds);
        pending = null;
        action?.Invoke();
    }

    /// <summary>
    /// Hosts the waits of every DelayedAction; kept across scene loads.
    /// </summary>
    private class Runner : MonoBehaviour
    {
        private static Runner instance;

        public static bool Exists
        {
            get { return instance != null; }
        }

        public static Runner Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("DelayedActionRunner");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Runner>();
                }
                return instance;
            }
        }
    }
}

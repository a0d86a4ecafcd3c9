using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spot that carries effects (a tree that burns): the effects added stay on it until cleared.
/// </summary>
public class SpecialFXTarget : MonoBehaviour
{
    [Tooltip("Seconds a stopped effect lingers before it is removed, when not cleared at once")]
    public float fadeDuration = 1f;

    private readonly List<GameObject> fxs = new List<GameObject>();

    public void AddFX(GameObject fx)
    {
        if (fx == null)
        {
            return;
        }
        fx.transform.SetParent(transform, false);
        fx.transform.localPosition = Vector3.zero;
        fxs.Add(fx);
        SpecialFX special = fx.GetComponent<SpecialFX>();
        if (special != null)
        {
            special.Play();
        }
    }

    /// <summary>
    /// Every effect stops; instant removes them at once, else after they fade.
    /// </summary>
    public void ClearFXs(bool instant)
    {
        for (int i = 0; i < fxs.Count; i++)
        {
            GameObject fx = fxs[i];
            if (fx == null)
            {
                continue;
            }
            SpecialFX special = fx.GetComponent<SpecialFX>();
            if (special != null)
            {
                special.Stop();
            }
            if (instant)
            {
                Destroy(fx);
            }
            else
            {
                Destroy(fx, fadeDuration);
            }
        }
        fxs.Clear();
    }
}

using UnityEngine;

/// <summary>
/// Makes the special effects of the world: from a prefab, or from a Resources path for a while.
/// Effects whose art is missing are blank objects carrying their effect component (the smoke
/// and the burning tree get such templates when none is set), so the callers always get one.
/// </summary>
public class SpecialFXHandler : MonoBehaviour
{
    public GameObject smokeEffectFX;

    public GameObject burningTreeFX;

    private void Awake()
    {
        if (smokeEffectFX == null)
        {
            smokeEffectFX = CreateTemplate<FXSmoke>("FXSmoke");
        }
        if (burningTreeFX == null)
        {
            burningTreeFX = CreateTemplate<SpecialFX>("FXBurningTree");
        }
    }

    private GameObject CreateTemplate<T>(string templateName) where T : SpecialFX
    {
        GameObject go = new GameObject(templateName);
        go.transform.SetParent(transform, false);
        go.AddComponent<T>();
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A new effect in the world, active.
    /// </summary>
    public GameObject SpawnFX(GameObject prefab)
    {
        Transform parent = Game.I != null && Game.I.WorldTransform != null ? Game.I.WorldTransform : transform;
        GameObject go;
        if (prefab != null)
        {
            go = Instantiate(prefab, parent);
            go.name = prefab.name;
        }
        else
        {
            go = new GameObject("FX");
            go.transform.SetParent(parent, false);
        }
        if (go.GetComponent<SpecialFX>() == null)
        {
            go.AddComponent<SpecialFX>();
        }
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The effect at the Resources path plays for duration seconds, then goes.
    /// </summary>
    public SpecialFX LoadAndSpawnFX(string path, float duration)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject go = SpawnFX(prefab);
        if (prefab == null)
        {
            go.name = path;
        }
        SpecialFX fx = go.GetComponent<SpecialFX>();
        fx.Play();
        if (duration > 0f)
        {
            Destroy(go, duration);
        }
        return fx;
    }

    /// <summary>
    /// Stops an effect and removes it.
    /// </summary>
    public static void CleanDestroyFX(GameObject fx)
    {
        if (fx == null)
        {
            return;
        }
        foreach (var special in fx.GetComponentsInChildren<SpecialFX>(true))
        {
            special.Stop();
        }
        Destroy(fx);
    }
}

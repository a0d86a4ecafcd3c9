using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ObjectPool per prefab, each on its own child object, made on first request.
/// </summary>
public class ObjectPoolsHandler : MonoSingleton<ObjectPoolsHandler>
{
    private readonly Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();

    /// <summary>
    /// The pool of the prefab. A new pool is made for the given phase, so it fills right away
    /// with capacityStep instances.
    /// </summary>
    public ObjectPool GetOrGeneratePool(GameObject prefab, int capacityStep, PoolGenerationPhase phase)
    {
        ObjectPool pool;
        if (pools.TryGetValue(prefab, out pool) && pool != null)
        {
            return pool;
        }
        GameObject go = new GameObject("Pool_" + prefab.name);
        go.transform.SetParent(transform, false);
        pool = go.AddComponent<ObjectPool>();
        pool.prefab = prefab;
        pool.GenerationPhase = phase;
        pool.Initialise(capacityStep, phase);
        pools[prefab] = pool;
        return pool;
    }

    /// <summary>
    /// Throws away the queued instances of the prefab's pool and makes initialCapacity new ones,
    /// if the pool belongs to that phase.
    /// </summary>
    public void RegeneratePool(GameObject prefab, int initialCapacity, PoolGenerationPhase phase)
    {
        GetOrGeneratePool(prefab, initialCapacity, phase).Regenerate(initialCapacity, phase);
    }
}

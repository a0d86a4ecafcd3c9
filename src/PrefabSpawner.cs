/*
 * Places an instance of prefabGO under this object. Spawn clones the prefab on every call.
 * SpawnAndGet returns an existing child component of the requested type if there is one, otherwise
 * the object it spawned before, otherwise a new object taken from the pool ObjectPoolsHandler
 * keeps for prefabGO. Both remove this object's Image component first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrefabSpawner : MonoBehaviour
{
    public GameObject prefabGO;
    public GameObject spawnedGo;

    [ContextMenu("Regenerate Pool")]
    void RegeneratePool()
    {
        ObjectPoolsHandler.I.RegeneratePool(prefabGO, 10, PoolGenerationPhase.Editor);
        pool = ObjectPoolsHandler.I.GetOrGeneratePool(prefabGO, 10, PoolGenerationPhase.Editor);
    }

    [SerializeField]
    private ObjectPool pool;

    public bool pooled;

    public GameObject Spawn()
    {
        // Object.Destroy takes effect after the current update, not at once.
        UnityEngine.Object.Destroy(base.GetComponent<Image>());
        return prefabGO.Clone(transform);
    }

    public T SpawnAndGet<T>() where T:Component
    {
        UnityEngine.Object.Destroy(base.GetComponent<Image>());

        // A child that already holds T wins and becomes spawnedGo, so a hand-placed instance is
        // reused.
        T existing = GetComponentInChildren<T>();
        if (existing != null)
        {
            spawnedGo = existing.gameObject;
            return existing;
        }
        
        if (spawnedGo == null)
        {
            if (pool == null)
            {
                pool = ObjectPoolsHandler.I.GetOrGeneratePool(prefabGO, 10, PoolGenerationPhase.Editor);
            }
            GameObject spawned = pool.Take().gameObject;
            TransformUtils.AssignParent(spawned.transform, base.transform);
            spawned.SetActiveFast(true);
            spawnedGo = spawned;
        }
        
        return spawnedGo.GetComponent<T>();
    }
}

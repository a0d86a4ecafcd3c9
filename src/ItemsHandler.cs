using UnityEngine;

/// <summary>
/// Keeps the pools of the items spawned in the world. Resources is the pool of the resource items
/// (taken out by animations that show resources and freed when they end).
/// </summary>
public class ItemsHandler : MonoBehaviour
{
    public GameObject resourceItemPrefab;
    public int resourcesCapacityStep = 5;

    private ObjectPool resources;

    public ObjectPool Resources
    {
        get
        {
            if (resources == null)
            {
                resources = MakePool("ResourcesPool", ResourceItemPrefab(), resourcesCapacityStep);
            }
            return resources;
        }
    }

    /// <summary>
    /// The resource item template: the one set, else a plain inactive item with a sprite.
    /// </summary>
    private GameObject ResourceItemPrefab()
    {
        if (resourceItemPrefab == null)
        {
            resourceItemPrefab = new GameObject("ResourceItem");
            resourceItemPrefab.transform.SetParent(transform, false);
            resourceItemPrefab.AddComponent<SpriteRenderer>();
            resourceItemPrefab.SetActive(false);
        }
        return resourceItemPrefab;
    }

    private ObjectPool MakePool(string poolName, GameObject prefab, int capacityStep)
    {
        GameObject go = new GameObject(poolName);
        go.transform.SetParent(transform, false);
        ObjectPool pool = go.AddComponent<ObjectPool>();
        pool.prefab = prefab;
        pool.GenerationPhase = PoolGenerationPhase.Game;
        pool.Initialise(capacityStep, PoolGenerationPhase.Game);
        return pool;
    }
}

/*
 * Replaces this object with an instance of PrefabGO in the same parent, sibling slot and local
 * transform, then deactivates itself. Spawn runs at Start when SpawnAtStart is set. Later calls
 * return the cached instance, and it returns null without spawning when SpawnOnlyInRealGame and
 * fastWorkMode are both on.
 */
using UnityEngine;

public class PrefabStub : MonoBehaviour
{
    public GameObject PrefabGO;
    public bool SpawnAtStart;
    public bool SpawnOnlyInRealGame;

    private GameObject spawnedGO;
    public void Start()
    {
        if (SpawnAtStart)
        {
            Spawn();
        }
    }

    public GameObject Spawn()
    {
        if (SpawnOnlyInRealGame && TConfig.I.fastWorkMode)
        {
            return null;
        }
        if (spawnedGO != null)
        {
            return spawnedGO;
        }
        Transform transform = this.transform;
        // Instantiate keeps the world pose here, but the local values copied below overwrite it.
        var newGo = Instantiate(this.PrefabGO, transform.parent, true);
        newGo.transform.SetSiblingIndex(transform.GetSiblingIndex());
        newGo.transform.localEulerAngles = transform.localEulerAngles;
        newGo.transform.localPosition = transform.localPosition;
        newGo.transform.localScale = transform.localScale;
        this.gameObject.SetActiveFast(false);
        spawnedGO = newGo;
        return newGo;
    }
}

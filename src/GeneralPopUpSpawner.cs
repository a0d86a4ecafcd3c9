/*
 * Spawns delta popups from an object pool and places them under the floating UI pivot, already
 * active for the caller to configure.
 */
using UnityEngine;

public class GeneralPopUpSpawner : MonoBehaviour, IClearable
{
    public GameObject deltaPopupPrefab;

    #region INIT
    public void Clear()
    {
    }
    #endregion INIT

    public DeltaPopUp SpawnDeltaPopUp()
    {
        return SpawnOne(deltaPopupPrefab).GetComponent<DeltaPopUp>();
    }

    GameObject SpawnOne(GameObject prefabGO)
    {
        // The pool for the prefab is created on first request and reused; each spawn takes one
        // pooled instance.
        var inst = ObjectPoolsHandler.I.GetOrGeneratePool(prefabGO, 10, PoolGenerationPhase.Game).Take().gameObject;

        var root = Game.I.floatingManager.FloatingUIPivotTr;

        TransformUtils.AssignParent(inst.transform, root);

        inst.SetActiveFast(true);

        return inst;
    }
}

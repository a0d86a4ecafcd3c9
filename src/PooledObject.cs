/*
 * Lets an instance return itself to the pool that created or last handed it out.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour {
    private ObjectPool pool;

    public void AssignPool(ObjectPool pool) {
        this.pool = pool;
    }

    public void Free(bool ignoreParent = false) {
        pool.Free(this, ignoreParent);
    }
}

/*
 * Keeps a queue of inactive instances of one prefab for reuse instead of repeated creation and
 * destruction. Initialise builds the queue and pre-fills it only when the given phase equals
 * GenerationPhase. Take dequeues an instance, growing the pool by capacityStep when empty, and
 * Free deactivates one and queues it again. UsedNumber is recomputed after each Take or Free as
 * totCapacity minus queued instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour, ISerializationCallbackReceiver {
    public static bool VERBOSE = false;
    private static readonly Vector3 outOfRangePosition = Vector3.zero;
    
    public GameObject prefab;
    public int capacityStep = 5;
    public PoolGenerationPhase GenerationPhase;
    /// <summary>
    /// Counts every instance created by IncreasePool or IncreasePoolCO since the last Regenerate,
    /// whether queued or taken.
    /// </summary>
    private int totCapacity;
    public int UsedNumber;

    [SerializeField]
    private PooledObject[] currentPool_serialized = null;
    /// <summary>
    /// Holds only free instances and must exist before Take or Free, so Initialise or
    /// deserialization has to run first.
    /// </summary>
    private Queue<PooledObject> currentPool = null;

    /// <summary>
    /// Appended to the prefab name to give each created instance a distinct name; Regenerate does
    /// not reset it.
    /// </summary>
    private int seqNumber;
    
    public void Initialise(int capacityStep, PoolGenerationPhase phase) {
        this.capacityStep = capacityStep;

        if (prefab == null) {
            throw new Exception("No prefab set in the ObjectPool");
        }

        currentPool = new Queue<PooledObject>(capacityStep);

        // The queue is already built here, so with a mismatched phase Take still works and fills
        // the pool on first use.
        if (phase != GenerationPhase) return;
        
        if (VERBOSE) {
            Debug.Log($"[POOL] Generating pool for {prefab.name} with capacity step {capacityStep}");
        }
        IncreasePool(capacityStep);
    }

    public void IncreasePool(int number) {
        totCapacity += number;
        for (int i = 0; i < number; i++) {
            var go = Instantiate(prefab);
            go.name = prefab.name + seqNumber++;
            var pooled = go.AddComponent<PooledObject>();
            pooled.AssignPool(this);
            Free(pooled);
        }
    }

    public IEnumerator IncreasePoolCO(int number) {
        totCapacity += number;

        if (VERBOSE) {
            Debug.Log($"[POOL] Increasing {prefab.name} to {totCapacity}");
        }

        for (int i = 0; i < number; i++) {
            // Instances start parented to the pool, so Free skips reparenting; creation pauses to
            // the next frame whenever the map controller's frame check passes.
            var go = Instantiate(prefab, transform);
            go.name = prefab.name + seqNumber++;
            var pooled = go.AddComponent<PooledObject>();
            pooled.AssignPool(this);
            Free(pooled, true);
            if (VERBOSE) {
                Debug.Log($"[POOL] Generated {seqNumber}");
            }
            if (Game.I.mapController.CheckFrameElapsed(1.0f)) {
                yield return null;
            }
        }
    }
    
    public PooledObject Take() {
        // Example: capacityStep 5 and all 5 instances taken, so totCapacity becomes 10, one is
        // dequeued, 4 stay queued and UsedNumber is 6.
        if (currentPool.Count == 0) IncreasePool(capacityStep);

        var pooled = currentPool.Dequeue();
        pooled.AssignPool(this);

        UsedNumber = totCapacity - currentPool.Count;
        return pooled;
    }

    /// <returns>true if the object has been enqueued back in the pool</returns>
    public bool Free(PooledObject pooled, bool ignoreParent = false) {
        // An instance already in the queue is left alone and false is returned, so it is never
        // queued twice.
        if (currentPool.Contains(pooled)) return false;
        if (!ignoreParent) {
            pooled.transform.SetParent(transform);
        }
        pooled.SetActive(false);
        pooled.transform.position = outOfRangePosition;
        currentPool.Enqueue(pooled);

        UsedNumber = totCapacity - currentPool.Count;
        return true;
    }

    public void Regenerate(int initialCapacity, PoolGenerationPhase phase) {
        if (phase != GenerationPhase) return;
        
        Clear();
        totCapacity = 0;
        currentPool_serialized = new PooledObject[0];
        IncreasePool(initialCapacity);   
    }

    public void Clear() {
        foreach (var pooledObject in currentPool) {
            if (pooledObject != null)
                DestroyImmediate(pooledObject.gameObject);
        }

        currentPool.Clear();
    }
    
    // Made because Unity doesn't serialize Queue<T>
    public void OnBeforeSerialize() {
        if (currentPool == null) return;
        
        // Copies the queue in dequeue order so OnAfterDeserialize can rebuild it in the same
        // order.
        currentPool_serialized = currentPool.ToArray();
    }

    // Made because Unity doesn't serialize Queue<T>
    public void OnAfterDeserialize() {
        if (currentPool_serialized == null) return;
        
        currentPool = new Queue<PooledObject>();
        foreach (var pooledObject in currentPool_serialized) {
            currentPool.Enqueue(pooledObject);
        }
        currentPool_serialized = null;
    }
}

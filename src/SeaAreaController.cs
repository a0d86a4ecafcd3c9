/*
 * Scrolls this element along y and spawns pooled props at the screen edge the scrolling reveals.
 * Awake creates one ObjectPool per WeightedGO, and StartMoving runs a move coroutine and a spawn
 * coroutine together. StopMoving ends movement and hands over to a brake coroutine, which stops
 * spawning at once, eases out over about a second and then stops all coroutines. Props are tracked
 * in spawnedObjects until they pass the opposite edge or DespawnEveything frees them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityToolbag;
using Random = UnityEngine.Random;

public class SeaAreaController : GameVisualElement {
    public float seaMoveSpeed = 1.0f;
    public float minSpawnPeriod = 0.2f;
    public float maxSpawnPeriod = 0.5f;
    public float repeatPeriod = 1.0f;
    public float topThreshold = 1.0f;
    public float bottomThreshold = 3.0f;
    public AnimationCurve inCurve;
    public AnimationCurve repeatCurve;
    public AnimationCurve outCurve;
    private Coroutine moveCo, spawnCO;

    private List<ObjectPool> spawnPools = new List<ObjectPool>();
    private ObjectPool[] spawnPoolsArray;
    [Reorderable] public List<WeightedGO> weightedGOs = new List<WeightedGO>();
    private float[] spawnPoolsWeights;
    private List<PooledObject> spawnedObjects = new List<PooledObject>();

    void Awake() {
        foreach (var weightedGo in weightedGOs) {
            var pool = gameObject.AddComponent<ObjectPool>();
            pool.prefab = weightedGo.go;
            // Pools are added in weightedGOs order, which keeps pool index i matched to weight i
            // in SeaSpawnCO.
            pool.Initialise(10, PoolGenerationPhase.Game);
            spawnPools.Add(pool);
        }
    }

    public void StartMoving(int direction) {
        // Cancels any running brake, move or spawn coroutine so a restart never leaves two of them
        // moving the area.
        StopAllCoroutines();
        moveCo = StartCoroutine(SeaMoveCO(direction));
        spawnCO = StartCoroutine(SeaSpawnCO(direction));
    }

    public void StopMoving(int direction) {
        if (moveCo != null) {
            StopCoroutine(moveCo);
            moveCo = null;
        }
        StartCoroutine(SeaBrakeCO(direction));
    }

    private IEnumerator SeaMoveCO(int direction) {
        float t = 0f;
        while (true) {
            t += Time.deltaTime;

            float scale = 0f;
            if (t < 1.0f) {
                scale = inCurve.Evaluate(t);
            } else {
                // After the first second the repeat curve loops: with repeatPeriod 1 and t 2.3 it
                // is evaluated at 0.3.
                scale = repeatCurve.Evaluate(t % repeatPeriod);
            }

            // Moves direction times seaMoveSpeed times the curve scale per second; the sum is kept
            // in smoothLocalPos before being applied.
            pixelTransform.SetLocalPos(pixelTransform.smoothLocalPos +=
                                       Vector3.up * (direction * seaMoveSpeed * scale * Time.deltaTime));
            yield return null;
        }
    }

    private IEnumerator SeaBrakeCO(int direction) {
        if (spawnCO != null) {
            StopCoroutine(spawnCO);
        }
        float t = 0f;
        while (t < 1.0f) {
            t += Time.deltaTime;

            float scale = 0f;
            // On the frame t reaches 1 the scale stays 0, so the last step adds no movement.
            if (t < 1.0f) {
                scale = outCurve.Evaluate(t);
            }

            pixelTransform.SetLocalPos(pixelTransform.smoothLocalPos +=
                                       Vector3.up * (direction * seaMoveSpeed * scale * Time.deltaTime));
            yield return null;
        }

        // Ends every coroutine on this component, this one included.
        StopAllCoroutines();
    }

    private IEnumerator SeaSpawnCO(int direction) {
        // Pools and weights are snapshotted on each start, and the same index in both arrays
        // refers to one WeightedGO.
        spawnPoolsArray = spawnPools.ToArray();
        spawnPoolsWeights = weightedGOs.ConvertAll(w => w.weight).ToArray();
        while (true) {
            var toSpawn = spawnPoolsArray.WeightedSelect(spawnPoolsWeights, false).Take();

            var cam = Game.I.MainCamera;
            // Corners are taken relative to the camera position, so spawn points follow the
            // camera.
            Vector3 screenPositionorigin = cam.ScreenToWorldPoint(new Vector3(0, 0)) - cam.transform.position;
            Vector3 screenPositionWidth = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0)) - cam.transform.position;
            Vector3 screenPositionHeight = cam.ScreenToWorldPoint(new Vector3(0, Screen.height)) - cam.transform.position;
            Vector3 centeredPositionSpawn = cam.ScreenToWorldPoint(new Vector3(0,0)) - cam.transform.position;

            toSpawn.transform.position = Game.I.cameraShaker.transform.position;
            spawnedObjects.Add(toSpawn);
            
            Vector3 spawnTop = screenPositionHeight + Vector3.up * (topThreshold);
            Vector3 spawnBot = centeredPositionSpawn + Vector3.up * -(bottomThreshold);


            if (direction == -1) {
                // Direction -1 spawns above the top edge plus topThreshold; direction 1 spawns
                // below the bottom edge minus bottomThreshold.
                toSpawn.transform.position += spawnTop;
            } else {
                toSpawn.transform.position += spawnBot;
            }

            toSpawn.transform.SetX(CRandom.I.Float(screenPositionorigin.x, screenPositionWidth.x));
            toSpawn.transform.SetZ(0);

            var move = toSpawn.GetComponent<Move>();
            if (move != null) {
                move.Initialise(true);
            }

            toSpawn.SetActive(true);

            yield return new WaitForSeconds(CRandom.I.Float(minSpawnPeriod, maxSpawnPeriod));

            // The newest prop is skipped so it is not freed on the frame it appears; freed props
            // are removed from spawnedObjects.
            for (int i = spawnedObjects.Count - 2; i >= 0; i--) {
                var prop = spawnedObjects[i];
                // Props are freed at the opposite edge from the one they entered, measured from
                // the camera's current y.
                if (direction == -1 && prop.transform.position.y < cam.transform.position.y + spawnBot.y) {
                    prop.Free();
                    spawnedObjects.RemoveAt(i);
                } else if (direction == 1 && prop.transform.position.y > cam.transform.position.y + spawnTop.y) {
                    prop.Free();
                    spawnedObjects.RemoveAt(i);
                }
            }
        }
    }

    public void DespawnEveything() {
        // Only props still in the list are freed; the spawn coroutine keeps running.
        for (int i = 0; i < spawnedObjects.Count; i++) {
            spawnedObjects[i].Free();
        }
        spawnedObjects.Clear();
    }
    
}

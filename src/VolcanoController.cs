/*
 * Shows the volcano's visual stages by toggling four effect objects, which are all off after
 * Awake. SetState turns all four off, then enables the set for the state: smoke for SMOKING, smoke
 * and ashes for ASHES, lava for LAVAFLOW, and lava and eruption for EXPLOSION.
 */
using UnityEngine;

public class VolcanoController : MonoBehaviour
{
    public enum State
    {
        RESTING,
        SMOKING,
        LAVAFLOW,
        EXPLOSION,
        ASHES
    }

    public GameObject smokeGo;
    public GameObject lavaGo;
    public GameObject eruptionGo;
    public GameObject ashesSproutGo;

    public Transform popPivotTransform;

    void Awake()
    {
        smokeGo.SetActive(false);
        lavaGo.SetActive(false);
        eruptionGo.SetActive(false);
        ashesSproutGo.SetActive(false);
    }

    public void Shake()
    {
        GetComponent<Shaker>().StartShaking();
    }

    public void SetState(State state)
    {
        smokeGo.SetActive(false);
        lavaGo.SetActive(false);
        eruptionGo.SetActive(false);
        ashesSproutGo.SetActive(false);

        switch (state)
        {
            case State.RESTING:
                // Shaking is started separately by Shake and stopped only by moving to RESTING;
                // other states leave it as is.
                GetComponent<Shaker>().StopShaking();
                break;
            case State.SMOKING:
                smokeGo.SetActive(true);
                break;
            case State.ASHES:
                smokeGo.SetActive(true);
                ashesSproutGo.SetActive(true);
                break;
            case State.LAVAFLOW:
                lavaGo.SetActive(true);
                break;
            case State.EXPLOSION:
                lavaGo.SetActive(true);
                eruptionGo.SetActive(true);
                break;
        }
    }
}

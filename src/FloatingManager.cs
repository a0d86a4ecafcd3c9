using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resources floating between the village and the pool: a float lasts floatDuration and, when it arrives, the pool takes or gives the resources (the transaction of
/// the action that sent them). floatController tells when all have arrived.
/// </summary>
public class FloatingManager : MonoBehaviour
{
    /// <summary>
    /// The floats on their way.
    /// </summary>
    public class FloatController
    {
        public int InFlight { get; private set; }

        public void Begin()
        {
            InFlight++;
        }

        public void End()
        {
            if (InFlight > 0)
            {
                InFlight--;
            }
        }

        public IEnumerator WaitForAllPopUpsToArriveCO()
        {
            while (InFlight > 0)
            {
                yield return null;
            }
        }
    }

    public float floatDuration = 0.3f;

    public FloatController floatController = new FloatController();

    private Transform floatingUIPivotTr;

    /// <summary>
    /// The parent of the floating pop-ups.
    /// </summary>
    public Transform FloatingUIPivotTr
    {
        get
        {
            if (floatingUIPivotTr == null)
            {
                floatingUIPivotTr = new GameObject("FloatingUIPivot").transform;
                floatingUIPivotTr.SetParent(transform, false);
            }
            return floatingUIPivotTr;
        }
        set { floatingUIPivotTr = value; }
    }

    /// <summary>
    /// Floats from the village at the same time are on their way.
    /// </summary>
    public bool IsSendingParallels
    {
        get { return floatController.InFlight > 0; }
    }

    private static bool IsPoolResource(Resource res)
    {
        return res != null && res.type != null && !res.IsCreature() && !res.type.IsInformational;
    }

    /// <summary>
    /// The resource floats from the village into the pool, which takes it when it arrives.
    /// </summary>
    public void SendResourceToPool(Transform from, Resource res)
    {
        if (!IsPoolResource(res))
        {
            return;
        }
        ResourceType type = res.type;
        int amount = res.current;
        Float(() => Game.I.resourcesHandler.Add(type, amount));
    }

    /// <summary>
    /// The resources float from the pool to the village (a building's cost): the pool gives them.
    /// </summary>
    public void GetResourcesFromPool(Transform to, List<Resource> resources)
    {
        if (resources == null)
        {
            return;
        }
        foreach (var res in resources)
        {
            if (!IsPoolResource(res))
            {
                continue;
            }
            ResourceType type = res.type;
            int amount = res.max;
            Float(() => Game.I.resourcesHandler.Remove(type, amount));
        }
    }

    /// <summary>
    /// What is over the cap floats away and is lost.
    /// </summary>
    public void DissipateResourceToTheVoid(ResourceType type, int amount)
    {
        if (type == null || amount <= 0)
        {
            return;
        }
        Float(() => Game.I.resourcesHandler.Remove(type, amount));
    }

    private void Float(System.Action onArrival)
    {
        if (!isActiveAndEnabled || floatDuration <= 0)
        {
            onArrival();
            return;
        }
        floatController.Begin();
        StartCoroutine(FloatCO(onArrival));
    }

    private IEnumerator FloatCO(System.Action onArrival)
    {
        yield return new WaitForSeconds(floatDuration);
        try
        {
            onArrival();
        }
        finally
        {
            floatController.End();
        }
    }
}

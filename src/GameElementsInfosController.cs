using UnityEngine;

/// <summary>
/// Hands out the pieces that the game elements' info UIs add to themselves. GetTempPivotAnimation
/// gives a new copy of the temporary pivot popup (an animation with a ValuedIconUI inside),
/// inactive; the caller parents and shows it.
/// </summary>
public class GameElementsInfosController : MonoBehaviour
{
    public GameObject tempPivotPrefab;

    public GameObject GetTempPivotAnimation()
    {
        if (tempPivotPrefab == null)
        {
            tempPivotPrefab = new GameObject("TempPivot");
            tempPivotPrefab.SetActive(false);
            tempPivotPrefab.transform.SetParent(transform, false);
            tempPivotPrefab.AddComponent<Animation>();
            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(tempPivotPrefab.transform, false);
            icon.AddComponent<ValuedIconUI>();
        }
        return Instantiate(tempPivotPrefab);
    }
}

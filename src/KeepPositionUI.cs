/*
 * At the end of every frame, a coroutine started in Awake pins the RectTransform's world position
 * to the origin, for as long as the object stays active.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeepPositionUI : AbstractVisualKeeper
{

    public int multiplier = -67;

    private RectTransform rectTr;

    public RectTransform canvasTr;

    void Awake()
    {
        rectTr = transform as RectTransform;
        StartCoroutine(UpdateCO());
    }

    System.Collections.IEnumerator UpdateCO()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            rectTr.position = Vector3.zero;
        }
    }
}

using UnityEngine;

/// <summary>
/// Holds the hidden canvas: a canvas that draws nothing, where hidden panels are parked.
/// </summary>
public class InterfaceRepositioner : MonoBehaviour
{
    public Transform hiddenCanvasTr;

    private void Awake()
    {
        if (hiddenCanvasTr == null)
        {
            GameObject go = new GameObject("HiddenCanvas");
            go.transform.SetParent(transform, false);
            go.AddComponent<Canvas>().enabled = false;
            hiddenCanvasTr = go.transform;
        }
    }
}

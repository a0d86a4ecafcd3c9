using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The input layer of the UI below it (InputEnabler): its elements take input only while no higher
/// layer is open. InputStopper blocks the pointer to what is behind while the layer is open.
/// </summary>
public class UILayer : MonoBehaviour
{
    public InputEnabler.InputLayer layer;

    public Image InputStopper;
}

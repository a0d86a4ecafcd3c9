// Stand-in for cakeslice (the "Outline Effect" package): src imports the namespace but uses none of its types.
// A namespace only exists in a referenced assembly through a type, so the camera component is here, drawing nothing.
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
    }
}

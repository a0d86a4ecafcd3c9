// Stand-in for UnityStandardAssets.ImageEffects.ColorCorrectionCurves (Unity standard assets image effect): keeps its settings; no image is processed.
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class ColorCorrectionCurves : MonoBehaviour
    {
        public float saturation = 1f;
        public float gamma = 1f;
    }
}

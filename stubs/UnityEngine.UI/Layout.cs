// Stand-in for UnityEngine.UI layout (Unity UI package): VerticalLayoutGroup and LayoutRebuilder. No prefab here
// holds a layout group, so nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}

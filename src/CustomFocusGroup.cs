using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A focus group over any behaviour of its children that reacts to the pointer (entries of a list
/// such as the villagers' recap).
/// </summary>
public class CustomFocusGroup : InputFocusGroupUI<MonoBehaviour>
{
    protected override bool ConsiderInList(MonoBehaviour item)
    {
        return item is IPointerClickHandler || item is IPointerEnterHandler;
    }
}

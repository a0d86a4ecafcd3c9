using UnityEngine;

/// <summary>
/// A class of resources in the pool GUI: selecting it opens its resources, selecting it again closes them.
/// </summary>
public class ResourceClassPoolGUI : MonoBehaviour
{
    public GameObject contentGO;

    public bool IsSelected { get; private set; }

    /// <summary>
    /// wasSelected: the class was open before the click.
    /// </summary>
    public void Select(bool wasSelected)
    {
        IsSelected = !wasSelected;
        if (contentGO != null)
        {
            contentGO.SetActive(IsSelected);
        }
    }
}

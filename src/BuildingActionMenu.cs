using UnityEngine;

/// <summary>
/// The side menu of a building's actions. It starts hidden.
/// </summary>
public class BuildingActionMenu : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

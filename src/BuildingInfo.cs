using UnityEngine;

/// <summary>
/// The panel of a building's information, with its costs. It starts hidden; a cost the village
/// cannot pay is pulsed on it.
/// </summary>
public class BuildingInfo : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public bool IsShown()
    {
        return gameObject.activeInHierarchy;
    }

    public void PulseCostResource(Resource r)
    {
    }
}

using UnityEngine;

/// <summary>
/// The panel of a building's information, with its costs. It starts hidden; a cost the village
/// cannot pay is pulsed on it.
/// </summary>
public class BuildingInfo : MonoBehaviour
{
    /// <summary>
    /// The resource type of the cost last pulsed.
    /// </summary>
    public ResourceType LastPulsedCost { get; private set; }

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
        LastPulsedCost = r.type;
    }
}

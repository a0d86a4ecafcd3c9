using UnityEngine;

/// <summary>
/// The panel of a building's information, with its costs: the building chosen in the build list
/// shows here. It starts hidden; a cost the village cannot pay is pulsed on it.
/// </summary>
public class BuildingInfo : MonoBehaviour
{
    public TextUI nameUI;
    public BuildingCostsUI costsUI;

    private void Awake()
    {
        costsUI.Initialise();
        gameObject.SetActive(false);
    }

    public bool IsShown()
    {
        return gameObject.activeInHierarchy;
    }

    public void Show(BuildingDefinition def)
    {
        nameUI.Text = def.GetPrettyName(true);
        costsUI.SetDefinition(def);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void PulseCostResource(Resource r)
    {
        costsUI.PulseCostResource(r);
    }
}

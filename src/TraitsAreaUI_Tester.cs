/*
 * On Awake, makes one copy of the child TraitsAreaUI for each test building, fills it with that
 * building's traits, and hides the template. The vertical layout is disabled, then re-enabled
 * shortly after.
 */
using UnityEngine;
using UnityEngine.UI;

public class TraitsAreaUI_Tester : MonoBehaviour
{
    public BuildingDefinition[] testBuildings;

    private void Awake()
    {
        TraitsAreaUI original = GetComponentInChildren<TraitsAreaUI>();
        foreach (var building in testBuildings)
        {
            TraitsAreaUI cloned = original.Clone();
            cloned.AssignTraits(building.AllTraits.r);
            cloned.CheckShow();
        }

        original.SetActive(false);

        GetComponent<VerticalLayoutGroup>().enabled = false;
        // Invoke finds the method by its name, so renaming RefreshLayout would stop the layout
        // from being re-enabled, without any error.
        Invoke("RefreshLayout", 0.01f);
    }

    void RefreshLayout()
    {
        GetComponent<VerticalLayoutGroup>().enabled = true;
    }
}

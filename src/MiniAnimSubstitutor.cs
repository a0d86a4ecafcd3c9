/*
 * Instantiates the assigned prefab under this object once, then runs the same substitution on
 * every other substitutor found below it.
 */
using UnityEngine;

public class MiniAnimSubstitutor : MonoBehaviour
{
    public GameObject sobstitutedPrefab;

    bool substituted = false;

    void OnValidate()
    {
        if (!gameObject.scene.IsValid())
            return;
        if (sobstitutedPrefab != null)
            name = "Sub_" + sobstitutedPrefab.name;
    }

    public void Substitute()
    {
        if (substituted)
            return;

        var instance = Instantiate(sobstitutedPrefab);
        instance.transform.SetParent(transform);

        substituted = true;

        // Parenting happens first, so this search also reaches substitutors inside the new
        // instance.
        var children = GetComponentsInChildren<MiniAnimSubstitutor>();
        foreach (var child in children)
            if (child != this)
                child.Substitute();

    }
}

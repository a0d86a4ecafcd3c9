/*
 * Each time this component is enabled, it pushes its inspector-set trait, parameters and name
 * visibility into traitGUI.
 */
using UnityEngine;

public class HintTraitUI : MonoBehaviour
{
    public TraitGUI traitGUI;
    public TraitDefinition trait;
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    public int[] parameters = new int[0];
    public bool showName;

    public void OnEnable()
    {
        traitGUI.ShowName(showName);
        traitGUI.SetTrait(new ParameterizedTrait(trait, parameters));
    }
}

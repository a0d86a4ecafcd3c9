/*
 * Stores an elder definition and shows that elder's specific icon in an image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighscoreElderButton : MonoBehaviour
{
    public void SetElder(ElderDefinition elderDefinition)
    {
        // Kept so other code can read which elder this button stands for.
        this.elderDef = elderDefinition;
        this.iconUI.sprite = this.elderDef.SpecificIcon;
    }

    public ElderDefinition elderDef;

    public Image iconUI;
}

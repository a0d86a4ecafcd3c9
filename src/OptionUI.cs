using Cat.Localization;
using UnityEngine;

/// <summary>
/// A row of the options screen: its label, and the control of its value (in the subclasses). The
/// holder of the row (an OptionsValueHolder on the same object) gives the value and takes the changes.
/// </summary>
public class OptionUI : InteractableUIElement
{
    public TextUI labelUI;

    public void SetLabel(string locKey)
    {
        if (labelUI != null)
        {
            labelUI.Text = LocalizationEngine.GetText("option_" + locKey);
        }
    }
}

/*
 * Wraps a Dropdown for an option row and forwards user changes to onValueChanged. It uses a
 * Dropdown found among its children, or adds one when there is none. SetValue changes the shown
 * choice without raising that callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// An option among named values: a Dropdown (its own one when the row has none).
/// </summary>
public class DropdownOptionUI : OptionUI
{
    public Dropdown dropdown;

    public Action<int> onValueChanged;

    private Dropdown Control
    {
        get
        {
            if (dropdown == null)
            {
                dropdown = GetComponentInChildren<Dropdown>(true);
            }
            if (dropdown == null)
            {
                dropdown = gameObject.AddComponent<Dropdown>();
            }
            return dropdown;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // The listener is added once, in Awake. It reads onValueChanged at the moment of the
        // change, so the callback can be assigned later.
        Control.onValueChanged.AddListener(i => onValueChanged?.Invoke(i));
    }

    public void SetOptions(IEnumerable<string> shownValues)
    {
        Control.ClearOptions();
        Control.AddOptions(new List<string>(shownValues));
    }

    public void SetValue(int index)
    {
        // Setting without notify means a value set from code does not call onValueChanged.
        Control.SetValueWithoutNotify(index);
        Control.RefreshShownValue();
    }
}

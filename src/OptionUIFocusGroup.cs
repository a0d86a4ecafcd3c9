using UnityEngine;

/// <summary>
/// Focus group for option items
/// </summary>
public class OptionUIFocusGroup : InputFocusGroupUI<OptionUI>
{
}

using UnityEngine.UI;
using UI;
using UnityEngine;

/// <summary>
/// Focus group handling an UI with selectable items
/// </summary>
public class SelectableFocusGroup : InputFocusGroupUI<Selectable>
{
	/// <summary>
	/// Shortcut for not considering Scrollbars to be focusable, as they justt don't make sense as being selectable
	/// </summary>
	protected override bool ConsiderInList(Selectable item)
	{
		// Scrollbars are always skipped, even when disabled items are included in the list.
		if (item is Scrollbar)
		{
			return false;
		}

		return base.ConsiderInList(item);
	}
}

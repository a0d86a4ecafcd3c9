/*
 * Binds each IconData to its widget by setting the sprite and passing the number to
 * ShowNumberIfPositive.
 */
using UnityEngine;

public class NotificationValuedIconListUI : GenericListUI<NotificationValuedIconUI, IconData>
{
	protected override void AssignToUI(IconData data, NotificationValuedIconUI ui)
	{
		ui.SetIcon(data.icon);
		ui.ShowNumberIfPositive(data.number);
    }
}

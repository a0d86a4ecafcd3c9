/*
 * Keeps a list of icon notifications identified by sprite, each with a number and a temporary
 * flag. Adding one shows the element, entries are found and removed by sprite equality, and
 * temporary entries can be cleared in one call. CheckShow shows the element only when asked to and
 * while at least one icon remains.
 */
using System.Linq;
using UnityEngine;

public class NotificationUI : GameUIElement
{
    public NotificationValuedIconListUI listUI;

    private bool justAdded;

    public void Initialise()
    {
    }

    public void AddNotification(Sprite icon, int number, bool temporary = false)
    {
        var data = new IconData(icon, number, temporary, "", "");
        
        justAdded = true;
        listUI.Add(data, true);
        Show();
    }

    public void RefreshNumber(Sprite icon, int number)
    {
        // Updates the first listed entry whose icon uses this sprite.
        listUI.GetUI(x => x.iconUI.sprite == icon).SetNumber(number);
    }

    public void RemoveNotification(Sprite icon)
    {
		listUI.RemoveAll(x => x.ui.iconUI.sprite == icon);
    }

    public void RemoveTemporaryNotifications()
    {
        justAdded = false;

		listUI.RemoveAll(x => x.data.temporary);
	}

    public void RemoveAllNotifications()
    {
        listUI.Clear();
        // With the list just cleared, this always hides the element.
        CheckShow(false);
    }

    public bool HasSomeIcons()
    {
        return listUI.Count > 0;
    }

    public bool AlreadyHasNotification(Sprite icon)
    {
        return listUI.EnumerateAssignedUIs().Any(x => x.iconUI.sprite == icon);
    }

    public void CheckShow(bool show)
    {
        Show(show && HasSomeIcons());
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tabs of which one is selected: selecting one releases the others and tells onTabSelection.
/// </summary>
public class TabButtonsGroup : MonoBehaviour
{
    public List<TabButton> buttons = new List<TabButton>();

    /// <summary>
    /// The tab selected at Initialise (by index in buttons); -1 for none.
    /// </summary>
    public int startIndex = 0;

    public event Action<TabButton> onTabSelection;

    public TabButton Selected { get; private set; }

    /// <summary>
    /// Gathers the tabs among the children (inactive ones too) when none were set, numbers them and
    /// selects the starting one.
    /// </summary>
    public void Initialise()
    {
        if (buttons == null || buttons.Count == 0)
        {
            buttons = new List<TabButton>(GetComponentsInChildren<TabButton>(true));
        }
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].Group = this;
            buttons[i].tabGroupIndex = i;
        }
        if (startIndex >= 0 && startIndex < buttons.Count)
        {
            HandleTabSelected(buttons[startIndex], true);
        }
    }

    /// <summary>
    /// Selects the tab; a tab already selected is selected again only when forced.
    /// </summary>
    public void HandleTabSelected(TabButton tab, bool force = false)
    {
        if (tab == null || (tab == Selected && !force))
        {
            return;
        }
        Selected = tab;
        foreach (var b in buttons)
        {
            if (b != null && b != tab)
            {
                b.SetSelected(false);
            }
        }
        tab.SetSelected(true);
        onTabSelection?.Invoke(tab);
    }
}

/*
 * Shows a row of slot icons: the first max pivots are visible, and among them the first v icons
 * are lit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleListUI : GameUIElement
{
	public GameObject[] pivots;
	public Image[] activeIcons;

	public void SetValue(int v, int max)
	{
		// For example, v 2 and max 4 light icons 0 and 1 and dim 2 and 3.
		for (int i = 0; i < v; i++) activeIcons[i].enabled = true;
		for (int i = v; i < max; i++) activeIcons[i].enabled = false;
		for (int i = 0; i < max; i++) pivots[i].SetActiveFast(true);
		for (int i = max; i < activeIcons.Length; i++) pivots[i].SetActiveFast(false);
	}
}

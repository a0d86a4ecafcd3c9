/*
 * Displays a numeric modifier with an explicit sign, hides it when it is zero, and sizes its rect
 * to the text length.
 */
using System;
using UnityEngine;

public class ModValueUI : GameUIElement
{
	public float Current => _current;

	private float _current = -1235;

	public TextUI textUI;
	public bool hiddenIfZero = true;

	public void SetValue(float v)
	{
		// Changes under 0.01 are ignored. Width is 8 units per character, or 10 when the minimum
		// font size is forced, so "+12" gives 24 or 30.
		if (Math.Abs(_current - v) < 0.01f)
			return;

		if (hiddenIfZero && v == 0)
		{
			_current = v;
			Hide();
            return;
        }

		string s;
		if (v > 0)
			s = $"+{v}";
		else if (v < 0)
			s = $"{v}";
		else s = $"{v}";

		textUI.Text = s;
		_current = v;
		int len = s.Length;
		if (!OConfig.Instance.ForceMinFontSize)
			RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 8 * len);
		else
			RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 10 * len);

		Show();
    }
}

/*
 * Places the cursor for UI focus groups at a point near each target's right edge, either setting
 * it or lerping to it, and syncs the software analog mouse to it.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UI.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class InputFocusGroupUI<T> : InputFocusGroup<T> where T : MonoBehaviour
{
	protected override void SetCursorPos(T target)
	{
		Game.I.cursorGui.SetPos(TargetPos(target));
		Game.I.cursorGui.UpdateSoftwareAnalogMousePositionWhereCursorIs();
	}

	protected override void LerpPos(T target)
	{
		isLerping = true;

		var currPos = Game.I.cursorGui.transform.position;

		// An inactive component cannot start coroutines, so the cursor jumps straight to the
		// target and isLerping is cleared at once.
		if (isActiveAndEnabled)
		{
			StartCoroutine(LerpPosCO(currPos, target));
		}
		else
		{
			SetCursorPos(target);
			isLerping = false;
		}
	}

	private IEnumerator LerpPosCO(Vector3 startPos, T target)
	{
		yield return Game.I.cursorGui.ActionCO((v) =>
		{
			Game.I.cursorGui.SetPos(v);
			Game.I.cursorGui.UpdateSoftwareAnalogMousePositionWhereCursorIs();
		}, 0.1f, startPos, () => TargetPos(target));

		isLerping = false;
	}

	private Vector3 TargetPos(T target)
	{
		var rt = target.GetComponent<RectTransform>();
		if (rt != null)
		{
			// For a rect 200 wide, the point lies 90 units right of its pivot on screen: half the
			// width minus 10.
			var screenPos = UIUtils.uiCamera.WorldToScreenPoint(rt.position) + new Vector3(rt.sizeDelta.x / 2f - 10f, 0f);

			return UIUtils.uiCamera.ScreenToWorldPoint(screenPos);
		}
		else
		{
			return target.transform.position;
		}
	}
}

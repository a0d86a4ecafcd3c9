using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scroll button
/// </summary>
public class ScrollButton : AbstractMenuButton
{
	/// <summary>
	/// Scroll direction for button
	/// </summary>
	public int scrollDir = 1;

	/// <summary>
	/// In how many discrete steps the scroll range is divided
	/// </summary>
	public int discretePhases = 5;

	/// <summary>
	/// The scroll rect to scroll
	/// </summary>
	public ScrollRect scrollRect;

	/// <summary>
	/// Smoother moving the scroll rect to the new position
	/// </summary>
	public ScrollRectSmoother scrollRectSmoother;

	public override void PerformLogic(bool isOn)
	{
		var v = scrollRect.normalizedPosition;
		// Each press moves one step of 1/(discretePhases - 1); with 5 phases that is 0.25. A
		// discretePhases value of 1 divides by zero.
		v.y += scrollDir * 1f / (discretePhases - 1);

		v.y = Mathf.Clamp01(v.y);
		scrollRectSmoother.MoveTo(v);
	}
}

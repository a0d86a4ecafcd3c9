using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The button that selects a resource class in the resource pool GUI
/// </summary>
public class ResourceClassButton : AbstractMenuButton
{
	public ResourceClassPoolGUI classUI;
	

	public override void Awake()
	{
		base.Awake();

		isOn = false;
	}

	public override void PerformLogic(bool isOn)
	{
		// The kept-press state is read before TogglePressed changes it.
		classUI.Select(IsKeptPressed());
		TogglePressed();
	}
}

/*
 * Credits panel that registers itself as a static instance in Awake; its back button moves the
 * intro camera to the title.
 */
using Cat;
using UnityEngine;

public class CreditsMenu : MessagePanel
{
	private static CreditsMenu _instance;
	public static CreditsMenu I => _instance;
	
	public ActionButton BtnBack;

	public override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		BtnBack.action = Back;
	}

	private void Back()
	{
		Game.I.cameraIntroController.MoveToTitle(false, false);
	}
}

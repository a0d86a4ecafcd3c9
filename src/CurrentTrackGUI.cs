/*
 * Sliding label that shows the current music track's name for a configured time. Initialise
 * subscribes to the music controller's change event. During play time, each change sets the text,
 * activates the label and starts a coroutine that shows it, waits musicTrackMessagePeriod seconds
 * and hides it. Outside play time, the label is deactivated instead.
 */
using System;
using System.Collections;
using UnityEngine;

public class CurrentTrackGUI : HidingMenuHandler
{
	private MusicController musicController;

	public TextUI textUI;

	public override void Initialise()
	{
		InitIdlePosition(GetAnchoredPos());

		musicController = Game.I.musicController;
		
		musicController.musicChangeHandler += ChangeTrackName;
		
		SetPositionDeltas(Vector3.right * -300, Vector3.zero, Vector3.right *1); 
		SetShownDelta(0);
		
		base.Initialise();

		DisableManualControlForever();

		if (!Config.SHOW_CURRENT_TRACK_GUI)
		{
			gameObject.SetActive(false);
		}
	}

	private void ChangeTrackName(object sender, String trackName)
	{
		if (!Game.I.IsPlayTime())
		{
			gameObject.SetActive(false);
			return;
		}
		
		textUI.Text = trackName;

		gameObject.SetActive(true);
		StartCoroutine(ShowRoutine());
	}

	private IEnumerator ShowRoutine()
	{
		SetPhaseShown();
		yield return new WaitForSeconds(GConfig.I.musicTrackMessagePeriod);
		SetPhaseHidden(false, true, false, false);
	}

}

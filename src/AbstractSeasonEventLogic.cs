using UnityEngine;

/// <summary>
/// Holds the season a season event uses.
/// </summary>
public class AbstractSeasonEventLogic : VoidEventLogic
{
	public Season season;
}

public class InitialSeason : AbstractSeasonEventLogic
{
	/// <summary>
	/// Forces the season graphics before the event runs; the music goes on to its next track.
	/// </summary>
	public override void PrepareExecution()
	{
		base.PrepareExecution();

		Game.I.yearController.ForceSeasonGraphics(season, false);
		Game.I.musicController.PlayNextTrack();
	}
}

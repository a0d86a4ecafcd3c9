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
	/// Forces the season graphics before the event runs.
	/// </summary>
	public override void PrepareExecution()
	{
		base.PrepareExecution();

		Game.I.yearController.ForceSeasonGraphics(season, false);
	}
}

/// <summary>
/// The parts of the end-of-game score; each has a value (HighscoreHandler.GetValue) and a weight
/// (HighscoreParams through HighscoreHandler.GetMultiplier).
/// </summary>
public enum ScoreType
{
    Turn,
    ResourcesProduced,
    CurrentPips,
    CurrentBuildings,
    PreventedEvent,
    ResearchUnlock,
    VanquishedDomains,
    Win,
    ApocalypseCalled,
}

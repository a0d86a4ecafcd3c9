/// <summary>
/// How a prediction was made: by destiny (planned from the start), by a scale's risk, by the
/// apocalypse, for a boss, by circumstances, or for a minor event.
/// </summary>
public enum PredictionType
{
    Destiny = 0,
    Risk = 1,
    Apocalyptic = 2,
    ApocalypticMini = 3,
    Boss = 4,
    Circumstantial = 5,
    Minor = 6,
    RiskBased = 7,
}

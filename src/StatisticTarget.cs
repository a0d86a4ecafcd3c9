/// <summary>
/// One condition of an UnlockTrigger: the statistic (scope, type, parameter) must reach
/// targetValue, or stay at or below it when invertedCondition is set. With isPercentage the
/// statistic's percentage (0-100) of its maximum is compared instead of its value.
/// </summary>
[System.Serializable]
public class StatisticTarget
{
    public StatisticType type;
    public StatisticScope scope = StatisticScope.Game;
    public string parameter = "";
    public int targetValue;
    public bool invertedCondition;
    public bool isPercentage;
}

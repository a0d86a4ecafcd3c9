/// <summary>
/// Advances the game to the next day on every press, whatever the toggle state.
/// </summary>
public class NextDayButton : AbstractMenuButton
{
    override public void PerformLogic(bool isOn)
    {
        Game.I.ActionGoToNextDay(false);
    }
}

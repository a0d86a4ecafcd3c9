/// <summary>
/// Tooltip text giving the two-digit day within the season and the season name, such as 05/ plus
/// the name. After the apocalypse the day shows ???, and with no game the text is empty.
/// </summary>
public class TooltipDate : InteractableUIElement
{
    public override string LogicTooltipText
    {
        get
        {
            if (Game.I == null) return "";

            int day = Game.CurrentDay;
            string dayS = YearController.VisualDayInSeasonFromAbsDay(day).ToString("00");
            string seasonS = YearController.SeasonName(day);
            if (Game.I.eventController.ApocalypseHasArrived())
                return "???/"+seasonS;
            return dayS + "/"+seasonS;
        }
    }
}

/*
 * Tooltip text that is empty with no game and an upper-cased apocalypse text once the apocalypse
 * has arrived. Otherwise it is the localized current-season text filled with the days left until
 * the next season.
 */
using System;
using Cat.Localization;

public class TooltipNextSeason : InteractableUIElement
{
    public override string LogicTooltipText
    {
        get
        {
            if (Game.I == null) return "";

            if (Game.I.eventController.ApocalypseHasArrived())
            {
                return LocalizationEngine.GetText("tooltip_season_apocalypse").ToUpper();
            }

            int daysToNextSeason = YearController.DaysToNextSeasonFromAbsDay(Game.CurrentDay);
            return Cat.Localization.LocalizationEngine.GetText("tooltip_season_current", daysToNextSeason.ToString());
        }
    }
}

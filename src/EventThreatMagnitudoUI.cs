/*
 * Fills an event's threat badge from an EventPrediction: a class image for non-minor events, a
 * lucky or unlucky gem with the arrival danger number, and a coloured level label.
 */
using Cat.UI;
using UnityEngine;

public class EventThreatMagnitudoUI : MonoBehaviour
{
    public ClassImageUI ClassImageUI;
    public ValuedIconUI StrengthUI;
    public ValuedIconUI LevelUI;

    public void SetPrediction(EventPrediction ePred)
    {
        ClassImageUI.SetActive(ePred.Event.Nature != EventNature.Minor);

        ClassImageUI.AssignScale(ePred.ScaleDef);

        StrengthUI.SetIcon(ePred.Event.IsLucky() ? ePred.ScaleDef.goodGemSprite : ePred.ScaleDef.badGemSprite);

        StrengthUI.SetNumber(ePred.saveData.ArrivalDanger);

        LevelUI.SetActive(ePred.Event.ShowLevel);
        LevelUI.textUI.color = ColorHelper.DangerHue(ePred.ShownLevel);

        // The label never shows less than 1: ShownLevel 0 displays level 1, while the colour above
        // still uses 0.
        int levelToShow = Mathf.Max(1, ePred.ShownLevel);
        LevelUI.SetText(Cat.Localization.LocalizationEngine.GetText("level_param", levelToShow.ToString()));

        if (EventController.DEBUG_STRENGTH)
            UnityEngine.Debug.LogError("[STRENGTH] READ ARRIVAL STRENGTH: " + levelToShow);
    }
}

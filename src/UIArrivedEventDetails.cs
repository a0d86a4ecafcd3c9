using UnityEngine;

/// <summary>
/// The details of the event that arrived: its prediction's name, class and strength.
/// </summary>
public class UIArrivedEventDetails : GameUIElement
{
    public TextUI titleUI;
    public EventThreatMagnitudoUI magnitudoUI;

    public void SetEventPrediction(EventPrediction prediction)
    {
        if (prediction == null) return;

        if (titleUI != null)
            titleUI.Text = prediction.Event != null ? prediction.Event.GetPrettyName() : prediction.GetAvailableName();
        if (magnitudoUI != null && prediction.Event != null)
            magnitudoUI.SetPrediction(prediction);
    }
}

/*
 * Rebuilds the threat info panel with one row per scale condition of an event definition, showing
 * the absolute range with a matching sprite and name.
 */
using UnityEngine;

public class EventThreatValuesUI : MonoBehaviour
{
    public DataContainerUI[] popups;

	public void SetDefinition(EventDefinition eventDefinition)
	{
		InfoContainerUI info = GetComponent<InfoContainerUI>();
		info.SetTitle("threat", "info_event_threat");
		info.Clear();
		for (int i = 0; i < eventDefinition.scaleConditions.Count; i++)
		{
			ScaleCondition cond = eventDefinition.scaleConditions[i];

			int min = 0, max = 0;
            string key = "", scaleName = "";
            Sprite sprite = null;
            // Ranges that straddle zero show 0 to the absolute maximum, with the scale's own name
            // and common good sprite.
            if (cond.IsInBetweenZero){
                min = 0;
                max = Mathf.Abs(cond.ActualMaxValue);
                key = "tp_event_threatvalue_betweenzero";

                scaleName = cond.scale.GetPrettyName();


                sprite = cond.scale.goodCommonSprite;
            }
			else
			{
				// Absolute values are shown, so ActualMinValue -3 and ActualMaxValue -7 appear as
				// 3 and 7; the gem name and sprite are chosen from the raw minValue.
				min = Mathf.Abs(cond.ActualMinValue);
				max = Mathf.Abs(cond.ActualMaxValue);
				key = "tp_event_threatvalue";

                scaleName = cond.scale.GetGemForValue(cond.minValue).GetPrettyName();
                sprite = cond.scale.GetBadScaleForValue(cond.minValue, true);
			}
			info.AddItemWPrefix(sprite, new LocKey("event_threat_format", min.ToString(), max.ToString()), new LocKey(key, new[] { scaleName, min.ToString(), max.ToString() }), null, default(LocKey));
		}
 	}
}

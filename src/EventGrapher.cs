/*
 * Places one labelled marker per event definition found under the Events resources folder,
 * positioned by that event's condition on targetScale. Start loads the definitions and calls Draw
 * once. Draw picks each event's condition on the target scale and passes its minimum value to
 * ShowEvent, which instantiates the prefab, positions it relative to the two axis objects and
 * records it in eventGos, the list Clear destroys.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventGrapher : MonoBehaviour
{
    public ScaleDefinition targetScale;
    public GameObject eventGoPrefab;

    private List<GameObject> eventGos;

    private EventDefinition[] eventsList;

    /// <summary>
    /// A value of Config.MAX_SCALE_VALUE lands max_x units right of the y axis; a y value of 100
    /// lands max_y units above the x axis.
    /// </summary>
    private float max_y = 9f;
    private float max_x = 5f;

    private float random_offset_magnitude = .2f;

    public GameObject x_axis_go;
    public GameObject y_axis_go;

    void Start()
    {
        eventsList = Resources.LoadAll<EventDefinition>("Events");
        eventGos = new List<GameObject>();
        this.Draw();
    }

    void Draw()
    {
        foreach (EventDefinition eDef in eventsList)
        {
            ScaleCondition sc = null;
            bool exists = false;

            foreach (ScaleCondition s in eDef.scaleConditions)
            {
                if (s.scale == targetScale)
                {
                    exists = true;
                    sc = s;
                    break;
                }
            }

            bool hasNoConditions = (eDef.scaleConditions == null || eDef.scaleConditions.Count == 0);

            // An event with a condition on the target scale sits at that condition's minimum. An
            // event with no conditions sits at the origin. An event conditioned only on other
            // scales is not drawn. Draw always passes 0 as y, so markers lie along the x axis.
            if (exists)
                ShowEvent(eDef, sc.minValue, 0f);
            else if (hasNoConditions)
                ShowEvent(eDef, 0, 0);
        }
    }

    void ShowEvent(EventDefinition e, float value_x, float value_y)
    {
        GameObject go = GameObject.Instantiate(eventGoPrefab);
        go.transform.Find("Text").GetComponent<TextMesh>().text = e.name;
        go.transform.position = new Vector3(y_axis_go.transform.position.x + value_x * (max_x) / Config.MAX_SCALE_VALUE,
            x_axis_go.transform.position.y + value_y * max_y / (100f), 0);
        // Jitter of up to random_offset_magnitude, toward positive x and y only, stops markers
        // with equal values from overlapping exactly.
        go.transform.position += new Vector3(random_offset_magnitude * Random.value,
            random_offset_magnitude * Random.value, 0f);

        go.transform.parent = this.transform;
        go.name = "EVENT_" + e.name;
        eventGos.Add(go);
    }

    void Clear()
    {
        foreach (var ego in eventGos)
        {
            GameObject.Destroy(ego);
        }

        eventGos.Clear();
    }
}

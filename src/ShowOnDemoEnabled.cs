/*
 * On each enable, activates every direct child when the demo is enabled and deactivates them
 * otherwise.
 */
using UnityEngine;

public class ShowOnDemoEnabled : MonoBehaviour
{
    public void OnEnable()
    {
        bool demoEnabled = GConfig.I.demoEnabled;
        foreach (Transform child in transform)
        {
            if (child != transform)
            {
                child.gameObject.SetActive(demoEnabled);
            }
        }
    }
}

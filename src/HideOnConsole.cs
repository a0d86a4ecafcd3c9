/*
 * Deactivates its object on Awake when HideOnGOG is set.
 */
using UnityEngine;

public class HideOnConsole: MonoBehaviour
{
    public bool HideOnSwitch;
    public bool HideOnGOG;

    public void Awake()
    {
        if (HideOnGOG)
        {
            gameObject.SetActiveFast(false);
        }
    }
}

using UnityEngine;

/// <summary>
/// A step of the tutorial: shown when its hint hands on to it (or forced), it completes its section
/// when closed.
/// </summary>
public class TutorialInstance : MonoBehaviour
{
    public bool IsShown { get; private set; }

    public void ForceShow()
    {
        IsShown = true;
        gameObject.SetActive(true);
        if (Game.I != null && Game.I.tutorialController != null)
        {
            Game.I.tutorialController.SetCurrent(this);
        }
    }
}

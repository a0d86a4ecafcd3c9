using UnityEngine;

/// <summary>
/// The prompt to pass the turn, on while no villager is free to work.
/// </summary>
public class ActionsNextTurnAnimation : MonoBehaviour
{
    public GameObject promptGO;

    public bool IsOn { get; private set; }

    public void AnimationOn()
    {
        IsOn = true;
        if (promptGO != null)
        {
            promptGO.SetActive(true);
        }
    }

    public void AnimationOff()
    {
        IsOn = false;
        if (promptGO != null)
        {
            promptGO.SetActive(false);
        }
    }
}

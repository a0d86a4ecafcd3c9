using UnityEngine;

/// <summary>
/// The prompt to pass the turn, on while no villager is free to work.
/// </summary>
public class ActionsNextTurnAnimation : MonoBehaviour
{
    public GameObject promptGO;

    public void AnimationOn()
    {
        if (promptGO != null)
        {
            promptGO.SetActive(true);
        }
    }

    public void AnimationOff()
    {
        if (promptGO != null)
        {
            promptGO.SetActive(false);
        }
    }
}

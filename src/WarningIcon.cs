using UnityEngine;

/// <summary>
/// An icon that warns of something new (a hint to read): shown while the warning is on.
/// </summary>
public class WarningIcon : MonoBehaviour
{
    public bool IsWarning { get; private set; }

    public void SetWarning(bool choice)
    {
        IsWarning = choice;
        gameObject.SetActive(choice);
    }
}

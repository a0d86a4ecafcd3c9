using UnityEngine;

/// <summary>
/// The loading screen's owner while the game boots or loads: takes the progress messages and
/// shows or hides the loading screen object it sits on.
/// </summary>
public class GameLoader : MonoBehaviour
{
    private static Ref<GameLoader> _instance;

    /// <summary>
    /// Set while a loader exists (isSet), as callers check before using it.
    /// </summary>
    public static Ref<GameLoader> I
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance.Set(this);
    }

    private void OnDestroy()
    {
        if (_instance.reference == this)
        {
            _instance.Unset();
        }
    }

    public void SetLoadingMessage(string message)
    {
        Debug.Log($"[Loading] {message}");
        if (LoadingMessage.I != null)
        {
            LoadingMessage.I.SetMessage(message);
        }
    }

    public void ShowIt()
    {
        gameObject.SetActive(true);
    }

    public void HideIt()
    {
        gameObject.SetActive(false);
    }
}

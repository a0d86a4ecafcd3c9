using UnityEngine;

/// <summary>
/// The value of one option of the options screen, between the row that shows it (OptionUI on the
/// same object) and the setting it reads and applies. A change made on the row is applied at once,
/// or, with applyManually, kept pending until CheckPendingApply. ConfirmPreviousValue takes the
/// current value as the one to go back to; ReloadPreviousValue goes back to it.
/// </summary>
public abstract class OptionsValueHolder : MonoBehaviour
{
    public string options_key;
    public string loc_key;
    public bool applyManually = true;

    /// <summary>
    /// The setting belongs to this machine (video, interface) rather than to the player's profile.
    /// </summary>
    public bool localSetting;

    protected bool connected;

    public bool HasPending { get; protected set; }

    protected virtual void Start()
    {
        Connect();
    }

    /// <summary>
    /// Shows the current value on the row and listens to it (once).
    /// </summary>
    public void Connect()
    {
        if (connected)
        {
            return;
        }
        connected = true;
        OptionUI ui = GetComponent<OptionUI>();
        if (ui != null)
        {
            ui.SetLabel(loc_key);
        }
        ConnectUI();
        ReadCurrent();
        ConfirmPreviousValue();
    }

    protected abstract void ConnectUI();

    /// <summary>
    /// Reads the setting and shows it.
    /// </summary>
    protected abstract void ReadCurrent();

    /// <summary>
    /// Applies the pending change, if any.
    /// </summary>
    public void CheckPendingApply()
    {
        if (!HasPending)
        {
            return;
        }
        HasPending = false;
        ApplyPending();
    }

    protected abstract void ApplyPending();

    /// <summary>
    /// Applies the stored setting as a change on the row would (once, at start).
    /// </summary>
    public abstract void ApplyStored();

    public abstract void ConfirmPreviousValue();

    public abstract void ReloadPreviousValue();

    /// <summary>
    /// A change made on the row.
    /// </summary>
    protected void OnChanged()
    {
        HasPending = true;
        if (!applyManually)
        {
            CheckPendingApply();
        }
    }
}

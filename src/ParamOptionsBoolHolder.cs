/// <summary>
/// An on/off option (ToggleOptionUI).
/// </summary>
public class ParamOptionsBoolHolder : ParamOptionsHolder<bool>
{
    private ToggleOptionUI ui;

    protected override void ConnectUI()
    {
        // Looked up on this same GameObject. Without a ToggleOptionUI, the value never follows a
        // toggle and Show does nothing.
        ui = GetComponent<ToggleOptionUI>();
        if (ui != null)
        {
            // Every toggle change goes through the base holder's SetValue.
            ui.onValueChanged += v => SetValue(v);
        }
    }

    protected override void Show()
    {
        if (ui != null)
        {
            ui.SetValue(Value);
        }
    }
}

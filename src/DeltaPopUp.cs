/// <summary>
/// A change of a value popping up over what it happened to ("+2", "-1").
/// </summary>
public class DeltaPopUp : GameUIElement
{
    public TextUI textUI;

    public int Delta { get; private set; }

    public void SetDelta(int delta)
    {
        Delta = delta;
        if (textUI != null)
        {
            textUI.Text = delta > 0 ? "+" + delta : delta.ToString();
        }
    }
}

/// <summary>
/// A message of the game log, waiting in the queue or shown by its instance.
/// </summary>
public class UIMessage
{
    public ShortMessageGUI.Message message;

    /// <summary>
    /// The log line showing it; null while queued.
    /// </summary>
    public GameLogInstanceGUI instance;

    public UIMessage(ShortMessageGUI.Message message)
    {
        this.message = message;
    }
}

/// <summary>
/// The fonts the options offer (OConfig.font); TextUI.SetFont applies one.
/// </summary>
public enum FontChoice
{
    Default,
    Readable,
    Dyslexic
}

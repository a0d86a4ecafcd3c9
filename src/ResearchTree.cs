/// <summary>
/// The research tree screen, a message panel (IsOpen, IsAppearing come from it).
/// </summary>
public class ResearchTree : MessagePanel
{
}

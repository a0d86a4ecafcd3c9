/// <summary>
/// What a selection took, for the texts of an event's effects: the targets in words, how many,
/// and whether they are more than one.
/// </summary>
public class SelectionResult
{
    public string TargetsText { get; set; } = "";
    public bool IsPlural { get; set; }
    public int Number { get; set; }
}

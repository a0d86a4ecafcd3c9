// ListState.cs
// Tracks which container is currently displayed in a scrollable list view.

public class ListState
{
    /// <summary>
    /// Not range-checked here, so callers must keep it within list bounds.
    /// </summary>
    public int CurrentIndex;
}

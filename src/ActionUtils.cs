/// <summary>
/// Helpers on WorkAction.
/// </summary>
public static class ActionUtils
{
    /// <summary>
    /// Build actions advance the building's construction stages instead of counting turns.
    /// </summary>
    public static bool IsBuildAction(this WorkAction action)
    {
        return action == WorkAction.Build || action == WorkAction.Plant || action == WorkAction.Rebuild;
    }

    /// <summary>
    /// Actions other than none, plain use and the build actions: they count their own turns.
    /// </summary>
    public static bool IsParametricAction(this WorkAction action)
    {
        return action != WorkAction.NONE && action != WorkAction.Use && !action.IsBuildAction();
    }
}

using UnityEngine;

/// <summary>
/// connected to research tree
/// </summary>
public class ResearchFocusGroup : InputFocusGroupUI<ResearchTreeInfoHover>
{

}

// Stand-in for RecyclingListView (a public recycling scroll-list package, global namespace; its
// RecyclingListViewItem is in src): the list component that src's InputFocusGroup holds.
using UnityEngine;

public class RecyclingListView : MonoBehaviour
{
    /// <summary>
    /// Stops a running automatic scroll (a scroll-to-row animation). Nothing in src starts one, so there is never
    /// one running here and the call changes nothing.
    /// </summary>
    public void StopAutoScrolling()
    {
    }
}

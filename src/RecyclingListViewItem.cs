#define INFINITE_LIST

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The most basic element needed for a view to be functional. This object
/// is required by the recycling list to show an element on the screen.
/// Common information regarding an item can be added in here.
/// This must be subclassed and implemented by the developer according
/// to the needs of the view being used..
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class RecyclingListViewItem : MonoBehaviour
{
    private RecyclingListView parentList;

    /// <summary>
    /// Null and 0 until NotifyCurrentAssignment first runs, so an unassigned item reads as row 0.
    /// </summary>
    private int currentRow;

    private RectTransform rectTransform;

    /// <summary>
    /// Standard getter for the parent list.
    /// </summary>
    public RecyclingListView ParentList {
        get {
            return parentList;
        }
    }

    /// <summary>
    /// Standard getter for the current row number.
    /// </summary>
    public int CurrentRow {
        get {
            return currentRow;
        }
    }

    /// <summary>
    /// Standard getter for the rect transform.
    /// </summary>
    public RectTransform RectTransform {
        get {
            // Fetched here as well, since this getter can be called before Awake has run, for
            // instance while the object is inactive.
            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    void Awake() {
        // grab the rect transform here
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Saves the given row number as the current row of this object.
    /// Do NOT use this method unless you really know what you are doing.
    /// What this method does is that it assigns a row number to this object.
    /// It does NOT put the item in view, this method ONLY informs the object
    /// of a potential which position has become available.
    /// </summary>
    /// <param name="row">Row.</param>
    public void NotifyCurrentAssignment(RecyclingListView v, int row) {
        // Only records the list and row. Positioning the item and filling its content are left to
        // the caller.
        parentList = v;
        currentRow = row;
    }
}

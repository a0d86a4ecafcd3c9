using UnityEngine;

/// <summary>
/// The viewer of the selected building. manualDeltas are its hidden/hinted/shown offsets, set by
/// the game log depending on when the log is shown.
/// </summary>
public class BuildingViewer : MonoBehaviour
{
    public Vector3 manualDeltas;
}

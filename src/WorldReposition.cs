/*
 * Places four edge markers at the current grid's bounds, each moved along one axis only, in its
 * parent's local space.
 */
using UnityEngine;

/// <summary>
/// Runs before scripts at the default order.
/// </summary>
[DefaultExecutionOrder(-2000)]
public class WorldReposition : MonoSingleton<WorldReposition>
{
    public GameObject leftGo;
    public GameObject rightGo;
    public GameObject topGo;
    public GameObject bottomGo;

    public void Reposition()
    {
        Grid grid = Game.I.grid;

        leftGo.transform.localPosition = new Vector3(grid.leftX, 0, 0);
        rightGo.transform.localPosition = new Vector3(grid.rightX, 0, 0);
        topGo.transform.localPosition = new Vector3(0, grid.topY, 0);
        bottomGo.transform.localPosition = new Vector3(0, grid.bottomY, 0);
    }
}

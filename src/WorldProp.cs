/*
 * Nudges a prop by a random whole number of pixels on each axis, lets the grid fix its depth,
 * snaps it to the pixel grid, then adds addedZ last.
 */
using Cat;
using UnityEngine;

public class WorldProp : GameWorldElement {

	public bool Wavy;

    private const int RANDOM_POS_PIXEL_OFFSET = 4;

    public float addedZ;

    public void InitPosition()
    {
        Vector3 pos = this.tr.position;
        pos.x += CRandom.I.Int(-RANDOM_POS_PIXEL_OFFSET, RANDOM_POS_PIXEL_OFFSET) * ViewGrid.PIXEL_SIZE;
        pos.y += CRandom.I.Int(-RANDOM_POS_PIXEL_OFFSET, RANDOM_POS_PIXEL_OFFSET) * ViewGrid.PIXEL_SIZE;
        
        pos = Game.I.grid.FixPosDepthOnGrid(pos, 0);
        
        pos = ViewGrid.Align(pos, true);
        
        pos.z += addedZ;
        this.tr.position = pos;
    }
}

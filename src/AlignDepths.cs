/*
 * Snaps each direct child's z to the default terrain depth for its y, then aligns it on the grid;
 * runs at Start when activateOnStart is set, or from the inspector's context menu.
 */
using UnityEngine;

public class AlignDepths : MonoBehaviour
{
    public bool activateOnStart;
    void Start()
    {
        if (activateOnStart)
        {
            AlignChildren();
        }
    }

    [ContextMenu("AlignChildren")]
    void AlignChildren()
    {
        foreach (Transform child in transform)
        {
            // A child with the same name as this object is left where it is.
            if (child.name == name)
            {
                continue;
            }
            Vector3 pos = child.position;
            float ydepth = Game.I.mapController.GetDefaultTerrainDepth(pos.y);
            pos.z = ydepth;
            child.position = Game.I.grid.FixPosDepthOnGrid(pos, MapTerrain.BASE_TERRAIN_DEPTH);
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// The colours of the world through the day and its events (the sea, the side mists). Restoring
/// gives them back their default colours.
/// </summary>
public class DayColorHandler : MonoBehaviour
{
    [Tooltip("Seconds the colours take to come back")]
    public float restoreDuration = 0.5f;

    public IEnumerator RestoreDefaultColorsCO()
    {
        SeaCreator sea = FindObjectOfType<SeaCreator>();
        if (sea != null && sea.seaTerrainDef != null && sea.lakeTerrainDef != null && sea.seaPanel != null)
        {
            sea.RestoreSeaColor();
        }
        SideMistsController mists = Game.I.SideMistsController;
        if (mists != null && mists.defaultMists != null)
        {
            mists.SetSprites(SideMistsController.SideMistsType.Default);
        }
        if (restoreDuration > 0f)
        {
            yield return new WaitForSeconds(restoreDuration);
        }
    }
}

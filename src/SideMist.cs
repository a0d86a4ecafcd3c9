/*
 * Caches every child SpriteRenderer, inactive ones included, whenever the editor validates.
 */
using UnityEngine;

public class SideMist : MonoBehaviour
{
    public SpriteRenderer[] srs;

    public void OnValidate ()
    {
        srs = GetComponentsInChildren<SpriteRenderer>(true);
    }
}

/*
 * Tags a sky object, and SkyScreen indexes these by objectType.
 */
using UnityEngine;

public class SkyObject : MonoBehaviour
{
    public SkyObjectType objectType;
}

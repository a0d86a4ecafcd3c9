/*
 * Sets world rotation to zero every LateUpdate, cancelling any parent rotation.
 */
using UnityEngine;

public class KeepRotationUI : AbstractVisualKeeper
{
    void LateUpdate()
    {
        transform.eulerAngles = Vector3.zero;
    }
}

/*
 * Sets the Z rotation to the negated angle, so a positive angle turns clockwise on screen.
 */
using UnityEngine;

public class NextDayRotator : MonoBehaviour
{
    private void Update()
    {
        
    }

    public void SetAngle(float angle)
    {
        transform.localEulerAngles = new Vector3(0, 0, -angle);
    }
}

using UnityEngine;

public class SkySunMove : Move
{
    public float speedReduction = 0f;

    public float rotationSpeed = .1f;
    public Vector3 rotationDir = Vector3.left;
    
    void Update()
    {
        currentDirection = Vector3.RotateTowards(currentDirection, rotationDir, rotationSpeed * Time.deltaTime,
            0);
        // FloorToInt returns 1 only when speedReduction * deltaTime is 0, and 0 or less otherwise.
        currentPixelSpeed *= Mathf.FloorToInt(1f - speedReduction * Time.deltaTime);
    }
}

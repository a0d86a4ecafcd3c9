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
        // The factor stays just below 1 each frame, so the speed decays gradually.
        currentPixelSpeed *= 1f - speedReduction * Time.deltaTime;
    }
}

using UnityEngine;

/// <summary>
/// A sky or sea object drifting in a direction at a speed in pixels per second (clouds, the sun,
/// props on the sea). Initialise takes the current place as the start; ResetPosition puts it back
/// there; Show lets it drift. Subclasses steer currentDirection and currentPixelSpeed in Update;
/// the move itself is applied after them.
/// </summary>
public class Move : MonoBehaviour
{
    public Vector3 direction = Vector3.right;

    public float pixelSpeed = 8f;

    [Tooltip("With a random start the speed varies by up to this share")]
    public float randomSpeedShare = 0.25f;

    public Vector3 currentDirection;

    public float currentPixelSpeed;

    public bool moving;

    private Vector3 startLocalPos;

    private bool initialised;

    public void Initialise()
    {
        Initialise(false);
    }

    /// <summary>
    /// With randomStart the speed is varied a little (cosmetic), so objects spawned together do
    /// not move in step.
    /// </summary>
    public void Initialise(bool randomStart)
    {
        startLocalPos = transform.localPosition;
        initialised = true;
        ResetMotion();
        if (randomStart)
        {
            currentPixelSpeed *= 1f + randomSpeedShare * (CRandom.I.FloatCosmetic() * 2f - 1f);
            moving = true;
        }
    }

    /// <summary>
    /// The current place becomes the start.
    /// </summary>
    public void ReinitialisePosition()
    {
        startLocalPos = transform.localPosition;
        initialised = true;
    }

    public void ResetPosition()
    {
        if (!initialised)
        {
            ReinitialisePosition();
        }
        transform.localPosition = startLocalPos;
        ResetMotion();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        moving = true;
    }

    private void ResetMotion()
    {
        currentDirection = direction == Vector3.zero ? Vector3.zero : direction.normalized;
        currentPixelSpeed = pixelSpeed;
    }

    private void LateUpdate()
    {
        if (!moving)
        {
            return;
        }
        transform.localPosition += currentDirection * (ViewGrid.PixelToWorld(currentPixelSpeed) * Time.deltaTime);
    }
}

using UnityEngine;

/// <summary>
/// The wind over the village: a signed force (positive towards the east) that buildings pass to
/// their smoke and effects. It keeps the force it is given.
/// </summary>
public class WindHandler : MonoBehaviour
{
    [SerializeField]
    private float windForce;

    public float WindForce
    {
        get { return windForce; }
        set { windForce = value; }
    }
}

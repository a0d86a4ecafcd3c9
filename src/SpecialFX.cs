using UnityEngine;

/// <summary>
/// A special effect (fire, dust, sparkles...).
/// </summary>
public class SpecialFX : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    public virtual void Play()
    {
    }

    public virtual void Stop()
    {
    }

    public virtual void ApplyWind(float windForce)
    {
    }
}

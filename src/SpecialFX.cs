using UnityEngine;

/// <summary>
/// A special effect (fire, dust, sparkles...): whether it plays and the wind it is given.
/// </summary>
public class SpecialFX : MonoBehaviour
{
    public bool playOnAwake = true;

    public bool IsPlaying { get; private set; }

    /// <summary>
    /// The signed force of the wind blowing on the effect.
    /// </summary>
    public float Wind { get; private set; }

    protected virtual void Awake()
    {
        IsPlaying = playOnAwake;
    }

    public virtual void Play()
    {
        IsPlaying = true;
    }

    public virtual void Stop()
    {
        IsPlaying = false;
    }

    public virtual void ApplyWind(float windForce)
    {
        Wind = windForce;
    }
}

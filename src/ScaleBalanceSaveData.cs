using System;

/// <summary>
/// The saved state of one ScaleBalance.
/// </summary>
[Serializable]
public class ScaleBalanceSaveData : ISaveData
{
    public bool Enabled;
    public bool Destroyed;

    public override string ToString()
    {
        return $"enabled: {Enabled}";
    }
}

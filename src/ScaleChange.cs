using System;

/// <summary>
/// A change an effect makes to a scale: how much, and whether it is lucky (lowering the threat).
/// </summary>
[Serializable]
public class ScaleChange
{
    public ScaleDefinition scale;
    public int value;
    public bool lucky;
}

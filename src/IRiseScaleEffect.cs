using System.Collections.Generic;

/// <summary>
/// An effect that changes scales: it gets its changes from the data, and shows the scale and the
/// gem it affects (those of its first change).
/// </summary>
public interface IRiseScaleEffect
{
    List<ScaleChange> ScaleChanges { get; }

    void AddScale(ScaleDefinition scale, int value, bool lucky)
    {
        ScaleChanges.Add(new ScaleChange { scale = scale, value = value, lucky = lucky });
    }

    ScaleDefinition ScaleDef => ScaleChanges.FirstScale();

    ResourceType AffectedScaleGem => ScaleChanges.FirstGem();
}

/// <summary>
/// An effect that changes scales: it gets its changes from the data, and shows the scale and the
/// gem it affects.
/// </summary>
public interface IRiseScaleEffect
{
    void AddScale(ScaleDefinition scale, int value, bool lucky);
    ScaleDefinition ScaleDef { get; }
    ResourceType AffectedScaleGem { get; }
}

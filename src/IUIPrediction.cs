/// <summary>
/// A prediction shown in the predictions list.
/// </summary>
public interface IUIPrediction
{
    EventPrediction EventPrediction { get; }

    /// <summary>
    /// Shows the prediction as already revealed (its event known), with no reveal animation.
    /// </summary>
    void ForceHasRevealed();
}

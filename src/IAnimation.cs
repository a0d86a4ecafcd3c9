/// <summary>
/// A sprite animation that SyncAnimationsHandler can drive on the shared clock.
/// </summary>
public interface IAnimation
{
    void TickNextFrame(float time, int sharedFrameIndex);
}

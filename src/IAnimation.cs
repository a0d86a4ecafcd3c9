/// <summary>
/// A sprite animation that SyncAnimationsHandler can drive on the shared clock.
/// </summary>
public interface IAnimation
{
    void EnableAnimation();
    void DisableAnimation();
    void UpdateFrame(int frameIndex);
    void TickNextFrame(float time, int sharedFrameIndex);
    float GetTimer(float t);
}

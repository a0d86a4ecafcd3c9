/// <summary>
/// Where the side mists stand: at their back pose, pulled forward over the village, or hidden.
/// </summary>
public enum SideMistsPosition
{
    Back,
    Forward,
    Hidden
}

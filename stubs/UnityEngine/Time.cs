// Stand-in for UnityEngine.Time (Unity engine): the frame clock. Every EngineLoop.RunFrame advances it by
// EngineLoop.FixedStep (scaled by timeScale for time/deltaTime); realtimeSinceStartup follows the unscaled clock.
namespace UnityEngine
{
    public class Time
    {
        public static float time
        {
            get { return (float)EngineLoop.time; }
        }

        public static double timeAsDouble
        {
            get { return EngineLoop.time; }
        }

        public static float deltaTime
        {
            get { return EngineLoop.deltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return EngineLoop.deltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)EngineLoop.unscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineLoop.unscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)EngineLoop.unscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(EngineLoop.time - EngineLoop.levelLoadTime); }
        }

        public static int frameCount
        {
            get { return EngineLoop.frame; }
        }

        public static float timeScale
        {
            get { return EngineLoop.timeScale; }
            set { EngineLoop.timeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;
    }
}

// Stand-in for UnityEngine.Time (Unity engine): the frame clock. Every EngineLoop.RunFrame advances it by
// EngineLoop.FixedStep.
namespace UnityEngine
{
    public class Time
    {
        public static float time
        {
            get { return (float)EngineLoop.time; }
        }

        public static float deltaTime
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

        public static int frameCount
        {
            get { return EngineLoop.frame; }
        }
    }
}

// Stand-in for Unity's UnityEngine.Time (engine host, not rebuilt): advanced by EngineHost.Tick, one frame per call.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        internal static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
    }
}

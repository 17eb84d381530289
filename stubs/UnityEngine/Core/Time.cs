// Stand-in for Unity's Time: simulated clocks. Every frame lasts 1/60 s of unscaled time; scaled
// time follows timeScale; FixedUpdate runs on fixedDeltaTime steps of scaled time.
namespace UnityEngine
{
    public static class Time
    {
        private static float _deltaTime;
        private static float _fixedDeltaTime = 0.02f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float deltaTime { get { return PlayerLoop.InFixedStep ? _fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get { return PlayerLoop.FrameTime; } }
        public static float fixedDeltaTime { get { return _fixedDeltaTime; } set { _fixedDeltaTime = value; } }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = 0f;
            _deltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            _fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            _deltaTime = PlayerLoop.FrameTime * timeScale;
            time += _deltaTime;
            unscaledTime += PlayerLoop.FrameTime;
            // This advances by the simulated frame time only, unlike Unity, where
            // realtimeSinceStartup follows the wall clock.
            realtimeSinceStartup += PlayerLoop.FrameTime;
        }
    }
}

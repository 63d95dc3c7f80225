// Stand-in for UnityEngine.Time (Unity is not rebuilt here): a fixed, deterministic frame time.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime, realTime, sceneStart;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unlike Unity, deltaTime here never switches to fixedDeltaTime inside FixedUpdate.
        /// </summary>
        public static float deltaTime => StandIn.Engine.FrameTime * timeScale;
        public static float unscaledDeltaTime => StandIn.Engine.FrameTime;
        public static float fixedDeltaTime { get; set; } = StandIn.Engine.FrameTime;
        public static float time => scaledTime;
        public static float unscaledTime => realTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) { scaledTime += dt * timeScale; realTime += dt; frameCount++; }
        internal static void SceneLoaded() => sceneStart = scaledTime;
        internal static void Reset() { scaledTime = realTime = sceneStart = 0; frameCount = 0; timeScale = 1; }
    }
}

// Stand-in for UnityEngine.Time (simulated clock advanced by Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double t, ut;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)ut; } }
        /// <summary>
        /// Any value is kept here, unlike Unity, which rejects a value outside 0 to 100 with an
        /// error.
        /// </summary>
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            t = ut = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            t += deltaTime;
            ut += dt;
        }
    }
}

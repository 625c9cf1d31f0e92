// Stand-in for UnityEngine.Time (simulated clock advanced by Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double t, ut, levelStart;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get { return (float)t; } }
        public static float unscaledTime { get { return (float)ut; } }
        public static float realtimeSinceStartup { get { return (float)ut; } }
        public static float timeSinceLevelLoad { get { return (float)(t - levelStart); } }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            t = ut = levelStart = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            if (deltaTime > 0) fixedDeltaTime = deltaTime;
            t += deltaTime;
            ut += dt;
        }
    }
}

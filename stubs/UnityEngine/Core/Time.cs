// Stand-in for UnityEngine.Time: clocks advanced by Engine.Step (real time follows the steps, so runs are repeatable).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        static float levelLoadTime;

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            realtimeSinceStartup += step;
            // deltaTime here is the whole step times timeScale with no cap; Unity also limits it
            // by Time.maximumDeltaTime, which this stub lacks.
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        /// <summary>While FixedUpdate runs, deltaTime reads fixedDeltaTime; returns the frame's value to restore.</summary>
        internal static float BeginFixed()
        {
            float frameDelta = deltaTime;
            deltaTime = fixedDeltaTime;
            return frameDelta;
        }

        internal static void EndFixed(float frameDelta)
        {
            deltaTime = frameDelta;
        }

        internal static void Reset()
        {
            time = 0f;
            levelLoadTime = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}

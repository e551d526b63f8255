// Engine stand-in (not Unity): Time (virtual clock advanced by Engine.Step) and Debug (log to standard output).
using System;

namespace UnityEngine
{
    public class Time
    {
        static float scaledTime, realTime, scale = 1, delta, levelStart;
        static int frames;
        internal static bool inFixedStep;

        public static float time => scaledTime;
        public static float deltaTime => inFixedStep ? Engine.FixedStep : delta;
        public static float unscaledTime => realTime;
        public static float realtimeSinceStartup => realTime;
        public static float fixedDeltaTime => Engine.FixedStep;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float timeSinceLevelLoad => scaledTime - levelStart;
        public static int frameCount => frames;

        internal static void BeginFrame(float step)
        {
            frames++;
            delta = step * scale;
            scaledTime += delta;
            realTime += step;
        }
        internal static void LevelLoaded() => levelStart = scaledTime;
        internal static void Reset() { scaledTime = realTime = delta = levelStart = 0; scale = 1; frames = 0; inFixedStep = false; }
    }

    public class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Engine.Report(exception);
        /// <summary>
        /// The DrawLine and DrawRay overloads draw nothing here; Unity shows these lines in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}

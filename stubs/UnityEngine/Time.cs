// Part of the stand-in for the Unity engine: Time on a fixed simulated frame of Host.FrameTime seconds.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float time => (float)Engine.time;
        public static float deltaTime => Host.FrameTime * timeScale;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static float unscaledDeltaTime => Host.FrameTime;
    }
}

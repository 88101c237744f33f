// Stand-in for Unity's Time (a fixed step set by the Host).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}

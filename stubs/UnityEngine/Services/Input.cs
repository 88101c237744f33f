// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase (fed by the Host through Engine).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// Only four of Unity's Touch members are kept; tapCount, deltaTime and the rest are absent.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static int touchCount => current.Length;

        public static Touch[] touches => (Touch[])current.Clone();

        internal static void SetKeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void SetTouches(Touch[] touches)
        {
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        // After a frame: key downs end; held touches become Stationary, lifted ones go.
        internal static void EndFrame()
        {
            keysDown.Clear();
            var held = new List<Touch>();
            foreach (Touch t in current)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                Touch s = t;
                s.phase = TouchPhase.Stationary;
                s.deltaPosition = new Vector2(0f, 0f);
                held.Add(s);
            }
            current = held.ToArray();
        }
    }
}

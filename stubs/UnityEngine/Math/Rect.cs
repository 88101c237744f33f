// Stand-in for Unity's Rect (position and size in pixels).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float width;

        public Rect(float x, float y, float width, float height)
        {
            this.width = width;
        }
    }
}

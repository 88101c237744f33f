// Stand-in for Unity's AnimationCurve, Gradient, GradientColorKey and GradientAlphaKey.
using System;

namespace UnityEngine
{
    // Only held by a serialized field; nothing evaluates it.
    [Serializable]
    public class AnimationCurve
    {
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;

        /// <summary>
        /// The time argument is ignored and no time is stored in this stub, unlike Unity, whose
        /// GradientColorKey keeps it in a time field.
        /// </summary>
        public GradientColorKey(Color col, float time)
        {
            color = col;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField]
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField]
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = (GradientColorKey[])value.Clone(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}

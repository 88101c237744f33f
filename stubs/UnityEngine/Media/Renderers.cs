// Stand-in for Unity's renderers, Mesh blend shapes, ParticleSystem and ShadowCastingMode (state only; nothing is drawn).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] private bool m_ReceiveShadows = true;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        public Material material
        {
            // Returns the shared material itself. Unity instead gives this renderer its own copy
            // on first access, so a change made here reaches every user of the material.
            get => m_Material;
            set => m_Material = value;
        }

        public ShadowCastingMode shadowCastingMode
        {
            get => m_CastShadows;
            set => m_CastShadows = value;
        }

        public bool receiveShadows
        {
            get => m_ReceiveShadows;
            set => m_ReceiveShadows = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        [SerializeField] private List<string> m_BlendShapeNames = new List<string>();

        public int GetBlendShapeIndex(string blendShapeName) => m_BlendShapeNames.IndexOf(blendShapeName);

        public int blendShapeCount => m_BlendShapeNames.Count;

        public string GetBlendShapeName(int shapeIndex) => m_BlendShapeNames[shapeIndex];

        // Only the shape's name is kept (the Host names a face's shapes this way).
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!m_BlendShapeNames.Contains(shapeName))
            {
                m_BlendShapeNames.Add(shapeName);
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private List<float> m_BlendShapeWeights = new List<float>();

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        public float GetBlendShapeWeight(int index) => index >= 0 && index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0)
            {
                return;
            }
            while (m_BlendShapeWeights.Count <= index)
            {
                m_BlendShapeWeights.Add(0f);
            }
            m_BlendShapeWeights[index] = Mathf.Clamp(value, 0f, 100f);
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
        }

        public float startWidth
        {
            get => m_StartWidth;
            set => m_StartWidth = value;
        }

        public float endWidth
        {
            get => m_EndWidth;
            set => m_EndWidth = value;
        }

        // A copy, as Unity returns; assign it back to change the line's colours.
        public Gradient colorGradient
        {
            get
            {
                Gradient g = new Gradient();
                g.SetKeys((GradientColorKey[])m_ColorKeys.Clone(), (GradientAlphaKey[])m_AlphaKeys.Clone());
                return g;
            }
            set
            {
                m_ColorKeys = (GradientColorKey[])value.colorKeys.Clone();
                m_AlphaKeys = (GradientAlphaKey[])value.alphaKeys.Clone();
            }
        }

        public Color startColor
        {
            get => GetColor(0, 0);
            set => SetColor(0, 0, value);
        }

        public Color endColor
        {
            get => GetColor(m_ColorKeys.Length - 1, m_AlphaKeys.Length - 1);
            set => SetColor(m_ColorKeys.Length - 1, m_AlphaKeys.Length - 1, value);
        }

        private Color GetColor(int ci, int ai)
        {
            Color c = m_ColorKeys[ci].color;
            return new Color(c.r, c.g, c.b, m_AlphaKeys[ai].alpha);
        }

        private void SetColor(int ci, int ai, Color value)
        {
            m_ColorKeys[ci].color = new Color(value.r, value.g, value.b, 1f);
            m_AlphaKeys[ai].alpha = value.a;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing here; Unity's Play starts the system emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }
}

// Stand-in for Unity's Camera and Light (state only; nothing is rendered). While XR is on, a camera follows the head pose.
using UnityEngine.XR;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private int m_CullingMask = -1;

        public int cullingMask
        {
            get => m_CullingMask;
            set => m_CullingMask = value;
        }

        /// <summary>
        /// The body is empty and this stub keeps no aspect, while Unity's ResetAspect sets the
        /// camera's aspect back to the screen's aspect ratio.
        /// </summary>
        public void ResetAspect()
        {
        }

        private void Update() => FollowHead();

        private void LateUpdate() => FollowHead();

        private void FollowHead()
        {
            if (XRSettings.enabled)
            {
                transform.localPosition = InputTracking.GetLocalPosition(XRNode.CenterEye);
                transform.localRotation = InputTracking.GetLocalRotation(XRNode.CenterEye);
            }
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }
    }
}

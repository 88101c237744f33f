/*
 * Starts an ARKit world-tracking session with horizontal plane detection, gravity alignment, point
 * cloud data and light estimation. Each frame it copies the camera pose's position onto vrCamera's
 * local position.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class PositionTracker : MonoBehaviour
{
    public Transform vrCamera;

    UnityARSessionNativeInterface m_session;

    void Start()
    {
        Application.targetFrameRate = 60;

        m_session = UnityARSessionNativeInterface.GetARSessionNativeInterface();

        ARKitWorldTrackingSessionConfiguration config = new ARKitWorldTrackingSessionConfiguration();
        config.planeDetection = UnityARPlaneDetection.Horizontal;
        config.alignment = UnityARAlignment.UnityARAlignmentGravity;
        config.getPointCloudData = true;
        config.enableLightEstimation = true;
        m_session.RunWithConfig(config);
    }

    void Update()
    {
        if (vrCamera != null)
        {
            Matrix4x4 cameraPose = m_session.GetCameraPose();
            // Only the translation is taken from the pose; vrCamera's rotation is not touched
            // here.
            vrCamera.localPosition = UnityARMatrixOps.GetPosition(cameraPose);
        }
    }
}

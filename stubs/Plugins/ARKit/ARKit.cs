// Stand-in for the ARKit plugin's session interface and matrix types (UnityEngine.XR.iOS); the device pose is set by the Host.
namespace UnityEngine.XR.iOS
{
    public enum UnityARPlaneDetection { Horizontal = 1 }

    public enum UnityARAlignment { UnityARAlignmentGravity }

    public struct ARKitWorldTrackingSessionConfiguration
    {
        public UnityARAlignment alignment;
        public UnityARPlaneDetection planeDetection;
        public bool getPointCloudData;
        public bool enableLightEstimation;
    }

    public struct UnityARMatrix4x4
    {
        public Vector4 column0;
        public Vector4 column1;
        public Vector4 column2;
        public Vector4 column3;

        public UnityARMatrix4x4(Vector4 c0, Vector4 c1, Vector4 c2, Vector4 c3)
        {
            column0 = c0;
            column1 = c1;
            column2 = c2;
            column3 = c3;
        }
    }

    public class UnityARSessionNativeInterface
    {
        private static UnityARSessionNativeInterface session;
        private static Matrix4x4 pose = new Matrix4x4(new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));

        public static UnityARSessionNativeInterface GetARSessionNativeInterface() => session ??= new UnityARSessionNativeInterface();

        // Host/tests: the device's pose in Unity's space; it is kept as ARKit gives it (right-handed, z flipped).
        public static void SetDevicePose(Vector3 position, Quaternion rotation)
        {
            Vector3 x = rotation * Vector3.right, y = rotation * Vector3.up, z = rotation * Vector3.forward;
            pose = new Matrix4x4(new Vector4(x.x, x.y, -x.z, 0), new Vector4(y.x, y.y, -y.z, 0), new Vector4(-z.x, -z.y, z.z, 0), new Vector4(position.x, position.y, -position.z, 1));
        }

        public void RunWithConfig(ARKitWorldTrackingSessionConfiguration config)
        {
        }

        public Matrix4x4 GetCameraPose() => pose;
    }

    public static class UnityARMatrixOps
    {
        // ARKit's right-handed position to Unity's left-handed one.
        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            Vector4 p = matrix.GetColumn(3);
            return new Vector3(p.x, p.y, -p.z);
        }
    }
}

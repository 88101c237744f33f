// Stand-in for Unity's XR settings and head tracking (UnityEngine.XR); the head pose comes from the Host.
namespace UnityEngine.XR
{
    public enum XRNode { CenterEye, Head }

    public static class XRSettings
    {
        private static bool on = true;

        public static bool enabled
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    Engine.Print("[xr] enabled=" + value);
                }
            }
        }

        public static string loadedDeviceName { get; private set; } = "cardboard";

        // Loads at once (Unity: at the end of the frame); "None" unloads and turns XR off.
        public static void LoadDeviceByName(string deviceName)
        {
            loadedDeviceName = deviceName == "None" ? "" : deviceName;
            if (loadedDeviceName == "")
            {
                enabled = false;
            }
        }
    }

    public static class InputTracking
    {
        private static Vector3 headPosition;
        private static Quaternion headRotation = Quaternion.identity;

        internal static void SetHeadPose(Vector3 position, Quaternion rotation)
        {
            headPosition = position;
            headRotation = rotation;
        }

        public static Vector3 GetLocalPosition(XRNode node) => node == XRNode.CenterEye || node == XRNode.Head ? headPosition : Vector3.zero;

        public static Quaternion GetLocalRotation(XRNode node) => node == XRNode.CenterEye || node == XRNode.Head ? headRotation : Quaternion.identity;
    }
}

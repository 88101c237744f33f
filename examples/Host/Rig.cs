// Host: the player rig every room scene holds (camera with the gaze pointer, eyelid fade, ThumbCon controller).
using UnityEngine;
using UnityEngine.EventSystems;
using B = Host.Build;

namespace Host
{
    /// <summary>
    /// References to the parts of a built rig, for scene builders that wire room scripts to the
    /// player.
    /// </summary>
    public class Rig
    {
        public Transform Player;
        public Transform Head;
        public Camera Camera;
        public TCVRController Controller;
        public BlinkFadeManager Blink;
        public WorldAlertManager WorldAlert;

        // Layer names the scripts use, from 8 on (the names Unity keeps in the project settings).
        static readonly string[] layers = { "Actor", "TutorialStart", "TipsCollider", "Reaction", "Teleport" };

        /// <summary>
        /// Each call records the name with the engine again and returns its number; "Teleport", at
        /// index 4, gives 12.
        /// </summary>
        public static int Layer(string name)
        {
            int i = System.Array.IndexOf(layers, name);
            Engine.SetLayerName(8 + i, name);
            return 8 + i;
        }

        // Player root at `position` facing `yaw`: Head (1.2 m up) / Main Camera (gaze pointer, eyelids,
        // world alert), a TCVRController with its teleport, an EventSystem.
        public static Rig Build(Vector3 position, float yaw = 0f, bool worldAlert = false)
        {
            // Every layer name is recorded before any part of the rig is built.
            foreach (string n in layers)
            {
                Layer(n);
            }
            Rig rig = new Rig();
            rig.Player = B.Go("Player").transform;
            rig.Player.position = position;
            rig.Player.rotation = Quaternion.Euler(0, yaw, 0);
            rig.Head = B.Go("Head", rig.Player).transform;
            rig.Head.localPosition = new Vector3(0, 1.2f, 0);
            GameObject cam = B.Go("Main Camera", rig.Head, typeof(Camera), typeof(VRBaseRaycaster), typeof(VRDeviceHead));
            // The tag lets Commands.Gaze find this camera first.
            cam.tag = "MainCamera";
            rig.Camera = cam.GetComponent<Camera>();

            GameObject fade = B.Go("BlinkFade", cam.transform, typeof(Canvas));
            rig.Blink = B.Add<BlinkFadeManager>(fade);
            // The two eyelids sit 750 units above and below the centre of the fade canvas.
            B.Set(rig.Blink, "top", Lid("Top", fade.transform, 750));
            B.Set(rig.Blink, "under", Lid("Under", fade.transform, -750));

            if (worldAlert)
            {
                GameObject go = B.Go("WorldAlert", cam.transform, typeof(Canvas));
                rig.WorldAlert = B.Add<WorldAlertManager>(go);
                Transform contents = B.Go("Contents", go.transform).transform;
                B.Set(rig.WorldAlert, "contents", contents);
                B.Set(rig.WorldAlert, "noticeText", B.Text("Notice", contents));
                // The world alert's contents start hidden.
                contents.gameObject.SetActive(false);
            }

            GameObject tc = B.Go("TCVRController");
            rig.Controller = B.Add<TCVRController>(tc);
            // The controller is given the player root, head and camera that were built above.
            rig.Controller.targetPlayer = rig.Player;
            rig.Controller.playerHead = rig.Head;
            rig.Controller.playerCamera = rig.Camera;
            B.Go("TeleportPoint", tc.transform, typeof(SpriteRenderer));
            // Expects a TCVRTeleport on the controller object once TCVRController has been added;
            // the lines after this set fields on it.
            TCVRTeleport teleport = tc.GetComponent<TCVRTeleport>();
            // Masks have one bit for each layer: layer 12 gives 1 << 12 = 4096. Layer 2 is Unity's
            // built-in Ignore Raycast layer, mask 4.
            B.Set(teleport, "raycastLayer", (LayerMask)(1 << Layer("Teleport")));
            B.Set(teleport, "ignoreLayer", (LayerMask)(1 << 2));
            B.Set(teleport, "rayOrigin", B.Go("RayOrigin", rig.Head).transform);
            B.Set(teleport, "enableIcon", B.Sprite("teleport_on"));
            B.Set(teleport, "disableIcon", B.Sprite("teleport_off"));

            // Commands.Pointer builds its event data from EventSystem.current, so every room gets
            // an EventSystem.
            B.Go("EventSystem", null, typeof(EventSystem));
            return rig;
        }

        // A floor the teleport arc can land on.
        public static GameObject Floor(Transform parent, float size = 10f)
        {
            GameObject floor = B.Go("Floor", parent);
            floor.layer = Layer("Teleport");
            BoxCollider box = B.Add<BoxCollider>(floor);
            // A 0.1-high box centred 0.05 down spans y = -0.1 to 0, so its top lies flush with the
            // floor object's origin.
            box.center = new Vector3(0, -0.05f, 0);
            box.size = new Vector3(size, 0.1f, size);
            return floor;
        }

        static RectTransform Lid(string name, Transform parent, float y)
        {
            // The lid's RectTransform is added to the object as a component and placed by its
            // local y.
            RectTransform lid = B.Add<RectTransform>(B.Go(name, parent));
            lid.localPosition = new Vector3(0, y, 0);
            return lid;
        }
    }
}

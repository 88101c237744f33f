/*
 * Tests single components in an empty Stage scene instead of through an app's builders. Objects
 * are made by hand, private fields are filled with Build.Set, and Engine.Step or Engine.Run
 * advance frames before the assertions. The cases cover XR switch-off on scene change, AR matrix
 * and vector conversions, time-of-day bands and their skies, Config values read from PlayerPrefs,
 * and a set of small UI, animation and scene-change parts. Several tests set static state, such as
 * HideObject.show, AppBuildSettings.ActiveTitle or XRSettings, before they create the objects
 * under test.
 */
using System;
using GlobalConfig;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.iOS;
using Utils;
using Xunit;
using Build = Host.Build;

namespace Game.Tests
{
    public class PartsTests : EngineTest
    {
        // An empty scene to make objects in, and a second one to change to.
        private static void Stage()
        {
            // Both builders are empty, so the scenes hold only what a test creates. Next is only a
            // load target for LoadScene and Transition.
            Engine.RegisterScene("Stage", () => { });
            Engine.RegisterScene("Next", () => { });
            Engine.Start("Stage");
            Engine.Step();
        }

        /// <summary>
        /// Fills the manager's four private environment fields and pairs enum value i with
        /// skies[i], so callers can index skies by a band's number. For example, i = 2 builds the
        /// evening object and the environment for TimeZone value 2.
        /// </summary>
        private static TimeZoneManager Skies(GameObject[] skies)
        {
            TimeZoneManager manager = new GameObject("Sky").AddComponent<TimeZoneManager>();
            string[] fields = { "morning", "afternoon", "evening", "night" };
            for (int i = 0; i < 4; i++)
            {
                skies[i] = new GameObject(fields[i]);
                Build.Set(manager, fields[i], new TimeZoneManager.Environment((TimeZoneManager.TimeZone)i, skies[i], Color.white));
            }
            Engine.Step();
            return manager;
        }

        [Fact]
        public void J24_XrOffAtFirstSceneChangeAndPosesFollowed()
        {
            // XR is on, with a device loaded, before any part exists.
            XRSettings.LoadDeviceByName("cardboard");
            XRSettings.enabled = true;
            Stage();
            GameObject detector = new GameObject("Detector", typeof(VRDeviceDetector));
            GameObject head = new GameObject("Head", typeof(VRDeviceHead));
            // DontDestroyOnLoad keeps both objects across LoadScene. The detector is still gone
            // after the first load, so it was destroyed by code rather than unloaded with the
            // scene.
            UnityEngine.Object.DontDestroyOnLoad(detector);
            UnityEngine.Object.DontDestroyOnLoad(head);
            Transform arCamera = new GameObject("ARCamera").transform;
            new GameObject("Tracker").AddComponent<PositionTracker>().vrCamera = arCamera;
            // While XR is on, the head keeps a zero local position despite this pose. Once the
            // load has turned XR off, the same pose (0.1, 1.5, 0.2) with yaw 30 shows on the head
            // transform.
            Engine.SetHeadPose(new Vector3(0.1f, 1.5f, 0.2f), Quaternion.Euler(0, 30, 0));
            // The tracker copies the AR session's device position (1, 2, 3) onto the transform set
            // as vrCamera.
            UnityARSessionNativeInterface.SetDevicePose(new Vector3(1, 2, 3), Quaternion.identity);
            Engine.Step(2);
            Assert.Equal(Vector3.zero, head.transform.localPosition);
            Assert.Equal(new Vector3(1, 2, 3), arCamera.localPosition);
            Assert.Equal(60, Application.targetFrameRate);

            // The first scene change is expected to disable XR, clear the loaded device name and
            // destroy the detector.
            SceneManager.LoadScene("Next");
            Engine.Step(2);
            Assert.False(XRSettings.enabled);
            Assert.Equal("", XRSettings.loadedDeviceName);
            // Unity's overloaded == reports a destroyed object as null. Assert.Null on the bare
            // reference would not see that.
            Assert.True(detector == null);
            Assert.Equal(new Vector3(0.1f, 1.5f, 0.2f), head.transform.localPosition);
            Assert.Equal(30f, head.transform.localRotation.eulerAngles.y, 3);
            Engine.SetHeadPose(Vector3.zero, Quaternion.identity);

            // Second round: with a VRDeviceController kept across the load, XR stays enabled, yet
            // the new detector is still destroyed.
            XRSettings.LoadDeviceByName("cardboard");
            XRSettings.enabled = true;
            detector = new GameObject("Detector", typeof(VRDeviceDetector));
            UnityEngine.Object.DontDestroyOnLoad(detector);
            UnityEngine.Object.DontDestroyOnLoad(new GameObject("Keep", typeof(VRDeviceController)));
            SceneManager.LoadScene("Stage");
            Engine.Step(2);
            Assert.True(XRSettings.enabled);
            Assert.True(detector == null);
        }

        [Fact]
        public void ArStateVectorsMatricesAndBytesRoundTrip()
        {
            Vector4 v = new Vector4(1, -2, 3.5f, 4);
            SerializableVector4 sv = v;
            Assert.Equal(v, (Vector4)sv);
            Matrix4x4 m = new Matrix4x4(v, new Vector4(5, 6, 7, 8), new Vector4(9, 10, 11, 12), new Vector4(13, 14, 15, 16));
            // Matrix to serializable form to bytes and back must give an equal Matrix4x4. The two
            // null cases at the end return null rather than throwing.
            byte[] bytes = ((serializableUnityARMatrix4x4)m).SerializeToByteArray();
            Assert.Equal(m, (Matrix4x4)bytes.Deserialize<serializableUnityARMatrix4x4>());
            // The serializable form also converts to and from UnityARMatrix4x4, whose column3
            // holds the matrix's fourth column.
            UnityARMatrix4x4 ar = (serializableUnityARMatrix4x4)m;
            Assert.Equal(m.GetColumn(3), ar.column3);
            Assert.Equal(m, (Matrix4x4)(serializableUnityARMatrix4x4)ar);
            Assert.Null(((object)null).SerializeToByteArray());
            Assert.Null(((byte[])null).Deserialize<SerializableVector4>());
        }

        [Fact]
        public void J25_BandFromClockShowsItsEnvironmentAndSettingsRead()
        {
            Stage();
            GameObject[] skies = new GameObject[4];
            Skies(skies);
            // UpdateTimeZone returns the band for the current local hour and also stores it in
            // Config.TimeZone.
            Config.TimeZoneList band = Config.UpdateTimeZone();
            Assert.Equal(band, Config.TimeZone);
            // Exactly one sky is active: the one whose index equals the band's number.
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(i == (int)band, skies[i].activeSelf);
            }
            // A stored 1 reads as Mono, ThumbCon and Mid.
            PlayerPrefs.SetInt(Keys.CONFIG_VRMODE, 1);
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 1);
            PlayerPrefs.SetInt(Keys.CONFIG_GRAPHICS, 1);
            Assert.Equal(Config.VRMode.Mono, Config.GetConfigByVRMode());
            Assert.Equal(Config.ThumbCon.ThumbCon, Config.GetConfigByThumbCon());
            Assert.Equal(Config.Graphics.Mid, Config.GetConfigByGraphics());
        }

        [Fact]
        public void HourBandsChangeAtTheirBoundaries()
        {
            Stage();
            GameObject[] skies = new GameObject[4];
            TimeZoneManager manager = Skies(skies);
            // TZ is saved here and restored in finally, with the cache cleared again, so later
            // tests see the process's own zone.
            string saved = System.Environment.GetEnvironmentVariable("TZ");
            // Hours sit on both sides of every change: Morning 5–8, Afternoon 9–15, Evening 16–18,
            // Night 19 through 4. Hour 0 checks the wrap past midnight.
            var cases = new (int hour, Config.TimeZoneList band)[]
            {
                (4, Config.TimeZoneList.Night), (5, Config.TimeZoneList.Morning), (8, Config.TimeZoneList.Morning),
                (9, Config.TimeZoneList.Afternoon), (15, Config.TimeZoneList.Afternoon), (16, Config.TimeZoneList.Evening),
                (18, Config.TimeZoneList.Evening), (19, Config.TimeZoneList.Night), (0, Config.TimeZoneList.Night),
            };
            try
            {
                foreach (var (hour, band) in cases)
                {
                    // The local clock shows `hour`: a fixed-offset zone (Etc/GMT-N is UTC+N).
                    int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
                    // Offsets above 14 become negative, so every result lies in −9..14, the span
                    // the Etc zones cover. The 18 above becomes −6.
                    offset = offset > 14 ? offset - 24 : offset;
                    // Etc names flip the sign, so −6 becomes Etc/GMT+6 and 0 becomes plain
                    // Etc/GMT.
                    System.Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset == 0 ? "" : (offset > 0 ? "-" : "+") + Math.Abs(offset)));
                    // TimeZoneInfo caches the local zone. Clearing the cache makes DateTime.Now
                    // read the new TZ.
                    TimeZoneInfo.ClearCachedData();
                    Assert.Equal(hour, DateTime.Now.Hour);
                    Assert.Equal(band, Config.UpdateTimeZone());
                    Assert.Equal((int)band, (int)manager.UpdateTimeZone());
                    Assert.True(skies[(int)band].activeSelf);
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("TZ", saved);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ConfigValuesForUnsetAndOddStoredValues()
        {
            Assert.Equal(Config.VRMode.Both, Config.GetConfigByVRMode());
            Assert.Equal(Config.ThumbCon.None, Config.GetConfigByThumbCon());
            Assert.Equal(Config.Graphics.Low, Config.GetConfigByGraphics());
            // Stored values are not plain casts: −1 reads as Mono and Move, and 7 reads as High.
            PlayerPrefs.SetInt(Keys.CONFIG_VRMODE, -1);
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, -1);
            PlayerPrefs.SetInt(Keys.CONFIG_GRAPHICS, 7);
            Assert.Equal(Config.VRMode.Mono, Config.GetConfigByVRMode());
            Assert.Equal(Config.ThumbCon.Move, Config.GetConfigByThumbCon());
            Assert.Equal(Config.Graphics.High, Config.GetConfigByGraphics());
            // A stored 2 also reads as Move and High, the same as the out-of-range values above.
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 2);
            PlayerPrefs.SetInt(Keys.CONFIG_GRAPHICS, 2);
            Assert.Equal(Config.ThumbCon.Move, Config.GetConfigByThumbCon());
            Assert.Equal(Config.Graphics.High, Config.GetConfigByGraphics());
        }

        [Fact]
        public void J27_SmallPartsDoWhatTheirCodeSays()
        {
            // The title is set before the parts exist, and the symbol check below expects
            // SymbolColor's elfColor.
            AppBuildSettings.ActiveTitle = AppBuildSettings.AppTitleList.ElfSwim;
            Stage();
            GameObject go = new GameObject("Parts", typeof(Animator), typeof(PlayTutorial));
            GameObject[] envs = { new GameObject("E0"), new GameObject("E1"), new GameObject("E2") };
            GameObject[] poses = { new GameObject("P0"), new GameObject("P1") };
            TimeSwitch timeSwitch = go.AddComponent<TimeSwitch>();
            Build.Set(timeSwitch, "envs", envs);
            Build.Set(timeSwitch, "pose", poses);
            Image symbol = new GameObject("Symbol").AddComponent<Image>();
            // Alpha 0.5 lets the check show that only red, green and blue are replaced.
            symbol.color = new Color(1, 1, 1, 0.5f);
            SymbolColor symbolColor = symbol.gameObject.AddComponent<SymbolColor>();
            UISpriteAnimation frames = new GameObject("Frames", typeof(Image)).AddComponent<UISpriteAnimation>();
            frames.m_Sprites = Build.Sprites("f0", "f1", "f2");
            frames.m_Interval = 0.1f;
            // With looping off and PlayOnAwake off, nothing shows until Play, and the last frame
            // stays afterwards.
            frames.m_Loop = false;
            frames.m_PlayOnAwake = false;
            Transform head = new GameObject("Head").transform;
            head.rotation = Quaternion.Euler(0, 90, 0);
            Transform canvas = new GameObject("Canvas").transform;
            UIFollowing following = go.AddComponent<UIFollowing>();
            Build.Set(following, "playerCamera", head);
            Build.Set(following, "playerCanvas", canvas);
            FollowingObject follower = go.AddComponent<FollowingObject>();
            follower.followerObject = new GameObject("Follower").transform;
            follower.targetObject = new GameObject("Target").transform;
            follower.targetObject.position = new Vector3(2, 0, 1);
            Sample sample = go.AddComponent<Sample>();
            sample.cube = new GameObject("Cube").AddComponent<MeshRenderer>();
            sample.cube.sharedMaterial = new Material(Shader.Find("Standard"));
            PlayerIntroductionController intro = go.AddComponent<PlayerIntroductionController>();
            Image logo = new GameObject("Logo").AddComponent<Image>();
            logo.color = new Color(1, 1, 1, 0);
            GameObject[] menu = { new GameObject("M0"), new GameObject("M1") };
            Array.ForEach(menu, m => m.SetActive(false));
            Build.Set(intro, "logo", logo);
            Build.Set(intro, "menuContents", menu);
            // Only Hidden, created after show is cleared, is asserted hidden.
            new GameObject("First", typeof(HideObject));
            HideObject.show = false;
            GameObject hidden = new GameObject("Hidden", typeof(HideObject));
            Engine.Step();

            Assert.False(hidden.activeSelf);
            Assert.Equal(new Color(symbolColor.elfColor.r, symbolColor.elfColor.g, symbolColor.elfColor.b, 0.5f), symbol.color);
            Assert.False(Debug.unityLogger.logEnabled);
            Assert.False(Printed("SafeArea"));
            // With three environments, the first switch leaves only E2 active and the second wraps
            // round to E0.
            timeSwitch.OnSwitchTimeZone();
            Assert.Equal(new[] { false, false, true }, Array.ConvertAll(envs, e => e.activeSelf));
            timeSwitch.OnSwitchTimeZone();
            timeSwitch.OnSwitchPose();
            Assert.Equal(new[] { true, false, false }, Array.ConvertAll(envs, e => e.activeSelf));
            Assert.Equal(new[] { false, true }, Array.ConvertAll(poses, e => e.activeSelf));
            // Starting from the Standard material's white, the first call gives green and the
            // second gives white. A third call, made after red was set from outside, also gives
            // white.
            sample.ColorChange();
            Assert.Equal(Color.green, sample.cube.sharedMaterial.color);
            sample.ColorChange();
            Assert.Equal(Color.white, sample.cube.sharedMaterial.color);
            sample.cube.sharedMaterial.color = new Color(1, 0, 0, 1);
            sample.ColorChange();
            Assert.Equal(Color.white, sample.cube.sharedMaterial.color);

            int done = 0;
            Image frame = frames.GetComponent<Image>();
            // 0.2 s passes before Play, and the Image has no sprite yet.
            Engine.Run(0.2f);
            Assert.Null(frame.sprite);
            // The done counter counts completion callbacks. ShowLogo runs on the same clock.
            frames.Play(() => done++);
            intro.ShowLogo();
            // With an interval of 0.1 s, f1 shows at 0.13 s and f2 at 0.26 s. By 0.39 s the
            // sequence has finished and the callback has run once.
            Engine.Run(0.13f);
            Assert.Equal("f1", frame.sprite.name);
            Engine.Run(0.13f);
            Assert.Equal("f2", frame.sprite.name);
            Assert.Equal(0, done);
            Engine.Run(0.13f);
            Assert.Equal(1, done);
            // About 1.2 s into ShowLogo, the logo is opaque, the canvas has the head's 90° yaw,
            // and the follower is within 0.05 of (2, 0, 1).
            Engine.Run(0.8f);
            Assert.Equal(1f, logo.color.a, 2);
            Assert.Equal(90f, canvas.eulerAngles.y, 0);
            Assert.True(Vector3.Distance(follower.followerObject.position, follower.targetObject.position) < 0.05f);
            // 4.1 s later the logo has faded back to 0. The finished animation still shows f2 and
            // has not called back again.
            Engine.Run(4.1f);
            Assert.Equal(0f, logo.color.a, 2);
            Assert.Equal("f2", frame.sprite.name);
            Assert.Equal(1, done);

            // ShowMenu turns the Animator off and activates every menu entry. Transition's load
            // takes effect on the next Step.
            intro.ShowMenu();
            Assert.False(go.GetComponent<Animator>().enabled);
            Assert.True(menu[0].activeSelf && menu[1].activeSelf);
            go.AddComponent<Transition>().OnTransition("Next");
            Engine.Step();
            Assert.Equal("Next", SceneManager.GetActiveScene().name);
        }
    }
}

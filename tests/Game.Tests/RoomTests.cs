/*
 * Drives whole app scenes end to end with Host.Commands text commands: wait advances engine time,
 * gaze and click target objects by hierarchy path, down/up press the process button, and touch and
 * key feed input. Before Start, Room writes two non-public static flags of the room type by
 * reflection and sets Config.TimeZone. Tests with launched false go through the wake-up sequence,
 * while those with true use the collection menus at once. Assertions read object activity,
 * PlayerPrefs keys, Config statics, Animator parameters and the printed sound, scene and quit
 * lines. Many waits fall just before and just after a change, so both sides are checked.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RoomTests : EngineTest
    {
        /// <summary>
        /// Reads the phase object's own active flag, not activeInHierarchy, so a phase counts as
        /// shown even while a parent is hidden.
        /// </summary>
        private static bool Shown(string phase) => Find("PlayerCanvas/TutorialPanel/Contents/" + phase).activeSelf;

        /// <summary>
        /// Keeps the process button down for 1.1 s of engine time, releases it and waits 0.6 s. The
        /// tests use one call per tutorial step.
        /// </summary>
        private static void Hold() => Do("down PlayerCanvas/ProcessButton", "wait 1.1", "up PlayerCanvas/ProcessButton", "wait 0.6");

        [Fact]
        public void J9_TutorialHoldsMissionsGazeAndTriggers()
        {
            Start("SagiriCasual", "Tutorial");
            // 0.2 s lets the first phase appear.
            Do("wait 0.2");
            Assert.True(Shown("INTRO"));
            Hold();
            Assert.True(Shown("TIPS_1") && !Shown("INTRO"));
            // Two more holds reach LOOK_AROUND. Its panel entry shows before the scene object of
            // that name, which the next hold activates along with the tutorial_start sound.
            Hold();
            Hold();
            Assert.True(Shown("LOOK_AROUND") && !Find("LOOK_AROUND").activeSelf);
            Hold();
            Assert.True(Find("LOOK_AROUND").activeSelf && Printed("play tutorial_start"));
            // The gaze target is still active after 0.9 s of gaze and gone by 1.1 s.
            Do("gaze LOOK_AROUND/GazeTarget", "wait 0.9");
            Assert.True(Find("LOOK_AROUND/GazeTarget").activeSelf);
            Do("wait 0.2");
            Assert.False(Find("LOOK_AROUND/GazeTarget").activeSelf);
            // Head rotation stays off while HEAD_ROTATE is only shown, and the following hold
            // turns it on. Vertical movement follows the same pattern, with horizontal movement
            // still off.
            Do("wait 3");
            Assert.True(Shown("HEAD_ROTATE") && !TCVRBehaviour.Instance.HeadRotationEnabled);
            Hold();
            Assert.True(TCVRBehaviour.Instance.HeadRotationEnabled);
            Do("gaze HEAD_ROTATE/GazeTarget", "wait 4");
            Assert.True(Shown("VERTICAL_MOVE") && !TCVRBehaviour.Instance.VerticalMoveEnabled);
            Hold();
            Assert.True(TCVRBehaviour.Instance.VerticalMoveEnabled && !TCVRBehaviour.Instance.HorizontalMoveEnabled);
            // Finger 0 drags from y 500 to y 750, with a delta of (0, 250). This finishes the
            // vertical-move step, which leads to TO_NEAR and the success sound.
            Do("touch 0 Began 200 500", "touch 0 Moved 200 750 0 250", "touch 0 Ended 200 750", "wait 3");
            Assert.True(Shown("TO_NEAR") && Printed("play tutorial_success"));
        }

        [Fact]
        public void TutorialTipsPanelHelpAndSkipToNextScene()
        {
            Start("SagiriCasual", "Tutorial");
            // nextScene is static and set before the tutorial runs, so the final skip lands on
            // Top.
            TCVRTutorial.nextScene = "Top";
            Do("wait 0.2");
            // Four holds pass the opening phases. The help tips must stay off at 9.5 s and appear
            // by 10.5 s, together with TapToSkip.
            for (int i = 0; i < 4; i++)
            {
                Hold();
            }
            Do("wait 9.5");
            Assert.False(Find("PlayerCanvas/HelpTips").GetComponent<Image>().enabled);
            Do("wait 1");
            Assert.True(Find("PlayerCanvas/HelpTips").GetComponent<Image>().enabled && Find("PlayerCanvas/ProcessButton/TapToSkip").activeSelf);
            // Each round looks down by 60° of pitch and holds. The tips move to y −300 and
            // TapToNext stays hidden every time. The first five rounds leave Tutorial active, and
            // the sixth loads nextScene.
            for (int i = 0; i < 6; i++)
            {
                Engine.SetHeadPose(Vector3.zero, Quaternion.Euler(60, 0, 0));
                Do("wait 0.1");
                Assert.Equal(new Vector3(0, -300f, 0), Find("PlayerCanvas/HelpTips").transform.localPosition);
                Assert.True(Find("PlayerCanvas/ProcessButton").activeSelf && !Find("PlayerCanvas/ProcessButton/TapToNext").activeSelf);
                Hold();
                Engine.SetHeadPose(Vector3.zero, Quaternion.identity);
                Do("wait 1");
                Assert.Equal(i < 5 ? "Tutorial" : "Top", SceneManager.GetActiveScene().name);
                if (i < 5)
                {
                    Hold();
                }
            }
            Assert.True(Printed("play tutorial_skip"));
        }

        /// <summary>
        /// GetField looks the flags up by name among non-public statics. If a name is not found it
        /// returns null and SetValue throws. The flags are written before Start, so the room's
        /// objects are created with them already set.
        /// </summary>
        private static void Room(System.Type room, bool launched, bool tutorialPlayed, GlobalConfig.Config.TimeZoneList zone)
        {
            room.GetField("launched", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, launched);
            room.GetField("isTutorialPlayed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, tutorialPlayed);
            GlobalConfig.Config.TimeZone = zone;
        }

        /// <summary>
        /// Degrees between two directions. The dot of the normalised vectors is cos θ, clamped to
        /// [−1, 1] so rounding cannot push Acos out of range, then multiplied by 57.29578 (180/π).
        /// </summary>
        private static float Angle(Vector3 a, Vector3 b) => System.MathF.Acos(System.Math.Clamp(Vector3.Dot(a.normalized, b.normalized), -1f, 1f)) * 57.29578f;

        /// <summary>
        /// Unlike Shown, this counts an object as inactive when any parent is inactive.
        /// </summary>
        private static bool Active(string path) => Find(path).activeInHierarchy;

        [Fact]
        public void J10_TopWakesTeachesOpensDoorAndStoresChoices()
        {
            Room(typeof(Top), false, false, GlobalConfig.Config.TimeZoneList.Evening);
            // A stored play count of 2 must read 3 after Start.
            PlayerPrefs.SetInt("vr_playcount", 2);
            PlayerPrefs.SetInt(GlobalConfig.Keys.CONFIG_THUMBCON, 1);
            Start("SagiriCasual", "Top");
            Assert.Equal(3, PlayerPrefs.GetInt("vr_playcount"));
            // Only the evening room is active, Actors/SagiriSwim stays inactive, and the actor
            // light takes the evening tint (1, 0.7, 0.5).
            Assert.True(Active("Rooms/RoomEvening") && !Active("Rooms/RoomAfternoon") && !Find("Actors/SagiriSwim").activeSelf);
            Assert.Equal(new Color(1f, 0.7f, 0.5f), Find("ActorLight").GetComponent<Light>().color);
            // With the head turned 90° in yaw, TutorialStart is absent at 8.5 s and present by 9.5
            // s.
            Engine.SetHeadPose(Vector3.zero, Quaternion.Euler(0, 90, 0));
            Do("wait 8.5");
            Assert.False(Active("TutorialStart"));
            Do("wait 1");
            Assert.True(Active("TutorialStart"));
            Do("gaze TutorialStart", "wait 0.1");
            Assert.True(Active("Tips/TutorialTips0") && !Active("Tips/TutorialTips1"));
            // Tips1 appears by 7 s. The gaze target appears 21 s later while the door is still
            // hidden, and EndTutorialTips appears 7 s after that.
            Do("wait 7");
            Assert.True(Active("Tips/TutorialTips1"));
            Do("wait 21");
            Assert.True(Active("TutorialGazeTarget") && !Active("Door"));
            Do("wait 7");
            Assert.True(Active("Tips/EndTutorialTips"));
            // 1.5 s of gaze on the tutorial target stores k_tutorial = 1, shows the door and hides
            // the end tips.
            Do("gaze TutorialGazeTarget", "wait 1.5");
            Assert.Equal(1, PlayerPrefs.GetInt("k_tutorial"));
            Assert.True(Active("Door") && !Active("Tips/EndTutorialTips"));

            // Gazing Exc1 hides it, shows its tip and stores k_tutorial_Exc1 = 1.
            Do("gaze Exc1", "wait 0.6");
            Assert.True(Active("Tips/ExcTips0") && !Active("Exc1"));
            Assert.Equal(1, PlayerPrefs.GetInt("k_tutorial_Exc1"));
            Do("gaze Door", "wait 2.5");
            Assert.True(Active("Actors/SagiriCasual"));
            // Once the actor is active, the camera's culling mask must include the Actor layer
            // bit.
            Assert.NotEqual(0, Find("Player/Head/Main Camera").GetComponent<Camera>().cullingMask & (1 << LayerMask.NameToLayer("Actor")));
            Do("wait 3");
            Assert.Equal(1f, Find("ActorLight").GetComponent<Light>().intensity, 1);
            Assert.True(Active("ExcursionsItems") && Active("Tips/ExcTips1"));
            Assert.True(Find("Actors/SagiriCasual").GetComponent<Animator>().GetBool("ROOM IN"));
            Assert.Equal(1, PlayerPrefs.GetInt("k_tutorial_1"));

            // Timer item 20 is stored as alermTimer 1200, that is 20 × 60.
            Do("click SceneSelect/Items/2", "click TimerSelect/Items/20", "click FigureSelect/Items/3");
            Assert.Equal((2, 1200f, 3), (GlobalConfig.Config.alermSceneIndex, GlobalConfig.Config.alermTimer, GlobalConfig.Config.figureIndex));
            Assert.True(Printed("play se_decision_2"));
            // Picking Night reloads Top, so the load line appears twice: the first load and the
            // reload. Config values survive the reload.
            Do("click TimeZoneSelect/Items/Night", "wait 1.2");
            Assert.Equal(GlobalConfig.Config.TimeZoneList.Night, GlobalConfig.Config.TimeZone);
            Assert.Equal(2, Engine.Output.Count(l => l == "[scene] load Top"));
            // After the reload, the door and figure icon 2 lead to the Figures scene, and
            // figureIndex now holds 2 instead of the 3 chosen earlier.
            Do("wait 1.2", "gaze Door", "wait 5.5", "gaze ExcursionsItems/FigureIcon2", "wait 1.7");
            Assert.Equal(("Figures", 2), (SceneManager.GetActiveScene().name, GlobalConfig.Config.figureIndex));
        }

        [Fact]
        public void J11_TopElfWakesActivatesActorOpensRoomAndLeaves()
        {
            // With the tutorial already played and the zone set to Morning, the flow skips
            // TutorialStart and uses the morning room, tint (1, 0.95, 0.85) and voice.
            Room(typeof(TopElf), false, true, GlobalConfig.Config.TimeZoneList.Morning);
            PlayerPrefs.SetInt(GlobalConfig.Keys.CONFIG_THUMBCON, 2);
            Start("ElfSwim", "Top (Elf)");
            // Nothing is stored yet, so the first launch stores a play count of 1.
            Assert.Equal(1, PlayerPrefs.GetInt("vr_playcount"));
            Assert.True(Active("Rooms/RoomMorning") && !Active("Rooms/RoomNight"));
            Assert.Equal(new Color(1f, 0.95f, 0.85f), Find("ActorLight").GetComponent<Light>().color);
            Engine.SetHeadPose(Vector3.zero, Quaternion.Euler(0, 90, 0));
            Do("wait 9.5");
            Assert.True(Active("StartCollider") && !Active("TutorialStart"));
            // 0.1 s of gaze already swaps Exc2 for its tip and stores k_tutorial_Exc2.
            Do("gaze Exc2", "wait 0.1");
            Assert.True(Active("Tips/ExcTips2") && !Active("Exc2"));
            Assert.Equal(1, PlayerPrefs.GetInt("k_tutorial_Exc2"));
            // 2 s of gaze on StartCollider hides it, sets ROOM IN and plays the morning voice
            // line.
            Do("gaze StartCollider", "wait 2");
            Assert.False(Active("StartCollider"));
            Assert.True(Find("ElfSwim").GetComponent<Animator>().GetBool("ROOM IN") && Printed("play voice_roommorning"));
            Do("gaze RoomDoor", "wait 1.5");
            // After the room door has been gazed, the menu items, tips and the actor's
            // EyeExtension are on.
            Assert.True(Active("ExcursionsItems") && Active("Tips/ExcTips1") && Find("ElfSwim").GetComponent<MirrorLight.EyeExtension>().enabled);
            Do("gaze ExcursionsItems/AlermIcon", "wait 1.7");
            Assert.Equal("Alerm (Elf)", SceneManager.GetActiveScene().name);
            // The Actor layer is still in the camera's mask after the change to Alerm (Elf).
            Assert.NotEqual(0, Find("Player/Head/Main Camera").GetComponent<Camera>().cullingMask & (1 << LayerMask.NameToLayer("Actor")));
        }

        [Fact]
        public void RoomsApplyThumbConSettingShowTipsOnceAndLeave()
        {
            // Runs both titles through ThumbCon settings 0, 1 and 2, each from a fresh engine. The
            // steps after the inner loop use the last start, setting 2.
            foreach ((string app, string scene) in new[] { ("SagiriSwim", "Top"), ("ElfSwim", "Top (Elf)") })
            {
                for (int setting = 0; setting < 3; setting++)
                {
                    // The constructor's reset covers only the first start, so each further start
                    // needs its own.
                    Engine.Reset();
                    Room(scene == "Top" ? typeof(Top) : typeof(TopElf), false, true, GlobalConfig.Config.TimeZoneList.Afternoon);
                    PlayerPrefs.SetInt(GlobalConfig.Keys.CONFIG_THUMBCON, setting);
                    // Marks the Exc1 hint as seen, so gazing it later shows neither the hint nor
                    // its tip.
                    PlayerPrefs.SetInt("k_tutorial_Exc1", 1);
                    Start(app, scene);
                    // Setting 0 gives ThumbCon off with both moves on. Setting 1 gives both on.
                    // Setting 2 gives ThumbCon on with the moves off.
                    Assert.Equal((setting != 0, setting != 2), (TCVRBehaviour.Instance.ThumbConEnabled, TCVRBehaviour.Instance.VerticalMoveEnabled && TCVRBehaviour.Instance.HorizontalMoveEnabled));
                }
                // SagiriSwim uses its own afternoon room. The afternoon light is white.
                Assert.True(Active(app == "SagiriSwim" ? "Rooms/RoomAfternoonSwim" : "Rooms/RoomAfternoon"));
                Assert.Equal(Color.white, Find("ActorLight").GetComponent<Light>().color);
                Do("wait 9.5", "gaze Exc1", "wait 0.1");
                Assert.False(Active("Exc1") || Active("Tips/ExcTips0"));
                // The titles name their doors differently. The quit icon followed by Escape prints
                // [quit] and leaves UserConfig active.
                Do(app == "SagiriSwim" ? "gaze Door" : "gaze RoomDoor", "wait 5", "click ExcursionsItems/QuitIcon", "key Escape", "wait 0.6");
                Assert.True(Printed("[quit]"));
                Assert.Equal("UserConfig", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void J12_CollectionMenusOpenChooseDecideAndClose()
        {
            // Because launched is true, the collection menus work right after Start.
            Room(typeof(Top), true, true, GlobalConfig.Config.TimeZoneList.Afternoon);
            Start("SagiriCasual", "Top");
            // An open collection hides AlermScenes and is fully visible after 0.3 s.
            Do("click Collections/AlermTimer/Open", "wait 0.3");
            Assert.False(Find("Collections/AlermScenes").activeSelf);
            Assert.Equal(1f, Find("Collections/AlermTimer/Collection").GetComponent<CanvasGroup>().alpha);
            // Deciding on 20 stores 1200, fades the collection to alpha 0, shows AlermScenes again
            // and sets the Open button's sprite to alermtimer_20.
            Do("click Collections/AlermTimer/Collection/20", "click Collections/AlermTimer/Collection/Decision", "wait 0.3");
            Assert.Equal(1200f, GlobalConfig.Config.alermTimer);
            Assert.True(Find("Collections/AlermScenes").activeSelf);
            Assert.Equal("alermtimer_20", Find("Collections/AlermTimer/Open").GetComponent<Image>().sprite.name);
            Assert.Equal(0f, Find("Collections/AlermTimer/Collection").GetComponent<CanvasGroup>().alpha);
            // Excursions hides its MenuPopUp while open, and its Close button shows it again.
            Do("click Collections/Excursions/Open");
            Assert.False(Find("Collections/Excursions/MenuPopUp").activeSelf);
            Do("click Collections/Excursions/Collection/Close");
            Assert.True(Find("Collections/Excursions/MenuPopUp").activeSelf);
            // Deciding on Night reloads Top, which is the second load line.
            Do("click Collections/TimeZone/Open", "click Collections/TimeZone/Collection/Night", "click Collections/TimeZone/Collection/Decision", "wait 1.2");
            Assert.Equal(GlobalConfig.Config.TimeZoneList.Night, GlobalConfig.Config.TimeZone);
            Assert.Equal(2, Engine.Output.Count(l => l == "[scene] load Top"));
            // Deciding without picking an item keeps the index already in Config, here 2. After
            // 1.2 s the Alerm scene is loaded.
            GlobalConfig.Config.alermSceneIndex = 2;
            Do("click Collections/AlermScenes/Open", "click Collections/AlermScenes/Collection/Decision");
            Assert.Equal(2, GlobalConfig.Config.alermSceneIndex);
            Do("wait 1.2");
            Assert.Equal("Alerm", SceneManager.GetActiveScene().name);
            // With index 2, gazing StartTrigger plays voice_alermtimeline2 and sets EMOTION 2, and
            // no exception line is printed.
            Do("gaze StartTrigger", "wait 3");
            Assert.True(Printed("[sound] play voice_alermtimeline2") && !Printed("[exception]"));
            Assert.Equal(2, Find("SagiriCasual").GetComponent<Animator>().GetInteger("EMOTION"));
        }

        [Fact]
        public void FigureMenuLoadsTheTitlesFigureScene()
        {
            Room(typeof(TopElf), true, true, GlobalConfig.Config.TimeZoneList.Afternoon);
            Start("ElfSwim", "Top (Elf)");
            // Gazing Decision while the collection is closed leaves the scene unchanged.
            Do("gaze Collections/Figures/Collection/Decision", "wait 1.2");
            Assert.Equal("Top (Elf)", SceneManager.GetActiveScene().name);
            // After item 3 is chosen, Decision loads the title's own figure scene, Figures (Elf).
            Do("click Collections/Figures/Open", "click Collections/Figures/Collection/3", "wait 0.3", "gaze Collections/Figures/Collection/Decision", "wait 2.2");
            Assert.Equal(3, GlobalConfig.Config.figureIndex);
            Assert.Equal("Figures (Elf)", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void J18_TimelineClipsDriveVoiceFaceGazeAndMotion()
        {
            Room(typeof(TopElf), true, true, GlobalConfig.Config.TimeZoneList.Night);
            Start("ElfSwim", "Top (Elf)");
            GameObject actor = Find("ElfSwim");
            Animator animator = actor.GetComponent<Animator>();
            SkinnedMeshRenderer face = Find("ElfSwim/Spine/Head/Face").GetComponent<SkinnedMeshRenderer>();
            // ActorActivate starts the actor's sequence, and each wait lands in a new state: voice
            // with the big mouth, looking at LookOut, blinking while looking at the camera, mouth
            // and blink off, eyes closed, then MOTION 1 with the eyes open.
            Find<TopElf>().ActorActivate();
            Do("wait 0.75");
            Assert.True(Printed("[sound] play voice_roomnight") && actor.GetComponent<UnityChanMorph>().useBigMouth);
            Do("wait 0.75");
            Assert.Equal("LookOut", actor.GetComponent<HeadLookController>().lookTarget.name);
            Do("wait 0.75");
            Assert.True(animator.GetBool("EYE BLINK") && actor.GetComponent<UnityChanMorph>().useBigMouth);
            Assert.Equal("Main Camera", actor.GetComponent<HeadLookController>().lookTarget.name);
            Do("wait 0.5");
            Assert.False(actor.GetComponent<UnityChanMorph>().useBigMouth);
            // Blend shape 0 drops to 0 once the big mouth ends.
            Assert.Equal(0f, face.GetBlendShapeWeight(0));
            Assert.False(animator.GetBool("EYE BLINK"));
            Do("wait 0.5");
            Assert.True(animator.GetBool("EYE CLOSE 1"));
            Do("wait 0.75");
            Assert.Equal(1, animator.GetInteger("MOTION"));
            Assert.False(animator.GetBool("EYE CLOSE 1"));

            // A hand-built timeline with four clips, all spanning 0–0.5 s, drives one actor
            // setting each.
            TimelineAsset timeline = new TimelineAsset();
            timeline.AddClip(new MotionlPlayableAsset { behaviourType = TimelinePlayableBehaviour.BehaviourType.Motion, motionType = MotionlPlayableAsset.MotionType.M3 }, 0, 0.5);
            timeline.AddClip(new FacialPlayableAsset { behaviourType = TimelinePlayableBehaviour.BehaviourType.LargeMouth }, 0, 0.5);
            timeline.AddClip(new FacialPlayableAsset { behaviourType = TimelinePlayableBehaviour.BehaviourType.Emotion, emotionType = FacialPlayableAsset.EmotionType.Sad1 }, 0, 0.5);
            timeline.AddClip(new FacialPlayableAsset { behaviourType = TimelinePlayableBehaviour.BehaviourType.Reaction }, 0, 0.5);
            PlayableDirector director = new GameObject("Reaction").AddComponent<PlayableDirector>();
            director.playableAsset = timeline;
            director.Play();
            // At 0.2 s, Sad1 has set EMOTION 4, REACTION is on, M3 has set MOTION 2 and the big
            // mouth is on.
            Do("wait 0.2");
            Assert.Equal(4, animator.GetInteger("EMOTION"));
            Assert.True(animator.GetBool("REACTION"));
            Assert.True(animator.GetInteger("MOTION") == 2 && actor.GetComponent<UnityChanMorph>().useBigMouth);
            // At 0.7 s, past every clip's end, MOTION is −1 and the big mouth is off.
            Do("wait 0.5");
            Assert.True(animator.GetInteger("MOTION") == -1 && !actor.GetComponent<UnityChanMorph>().useBigMouth);
        }

        [Fact]
        public void J19_ActorFaceHeadEyesAndLookAt()
        {
            Room(typeof(TopElf), true, true, GlobalConfig.Config.TimeZoneList.Afternoon);
            Start("ElfSwim", "Top (Elf)");
            GameObject actor = Find("ElfSwim");
            FacialController facial = actor.GetComponent<FacialController>();
            Animator animator = actor.GetComponent<Animator>();
            Transform head = Find("ElfSwim/Spine/Head").transform;
            Transform cam = Find("Player/Head/Main Camera").transform;
            // Each FacialController call sets one Animator parameter or the morph flag, and the
            // change can be read in the same frame.
            facial.SetEmition(3);
            facial.EyeBlink(true);
            facial.EyeClose(true);
            facial.SetMouth(true);
            Assert.Equal((3, true, true, true), (animator.GetInteger("EMOTION"), animator.GetBool("EYE BLINK"), animator.GetBool("EYE CLOSE 1"), actor.GetComponent<UnityChanMorph>().useBigMouth));

            Transform lookOut = Find("ElfSwim/LookOut").transform;
            // Angle between the head's forward direction and the direction from the head to a
            // target.
            float Off(Transform target) => Angle(head.forward, target.position - head.position);
            float before = Off(lookOut);
            // With false, the head turns more than 10° closer to LookOut within 2 s. With true, it
            // comes within 5° of the camera, with look-at weight 1 on the camera position.
            facial.SetHeadLookTarget(false);
            Do("wait 2");
            Assert.True(Off(lookOut) < before - 10f);
            facial.SetHeadLookTarget(true);
            Do("wait 2");
            Assert.True(Off(cam) < 5f);
            Assert.Equal(1f, animator.lookAtWeight);
            Assert.Equal(cam.position, animator.lookAtPosition);
            // The Tips object faces the camera to within 1°.
            Transform tips = Find("Tips").transform;
            Assert.True(Angle(tips.forward, cam.position - tips.position) < 1f);

            SkinnedMeshRenderer face = Find("ElfSwim/Spine/Head/Face").GetComponent<SkinnedMeshRenderer>();
            // With EyeExtension on and the camera at the zero pose, blend shape 1 is 0.
            actor.GetComponent<MirrorLight.EyeExtension>().enabled = true;
            Do("wait 0.2");
            Assert.Equal(0f, face.GetBlendShapeWeight(1));
            // Moves the head pose so the camera sits 0.1 m from the actor's head along −z. After 1
            // s there, blend shape 1 is 100, and 1 s after moving back it is 0 again.
            Engine.SetHeadPose(head.position - cam.parent.position + new Vector3(0, 0, -0.1f), Quaternion.identity);
            Do("wait 1");
            Assert.Equal(100f, face.GetBlendShapeWeight(1));
            Engine.SetHeadPose(Vector3.zero, Quaternion.identity);
            Do("wait 1");
            Assert.Equal(0f, face.GetBlendShapeWeight(1));
            // A 4 s stay close still ends with weight 0 one second after leaving.
            Engine.SetHeadPose(head.position - cam.parent.position + new Vector3(0, 0, -0.1f), Quaternion.identity);
            Do("wait 4");
            Engine.SetHeadPose(Vector3.zero, Quaternion.identity);
            Do("wait 1");
            Assert.Equal(0f, face.GetBlendShapeWeight(1));
        }

        [Fact]
        public void MouthWeightPerTitleAndSmileAndLookAtAxes()
        {
            Room(typeof(TopElf), true, true, GlobalConfig.Config.TimeZoneList.Afternoon);
            Start("ElfSwim", "Top (Elf)");
            SkinnedMeshRenderer face = Find("ElfSwim/Spine/Head/Face").GetComponent<SkinnedMeshRenderer>();
            // ElfSwim's resting value for blend shape 0 is 30, and SetSmile(true) drops it to 0
            // within 0.02 s.
            Assert.Equal(30f, face.GetBlendShapeWeight(0));
            Find("ElfSwim").GetComponent<FacialController>().SetSmile(true);
            Do("wait 0.02");
            Assert.Equal(0f, face.GetBlendShapeWeight(0));
            Find("ElfSwim").GetComponent<FacialController>().SetSmile(false);
            // Switching the title at run time turns the same weight into 80 by the next frame.
            AppBuildSettings.ActiveTitle = AppBuildSettings.AppTitleList.SagiriCasual;
            Do("wait 0.02");
            Assert.Equal(80f, face.GetBlendShapeWeight(0));

            Transform tips = Find("Tips").transform;
            // With LookAt's x and z axes turned off, only yaw follows the camera. Pitch stays 0
            // while yaw reaches 135° for a head pose at (1.2, 1, 0).
            Host.Build.Set(tips.GetComponent<LookAt>(), "x", false);
            Host.Build.Set(tips.GetComponent<LookAt>(), "z", false);
            Engine.SetHeadPose(new Vector3(1.2f, 1f, 0), Quaternion.identity);
            Do("wait 0.1");
            Assert.Equal(0f, tips.eulerAngles.x, 2);
            Assert.Equal(135f, tips.eulerAngles.y, 0);
        }
    }
}

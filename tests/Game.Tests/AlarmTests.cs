/*
 * Drives the alarm and figure-viewer scenes end to end. Each test sets Config, and sometimes
 * PlayerPrefs, starts an actor with a scene, and feeds Do steps such as gaze, click, enter, key
 * and wait. It then checks scene objects, animator parameters, CanvasGroup alpha and the lines the
 * engine printed. Several waits come in pairs that fall just before and just after a scene event,
 * so they pin its timing to a small window.
 */
using System.Linq;
using GlobalConfig;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AlarmTests : EngineTest
    {
        /// <summary>
        /// Camera-attached alert whose activeSelf and Notice text show whether the start prompt is
        /// up.
        /// </summary>
        const string Alert = "Player/Head/Main Camera/WorldAlert/Contents";

        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Counts output lines, not occurrences, matched by substring, so Count("[scene] load
        /// Alerm") would also count a line "[scene] load Alerm (Elf)".
        /// </summary>
        static int Count(string text) => Engine.Output.Count(line => line.Contains(text));

        static Animator Anim(string actor) => Find(actor).GetComponent<Animator>();

        static Vector3 At(string path) => Find(path).transform.position;

        /// <summary>
        /// The menu fades through its CanvasGroup: alpha is 1 after enter plus 0.3 s, and 0 after
        /// exit plus 0.3 s.
        /// </summary>
        static float Alpha(string path) => Find(path).GetComponent<CanvasGroup>().alpha;

        [Fact]
        public void J13_AlarmPlaysChosenTimelineCountsDownThenWakes()
        {
            // Index 2 is expected to pick the timeline with voice_alermtimeline2 and EMOTION 2;
            // the evening time zone selects RoomEvening and the orange actor light checked below.
            Config.alermSceneIndex = 2;
            Config.alermTimer = 10f;
            Config.TimeZone = Config.TimeZoneList.Evening;
            Start("SagiriSwim", "Alerm");
            Assert.True(Find("Rooms/RoomEvening").activeSelf && !Find("Rooms/RoomMorning").activeSelf);
            Assert.Equal(new Color(1f, 0.7f, 0.5f), Find("ActorLight").GetComponent<Light>().color);
            Assert.False(Find("SagiriSwim").activeSelf || Find("SagiriCasual").activeSelf);
            Do("wait 2.1");
            Assert.True(Find(Alert).activeSelf);
            Assert.Equal("紗霧のアイコンを注視して開始", Find(Alert + "/Notice").GetComponent<Text>().text);

            // A 1.1 s gaze acts as a click: the decision sound plays and the trigger and its arrow
            // hide. After 1.7 s more, the alert is gone and the chosen actor and timeline have
            // started.
            Do("gaze StartTrigger", "wait 1.1");
            Assert.True(Printed("[sound] play se_decision_1"));
            Assert.False(Find("StartTrigger").activeSelf || Find("StartTrigger/Arrow").activeSelf);
            Do("wait 1.7");
            Assert.False(Find(Alert).activeSelf);
            Assert.True(Find("SagiriSwim").activeSelf && !Find("SagiriCasual").activeSelf);
            Assert.True(Printed("[sound] play voice_alermtimeline2"));
            Assert.Equal(2, Anim("SagiriSwim").GetInteger("EMOTION"));
            // These waits straddle the wake-up. After 14 s the actor still stands at (0, 0, 2.5)
            // without WAKEUP. After 3.5 s more it is at WakeupPosition, the light matches
            // WakeupLightRotation and the first snooze voice has played.
            Do("wait 14");
            Assert.Equal(new Vector3(0, 0, 2.5f), At("SagiriSwim"));
            Assert.False(Anim("SagiriSwim").GetBool("WAKEUP"));
            Do("wait 3.5");
            Assert.Equal(At("WakeupPosition"), At("SagiriSwim"));
            Assert.True(Anim("SagiriSwim").GetBool("WAKEUP") && Find("WakeupTrigger").activeSelf);
            Assert.True(Find("ActorLight").transform.rotation == Find("WakeupLightRotation").transform.rotation);
            Assert.True(Printed("[sound] play voice_snoozetimeline0"));

            // Gazing at WakeupTrigger plays wakeuptimeline1 here, and ReturnTitle loads Top 0.6 s
            // later.
            Do("gaze WakeupTrigger", "wait 1.7");
            Assert.True(Printed("[sound] play voice_wakeuptimeline1"));
            Assert.False(Find("WakeupTrigger").activeSelf);
            Do("enter Menu", "wait 0.3");
            Assert.Equal(1f, Alpha("Menu"));
            Do("exit Menu", "wait 0.3");
            Assert.Equal(0f, Alpha("Menu"));
            Do("click Menu/ReturnTitle", "wait 0.6");
            Assert.Equal("Top", Scene);
        }

        [Fact]
        public void Alarm_SnoozesEvery120sLoopsAfterThreeAndWakeupTimelineByTimer()
        {
            Config.alermSceneIndex = 0;
            Config.alermTimer = 0.1f;
            Start("SagiriCasual", "Alerm");
            Do("click StartTrigger", "wait 9.5");
            Assert.True(Anim("SagiriCasual").GetBool("WAKEUP"));
            Assert.Equal(1, Count("voice_snoozetimeline0"));
            // Snoozes come 120 s apart: the first plays within the 9.5 s wait, none has followed
            // by 127.5 s, and one has by 130 s. By 480 s snoozetimeline2 and 3 have each played
            // once with LOOP still off; the next, before 490.5 s, replays snoozetimeline3 and sets
            // LOOP.
            Do("wait 118");
            Assert.Equal(0, Count("voice_snoozetimeline1"));
            Do("wait 2.5");
            Assert.Equal(1, Count("voice_snoozetimeline1"));
            Do("wait 350");
            Assert.Equal(1, Count("voice_snoozetimeline2"));
            Assert.Equal(1, Count("voice_snoozetimeline3"));
            Assert.False(Anim("SagiriCasual").GetBool("LOOP"));
            Do("wait 10.5");
            Assert.True(Anim("SagiriCasual").GetBool("LOOP"));
            Assert.Equal(2, Count("voice_snoozetimeline3"));

            // Wakeup is called directly with two timer values. Together they must play
            // wakeuptimeline1 once and wakeuptimeline0 once, so 600 and 600.5 choose different
            // wake-up timelines.
            Config.alermTimer = 600f;
            Find<Alerm>().Wakeup();
            Do("wait 0.6");
            Config.alermTimer = 600.5f;
            Find<Alerm>().Wakeup();
            Do("wait 0.6");
            Assert.Equal(1, Count("voice_wakeuptimeline1"));
            Assert.Equal(1, Count("voice_wakeuptimeline0"));
        }

        [Fact]
        public void Alarm_ReactsOnlyWhileLookingAtTheActor()
        {
            Config.alermSceneIndex = 1;
            Config.alermTimer = 60f;
            Start("SagiriCasual", "Alerm");
            // For 18 s the player gazes at the trigger rather than the actor, which gives no
            // REACTION and no reaction voice. After gazing at the actor's ReactionCollider, 10.5 s
            // is enough for both.
            Do("gaze StartTrigger", "wait 7", "wait 11");
            Assert.False(Anim("SagiriCasual").GetBool("REACTION"));
            Assert.False(Printed("voice_reactiontimeline"));
            Do("gaze SagiriCasual/ReactionCollider", "wait 10.5");
            Assert.True(Anim("SagiriCasual").GetBool("REACTION"));
            Assert.True(Printed("voice_reactiontimeline"));
        }

        [Fact]
        public void Alarm_ElfTextEarlyCloseReplayAndEscape()
        {
            // Elf variant: the notice names the elf, and Replay reloads the scene, so the first
            // load plus the replay gives 2 load lines. Entering the start trigger hides the alert
            // and arrow without a dwell, and Escape leads to Top (Elf).
            Start("ElfSwim", "Alerm (Elf)");
            Do("wait 2.1");
            Assert.Equal("エルフのアイコンを注視して開始", Find(Alert + "/Notice").GetComponent<Text>().text);
            Do("click Menu/Replay", "wait 1.6");
            Assert.Equal(2, Count("[scene] load Alerm (Elf)"));
            Do("enter StartTrigger", "wait 2.1");
            Assert.False(Find(Alert).activeSelf || Find("StartTrigger/Arrow").activeSelf);
            Do("key Escape", "wait 0.6");
            Assert.Equal("Top (Elf)", Scene);
        }

        [Fact]
        public void J14_VgAlarmPlaysCountsDownWakesAndLeaves()
        {
            Config.alermSceneIndex = 3;
            Config.alermTimer = 5f;
            // This runs the ElfSwim actor with index 3. The top eyelid starts below 700; the scene
            // must open it to 750 and switch the raycaster back on, which the test turns off just
            // before.
            Start("VirtualGate", "Alerm");
            Transform lid = Find("Player/Head/Main Camera/BlinkFade/Top").transform;
            Assert.True(lid.localPosition.y < 700f);
            VRBaseRaycaster.Instance.raycastEnabled = false;
            Do("wait 2.1");
            Assert.Equal(750f, lid.localPosition.y, 1);
            Assert.True(VRBaseRaycaster.Instance.raycastEnabled);
            Do("gaze StartTrigger", "wait 1.1");
            Assert.True(Printed("[sound] play se_decision_1"));
            Do("wait 1.7");
            Assert.True(Printed("[sound] play voice_alermtimeline3"));
            Assert.Equal(3, Anim("ElfSwim").GetInteger("EMOTION"));
            Do("wait 12.5");
            Assert.Equal(At("WakeupPosition"), At("ElfSwim"));
            Assert.True(Find("ElfSwim").transform.rotation == Find("WakeupPosition").transform.rotation);
            Assert.True(Anim("ElfSwim").GetBool("WAKEUP"));
            Assert.True(Printed("[sound] play voice_snoozetimeline0"));
            Do("gaze WakeupTrigger", "wait 1.7");
            Assert.True(Printed("[sound] play voice_wakeuptimeline1"));
            Do("enter Menu", "wait 0.3");
            Assert.Equal(1f, Alpha("Menu"));
            Do("click Menu/Replay", "wait 1.6");
            // Two Alerm load lines come from the first load and the replay; ReturnTitle here goes
            // to Title (Elf), not Top.
            Assert.Equal(2, Count("[scene] load Alerm"));
            Do("click Menu/ReturnTitle", "wait 0.6");
            Assert.Equal("Title (Elf)", Scene);
        }

        [Fact]
        public void J15_FigureViewerShowsChosenFigureAndMovesPlayer()
        {
            // Index 2 at night should show only SagiriCasualFigure2, with a bluish light, the
            // night room and items, the player on LookPoint0 and the menu at MenuPosition.
            Config.figureIndex = 2;
            Config.TimeZone = Config.TimeZoneList.Night;
            Start("SagiriCasual", "Figures");
            const string Figure = "SagiriCasualFigure2";
            Assert.True(Find(Figure).activeSelf && !Find("SagiriCasualFigure0").activeSelf);
            Assert.Equal(new Color(0.5f, 0.6f, 1f), Find(Figure + "/FigureLight").GetComponent<Light>().color);
            Assert.True(Find("Rooms/RoomNight").activeSelf && !Find("Rooms/RoomAfternoon").activeSelf);
            Assert.True(Find("ItemNight").activeSelf && !Find("ItemMorning").activeSelf);
            Assert.Equal(At(Figure + "/LookPoints/LookPoint0"), At("Player"));
            Assert.True(Find(Figure + "/LookPoints").activeSelf);
            Assert.Equal(At(Figure + "/MenuPosition"), At("Menu"));

            Do("gaze " + Figure + "/LookPoints/LookPoint1", "wait 1.2");
            Assert.Equal(At(Figure + "/LookPoints/LookPoint1"), At("Player"));
            Assert.True(VRBaseRaycaster.Instance.enabled);
            Do("enter Menu", "wait 0.3");
            Assert.Equal(1f, Alpha("Menu"));
            Do("click Menu/PlayVoice");
            Assert.True(Printed("[sound] play voice_sagiricasualfigure2"));
            Do("click Menu/ReturnTitle", "wait 0.6");
            Assert.Equal("Top", Scene);

            // Figure ids that are not the figures' positions: the voice is still the shown figure's.
            Engine.Reset();
            // With figureIndex 3 and every figureId raised by one, the figure whose id was 2 now
            // has id 3. Figure2 must then be shown with its voice, which holds only if the index
            // is matched against ids rather than positions.
            Config.figureIndex = 3;
            Host.Scenes.Register("SagiriCasual");
            Engine.Start("Figures");
            // sceneContents is private and is read by reflection; set-up is done by hand so the
            // ids can be edited after Engine.Start and before the first Engine.Step.
            var contents = (Figures.SceneContent[])typeof(Figures).GetField("sceneContents", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find<Figures>());
            foreach (Figures.Figure f in contents.SelectMany(c => c.figures))
            {
                f.figureId++;
            }
            Engine.Step();
            Do("click Menu/PlayVoice");
            Assert.True(Find(Figure).activeSelf && Printed("[sound] play voice_sagiricasualfigure2"));
        }

        [Fact]
        public void Figures_ThumbConPlacesPlayerAndItemsFollowTimeAndFigure()
        {
            Config.TimeZone = Config.TimeZoneList.Morning;
            // For figures 0 to 3 in the morning, the poster shows only for the even figures (0 and
            // 2), and the morning items replace the night ones.
            foreach (int figure in new[] { 0, 1, 2, 3 })
            {
                Config.figureIndex = figure;
                Start("SagiriSwim", "Figures");
                Assert.Equal(figure % 2 == 0, Find("FigureItemPoster").activeSelf);
                Assert.True(Find("ItemMorning").activeSelf && !Find("ItemNight").activeSelf);
            }
            // The loop leaves figureIndex at 3, so Figure3 is checked: with THUMBCON 1 its look
            // points are hidden and the player starts on LookPoint0.
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 1);
            Start("SagiriSwim", "Figures");
            Assert.False(Find("SagiriSwimFigure3/LookPoints").activeSelf);
            Assert.Equal(At("SagiriSwimFigure3/LookPoints/LookPoint0"), At("Player"));

            // With THUMBCON 2 the player goes to PlayerStandPosition instead; moving it before the
            // first Step gives (0.5, 0, 0.2), and the look points are shown.
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 2);
            Host.Scenes.Register("ElfSwim");
            Engine.Start("Figures (Elf)");
            Find("PlayerStandPosition").transform.position = new Vector3(0.5f, 0, 0.2f);
            Engine.Step();
            Assert.Equal(new Vector3(0.5f, 0, 0.2f), At("Player"));
            Assert.True(Find("ElfSwimFigure3/LookPoints").activeSelf);
            Do("key Escape", "wait 0.6");
            Assert.Equal("Top (Elf)", Scene);
        }

        [Fact]
        public void J16_VgFigureVoiceLookPointsMenuAndTitle()
        {
            // The figure voice plays once on start and once per PlayVoice click; the look point
            // the player moves to hides while the others stay visible.
            Start("VirtualGate", "Figures");
            Assert.Equal(1, Count("[sound] play voice_elfswimfigure"));
            Do("gaze ElfSwimFigure/LookPoints/LookPoint2", "wait 1.6");
            Assert.Equal(At("ElfSwimFigure/LookPoints/LookPoint2"), At("Player"));
            Assert.False(Find("ElfSwimFigure/LookPoints/LookPoint2").activeSelf);
            Assert.True(Find("ElfSwimFigure/LookPoints/LookPoint0").activeSelf && Find("ElfSwimFigure/LookPoints/LookPoint1").activeSelf);
            Do("enter Menu", "wait 0.3");
            Assert.Equal(1f, Alpha("Menu"));
            Do("click Menu/PlayVoice");
            Assert.Equal(2, Count("[sound] play voice_elfswimfigure"));
            Do("click Menu/ReturnTitle", "wait 1.1");
            Assert.Equal("Title (Elf)", Scene);
        }
    }
}

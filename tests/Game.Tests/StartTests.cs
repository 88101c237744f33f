/*
 * Drives the launch, attention, user-config, goggle-setup, licence and title scenes through
 * EngineTest and checks the player-visible result of each step. Each test seeds PlayerPrefs or
 * static scene fields first, because the scenes read that state on Start. Then it advances time
 * with "wait" and clicks UI paths, and asserts on component state, logged output lines and the
 * next-scene statics. The download flag, the INITIALIZED key and Calibration.calibrated carry
 * state from one step to the next, so the order of Start, Do and the assertions within a test
 * matters.
 */
using System;
using System.Collections.Generic;
using GlobalConfig;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Game.Tests
{
    public class StartTests : EngineTest
    {
        /// <summary>
        /// Persisted download flag: 1 means assets are already fetched and launch skips the
        /// network, 0 or absent means launch starts the download.
        /// </summary>
        const string Flag = "a_new_ab_dl_system_flag";
        const string Alert = "AlertManager/BG/Contents/";
        const string Panel = "UserConfig(Clone)/";

        static string TextOf(string path) => Find(path).GetComponent<Text>().text;

        static float Alpha(string path) => Find(path).GetComponent<Image>().color.a;

        static string Scene => SceneManager.GetActiveScene().name;

        [Fact]
        public void J1_LaunchDownloadsThenShowsAttentions()
        {
            int hour = DateTime.Now.Hour;
            // Hours 5 to 8 are Morning, 9 to 15 Afternoon and 16 to 18 Evening; anything else,
            // including 0 to 4 and 19 to 23, is Night. For example, hour 10 gives Afternoon.
            Config.TimeZoneList band = hour >= 5 && hour < 9 ? Config.TimeZoneList.Morning : hour >= 9 && hour < 16 ? Config.TimeZoneList.Afternoon
                : hour >= 16 && hour < 19 ? Config.TimeZoneList.Evening : Config.TimeZoneList.Night;
            // Presets the zone to the next enum value, wrapping after four, so the assertion below
            // only passes if launch recomputes the zone from the clock rather than keeping the
            // stored value.
            Config.TimeZone = (Config.TimeZoneList)(((int)band + 1) % 4);
            Start("SagiriCasual");
            Assert.Equal(band, Config.TimeZone);
            Assert.True(Printed("[web] HEAD") && Printed("/apps/viewer/abs/0/1.0.0/Android/common/fonts -> 200"));
            Do("wait 0.5");
            // The confirmation notice begins with the download size formatted by
            // Util.GetByteFormat, so this checks the size reported by the HEAD request.
            Assert.StartsWith("41 Bytesのデータをダウンロードします。", TextOf(Alert + "Notice"));
            Do("click " + Alert + "Confirm/OK", "wait 1");
            Assert.True(Printed("[web] GET"));
            Assert.Equal(1f, Find("Downloader/Body/Progress/Bar").GetComponent<Image>().fillAmount);
            Assert.Equal("100%", TextOf("Downloader/Body/Progress/Percent"));
            Assert.Equal("1/1", TextOf("Downloader/Body/Progress/Task"));
            // Right after the download finishes the Complete mark is shown but Attentions is still
            // hidden; they only appear after the further two-second wait below.
            Assert.True(Find("Downloader/Body/Complete").activeSelf);
            Assert.False(Find("Attentions").activeSelf);
            Do("wait 2");
            // The flag is written only on a successful download, which lets the next launch skip
            // the network.
            Assert.Equal(1, PlayerPrefs.GetInt(Flag));
            Assert.True(Find("Attentions").activeSelf);
        }

        [Fact]
        public void Launch_SkipsDownloadWhenFlaggedAndShowsFailureWithoutServer()
        {
            PlayerPrefs.SetInt(Flag, 1);
            Start("SagiriCasual");
            // With the flag already 1, no web request of any kind is logged.
            Assert.False(Printed("[web]"));
            Assert.True(Find("Attentions").activeSelf);

            PlayerPrefs.DeleteKey(Flag);
            // With the flag removed and the server stopped, the GET fails. The failure tip is
            // shown, the flag is stored as 0 and Attentions never appear.
            StopServer();
            Start("SagiriCasual");
            Do("wait 0.5", "click " + Alert + "Confirm/OK", "wait 3");
            Assert.True(Printed("[web] GET") && Printed("-> error"));
            Assert.Equal("データのダウロードに失敗しました。", TextOf("Downloader/Body/Tips/Text"));
            Assert.True(Find("Downloader/Body/Tips").activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt(Flag));
            Assert.False(Find("Attentions").activeSelf);
        }

        [Fact]
        public void J2_AttentionsFadeInTurnThenStartLeadsToGoggles()
        {
            PlayerPrefs.SetInt(Flag, 1);
            // INITIALIZED skips the first-run config, and ThumbCon mode 2 together with the
            // ElfSwim title decides the Calibration and Elf route checked at the end.
            PlayerPrefs.SetInt(Keys.INITIALIZED, 1);
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 2);
            Start("ElfSwim");
            Do("wait 0.1");
            Assert.Equal("attention_elf_1", Find("Attentions/Attention1").GetComponent<Image>().sprite.name);
            Assert.True(Find("Attentions/Config").activeSelf);
            // Timeline: at about 2 s the first attention is fully shown, by about 6 s it has
            // crossfaded to the second, and only once the third is shown at about 11.6 s does the
            // Start button appear.
            Do("wait 2");
            Assert.True(Alpha("Attentions/Attention1") == 1f && Alpha("Attentions/Attention2") == 0f);
            Do("wait 4");
            Assert.True(Alpha("Attentions/Attention1") == 0f && Alpha("Attentions/Attention2") == 1f);
            Assert.False(Find("Attentions/Start").activeSelf);
            Do("wait 5.5");
            Assert.Equal(1f, Alpha("Attentions/Attention3"));
            Assert.True(Find("Attentions/Start").activeSelf);
            Do("click Attentions/Start", "wait 1");
            Assert.Equal("SetupGoggle", Scene);
            Assert.Equal("Calibration", SetupGoggle.nextScene);
            Assert.Equal("Top (Elf)", Calibration.nextScene);
        }

        [Fact]
        public void Attentions_SkipConfigAndFirstLaunchOpensInitialConfig()
        {
            PlayerPrefs.SetInt(Flag, 1);
            Start("SagiriCasual");
            // Skip hides the Config button and jumps the group to full alpha at once, instead of
            // fading it in.
            Do("wait 0.1", "click Attentions/Skip");
            Assert.False(Find("Attentions/Config").activeSelf);
            Assert.Equal(1f, Find("Attentions").GetComponent<CanvasGroup>().alpha);
            // Without INITIALIZED, the end of the attention sequence loads InitialConfig
            // additively in place of showing Start, and the config panel is instantiated.
            Do("wait 14.5");
            Assert.True(Printed("[scene] load InitialConfig (additive)"));
            Assert.False(Find("Attentions/Start").activeSelf);
            Assert.NotNull(Find("UserConfig(Clone)"));

            PlayerPrefs.SetInt(Keys.INITIALIZED, 1);
            Start("SagiriCasual");
            Do("wait 0.5", "click Attentions/Config");
            // Opening Config disables the attention canvas and freezes its fade. The alpha
            // captured here must be unchanged a second later, and must grow once the panel is
            // closed and the fade resumes.
            float alpha = Find("Attentions").GetComponent<CanvasGroup>().alpha;
            Do("wait 1");
            Assert.False(Find("Attentions").GetComponent<Canvas>().enabled);
            Assert.Equal(alpha, Find("Attentions").GetComponent<CanvasGroup>().alpha);
            Do("click " + Panel + "General/Close", "wait 1");
            Assert.True(Find("Attentions").GetComponent<Canvas>().enabled);
            Assert.True(Find("Attentions").GetComponent<CanvasGroup>().alpha > alpha);
        }

        [Fact]
        public void J3_UserSettingsSavedThenCloseGoesToGoggles()
        {
            // VR mode 1 maps to the Mono toggle and graphics 2 to High, as the label assertions
            // below show.
            PlayerPrefs.SetInt(Keys.CONFIG_VRMODE, 1);
            PlayerPrefs.SetInt(Keys.CONFIG_GRAPHICS, 2);
            Start("SagiriCasual", "UserConfig");
            Do("wait 0.5");
            Assert.True(Printed("[scene] load BGPreset (additive)"));
            Assert.True(Find(Panel + "VRModeMenu/Options/Mono").GetComponent<Toggle>().isOn);
            Assert.False(Find(Panel + "VRModeMenu/Options/Both").GetComponent<Toggle>().isOn);
            Assert.Equal("Mono", TextOf(Panel + "General/VRMode/Label"));
            Assert.Equal("High", TextOf(Panel + "General/Graphics/Label"));
            Assert.True(Find(Panel + "ThumbConMenu/Options/Move/Inactive").activeSelf);
            Do("click " + Panel + "General/Graphics", "wait 0.6");
            Assert.Equal(1f, Find(Panel + "GraphicsMenu").GetComponent<CanvasGroup>().alpha);
            Do("click " + Panel + "GraphicsMenu/Options/Mid", "click " + Panel + "GraphicsMenu/Save", "wait 0.6");
            // Saving Mid stores graphics 1 and leaves VR mode 1 and ThumbCon 0 as they were;
            // QualitySettings.antiAliasing becomes 2.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { PlayerPrefs.GetInt(Keys.CONFIG_VRMODE), PlayerPrefs.GetInt(Keys.CONFIG_THUMBCON), PlayerPrefs.GetInt(Keys.CONFIG_GRAPHICS) });
            Assert.False(Find(Panel + "GraphicsMenu/Options/High").GetComponent<Toggle>().isOn);
            Assert.Equal("Mid", TextOf(Panel + "General/Graphics/Label"));
            Assert.Equal("logo_Mid", Find(Panel + "General/Graphics/Logo").GetComponent<Image>().sprite.name);
            Assert.Equal(2, QualitySettings.antiAliasing);
            Assert.Equal(1f, Find(Panel + "General").GetComponent<CanvasGroup>().alpha);
            Do("click " + Panel + "General/Close", "wait 1.5");
            // Closing the panel marks the app initialized and routes through SetupGoggle to plain
            // Top, since ThumbCon 0 needs no calibration.
            Assert.Equal(1, PlayerPrefs.GetInt(Keys.INITIALIZED));
            Assert.Equal("SetupGoggle", Scene);
            Assert.Equal("Top", SetupGoggle.nextScene);
            // Counts decision sounds so that reopening the panel can be checked to play none on
            // load alone.
            int decisions = Engine.Output.FindAll(line => line == "[sound] play se_decision_2").Count;
            Start("SagiriCasual", "UserConfig");
            Do("wait 0.5");
            Assert.Equal(decisions, Engine.Output.FindAll(line => line == "[sound] play se_decision_2").Count);
        }

        [Fact]
        public void J4_LinksAskFirstAndClearCacheForcesDownload()
        {
            PlayerPrefs.SetInt(Flag, 1);
            Start("SagiriCasual", "UserConfig");
            Do("wait 0.5", "click " + Panel + "General/QandA");
            Assert.StartsWith("Q&Aページへ移動しますか？", TextOf(Alert + "Notice"));
            Do("click " + Alert + "Selectable/Positive", "wait 0.5");
            // Each external link first asks through the selectable alert, and only a Positive
            // answer logs the URL open.
            Assert.True(Printed("[url] open https://www.vrfigure.example/digital/vr_faq.php?app=vr-title"));
            Do("click " + Panel + "General/ThumbConInfo");
            Assert.Equal("確認", TextOf(Alert + "Title"));
            Do("click " + Alert + "Selectable/Positive", "wait 0.5");
            Assert.True(Printed("[url] open https://www.vrfigure.example/lab/thumbcon.php"));
            Do("click " + Panel + "General/ThumbCon", "wait 0.6", "click " + Panel + "ThumbConMenu/Options/Move/Inactive");
            Assert.StartsWith("お使いの端末では『さむコンMOVE』で", TextOf(Alert + "Notice"));
            Do("click " + Alert + "Selectable/Positive", "wait 0.5");
            Assert.True(Printed("[url] open https://vendor.example/"));
            Do("click " + Panel + "ThumbConMenu/Back", "wait 0.6");
            Do("click " + Panel + "General/VGSite", "click " + Alert + "Selectable/Positive", "wait 0.5");
            Assert.True(Printed("[url] open http://lp.vrgate.example/campaign/vr-title/"));
            // A Positive answer on VGSite opens the link and leaves the VGInfo panel hidden.
            Assert.False(Find(Panel + "VGInfo").activeSelf);

            Do("click " + Panel + "General/ClearCache", "click " + Alert + "Selectable/Positive", "wait 0.6");
            // After the cache is cleared, the flag stays 1 while the notice is up and becomes 0
            // only when OK is clicked. No request is made until the next launch, which then starts
            // with a HEAD.
            Assert.StartsWith("キャッシュを削除しました。", TextOf(Alert + "Notice"));
            Assert.Equal(1, PlayerPrefs.GetInt(Flag));
            Do("click " + Alert + "Confirm/OK", "wait 0.5");
            Assert.Equal(0, PlayerPrefs.GetInt(Flag));
            Assert.False(Printed("[web]"));
            Start("SagiriCasual");
            Assert.True(Printed("[web] HEAD"));
        }

        [Fact]
        public void Links_NoOpensNothingButVGSiteNoOpensInfo()
        {
            PlayerPrefs.SetInt(Flag, 1);
            Start("SagiriCasual", "UserConfig");
            Do("wait 0.5", "click " + Panel + "General/QandA", "click " + Alert + "Selectable/Negative", "wait 0.5");
            Do("click " + Panel + "General/ClearCache", "click " + Alert + "Selectable/Negative", "wait 0.5");
            Assert.False(Find("AlertManager/BG").activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt(Flag));
            Do("click " + Panel + "General/VGSite", "click " + Alert + "Selectable/Negative", "wait 0.5");
            Assert.False(Printed("[url]"));
            // A Negative answer opens no URL for any link, but for VGSite it shows the VGInfo
            // panel instead.
            Assert.True(Find(Panel + "VGInfo").activeSelf);
            Assert.Equal(1f, Find(Panel + "VGInfo").GetComponent<CanvasGroup>().alpha);
            Do("click " + Panel + "VGInfo/Body/Close", "wait 0.5");
            Assert.False(Find(Panel + "VGInfo").activeSelf);
        }

        [Fact]
        public void J5_BonusCodeGoesToServerAndIsRefused()
        {
            Start("SagiriSwim", "UserConfig");
            Do("wait 0.5", "click " + Panel + "General/InputCode");
            Assert.Equal("特典コードを入力してください(半角英数字)", TextOf(Alert + "TextInput/InputField/Placeholder"));
            Do("type " + Alert + "TextInput/InputField AB C&1", "click " + Alert + "TextInput/OK", "wait 1");
            // The typed code is URL-encoded: the space becomes + and & becomes %26, so "AB C&1" is
            // sent as AB+C%261. The kbn value follows the title, here 2 for SagiriSwim.
            Assert.True(Printed("/cereal/api_cereal_check2.php?kbn=2&code=AB+C%261 -> 200"));
            Assert.Equal("特典コードが間違っています", TextOf(Alert + "Notice"));
            Assert.True(Find(Alert + "Confirm").activeSelf);
            // The server refusal shows a notice with only the OK button and leaves the extra
            // figure locked.
            Assert.Equal(0, PlayerPrefs.GetInt(Keys.UNLOCK_EXTRA_FIGURE));
        }

        [Fact]
        public void BonusCode_EmptyRefusedAndCancelSendsNothing()
        {
            Start("ElfSwim", "UserConfig");
            Do("wait 0.5", "click " + Panel + "General/InputCode", "type " + Alert + "TextInput/InputField X1", "click " + Alert + "TextInput/Cancel", "wait 1");
            // Cancel sends no request and also clears the typed text from the field.
            Assert.False(Printed("cereal"));
            Assert.Equal("", Find(Alert + "TextInput/InputField").GetComponent<InputField>().text);
            Do("click " + Panel + "General/InputCode", "click " + Alert + "TextInput/OK", "wait 1");
            // OK with an empty field still sends a request with an empty code parameter, here with
            // kbn 3 for ElfSwim.
            Assert.True(Printed("/cereal/api_cereal_check2.php?kbn=3&code= -> 200"));
            Assert.Equal("特典コードが間違っています", TextOf(Alert + "Notice"));
            Assert.Equal(0, PlayerPrefs.GetInt(Keys.UNLOCK_EXTRA_FIGURE));
        }

        /// <summary>
        /// Opens the ThumbCon menu from the general panel, picks the named option and saves; the
        /// waits let each menu finish fading in.
        /// </summary>
        static void SaveThumbCon(string option)
        {
            Do("wait 0.5", "click " + Panel + "General/ThumbCon", "wait 0.6", "click " + Panel + "ThumbConMenu/Options/" + option, "click " + Panel + "ThumbConMenu/Save");
        }

        [Fact]
        public void J6_ThumbConSaveOffersTutorial()
        {
            Start("SagiriCasual", "UserConfig");
            SaveThumbCon("ThumbCon");
            Assert.Equal("さむコンのチュートリアルを確認しますか？", TextOf(Alert + "Notice"));
            Do("click " + Alert + "Selectable/Positive", "wait 1");
            // Accepting the tutorial offer marks the app initialized and routes SetupGoggle to
            // Tutorial, which then goes to Top.
            Assert.Equal(1, PlayerPrefs.GetInt(Keys.INITIALIZED));
            Assert.Equal("SetupGoggle", Scene);
            Assert.Equal("Tutorial", SetupGoggle.nextScene);
            Assert.Equal("Top", TCVRTutorial.nextScene);
            Do("click SetupGoggle/Next");
            Assert.Equal("Tutorial", Scene);
        }

        [Fact]
        public void ThumbConOffer_MoveGoesThroughCalibrationUntilCalibratedAndNoneOffersNothing()
        {
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 1);
            Start("SagiriCasual", "UserConfig");
            SaveThumbCon("None");
            // Saving None offers no tutorial and stores mode 0.
            Assert.False(Find(Alert + "Selectable").activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt(Keys.CONFIG_THUMBCON));

            Calibration.calibrated = false;
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 2);
            Start("ElfSwim", "UserConfig");
            SaveThumbCon("Move");
            Do("click " + Alert + "Selectable/Positive", "wait 1");
            // Move while uncalibrated inserts Calibration between the tutorial and the Elf top
            // scene.
            Assert.Equal(new[] { "Tutorial", "Calibration", "Top (Elf)" }, new[] { SetupGoggle.nextScene, TCVRTutorial.nextScene, Calibration.nextScene });

            Calibration.calibrated = true;
            Start("ElfSwim", "UserConfig");
            SaveThumbCon("Move");
            Do("click " + Alert + "Selectable/Positive", "wait 1");
            // Once calibrated, the tutorial goes straight to the Elf top scene.
            Assert.Equal("Top (Elf)", TCVRTutorial.nextScene);
        }

        [Fact]
        public void J7_GoggleSetupAppliesVRModeAndCalibrationIsRemembered()
        {
            PlayerPrefs.SetInt(Keys.CONFIG_VRMODE, 1);
            // XR is preset to the opposite of what mode 1 needs, so the assertions prove
            // SetupGoggle actively disables it.
            XRSettings.enabled = true;
            Start("SagiriCasual", "SetupGoggle");
            Assert.True(Printed("[xr] enabled=False"));
            Assert.False(XRSettings.enabled);
            PlayerPrefs.SetInt(Keys.CONFIG_VRMODE, 0);
            Start("SagiriCasual", "SetupGoggle");
            Assert.True(XRSettings.enabled);

            // The static routing fields are set directly, so this part checks only the Next and
            // Done navigation. Done also records that calibration happened.
            SetupGoggle.nextScene = "Calibration";
            Calibration.nextScene = "Top";
            Calibration.calibrated = false;
            Do("click SetupGoggle/Next");
            Assert.Equal("Calibration", Scene);
            Do("click Calibration/Done");
            Assert.True(Calibration.calibrated);
            Assert.Equal("Top", Scene);
        }

        [Fact]
        public void UserConfigClose_MoveUncalibratedGoesToCalibration()
        {
            PlayerPrefs.SetInt(Keys.CONFIG_THUMBCON, 2);
            Calibration.calibrated = false;
            Start("ElfSwim", "UserConfig");
            // Closing config with Move set and no calibration routes through Calibration to the
            // Elf top scene.
            Do("wait 0.5", "click " + Panel + "General/Close", "wait 1.5");
            Assert.Equal("SetupGoggle", Scene);
            Assert.Equal("Calibration", SetupGoggle.nextScene);
            Assert.Equal("Top (Elf)", Calibration.nextScene);
        }

        [Fact]
        public void Licence_RefusalReportsFalse400AndQuits()
        {
            // The VirtualGate scene is registered so that Launch can run its licence check against
            // the server.
            Host.Scenes.Register("VirtualGate");
            Engine.Start("Launch");
            var results = new List<(bool, int)>();
            Find<VGAPI>().onResult.AddListener((ok, code) => results.Add((ok, code)));
            Do("wait 0.5");
            Assert.True(Printed("[web] POST") && Printed("/v0/check -> 400"));
            // A 400 from the check is reported exactly once, as (false, 400). The app quits
            // without loading the title, while the active title remains ElfSwim.
            Assert.Equal(new[] { (false, 400) }, results);
            Assert.True(Printed("[quit]"));
            Assert.False(Printed("[scene] load Title (Elf)"));
            Assert.Equal(AppBuildSettings.AppTitleList.ElfSwim, AppBuildSettings.ActiveTitle);
        }

        [Fact]
        public void J17_TitleWakesPlaysTimelineAndLeaves()
        {
            Start("VirtualGate", "Title (Elf)");
            Assert.Equal("Title (Elf)", Scene);
            // Raycasting stays off until the title wakes at about 12 s, at which point the
            // timeline is playing with its voice.
            Assert.False(VRBaseRaycaster.Instance.raycastEnabled);
            Do("wait 12");
            Assert.True(VRBaseRaycaster.Instance.raycastEnabled);
            Assert.Equal(PlayState.Playing, Find("ElfTimeline").GetComponent<PlayableDirector>().state);
            Assert.True(Printed("[sound] play voice_elftimeline"));
            Do("click QuitIcon");
            // The quit is only logged, and the scene stays loaded, so the Figures icon can still
            // be clicked afterwards.
            Assert.True(Printed("[quit]"));
            Do("click FiguresIcon", "wait 1.5");
            Assert.True(Printed("[sound] play se_decision_1"));
            Assert.Equal("Figures", Scene);
        }
    }
}

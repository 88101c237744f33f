/*
 * Exercises the shared helpers (the screen and world alert managers, the tutorial alert, the sound
 * manager and the Util functions) inside a running scene. Alert tests answer through clicks or
 * direct calls and check which callback arguments arrive and which button groups are visible. The
 * sound test points UNITY_RESOURCES at a temporary folder so clips can be loaded by name. The Util
 * tests check asynchronous requests and timers by advancing time, then check the pure formatting
 * and range helpers with boundary values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UtilityTests : EngineTest
    {
        const string Alert = "AlertManager/BG/Contents/";

        static bool Shown(string path) => Find(path).activeSelf;

        [Fact]
        public void J20_AlertAnswersReachCallbacksAndWorldAlertShowsOnce()
        {
            Start("SagiriCasual", "UserConfig");
            Do("wait 0.5");
            var answers = new List<string>();
            // Negative passes false to the callback and plays the cancel sound; OK on a text input
            // passes true with the typed text and then clears the field.
            AlertManager.Instance.ShowSelectableAlert("q", "yes", "no", p => answers.Add("select " + p));
            Do("click " + Alert + "Selectable/Negative");
            Assert.True(Printed("[sound] play se_cancel"));
            Do("wait 0.5");
            Assert.False(Shown("AlertManager/BG"));
            AlertManager.Instance.ShowTextInputAlert("code", "title", (p, t) => answers.Add("input " + p + " " + t));
            Do("type " + Alert + "TextInput/InputField abc", "click " + Alert + "TextInput/OK");
            Assert.True(Printed("[sound] play se_decision_1"));
            Assert.Equal(new[] { "select False", "input True abc" }, answers);
            Assert.Equal("", Find(Alert + "TextInput/InputField").GetComponent<InputField>().text);
            Do("wait 0.5");
            // A callback that opens another alert takes effect: the second alert stays shown after
            // the first closes.
            AlertManager.Instance.ShowSelectableAlert("first", "yes", "no", p => AlertManager.Instance.ShowConfirmationAlert("second", "OK"));
            Do("click " + Alert + "Selectable/Positive", "wait 0.5");
            Assert.True(Shown("AlertManager/BG") && Shown(Alert + "Confirm"));
            Assert.Equal("second", Find(Alert + "Notice").GetComponent<Text>().text);
            answers.Clear();

            Host.Rig rig = Host.Rig.Build(Vector3.zero, 0f, true);
            WorldAlertManager world = WorldAlertManager.Instance;
            // While a world alert is open, a further Show is dropped, so "second" never appears.
            // After a result and the close delay, a new Show is accepted again.
            world.Show("first", p => answers.Add("world " + p));
            world.Show("second");
            Assert.True(rig.WorldAlert.transform.Find("Contents").gameObject.activeSelf);
            Assert.Equal("first", world.NoticeText);
            world.OnResult(true);
            Assert.True(Printed("[sound] play se_decision_a"));
            Assert.Equal("world True", answers[0]);
            Do("wait 0.5");
            Assert.False(rig.WorldAlert.transform.Find("Contents").gameObject.activeSelf);
            world.Show("third");
            Assert.Equal("third", world.NoticeText);
        }

        [Fact]
        public void AlertManager_EachLayoutShowsItsTextsAndOnlyItsButtons()
        {
            Start("SagiriCasual", "UserConfig");
            Do("wait 0.5");
            AlertManager alert = AlertManager.Instance;
            string[] groups = { "Selectable", "Confirm", "TextInput" };
            // Checks that after the open animation the backdrop is opaque and the contents are at
            // full scale, that only the named button group is visible, and that the notice and
            // title texts match.
            void Layout(string group, string notice, string title)
            {
                Do("wait 0.3");
                Assert.Equal(1f, Find("AlertManager/BG").GetComponent<CanvasGroup>().alpha);
                Assert.Equal(Vector3.one, Find(Alert.TrimEnd('/')).transform.localScale);
                foreach (string g in groups)
                {
                    Assert.Equal(g == group, Shown(Alert + g));
                }
                Assert.Equal(notice, alert.NoticeText);
                Assert.Equal(title, Find(Alert + "Title").GetComponent<Text>().text);
            }
            alert.ShowSelectableAlert("n1", "t1", "yes", "no");
            Layout("Selectable", "n1", "t1");
            Assert.Equal("yes", Find(Alert + "Selectable/Positive/Text").GetComponent<Text>().text);
            Assert.Equal("no", Find(Alert + "Selectable/Negative/Text").GetComponent<Text>().text);
            alert.ShowConfirmationAlert("n2", "t2", "ok");
            Layout("Confirm", "n2", "t2");
            Assert.Equal("ok", Find(Alert + "Confirm/OK/Text").GetComponent<Text>().text);
            alert.ShowTextInputAlert("prompt", "t3");
            // The text input layout leaves the notice empty and puts its prompt in the field
            // placeholder.
            Layout("TextInput", "", "t3");
            Assert.Equal("prompt", Find(Alert + "TextInput/InputField/Placeholder").GetComponent<Text>().text);
            alert.ShowSelectableAlert("n4", "y", "n");
            // A call without a title keeps the previous title, here t3.
            Layout("Selectable", "n4", "t3");

            bool called = false;
            alert.ShowConfirmationAlert("n5", "ok", p => called = true);
            // Close hides every group without invoking the pending callback.
            alert.Close();
            Do("wait 0.3");
            Assert.False(called);
            Assert.False(Shown("AlertManager/BG"));
            foreach (string g in groups)
            {
                Assert.False(Shown(Alert + g));
            }
            alert.Show("n6", "t6", AlertManager.AlertType.Confirm);
            Layout("Confirm", "n6", "t6");
        }

        [Fact]
        public void TutorialAlert_ShowsPhaseThenClosesAfterItsTime()
        {
            Start("SagiriCasual", "Tutorial");
            TutorialAlertManager alert = Find<TutorialAlertManager>();
            // The tutorial alert is hidden by scaling it to zero and shown at unit scale. Open(1,
            // 1f) shows phase 1's text and animation, then closes itself after about one second.
            Assert.Equal(Vector3.zero, alert.transform.localScale);
            alert.Open(1, 1f);
            Do("wait 0.5");
            Assert.Equal(1, alert.tutorialPhase);
            Assert.Equal("Look around", Find("PlayerCanvas/TutorialAlert/Text").GetComponent<Text>().text);
            Assert.True(Shown("PlayerCanvas/TutorialAlert/Anime1"));
            Assert.False(Shown("PlayerCanvas/TutorialAlert/Anime0"));
            Assert.Equal(Vector3.one, alert.transform.localScale);
            Do("wait 1");
            Assert.False(Shown("PlayerCanvas/TutorialAlert/Anime1"));
            Assert.Equal(Vector3.zero, alert.transform.localScale);
        }

        [Fact]
        public void J21_SoundEffectsPlayOverMusicKeptAcrossScenes()
        {
            // A unique temporary root keeps each run isolated. The same wav is copied as both a
            // BGM clip and an SE clip in a Card subfolder.
            string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            string wav = Path.Combine(AppContext.BaseDirectory, "Resources", "Sounds", "SE", "se_decision_1.wav");
            Directory.CreateDirectory(Path.Combine(root, "Sounds", "BGM"));
            Directory.CreateDirectory(Path.Combine(root, "Sounds", "SE", "Card"));
            File.Copy(wav, Path.Combine(root, "Sounds", "BGM", "bgm_room.wav"));
            File.Copy(wav, Path.Combine(root, "Sounds", "SE", "Card", "se_card.wav"));
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", root);
            try
            {
                Start("SagiriCasual", "SetupGoggle");
                SoundManager sound = SoundManager.Instance;
                sound.PlayBGM("bgm_room", true);
                sound.PlaySE("se_card", "Card");
                // Without the folder argument se_card is not found, so exactly one play line is
                // logged.
                sound.PlaySE("se_card");
                Assert.True(Printed("[sound] play bgm_room"));
                Assert.Single(Engine.Output.FindAll(line => line == "[sound] play se_card"));
                Assert.Equal("bgm_room", sound.GetComponent<AudioSource>().clip.name);
                SceneManager.LoadScene("Calibration");
                Do("wait 5");
                Assert.Equal("Calibration", SceneManager.GetActiveScene().name);
                // The manager survives the scene load as the same instance and keeps playing the
                // looping BGM.
                Assert.Same(sound, SoundManager.Instance);
                Assert.True(sound.IsPlaying);
                sound.Stop();
                Assert.False(sound.IsPlaying);
            }
            finally
            {
                // Clears the variable even if an assertion fails, so later tests read normal
                // resources.
                Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
            }
        }

        [Fact]
        public void J26_UtilReadsServerWaitsAndFormats()
        {
            Start("SagiriCasual", "SetupGoggle");
            string text = null;
            string bundle = null;
            Util.Instance.GetAPIAccess("https://api.vrserial.example/cereal/api_cereal_check2.php?kbn=1&code=x", www => text = www.text);
            Util.Instance.GetAPIAccess("https://assets.example/apps/viewer/abs/0/1.0.0/Android/common/fonts", www => bundle = www.text);
            Do("wait 0.1");
            Assert.Equal("0", text);
            Assert.Contains("NotoSans", bundle);
            bool waited = false;
            Util.Instance.WaitTime(0.5f, () => waited = true);
            // WaitTime(0.5) has not fired at 0.4 s but has fired by 0.6 s.
            Do("wait 0.4");
            Assert.False(waited);
            Do("wait 0.2");
            Assert.True(waited);
            // Decimal units are truncated, not rounded: 1,500,000 bytes gives "1 MB".
            Assert.Equal("1 MB", Util.GetByteFormat(1500000));
            // With the fourth argument true, Btw reports whether the value lies outside the range:
            // 5 gives false and -1 gives true. All three numeric overloads behave alike.
            Assert.Equal((true, false, false, true), (Util.Btw(5f, 0f, 10f), Util.Btw(15f, 0f, 10f), Util.Btw(5f, 0f, 10f, true), Util.Btw(-1f, 0f, 10f, true)));
            Assert.Equal((true, false, false, true), (Util.Btw(5, 0, 10), Util.Btw(15, 0, 10), Util.Btw(5, 0, 10, true), Util.Btw(-1, 0, 10, true)));
            Assert.Equal((true, false, false, true), (Util.Btw(5.0, 0.0, 10.0), Util.Btw(15.0, 0.0, 10.0), Util.Btw(5.0, 0.0, 10.0, true), Util.Btw(-1.0, 0.0, 10.0, true)));
            // SetTimestamp appends t with 14 digits, using & when the URL already has a query and
            // ? otherwise.
            Assert.Matches(new Regex(@"^http://a/b\?x=1&t=\d{14}$"), Util.SetTimestamp("http://a/b?x=1"));
            Assert.Matches(new Regex(@"^http://a/b\?t=\d{14}$"), Util.SetTimestamp("http://a/b"));
        }

        [Fact]
        public void GetByteFormat_UnitBoundaries()
        {
            Assert.Equal("999 Bytes", Util.GetByteFormat(999));
            Assert.Equal("1 KB", Util.GetByteFormat(1000));
            Assert.Equal("999 KB", Util.GetByteFormat(999999));
            Assert.Equal("1 MB", Util.GetByteFormat(1000000));
            Assert.Equal("999 MB", Util.GetByteFormat(999999999));
            Assert.Equal("1 GB", Util.GetByteFormat(1000000000));
            Assert.Equal("1 TB", Util.GetByteFormat(1000000000000));
            // Units stop at TB, so 1000 TB or more falls back to plain Bytes.
            Assert.Equal("1000000000000000 Bytes", Util.GetByteFormat(1000000000000000));
            // Passing true switches the unit step from 1000 to 1024, so 1023 stays in Bytes and
            // 1,048,576 is 1 MB.
            Assert.Equal("1023 Bytes", Util.GetByteFormat(1023, true));
            Assert.Equal("1 KB", Util.GetByteFormat(1024, true));
            Assert.Equal("1023 KB", Util.GetByteFormat(1048575, true));
            Assert.Equal("1 MB", Util.GetByteFormat(1048576, true));
        }
    }
}

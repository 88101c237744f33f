/*
 * Builds the Host's player rig in a bare scene and drives it with scripted touches, gazes and
 * waits. The tests check thumb controls, teleport, eyelid and screen fades, gaze dwell clicks, and
 * the raycaster's switch and layer mask. Touch steps give finger, phase and screen x and y; Moved
 * steps also give the change since the last position, as in "touch 0 Moved 200 600 0 100".
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Rig = Host.Rig;

namespace Game.Tests
{
    public class ControlTests : EngineTest
    {
        // The Host's player rig over a floor (on the Teleport layer or not), plus what the test adds.
        private static Rig Stage(bool teleportFloor = true, Action more = null)
        {
            // rig is assigned inside the scene builder, so it is read only after Engine.Start and
            // one Engine.Step. The floor goes on the Teleport layer or layer 0, and more adds
            // objects in the same builder.
            Rig rig = null;
            Engine.RegisterScene("Stage", () =>
            {
                rig = Rig.Build(Vector3.zero);
                Rig.Floor(null).layer = teleportFloor ? Rig.Layer("Teleport") : 0;
                more?.Invoke();
            });
            Engine.Start("Stage");
            Engine.Step();
            return rig;
        }

        private static GameObject Box(string name, Vector3 at, int layer = 0)
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            go.layer = layer;
            // A 0.3 m cube collider gives gaze and raycasts something to hit; the layer is 0
            // unless one is given.
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            return go;
        }

        [Fact]
        public void J8_ThumbsMoveHeadTurnAndTeleport()
        {
            Rig rig = Stage();
            int centre = 0;
            rig.Controller.onTouchScreenCenter.AddListener(() => centre++);
            Do("touch 0 Began 960 500", "touch 0 Ended 960 500");
            Assert.Equal(1, centre);

            // Left-side vertical drags move the head: from 1.2, 100 px up gives 1.3, while 1000 px
            // up stops at 1.5 and 5000 px down stops at 0.1.
            Do("touch 0 Began 200 500", "touch 0 Moved 200 600 0 100");
            Assert.Equal(1.3f, rig.Head.localPosition.y, 3);
            Do("touch 0 Moved 200 900 0 1000");
            Assert.Equal(1.5f, rig.Head.localPosition.y, 3);
            Do("touch 0 Moved 200 0 0 -5000");
            Assert.Equal(0.1f, rig.Head.localPosition.y, 3);
            // A second finger dragging 200 px while the first stays down moves the player 0.2
            // along z and keeps the head centred over it.
            Do("touch 1 Began 300 500", "touch 1 Moved 300 700 0 200", "touch 1 Ended 300 700", "touch 0 Ended 200 0");
            Assert.Equal(0.2f, rig.Player.position.z, 3);
            Assert.Equal(Vector3.zero, new Vector3(rig.Head.localPosition.x, 0, rig.Head.localPosition.z));

            // A 500 px leftward swipe on the right side turns the head to a yaw of 270 degrees.
            Do("touch 0 Began 1500 500", "touch 0 Ended 1000 500", "wait 0.5");
            Assert.Equal(270f, rig.Head.eulerAngles.y, 1);

            Vector3 before = rig.Player.position;
            // Holding on the right side for 1 s shows the teleport line and point. Releasing moves
            // the player along the 270-degree yaw, which faces -x, so x drops by more than 0.5.
            Do("touch 0 Began 1500 500", "wait 1");
            Assert.True(rig.Controller.GetComponent<LineRenderer>().enabled);
            Assert.True(Find("TCVRController/TeleportPoint").activeSelf);
            Assert.Equal("teleport_on", Find("TCVRController/TeleportPoint").GetComponent<SpriteRenderer>().sprite.name);
            Do("touch 0 Ended 1500 500", "wait 1");
            Assert.False(rig.Controller.GetComponent<LineRenderer>().enabled);
            Assert.True(rig.Player.position.x < before.x - 0.5f);
        }

        [Fact]
        public void ThumbConDoesNothingWhenDisabledAndTeleportsOnlyOntoTeleportLayer()
        {
            Rig rig = Stage(false);
            int centre = 0;
            rig.Controller.onTouchScreenCenter.AddListener(() => centre++);
            // With vertical move off, the head stays at its start height of 1.2.
            rig.Controller.VerticalMoveEnabled = false;
            Do("touch 0 Began 200 500", "touch 0 Moved 200 600 0 100", "touch 0 Ended 200 600");
            Assert.Equal(1.2f, rig.Head.localPosition.y, 3);
            rig.Controller.TeleportEnabled = false;
            Do("touch 0 Began 1500 500", "wait 1");
            Assert.False(rig.Controller.GetComponent<LineRenderer>().enabled);
            Do("touch 0 Ended 1500 500");
            rig.Controller.TeleportEnabled = true;
            // Teleport is back on, but the floor is not on the Teleport layer, so the point shows
            // teleport_off and the player stays at the origin.
            Do("touch 0 Began 1500 500", "wait 1");
            Assert.Equal("teleport_off", Find("TCVRController/TeleportPoint").GetComponent<SpriteRenderer>().sprite.name);
            Do("touch 0 Ended 1500 500", "wait 1");
            Assert.Equal(Vector3.zero, rig.Player.position);
            // ThumbConEnabled false blocks the centre tap, the head drag and the turn swipe, even
            // with VerticalMoveEnabled back on.
            rig.Controller.ThumbConEnabled = false;
            rig.Controller.VerticalMoveEnabled = true;
            Do("touch 0 Began 960 500", "touch 0 Ended 960 500", "touch 0 Began 200 500", "touch 0 Moved 200 600 0 100", "touch 0 Ended 200 600");
            Do("touch 0 Began 1500 500", "touch 0 Ended 1000 500", "wait 0.5");
            Assert.Equal(0, centre);
            Assert.Equal(1.2f, rig.Head.localPosition.y, 3);
            Assert.Equal(0f, rig.Head.eulerAngles.y, 1);
        }

        [Fact]
        public void J22_EyelidsScreenAndBlinkFadesCallBack()
        {
            Rig rig = Stage();
            Transform top = Find("Player/Head/Main Camera/BlinkFade/Top").transform;
            int done = 0;
            // FadeOut calls back only after the full 0.5 s, leaving the top lid at 120; FadeIn
            // returns it to 750.
            rig.Blink.FadeOut(0.5f, () => done++);
            Do("wait 0.3");
            Assert.Equal(0, done);
            Do("wait 0.3");
            Assert.Equal(1, done);
            Assert.Equal(120f, top.localPosition.y, 1);
            rig.Blink.FadeIn(0.5f, () => done++);
            Do("wait 0.6");
            Assert.Equal(2, done);
            Assert.Equal(750f, top.localPosition.y, 1);
            // WakeUpBlink has the lid at 120 by 1.5 s and above 150 by 2.5 s, and calls back only
            // between 8.5 s and 9.2 s, ending at 750.
            rig.Blink.WakeUpBlink(() => done++);
            Do("wait 1.5");
            Assert.Equal(120f, top.localPosition.y, 1);
            Do("wait 1");
            Assert.True(top.localPosition.y > 150f);
            Do("wait 6");
            Assert.Equal(2, done);
            Do("wait 0.7");
            Assert.Equal(3, done);
            Assert.Equal(750f, top.localPosition.y, 1);

            bool blinked = false;
            // Blink's middle callback comes after the first 0.2 s and the end callback by 0.5 s;
            // at 0.1 s alpha is checked loosely around one half.
            TCVRBlink.Instance.Blink(0.2f, 0.2f, Color.white, () => blinked = true, () => done++);
            Do("wait 0.1");
            Assert.False(blinked);
            Assert.InRange(GUI.color.a, 0.3f, 0.7f);
            Do("wait 0.15");
            Assert.True(blinked);
            Assert.Equal(3, done);
            Do("wait 0.25");
            Assert.Equal(4, done);
            // ScreenFadeManager is near half alpha at 0.26 of 0.5 s and calls back by 0.56 s,
            // ending on opaque black.
            ScreenFadeManager.Instance.FadeOut(0.5f, Color.black, () => done++);
            Do("wait 0.26");
            Assert.InRange(GUI.color.a, 0.4f, 0.6f);
            Assert.Equal(4, done);
            Do("wait 0.3");
            Assert.Equal(5, done);
            Assert.Equal(Color.black, GUI.color);
        }

        [Fact]
        public void J23_GazeEntersClicksAfterDwellAndExits()
        {
            Stage(true, () => { Box("Target", new Vector3(-2, 1.2f, 0)); Box("Other", new Vector3(2, 1.2f, 0)); });
            EventTrigger trigger = Find("Target").AddComponent<EventTrigger>();
            var log = new System.Collections.Generic.List<EventTriggerType>();
            // The foreach variable is new in each pass, so each lambda logs its own type.
            foreach (EventTriggerType type in new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerExit, EventTriggerType.PointerClick })
            {
                var entry = new EventTrigger.Entry { eventID = type };
                entry.callback.AddListener(_ => log.Add(type));
                trigger.triggers.Add(entry);
            }
            // Enter fires at once, the click comes between 0.9 s and 1.1 s of dwell and only once
            // over the next second, and exit fires when the gaze moves to Other.
            Do("gaze Target", "wait 0.9");
            Assert.Equal(new[] { EventTriggerType.PointerEnter }, log);
            Do("wait 0.2");
            Assert.Equal(EventTriggerType.PointerClick, log[1]);
            Do("wait 1", "gaze Other");
            Assert.Equal(new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerClick, EventTriggerType.PointerExit }, log);
        }

        [Fact]
        public void GazeNothingWhileDisabledAndRaycasterOnlyInItsMask()
        {
            Stage(true, () => Box("Target", new Vector3(0, 1.2f, 2)));
            int clicks = 0;
            Find("Target").AddComponent<Button>().onClick.AddListener(() => clicks++);
            // With raycasting off, 2 s of gaze clicks nothing; once it is back on, 1.1 s gives one
            // click.
            VRBaseRaycaster.Instance.raycastEnabled = false;
            Do("gaze Target", "wait 2");
            Assert.Equal(0, clicks);
            VRBaseRaycaster.Instance.raycastEnabled = true;
            Do("wait 1.1");
            Assert.Equal(1, clicks);

            Transform cam = Find("Player/Head/Main Camera").transform;
            Raycaster raycaster = new Raycaster();
            var hits = new System.Collections.Generic.List<string>();
            // Only the third call can hit. The first masks to the Teleport layer while Target is
            // on layer 0, the second is shorter than the 2 m to Target, and the last runs
            // disabled. The callbacks read hit.collider without checking isHit, so no callback is
            // expected on a miss.
            raycaster.RaycastForward(cam, 5f, 1 << Rig.Layer("Teleport"), (hit, isHit) => hits.Add(hit.collider.name));
            raycaster.RaycastForward(cam, 1f, 1, (hit, isHit) => hits.Add(hit.collider.name));
            raycaster.RaycastForward(cam, 5f, 1, (hit, isHit) => hits.Add(hit.collider.name));
            raycaster.RaycastEnabled = false;
            raycaster.RaycastForward(cam, 5f, 1, (hit, isHit) => hits.Add(hit.collider.name));
            Assert.Equal(new[] { "Target" }, hits);
        }
    }
}

using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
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

            Do("touch 0 Began 200 500", "touch 0 Moved 200 600 0 100");
            Assert.Equal(1.3f, rig.Head.localPosition.y, 3);
            Do("touch 0 Moved 200 900 0 1000");
            Assert.Equal(1.5f, rig.Head.localPosition.y, 3);
            Do("touch 0 Moved 200 0 0 -5000");
            Assert.Equal(0.1f, rig.Head.localPosition.y, 3);
            Do("touch 1 Began 300 500", "touch 1 Moved 300 700 0 200", "touch 1 Ended 300 700", "touch 0 Ended 200 0");
            Assert.Equal(0.2f, rig.Player.position.z, 3);
            Assert.Equal(Vector3.zero, new Vector3(rig.Head.localPosition.x, 0, rig.Head.localPosition.z));

            Do("touch 0 Began 1500 500", "touch 0 Ended 1000 500", "wait 0.5");
            Assert.Equal(270f, rig.Head.eulerAngles.y, 1);

            Vector3 before = rig.Player.position;
            Do("touch 0 Began 1500 500", "wait 1");
            Assert.True(rig.Controller.GetComponent<LineRenderer>().enabled);
            Assert.True(Find("TCVRController/TeleportPoint").activeSelf);
            Assert.Equal("teleport_on", Find("TCVRController/TeleportPoint").GetComponent<SpriteRenderer>().sprite.name);
            Do("touch 0 Ended 1500 500", "wait 1");
            Assert.False(rig.Controller.GetComponent<LineRenderer>().enabled);
            Assert.True(rig.Player.position.x < before.x - 0.5f);
        }
    }
}

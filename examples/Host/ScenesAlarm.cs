// Host: the alarm and figure scenes (Alerm, Figures and their Elf versions) and the VirtualGate Title (Elf), Alerm and Figures.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using B = Host.Build;
using AppTitle = AppBuildSettings.AppTitleList;
using Kind = TimelinePlayableBehaviour.BehaviourType;

namespace Host
{
    public static partial class Scenes
    {
        // Scenes.Register calls this for every app.
        public static void RegisterAlarmScenes(string app)
        {
            if (app == "VirtualGate")
            {
                Engine.RegisterScene("Title (Elf)", VGTitleScene);
                Engine.RegisterScene("Alerm", VGAlermScene);
                Engine.RegisterScene("Figures", VGFiguresScene);
                return;
            }
            Engine.RegisterScene("Alerm", () => AlermScene(false));
            Engine.RegisterScene("Alerm (Elf)", () => AlermScene(true));
            Engine.RegisterScene("Figures", () => FiguresScene(false));
            Engine.RegisterScene("Figures (Elf)", () => FiguresScene(true));
        }

        // Where each kind of clip sits in an actor timeline (start, length), indexed by BehaviourType.
        static readonly double[] clipStart = { 0.5, 0, 1, 2, 3, 0.5, 4.5, 2.5, 3.5, 0 };
        static readonly double[] clipLength = { 2, 3, 1, 0.5, 0.5, 2, 0.1, 0.5, 1, 0.5 };

        static AppTitle[] Titles(bool elf) => elf ? new[] { AppTitle.ElfSwim } : new[] { AppTitle.SagiriCasual, AppTitle.SagiriSwim };

        // Alerm / Alerm (Elf): the title's actor plays the chosen timeline, then the alarm counts down,
        // wakes the player, snoozes every 120 s; looking at the actor plays a reaction.
        static void AlermScene(bool elf)
        {
            slot = 0;
            Rig rig = Rig.Build(Vector3.zero, 0f, true);
            Rig.Floor(null);
            // Actors built active and before Alerm, so that their Start runs before Alerm.Start hides them.
            var actors = new List<Alerm.Actor>();
            foreach (AppTitle t in Titles(elf))
            {
                actors.Add(new Alerm.Actor { appTitle = t, actor = AlarmActor(t.ToString(), rig) });
            }
            Alerm alerm = B.Add<Alerm>(B.Go("Alerm"));
            B.Set(alerm, "actors", actors.ToArray());
            RoomParts(alerm, rig, "Replay", "ReturnTitle");
            B.Set(alerm, "environments", Envs());

            Transform timelines = B.Go("Timelines").transform;
            B.Set(alerm, "timelines", Takes("AlermTimeline", timelines, 4, Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.HeadLook,
                Kind.Blink, Kind.SmileMouth, Kind.EyeClose, Kind.Motion, Kind.End));
            B.Set(alerm, "snoozeTimelines", Takes("SnoozeTimeline", timelines, 4, Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.Motion));
            B.Set(alerm, "wakeupTimelines", Takes("WakeupTimeline", timelines, 2, Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.SmileMouth));
            B.Set(alerm, "reactionTimelines", Takes("ReactionTimeline", timelines, 4, Kind.Reaction, Kind.Emotion, Kind.Voice));

            // Gazing at the start icon closes the alert (and the arrow to it); its click starts.
            GameObject start = Gaze("StartTrigger", null, Slot(), alerm, "PlayStart");
            B.Trigger(start, EventTriggerType.PointerEnter, alerm, "CloseWorldAlert");
            B.Set(alerm, "startTrigger", start);
            B.Set(alerm, "arrow", B.Go("Arrow", start.transform));
            GameObject wakeup = Gaze("WakeupTrigger", null, Slot(), alerm, "Wakeup");
            wakeup.SetActive(false);
            B.Set(alerm, "wakeupTrigger", wakeup);
            B.Set(alerm, "wakeupPosition", Place("WakeupPosition", new Vector3(1.2f, 0, 2f), 200f));
            B.Set(alerm, "waleupLightRotation", Place("WakeupLightRotation", Vector3.zero, 0f, 120f));
        }

        // The alarm's actor: the room actor (face and gaze parts) with a head collider on the Reaction layer.
        static GameObject AlarmActor(string title, Rig rig)
        {
            GameObject a = Actor(title, null, rig, true);
            GameObject head = B.Go("ReactionCollider", a.transform);
            head.layer = Rig.Layer("Reaction");
            head.transform.localPosition = new Vector3(0, 1.4f, 0);
            B.Add<BoxCollider>(head).size = Vector3.one * 0.5f;
            return a;
        }

        // Fields Alerm and VGElfAlerm share: player, camera, light, stand position and the menu.
        static void RoomParts(MonoBehaviour d, Rig rig, params string[] buttons)
        {
            B.Set(d, "player", rig.Player);
            B.Set(d, "playerCamera", rig.Camera);
            B.Set(d, "actorLight", B.Add<Light>(B.Go("ActorLight")));
            B.Set(d, "playerStandPosition", Place("PlayerStandPosition", Vector3.zero, 0f));
            var items = new List<CanvasGroup>();
            B.Set(d, "menuCanvasGroup", Menu(d, items, buttons));
            B.Set(d, "menuItems", items.ToArray());
        }

        // A menu shown while gazed at (ShowMenu true/false), with a button per handler.
        static CanvasGroup Menu(MonoBehaviour d, List<CanvasGroup> items, params string[] buttons)
        {
            CanvasGroup menu = B.Group("Menu", null, 0f);
            Box(menu.gameObject, Slot());
            On(menu.gameObject, EventTriggerType.PointerEnter, d, "ShowMenu", true);
            On(menu.gameObject, EventTriggerType.PointerExit, d, "ShowMenu", false);
            foreach (string b in buttons)
            {
                CanvasGroup item = B.Add<CanvasGroup>(Gaze(b, menu.transform, Slot(), d, b));
                items?.Add(item);
            }
            return menu;
        }

        static GlobalConfig.Environment[] Envs()
        {
            Transform rooms = B.Go("Rooms").transform;
            var envs = new GlobalConfig.Environment[4];
            for (int i = 0; i < 4; i++)
            {
                envs[i] = Env(rooms, i, null);
            }
            return envs;
        }

        static Transform Place(string name, Vector3 at, float yaw, float pitch = 0f, Transform parent = null)
        {
            Transform t = B.Go(name, parent).transform;
            t.position = at;
            t.rotation = Quaternion.Euler(pitch, yaw, 0);
            return t;
        }

        // `count` actor timelines named name0.., each with clips of these kinds (voice, face, motion, end...).
        static PlayableDirector[] Takes(string name, Transform parent, int count, params Kind[] kinds)
        {
            var directors = new PlayableDirector[count];
            for (int i = 0; i < count; i++)
            {
                directors[i] = Take(name + i, parent, i, kinds);
            }
            return directors;
        }

        static PlayableDirector Take(string name, Transform parent, int variant, Kind[] kinds, params (PlayableAsset, double, double)[] more)
        {
            var clips = new List<(PlayableAsset, double, double)>(more);
            foreach (Kind k in kinds)
            {
                PlayableAsset asset = k == Kind.Voice ? new VoicePlayableAsset { behaviourType = k, voiceClip = Clip("voice_" + name.ToLower(), 2f) }
                    : k == Kind.Motion ? new MotionlPlayableAsset { behaviourType = k, motionType = (MotionlPlayableAsset.MotionType)(variant % 7) }
                    : new FacialPlayableAsset { behaviourType = k, emotionType = (FacialPlayableAsset.EmotionType)variant };
                clips.Add((asset, clipStart[(int)k], clipLength[(int)k]));
            }
            return Director(name, parent, clips.ToArray());
        }

        // Figures / Figures (Elf): the chosen figure of the title, lit by the time zone, seen from its look points.
        static void FiguresScene(bool elf)
        {
            slot = 0;
            Rig rig = Rig.Build(Vector3.zero);
            Rig.Floor(null);
            // Made first so that its Start (which lists the items) runs before Figures.Start initializes it.
            MenuCollectionFigures collection = Collection<MenuCollectionFigures>(B.Go("Collections").transform, "Figures", "0", "1", "2", "3");
            Figures figures = B.Add<Figures>(B.Go("Figures"));
            B.Set(figures, "player", rig.Player);
            B.Set(figures, "cameraRig", rig.Player);
            B.Set(figures, "playerCamera", rig.Camera);
            B.Set(figures, "menuCanvasGroup", Menu(figures, null, "ReturnTitle", "PlayVoice"));
            B.Set(figures, "menuCollection", collection);
            B.Set(figures, "environments", Envs());
            B.Set(figures, "playerStandPosition", Place("PlayerStandPosition", new Vector3(0.5f, 0, 0.2f), 20f));

            var contents = new List<Figures.SceneContent>();
            foreach (AppTitle t in Titles(elf))
            {
                var set = new Figures.Figure[4];
                for (int i = 0; i < 4; i++)
                {
                    set[i] = Figure(t + "Figure" + i, i, figures, "SetPlayerPosition");
                }
                contents.Add(new Figures.SceneContent { appTitle = t, figures = set });
            }
            B.Set(figures, "sceneContents", contents.ToArray());

            // Room items shown only in one time zone, or only with some figures.
            for (int i = 0; i < 4; i++)
            {
                HideItemSetting item = B.Add<HideItemSetting>(B.Go("Item" + zoneNames[i]));
                B.Set(item, "activeTimeZone", (GlobalConfig.Config.TimeZoneList)i);
            }
            HideItemSetting poster = B.Add<HideItemSetting>(B.Go("FigureItemPoster"));
            B.Set(poster, "useTimeZone", false);
            B.Set(poster, "kigae", false);
            B.Set(poster, "nadenade", false);
        }

        // A figure on its stand with its light, voice, menu position and look points (each moves the player there).
        static Figures.Figure Figure(string name, int id, MonoBehaviour d, string handler)
        {
            GameObject go = B.Go(name);
            go.transform.position = new Vector3(0, 0, 1.5f);
            Light light = B.Add<Light>(B.Go("FigureLight", go.transform));
            AudioSource voice = B.Add<AudioSource>(go);
            voice.playOnAwake = false;
            voice.clip = Clip("voice_" + name.ToLower(), 3f);
            Transform menu = Place("MenuPosition", new Vector3(-0.8f, 1.2f, 0.8f), 30f, 0f, go.transform);
            Transform points = LookPoints(go.transform, d, handler);
            FigureItem item = B.Add<FigureItem>(go);
            B.Set(item, "figureLight", light);
            B.Set(item, "menuPosition", menu);
            go.SetActive(false);
            return new Figures.Figure { name = name, figureId = id, figure = go, voicePlayer = voice, figureLight = light, lookPoints = points, menuPosition = menu };
        }

        // Three places around `target` (front, right, left), each facing it; gazing one calls handler(its transform).
        static Transform LookPoints(Transform target, MonoBehaviour d, string handler)
        {
            Transform points = B.Go("LookPoints", target).transform;
            foreach (Vector3 offset in new[] { new Vector3(0, 0, -1.2f), new Vector3(1.2f, 0, 0), new Vector3(-1.2f, 0, 0) })
            {
                Vector3 at = target.position + offset;
                Transform p = Place("LookPoint" + points.childCount, at, Quaternion.LookRotation(-offset).eulerAngles.y, 0f, points);
                Box(p.gameObject, at).size = Vector3.one * 0.4f;
                B.Button(p.gameObject, d, handler, p);
            }
            return points;
        }

        // VirtualGate: the Elf room's title; the actor's timeline plays after the wake-up blink; icons lead on.
        static void VGTitleScene()
        {
            slot = 0;
            Rig rig = Rig.Build(Vector3.zero);
            Rig.Floor(null);
            GameObject actor = Actor("ElfSwim", null, rig, true);
            VGElfTitle title = B.Add<VGElfTitle>(B.Go("VGElfTitle"));
            B.Set(title, "player", rig.Player);
            B.Set(title, "animator", actor.GetComponent<Animator>());
            TitlePlayableAsset logo = new TitlePlayableAsset { phase = TitlePlayableBehaviour.Phase.Logo };
            B.Set(title, "elfTimeline", Take("ElfTimeline", null, 0, new[] { Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.HeadLook,
                Kind.Blink, Kind.SmileMouth, Kind.Motion }, (logo, 0, 1)));
            Gaze("AlermIcon", null, Slot(), title, "OnTransition", "Alerm");
            Gaze("FiguresIcon", null, Slot(), title, "OnTransition", "Figures");
            Gaze("QuitIcon", null, Slot(), title, "OnApplicaitonQuit");
        }

        // VirtualGate Alerm: the Elf actor in the room from the start; start icon, wake-up icon, menu.
        static void VGAlermScene()
        {
            slot = 0;
            Rig rig = Rig.Build(Vector3.zero);
            Rig.Floor(null);
            GameObject actor = AlarmActor("ElfSwim", rig);
            VGElfAlerm alerm = B.Add<VGElfAlerm>(B.Go("VGElfAlerm"));
            B.Set(alerm, "actor", actor.transform);
            RoomParts(alerm, rig, "Replay", "ReturnTitle");
            Transform timelines = B.Go("Timelines").transform;
            B.Set(alerm, "timelines", Takes("AlermTimeline", timelines, 4, Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.HeadLook,
                Kind.Blink, Kind.SmileMouth, Kind.EyeClose, Kind.Motion, Kind.End));
            B.Set(alerm, "snoozeTimelines", Takes("SnoozeTimeline", timelines, 1, Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.Motion));
            B.Set(alerm, "wakeupTimelines", Takes("WakeupTimeline", timelines, 2, Kind.Emotion, Kind.Voice, Kind.LargeMouth, Kind.SmileMouth));
            B.Set(alerm, "wakeupPosition", Place("WakeupPosition", new Vector3(1.2f, 0, 2f), 200f));
            Gaze("StartTrigger", null, Slot(), alerm, "PlayStart");
            Gaze("WakeupTrigger", null, Slot(), alerm, "Wakeup");
        }

        // VirtualGate Figures: the Elf figure with its voice and look points that move the player.
        static void VGFiguresScene()
        {
            slot = 0;
            Rig rig = Rig.Build(Vector3.zero);
            Rig.Floor(null);
            VGElfFigures figures = B.Add<VGElfFigures>(B.Go("VGElfFigures"));
            B.Set(figures, "player", rig.Player);
            B.Set(figures, "cameraRig", rig.Player);
            B.Set(figures, "playerCamera", rig.Camera);
            B.Set(figures, "menuCanvasGroup", Menu(figures, null, "ReturnTitle", "PlayVoice"));
            B.Set(figures, "playerStandPosition", Place("PlayerStandPosition", new Vector3(0.5f, 0, 0.2f), 20f));
            Figures.Figure figure = Figure("ElfSwimFigure", 0, figures, "SetPlayerPosition");
            figure.figure.SetActive(true);
            B.Set(figures, "voiceSource", figure.voicePlayer);
            var points = new Transform[figure.lookPoints.childCount];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = figure.lookPoints.GetChild(i);
            }
            B.Set(figures, "lookPoints", points);
        }
    }
}

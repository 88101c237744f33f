// Host: the room scenes Tutorial, Top and Top (Elf), and the parts they share (actors, menus, timelines).
using System;
using System.Collections.Generic;
using MirrorLight;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using B = Host.Build;
using Object = UnityEngine.Object;
using Phase = TCVRTutorial.TutorialPhase;
using Kind = TimelinePlayableBehaviour.BehaviourType;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// VirtualGate returns before anything is registered, so Tutorial, Top and Top (Elf) exist
        /// only for the other apps.
        /// </summary>
        static partial void RegisterRooms(string app)
        {
            if (app == "VirtualGate")
            {
                return;
            }
            Engine.RegisterScene("Tutorial", TutorialScene);
            Engine.RegisterScene("Top", TopScene);
            Engine.RegisterScene("Top (Elf)", TopElfScene);
        }

        /// <summary>
        /// zoneNames and zoneColors are parallel arrays indexed by zone 0 to 3. Other code casts
        /// that same index to GlobalConfig.Config.TimeZoneList and TimeZoneManager.TimeZone, so
        /// their enum order must match Morning, Afternoon, Evening, Night.
        /// </summary>
        static readonly string[] zoneNames = { "Morning", "Afternoon", "Evening", "Night" };
        static readonly Color[] zoneColors = { new Color(1f, 0.95f, 0.85f), Color.white, new Color(1f, 0.7f, 0.5f), new Color(0.5f, 0.6f, 1f) };
        /// <summary>
        /// Slot() reads and advances this counter. Each builder that places gaze targets resets it
        /// to 0 first (Room does so for Top and Top (Elf)), so a scene gets the same positions
        /// every time it is built.
        /// </summary>
        static int slot;

        // The ThumbCon tutorial: a panel per phase, hold-to-proceed button, gaze targets and triggers per mission.
        static void TutorialScene()
        {
            Rig rig = Rig.Build(Vector3.zero);
            // Layer 2 is Unity's built-in Ignore Raycast layer, so gaze raycasts pass through the
            // head's box. The mission trigger boxes below use the same layer.
            rig.Head.gameObject.layer = 2;
            B.Add<BoxCollider>(rig.Head.gameObject).size = Vector3.one * 0.2f;
            Rig.Floor(null);

            GameObject root = B.Go("TCVRTutorial");
            TCVRTutorial tutorial = B.Add<TCVRTutorial>(root);
            TCVRTutorialTween tween = B.Add<TCVRTutorialTween>(root);
            RectTransform canvas = B.Add<RectTransform>(B.Go("PlayerCanvas", null, typeof(Canvas)));
            // The canvas floats 1.5 m ahead at a height of 1.2 m, and the panel, arrows, help tips
            // and alert all hang from it.
            canvas.position = new Vector3(0, 1.2f, 1.5f);
            CanvasGroup panel = B.Group("TutorialPanel", canvas, 0f);
            Transform contents = B.Go("Contents", panel.transform).transform;
            // Adds one inactive Text per TutorialPhase name, in enum order, under Contents, which
            // goes to the tutorial as tutorialContents.
            foreach (string phase in Enum.GetNames(typeof(Phase)))
            {
                B.Text(phase, contents, phase).gameObject.SetActive(false);
            }
            GameObject process = B.Go("ProcessButton", canvas);
            // Press and release go to separate handlers on the same object, so the tutorial sees
            // both edges of a touch.
            B.Trigger(process, EventTriggerType.PointerDown, tutorial, "OnTouchPress");
            B.Trigger(process, EventTriggerType.PointerUp, tutorial, "OnTouchRelease");
            GameObject next = B.Go("TapToNext", process.transform);
            GameObject skip = B.Go("TapToSkip", process.transform);
            // Only TapToNext is visible at build time. TapToSkip starts hidden, and each has its
            // own Progress image (nextProgress, skipProgress).
            skip.SetActive(false);
            Image hand = B.Image("Hand", next.transform);
            B.Set(B.Add<TCVRTutorialSpriteAnimation>(hand.gameObject), "sprites", B.Sprites("hand_1", "hand_2", "hand_3"));
            B.Set(tutorial, "tutorialContents", contents);
            B.Set(tutorial, "playerCanvas", canvas);
            B.Set(tutorial, "processButton", process);
            B.Set(tutorial, "tapToNext", next);
            B.Set(tutorial, "tapToSkip", skip);
            B.Set(tutorial, "nextProgress", B.Image("Progress", next.transform));
            B.Set(tutorial, "skipProgress", B.Image("Progress", skip.transform));
            GameObject gazeLoop = B.Go("GazeLoop");
            gazeLoop.SetActive(false);
            B.Set(tutorial, "gazeLoop", gazeLoop.transform);
            Transform cubes = B.Go("CubePositions").transform;
            B.Set(tutorial, "cubePositions", cubes);

            // Mission objects: gaze targets ("GazeTarget" is the name the tutorial looks for) and triggers.
            var objects = new List<TCVRTutorial.TutorialObject>();
            // Creates an object named after the phase, records it as a TutorialObject and
            // deactivates it, then returns its transform so Target or Trigger can hang a child on
            // it. If appear is true, it also puts a marker with the same world position under
            // CubePositions. Otherwise appearPosition stays null. Calls append to objects in
            // order.
            Transform Mission(Phase phase, Vector3 at, bool appear)
            {
                GameObject go = B.Go(phase.ToString());
                go.transform.position = at;
                Transform pos = null;
                if (appear)
                {
                    pos = B.Go(phase + "Position", cubes).transform;
                    pos.position = at;
                }
                objects.Add(new TCVRTutorial.TutorialObject { phase = phase, obj = go, appearPosition = pos });
                // The object is deactivated before Target or Trigger adds children, so those
                // children start inactive in the hierarchy with it.
                go.SetActive(false);
                return go.transform;
            }
            // The mission object has no rotation or scale, so the offset adds directly. For
            // LOOK_AROUND, (0, 1.2, 0) plus (1.5, 0.3, 0.5) puts the 0.3 m target at world (1.5,
            // 1.5, 0.5).
            void Target(Transform parent, Vector3 local)
            {
                GameObject go = B.Go("GazeTarget", parent);
                go.transform.localPosition = local;
                B.Add<BoxCollider>(go).size = Vector3.one * 0.3f;
            }
            // When clear is true, the parent mission object is passed as clearEffectTraget. When
            // false, that field is null and isClear is false.
            void Trigger(Transform parent, Vector3 size, bool clear)
            {
                BoxCollider box = B.Add<BoxCollider>(B.Go("Trigger", parent));
                box.gameObject.layer = 2;
                box.size = size;
                box.isTrigger = true;
                TCVRTutorialTrigger t = B.Add<TCVRTutorialTrigger>(box.gameObject);
                B.Set(t, "clearEffectTraget", clear ? parent : null);
                B.Set(t, "isClear", clear);
            }
            Target(Mission(Phase.LOOK_AROUND, new Vector3(0, 1.2f, 0), true), new Vector3(1.5f, 0.3f, 0.5f));
            Target(Mission(Phase.HEAD_ROTATE, new Vector3(0, 1.2f, 0), true), new Vector3(0, 0, -1.5f));
            // The vertical-move mission uses a tiny 0.1 m box 0.25 m above the other missions' 1.2
            // m height.
            Trigger(Mission(Phase.VERTICAL_MOVE, new Vector3(0, 1.45f, 0), false), Vector3.one * 0.1f, true);
            Trigger(Mission(Phase.TO_NEAR, new Vector3(0, 1.2f, 0.6f), false), Vector3.one * 0.3f, true);
            Trigger(Mission(Phase.HORIZONTAL_MOVE, new Vector3(0.6f, 1.2f, 0), false), Vector3.one * 0.3f, true);
            Trigger(Mission(Phase.TELEPORT_1, new Vector3(0, 1.2f, 3f), false), new Vector3(4f, 1f, 2.5f), true);
            // Only TELEPORT_2 and COMPLETE have triggers built with clear false.
            Trigger(Mission(Phase.TELEPORT_2, new Vector3(0, 1.2f, 0), false), new Vector3(2f, 1f, 2f), false);
            Transform complete = Mission(Phase.COMPLETE, new Vector3(0, 1.2f, -2.5f), false);
            Trigger(complete, new Vector3(4f, 1f, 2.5f), false);
            // ExitSprite is a child of the COMPLETE object, so it stays hidden until that mission
            // is activated. It is handed to the tween as exitSprite.
            Transform exit = B.Go("ExitSprite", complete).transform;
            // Set only after every Mission call, so the array holds all eight missions in call
            // order, LOOK_AROUND through COMPLETE.
            B.Set(tutorial, "tutorialObjects", objects.ToArray());

            B.Set(tween, "tutorialGroup", panel);
            Image help = B.Image("HelpTips", canvas);
            // The help tips sit 300 canvas units below the panel and start with the Image
            // disabled.
            help.transform.localPosition = new Vector3(0, -300f, 0);
            help.enabled = false;
            B.Set(tween, "helpTips", help);
            B.Set(tween, "clearEffect", B.Add<ParticleSystem>(B.Go("ClearEffect")));
            SpriteRenderer clear = B.Add<SpriteRenderer>(B.Go("ClearSprite"));
            // Alpha 0 makes the clear sprite fully transparent until something sets its colour.
            clear.color = new Color(1, 1, 1, 0);
            B.Set(tween, "clearSriteRenderer", clear);
            B.Set(tween, "clearSprite", B.Sprite("clear"));
            B.Set(tween, "okSprite", B.Sprite("ok"));
            B.Set(tween, "empArrwos_R", B.Add<RectTransform>(B.Go("ArrowR", canvas)));
            B.Set(tween, "empArrwos_L", B.Add<RectTransform>(B.Go("ArrowL", canvas)));
            B.Set(tween, "exitSprite", exit);
            B.Set(tween, "missionStart", B.Image("MissionStart", canvas, 0f));

            GameObject sound = B.Go("TutorialSound", null, typeof(AudioSource));
            TCVRTutorialSoundManager sm = B.Add<TCVRTutorialSoundManager>(sound);
            var data = new List<TCVRTutorialSoundManager.SoundData>();
            // Adds one SoundData per SEType value. The clip name is derived from the value, for
            // example a member OK gives "tutorial_ok", one second long.
            foreach (TCVRTutorialSoundManager.SEType t in Enum.GetValues(typeof(TCVRTutorialSoundManager.SEType)))
            {
                data.Add(new TCVRTutorialSoundManager.SoundData { type = t, clip = Clip("tutorial_" + t.ToString().ToLower(), 1f) });
            }
            B.Set(sm, "soundData", data.ToArray());
            AudioSource gaze = B.Add<AudioSource>(B.Go("GazeSound", sound.transform));
            gaze.clip = Clip("tutorial_gaze_loop", 1f);
            gaze.playOnAwake = false;
            B.Set(sm, "gazeSound", gaze);

            GameObject alert = B.Go("TutorialAlert", canvas);
            TutorialAlertManager am = B.Add<TutorialAlertManager>(alert);
            B.Set(am, "tutorialText", B.Text("Text", alert.transform));
            // Two alert strings and two anime objects, in matching counts.
            B.Set(am, "alertTexts", new[] { "Hold the screen to go on", "Look around" });
            B.Set(am, "alertAnimes", new[] { B.Go("Anime0", alert.transform), B.Go("Anime1", alert.transform) });
        }

        // Top: the room of the Sagiri titles (and any title's actor), door timeline, menus and tips.
        static void TopScene()
        {
            Rig rig = Rig.Build(Vector3.zero);
            // The actor is hidden until the door opens (Top.ActorActivate shows the Actor layer).
            rig.Camera.cullingMask = ~(1 << Rig.Layer("Actor"));
            Top top = B.Add<Top>(B.Go("Top"));
            // Room must run before anything here calls Slot(), because it resets the counter. It
            // also builds the menus and returns the Rooms parent that Env uses below.
            Transform rooms = Room(top, rig);
            B.Set(top, "playerStandPosition", B.Go("PlayerStandPosition").transform);

            // Five entries for four zones. For i = 4, Env(rooms, 1, "AfternoonSwim") makes a room
            // named RoomAfternoonSwim with activeTimeZone 1 and the white Afternoon colour. Each
            // room gets its own ActorTimeline child.
            var zones = new Top.TimeZoneObjects[5];
            for (int i = 0; i < 5; i++)
            {
                GlobalConfig.Environment env = Env(rooms, i == 4 ? 1 : i, i == 4 ? "AfternoonSwim" : null);
                zones[i] = new Top.TimeZoneObjects { environment = env, actorTimelineDirector = ActorTimeline(env.room.transform) };
            }
            B.Set(top, "timeZoneObjects", zones);

            Transform actors = B.Go("Actors").transform;
            var list = new List<Top.ActorObjects>();
            // Builds one actor per AppTitleList value, all under Actors and all inactive (active
            // false), each tagged with its title name.
            foreach (AppBuildSettings.AppTitleList t in Enum.GetValues(typeof(AppBuildSettings.AppTitleList)))
            {
                list.Add(new Top.ActorObjects { appTitle = t, actor = Actor(t.ToString(), actors, rig, false) });
            }
            B.Set(top, "actorObjects", list.ToArray());

            // The door uses a fixed point rather than a slot and starts inactive. Top (Elf)'s
            // start collider reuses this exact position.
            GameObject door = Gaze("Door", null, new Vector3(-0.35f, 1.2f, 1.65f), top, "OnOpenDoor");
            door.SetActive(false);
            B.Set(top, "doorOpenTrigger", door);
            // Times in seconds: Intro Start runs 0 to 1, ActorActivate 1 to 1.5, Title Start 0 to
            // 0.5, Logo 0.5 to 1.5, Title End 3 to 3.5 and Intro End 3.5 to 4, so the actor layer
            // is switched on during 1 to 1.5.
            B.Set(top, "doorOpenTimelineDirector", Director("DoorTimeline", null,
                (Intro(top, IntroPlayableBehaviour.Phase.Start), 0, 1), (Intro(top, IntroPlayableBehaviour.Phase.ActorActivate), 1, 0.5),
                (Title(top, TitlePlayableBehaviour.Phase.Start), 0, 0.5), (Title(top, TitlePlayableBehaviour.Phase.Logo), 0.5, 1),
                (Title(top, TitlePlayableBehaviour.Phase.End), 3, 0.5), (Intro(top, IntroPlayableBehaviour.Phase.End), 3.5, 0.5)));
            // The full-open timeline holds only the Logo clip, from 0 to 1 s.
            B.Set(top, "doorFullOpenTimelineDirector", Director("DoorFullOpenTimeline", null, (Title(top, TitlePlayableBehaviour.Phase.Logo), 0, 1)));

            // Clock-driven sky and a time/pose switch.
            Transform sky = B.Go("Sky").transform;
            TimeZoneManager tzm = B.Add<TimeZoneManager>(sky.gameObject);
            var skies = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                skies[i] = B.Go("Sky" + zoneNames[i], sky);
                // The field names come from lowercasing zoneNames (morning, afternoon, evening,
                // night). Each field gets the TimeZone cast from the same index, that zone's sky
                // object and its colour.
                B.Set(tzm, zoneNames[i].ToLower(), new TimeZoneManager.Environment((TimeZoneManager.TimeZone)i, skies[i], zoneColors[i]));
            }
            TimeSwitch ts = B.Add<TimeSwitch>(sky.gameObject);
            // TimeSwitch receives the same four sky objects as TimeZoneManager, plus two pose
            // objects.
            B.Set(ts, "envs", skies);
            B.Set(ts, "pose", new[] { B.Go("PoseA", sky), B.Go("PoseB", sky) });
            // These gaze icons are children of Sky, but Box sets their world position, so they
            // still land on the next free slots.
            Gaze("SwitchTimeZone", sky, Slot(), ts, "OnSwitchTimeZone");
            Gaze("SwitchPose", sky, Slot(), ts, "OnSwitchPose");
        }

        // Top (Elf): one actor, a start collider that activates it, and a door that opens the room.
        static void TopElfScene()
        {
            Rig rig = Rig.Build(Vector3.zero);
            TopElf top = B.Add<TopElf>(B.Go("TopElf"));
            Transform rooms = Room(top, rig);
            // Unlike Top, there are only the four plain zones, with no swim room, and each room
            // also gets a LightVector child.
            var zones = new TopElf.TimeZoneObjects[4];
            for (int i = 0; i < 4; i++)
            {
                GlobalConfig.Environment env = Env(rooms, i, null);
                zones[i] = new TopElf.TimeZoneObjects { environment = env, actorTimelineDirector = ActorTimeline(env.room.transform), lightVector = B.Go("LightVector", env.room.transform).transform };
            }
            B.Set(top, "timeZoneObjects", zones);
            // The single actor is built active, unlike Top's actors.
            B.Set(top, "actor", Actor("ElfSwim", null, rig, true));
            // The start collider takes the door's fixed position and stays inactive until
            // something activates it. Gazing at it calls ActorActivate.
            GameObject start = Gaze("StartCollider", null, new Vector3(-0.35f, 1.2f, 1.65f), top, "ActorActivate");
            start.SetActive(false);
            B.Set(top, "startCollider", start);
            Gaze("RoomDoor", null, Slot(), top, "OpenRoomDoor");
        }

        // The parts Top and TopElf share (same field and handler names); returns the rooms' parent.
        static Transform Room(MonoBehaviour d, Rig rig)
        {
            // Resetting here gives Top and Top (Elf) the same slot layout, since both call Room
            // before placing any other gaze targets.
            slot = 0;
            Rig.Floor(null);
            B.Set(d, "player", rig.Player);
            B.Set(d, "playerCamera", rig.Camera);
            B.Set(d, "actorLight", B.Add<Light>(B.Go("ActorLight")));
            // Each Select gets the handler name as a string, and the item labels become the child
            // names. The timer menu's items are "0", "10", "20" and "30".
            B.Set(d, "sceneSelectImg", Select(d, "SceneSelect", "SelectScene", "0", "1", "2", "3"));
            B.Set(d, "timerSelectImg", Select(d, "TimerSelect", "SelectAlermTimer", "0", "10", "20", "30"));
            B.Set(d, "figureSelectImg", Select(d, "FigureSelect", "SelectFigure", "0", "1", "2", "3"));
            Image zoneCircle = Select(d, "TimeZoneSelect", "SelectTimeZone", zoneNames);
            B.Set(d, "timeZoneSelectImg", zoneCircle);
            // Select creates the root with Items as its first child and the circle after it. Child
            // 0 of the circle's parent is therefore the Items list, holding the four zone entries
            // in zoneNames order.
            Transform zones = zoneCircle.transform.parent.GetChild(0);
            B.Set(d, "timzeZoneContents", zones);

            // This is a plain collider on its own layer with no button, starting inactive, unlike
            // the gaze targets.
            GameObject start = B.Go("TutorialStart");
            start.transform.position = new Vector3(0, 1.2f, 1.5f);
            start.layer = Rig.Layer("TutorialStart");
            B.Add<BoxCollider>(start).size = Vector3.one * 0.3f;
            start.SetActive(false);
            B.Set(d, "tutorialStartCollider", start);
            GameObject gazeTarget = Gaze("TutorialGazeTarget", null, Slot(), d, "OnEndTutorial");
            gazeTarget.SetActive(false);
            B.Set(d, "tutorialGazeTarget", gazeTarget);
            // The two tip colliders sit on the TipsCollider layer and are not stored in any field
            // here.
            foreach (string name in new[] { "Exc1", "Exc2" })
            {
                GameObject tip = B.Go(name);
                tip.transform.position = Slot();
                tip.layer = Rig.Layer("TipsCollider");
                B.Add<BoxCollider>(tip).size = Vector3.one * 0.2f;
            }

            Transform tips = B.Go("Tips").transform;
            tips.position = new Vector3(0, 1.2f, 1.2f);
            // LookAt gets the camera as lookTarget, and all tip groups are children of this
            // object, 1.2 m ahead.
            B.Set(B.Add<LookAt>(tips.gameObject), "lookTarget", rig.Camera.transform);
            // Builds n canvas groups named name0 to name(n-1) under Tips, each starting at alpha 0
            // and holding a Text such as "ExcTips 2".
            CanvasGroup[] Tips(string name, int n)
            {
                var groups = new CanvasGroup[n];
                for (int i = 0; i < n; i++)
                {
                    groups[i] = B.Group(name + i, tips, 0f, false);
                    B.Text("Text", groups[i].transform, name + " " + i);
                }
                return groups;
            }
            B.Set(d, "tutorialTips", Tips("TutorialTips", 5));
            B.Set(d, "endTutorialTips", B.Group("EndTutorialTips", tips, 0f, false));
            B.Set(d, "excTips", Tips("ExcTips", 3));

            Transform exc = B.Go("ExcursionsItems").transform;
            GameObject alerm = Gaze("AlermIcon", exc, Slot(), d, "OnAlermScene");
            B.Set(d, "alermMenuIcon", alerm);
            var icons = new List<GameObject> { alerm };
            // The alarm icon comes first, then figure icons 0 to 3. Each figure icon passes its
            // index, and a boxed 0 is not null, so FigureIcon0 still takes Gaze's argument branch.
            for (int i = 0; i < 4; i++)
            {
                icons.Add(Gaze("FigureIcon" + i, exc, Slot(), d, "OnFigureScene", i));
            }
            // Only the alarm and figure icons get enter and exit callbacks with their own
            // transform. The quit and config icons are added after this loop.
            foreach (GameObject icon in icons)
            {
                On(icon, EventTriggerType.PointerEnter, d, "OnExcursionIconEnter", icon.transform);
                On(icon, EventTriggerType.PointerExit, d, "OnExcursionIconExit", icon.transform);
            }
            Gaze("QuitIcon", exc, Slot(), d, "OnApplicaitonQuit");
            Gaze("ConfigIcon", exc, Slot(), d, "OnTransition", "UserConfig");
            // The whole excursion group starts inactive.
            exc.gameObject.SetActive(false);
            B.Set(d, "excursionsItems", exc.gameObject);

            Collections(d, zones);
            // The Rooms parent is created last, after the menus and collections have used their
            // slots. It starts empty, and the callers fill it through Env.
            return B.Go("Rooms").transform;
        }

        // A select menu of the room: items (each with a "Mark" child the circle moves to) and the circle.
        static Image Select(MonoBehaviour d, string name, string handler, params string[] items)
        {
            Transform root = B.Go(name).transform;
            Transform list = B.Go("Items", root).transform;
            foreach (string item in items)
            {
                // Each item is a gaze box at the next slot whose button passes the item's own
                // transform. Its Mark child is the spot the header comment describes.
                GameObject go = B.Go(item, list);
                Box(go, Slot());
                B.Button(go, d, handler, go.transform);
                B.Go("Mark", go.transform);
            }
            Image circle = B.Image("SelectCircle", root);
            // A fill of 1 shows the full circle.
            circle.fillAmount = 1f;
            return circle;
        }

        // The five collection menus: siblings under one parent (opening one hides the others).
        static void Collections(MonoBehaviour d, Transform zones)
        {
            Transform parent = B.Go("Collections").transform;
            Collection<MenuCollectionAlermScenes>(parent, "AlermScenes", "0", "1", "2", "3");
            Collection<MenuCollectionAlermTimer>(parent, "AlermTimer", "0", "10", "20", "30");
            Collection<MenuCollectionFigures>(parent, "Figures", "0", "1", "2", "3");
            MenuCollectionTimeZone tz = Collection<MenuCollectionTimeZone>(parent, "TimeZone", zoneNames);
            // The callback calls SelectTimeZone on d by name through reflection with the zone's
            // entry from the Items list. Zone 2, for example, passes the Evening item.
            // Type.GetMethod(string) finds only public methods, so d's type must expose a public
            // SelectTimeZone.
            tz.onChangeTimeZone = zone => d.GetType().GetMethod("SelectTimeZone").Invoke(d, new object[] { zones.GetChild((int)zone) });
            MenuCollectionExcursions ex = Collection<MenuCollectionExcursions>(parent, "Excursions", "Alerm", "Figure");
            GameObject popUp = B.Go("MenuPopUp", ex.transform);
            // The pop-up is a child of the excursions collection and carries a HideObject.
            B.Add<HideObject>(popUp);
            B.Set(ex, "menuPopUp", popUp);
        }

        static T Collection<T>(Transform parent, string name, params string[] items) where T : MenuCollection
        {
            // The collection root carries an Image. Its menu starts as an alpha-0 group, and the
            // Open image is the only gaze box here placed at a slot.
            GameObject go = B.Go(name, parent, typeof(Image));
            T menu = B.Add<T>(go);
            CanvasGroup group = B.Group("Collection", go.transform, 0f);
            Image open = B.Image("Open", go.transform);
            Box(open.gameObject, Slot());
            B.Button(open.gameObject, menu, "OpenMenu");
            // The choices, then Decision and Close: opening moves each child of the collection to its position
            // and turns its collider on; closing brings them back and turns them off.
            var images = new Image[items.Length];
            // Two extra positions are reserved for Decision and Close. A four-item menu gets
            // Position0 to Position5, so it uses seven slots in all: one for Open and six for
            // positions.
            var positions = new Transform[items.Length + 2];
            for (int i = 0; i < items.Length; i++)
            {
                images[i] = B.Image(items[i], group.transform);
                images[i].sprite = B.Sprite(name.ToLower() + "_" + items[i]);
                B.Add<MenuCollectionItem>(images[i].gameObject);
                // Choices sit at the group's position with their colliders off, so none can be
                // gazed at while the menu is closed.
                Box(images[i].gameObject, group.transform.position).enabled = false;
                B.Button(images[i].gameObject, menu, "ChooseMenu", images[i]);
            }
            Gaze("Decision", group.transform, group.transform.position, menu, "Decision").GetComponent<BoxCollider>().enabled = false;
            Gaze("Close", group.transform, group.transform.position, menu, "CloseMenu").GetComponent<BoxCollider>().enabled = false;
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = B.Go("Position" + i, go.transform).transform;
                positions[i].position = Slot();
            }
            B.Set(menu, "collection", group);
            B.Set(menu, "menuOpen", open);
            B.Set(menu, "menuPositions", positions);
            B.Set(menu, "selectCircle", B.Image("SelectCircle", go.transform));
            // Only the alarm scene and timer menus receive collectionImages.
            if (menu is MenuCollectionAlermScenes || menu is MenuCollectionAlermTimer)
            {
                B.Set(menu, "collectionImages", images);
            }
            return menu;
        }

        // A room of one time zone, with its light colour.
        static GlobalConfig.Environment Env(Transform rooms, int zone, string name)
        {
            // With a null name, the room is named after the zone: zone 2 gives RoomEvening. A
            // given name only replaces the label, while the time zone and colour still come from
            // zone.
            GameObject room = B.Go("Room" + (name ?? zoneNames[zone]), rooms);
            return new GlobalConfig.Environment { activeTimeZone = (GlobalConfig.Config.TimeZoneList)zone, room = room, lightColor = zoneColors[zone] };
        }

        // The actor: tagged with its title (the timeline finds it so), on the Actor layer, with its face and gaze parts.
        static GameObject Actor(string title, Transform parent, Rig rig, bool active)
        {
            GameObject a = B.Go(title, parent);
            // GameObject.tag throws unless the tag is defined in the project, so every title name
            // needs a matching tag.
            a.tag = title;
            a.layer = Rig.Layer("Actor");
            // The actor stands 2.5 m ahead, turned 180° to face the rig at the origin. Its head
            // ends up at 1.1 + 0.35 = 1.45 m.
            a.transform.position = new Vector3(0, 0, 2.5f);
            a.transform.rotation = Quaternion.Euler(0, 180, 0);
            Transform spine = B.Go("Spine", a.transform).transform;
            spine.localPosition = new Vector3(0, 1.1f, 0);
            Transform head = B.Go("Head", spine).transform;
            head.localPosition = new Vector3(0, 0.35f, 0);
            Transform lookOut = B.Go("LookOut", a.transform).transform;
            // With the 180° yaw, local (1, 1.4, 1) becomes world (-1, 1.4, 1.5), to the actor's
            // side and toward the player.
            lookOut.localPosition = new Vector3(1, 1.4f, 1);

            Mesh mesh = new Mesh();
            foreach (string shape in new[] { "blendShape4.Fcl_Mouth_Close_Trouble", "blendShape4.Fcl_EYE_Cross" })
            {
                // The second shape name is the one EyeExtension targets below, and both shapes go
                // on the face mesh that FacialController receives.
                mesh.AddBlendShapeFrame(shape, 100f, null, null, null);
            }
            SkinnedMeshRenderer face = B.Add<SkinnedMeshRenderer>(B.Go("Face", head));
            face.sharedMesh = mesh;

            FacialController facial = B.Add<FacialController>(a);
            B.Add<UnityChanLipSync>(a);
            B.Set(facial, "faceMesh", face);
            B.Set(facial, "playerHeadTarget", rig.Camera.transform);
            B.Set(facial, "lookOutTarget", lookOut);
            // This line uses GetComponent, not Add, so a HeadLookController must already be on the
            // actor once the components above are added. It gets the camera as its target and one
            // segment from spine to head.
            HeadLookController look = a.GetComponent<HeadLookController>();
            look.lookTarget = rig.Camera.transform;
            B.Set(look, "segments", new[] { new BendingSegment { firstTransform = spine, lastTransform = head } });

            EyeExtension eyes = B.Add<EyeExtension>(a);
            B.Set(eyes, "targetPlayerHead", rig.Camera.transform);
            B.Set(eyes, "actorHead", head);
            eyes.targetBlendShapeNames = new[] { "blendShape4.Fcl_EYE_Cross" };
            eyes.morphTargetMeshes = new List<SkinnedMeshRenderer> { face };
            B.Add<LookAtController>(a).lookTarget = rig.Camera.transform;
            // Top passes false so its actors start hidden, while the other scenes pass true.
            a.SetActive(active);
            return a;
        }

        // The actor's timeline of a room: voice, face, gaze, blink, eyes, mouth and motion clips.
        static PlayableDirector ActorTimeline(Transform room)
        {
            // The voice clip is named after the room and lasts 2 s, matching its 2 s slot.
            // RoomMorning, for example, gives voice_roommorning.
            VoicePlayableAsset voice = new VoicePlayableAsset { behaviourType = Kind.Voice, voiceClip = Clip("voice_" + room.name.ToLower(), 2f) };
            FacialPlayableAsset Face(Kind kind) => new FacialPlayableAsset { behaviourType = kind, emotionType = FacialPlayableAsset.EmotionType.Smile1 };
            // Times in seconds: Emotion 0 to 3, voice and LargeMouth 0.5 to 2.5, HeadLook 1 to 2,
            // Blink 2 to 2.5, SmileMouth 2.5 to 3, EyeClose 3 to 3.5 and motion M2 3.5 to 4.5.
            return Director("ActorTimeline", room,
                (Face(Kind.Emotion), 0, 3), (voice, 0.5, 2), (Face(Kind.LargeMouth), 0.5, 2), (Face(Kind.HeadLook), 1, 1),
                (Face(Kind.Blink), 2, 0.5), (Face(Kind.SmileMouth), 2.5, 0.5), (Face(Kind.EyeClose), 3, 0.5),
                (new MotionlPlayableAsset { behaviourType = Kind.Motion, motionType = MotionlPlayableAsset.MotionType.M2 }, 3.5, 1));
        }

        static PlayableDirector Director(string name, Transform parent, params (PlayableAsset asset, double start, double duration)[] clips)
        {
            // A new TimelineAsset is built at run time for each director, with the clips added in
            // the order given.
            TimelineAsset timeline = new TimelineAsset();
            timeline.name = name;
            foreach (var c in clips)
            {
                timeline.AddClip(c.asset, c.start, c.duration);
            }
            // The director lives on a new object named after the timeline under parent, or at the
            // scene root when parent is null.
            PlayableDirector director = B.Add<PlayableDirector>(B.Go(name, parent));
            director.playableAsset = timeline;
            return director;
        }

        /// <summary>
        /// Both playable asset helpers point the clip at the Top component through B.Ref.
        /// </summary>
        static IntroPlayableAsset Intro(Top top, IntroPlayableBehaviour.Phase phase) => new IntroPlayableAsset { sceneDirector = B.Ref(top), phase = phase };

        static TitlePlayableAsset Title(Top top, TitlePlayableBehaviour.Phase phase) => new TitlePlayableAsset { sceneDirector = B.Ref(top), phase = phase };

        /// <summary>
        /// Makes a mono, non-streaming clip at 44100 Hz with 44100 × seconds samples, for example
        /// 88200 for 2 s. No sample data is written here.
        /// </summary>
        static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

        // Something to look at: a box at `at` whose click (the gaze dwell) calls the handler.
        static GameObject Gaze(string name, Transform parent, Vector3 at, Object target, string method, object argument = null)
        {
            GameObject go = B.Go(name, parent);
            Box(go, at);
            // A null argument picks the button overload without a parameter, so handlers that take
            // no argument get none.
            if (argument == null)
            {
                B.Button(go, target, method);
            }
            else
            {
                B.Button(go, target, method, argument);
            }
            return go;
        }

        /// <summary>
        /// Box sets the world position and a 0.15 m box. Callers that need another size change it
        /// on the returned collider.
        /// </summary>
        static BoxCollider Box(GameObject go, Vector3 at)
        {
            go.transform.position = at;
            BoxCollider box = B.Add<BoxCollider>(go);
            box.size = Vector3.one * 0.15f;
            return box;
        }

        // An EventTrigger entry with a fixed argument (the icon's own transform).
        static void On(GameObject go, EventTriggerType type, Object target, string method, object argument)
        {
            // Reuses an EventTrigger already on the object, so repeated On calls, such as enter
            // and exit on one icon, add entries to a single component.
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = B.Add<EventTrigger>(go);
            }
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(target, method, argument);
            trigger.triggers.Add(entry);
        }

        // Distinct places around the head (1.6 m away, away from straight ahead) so each gaze hits one thing.
        static Vector3 Slot()
        {
            // Each ring has 36 steps of 9° from 25° to 340°, leaving a 45° gap straight ahead. n =
            // 0 gives about (0.68, 1.2, 1.45), and n = 35 gives about (-0.55, 1.2, 1.50). Rings 0,
            // 1 and 2 sit at heights 1.2, 1.55 and 0.85, so slot 108 repeats slot 0's position.
            int n = slot++;
            float angle = (25f + (n % 36) * 9f) * MathF.PI / 180f;
            return new Vector3(MathF.Sin(angle) * 1.6f, 1.2f + 0.35f * (n / 36 % 3 == 2 ? -1 : n / 36 % 3), MathF.Cos(angle) * 1.6f);
        }
    }
}

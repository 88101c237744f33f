// Host input: one player command a line (waits, gaze, pointer events, keys, touches, text) and queries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        /// <summary>
        /// Numbers in commands are parsed and printed with the invariant culture, so "0.5" means
        /// half a second whatever the machine's locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Fingers that are down, keyed by finger id. The dictionary is static, so it lasts across
        /// commands until a finger ends or is canceled.
        /// </summary>
        static readonly Dictionary<int, Touch> held = new Dictionary<int, Touch>();

        // PlayerPrefs keys the scripts use that are not constants of GlobalConfig.Keys.
        static readonly string[] otherKeys =
        {
            "a_new_ab_dl_system_flag", "vr_playcount", "k_tutorial", "k_tutorial_1", "k_tutorial_Exc1", "k_tutorial_Exc2",
        };

        /// <summary>
        /// Blank lines and lines starting with '#' are ignored. The verb is the text before the
        /// first space and the rest is trimmed, so "click  A/B" runs "click" on "A/B".
        /// </summary>
        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            // Errors are printed instead of rethrown, so one bad line does not stop the loop that
            // reads the remaining commands.
            try
            {
                Run(verb, rest);
            }
            catch (Exception e)
            {
                // Exceptions thrown inside a method called through reflection arrive wrapped; the
                // inner one is printed because it names the real cause.
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Engine.Print("error: " + line + ": " + e.GetType().Name + ": " + e.Message);
            }
        }

        static void Run(string verb, string rest)
        {
            // The query verbs and "wait" return at once. Each input verb breaks out of the switch
            // and is followed by exactly one Engine.Step, so its effects are processed before the
            // next command is read.
            switch (verb)
            {
                case "wait":
                    Engine.Run(float.Parse(rest, Inv));
                    return;
                case "scenes":
                    Scenes();
                    return;
                case "prefs":
                    Prefs();
                    return;
                case "show":
                    Show(rest);
                    return;
                case "gaze":
                    Gaze(Find(rest));
                    break;
                case "click":
                    Pointer(Find(rest), ExecuteEvents.pointerClickHandler);
                    break;
                case "enter":
                    Pointer(Find(rest), ExecuteEvents.pointerEnterHandler);
                    break;
                case "exit":
                    Pointer(Find(rest), ExecuteEvents.pointerExitHandler);
                    break;
                case "down":
                    Pointer(Find(rest), ExecuteEvents.pointerDownHandler);
                    break;
                case "up":
                    Pointer(Find(rest), ExecuteEvents.pointerUpHandler);
                    break;
                case "key":
                    // Key names are matched without regard to case, so "key escape" and "key
                    // Escape" both parse.
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    break;
                case "touch":
                    Touch(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "type":
                    {
                        // The path ends at the first space and everything after it is the text, so
                        // "type Form/Name Ann Lee" puts "Ann Lee" into the field. With no text the
                        // field is cleared. A path cannot contain a space.
                        int space = rest.IndexOf(' ');
                        GameObject go = Find(space < 0 ? rest : rest.Substring(0, space));
                        // The InputField may be on the object itself or on any of its descendants.
                        InputField field = go.GetComponentInChildren<InputField>();
                        if (field == null)
                        {
                            throw new ArgumentException("no InputField on " + go.name);
                        }
                        field.text = space < 0 ? "" : rest.Substring(space + 1);
                    }
                    break;
                default:
                    throw new ArgumentException("unknown command (wait, gaze, click, enter, exit, down, up, key, touch, type, show, prefs, scenes)");
            }
            Engine.Step();
        }

        // PATH: names separated by '/', from a root object of any loaded scene; inactive objects too.
        public static GameObject Find(string path)
        {
            // For "Canvas/Panel/OK" the first name must match a root object and each later name a
            // direct child. At each level the first child with that name is taken.
            string[] names = path.Split('/');
            foreach (GameObject root in Engine.Roots())
            {
                // Roots that share a name are tried in turn, and the first whose whole path
                // resolves is returned.
                if (root == null || root.name != names[0])
                {
                    continue;
                }
                Transform t = root.transform;
                for (int i = 1; i < names.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (Transform child in t)
                    {
                        if (child.name == names[i])
                        {
                            next = child;
                            break;
                        }
                    }
                    t = next;
                }
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            throw new ArgumentException("no object " + path);
        }

        // Turns the head so that the main camera looks at the object (its local pose under the rig).
        static void Gaze(GameObject target)
        {
            // The camera tagged MainCamera is preferred; failing that, any Camera found is used.
            GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
            if (cam == null)
            {
                Camera any = UnityEngine.Object.FindObjectOfType<Camera>();
                cam = any != null ? any.gameObject : null;
            }
            if (cam == null)
            {
                throw new InvalidOperationException("no camera");
            }
            Transform head = cam.transform;
            // The target is brought into the space of the head's parent, where the head's local
            // position lives. For example, with the head at (0, 1.2, 0) and the target at (0, 1.2,
            // 2) in that space, the direction is (0, 0, 2) and LookRotation gives no turn.
            Vector3 to = head.parent != null ? head.parent.InverseTransformPoint(target.transform.position) : target.transform.position;
            Vector3 direction = to - head.localPosition;
            if (direction == Vector3.zero)
            {
                throw new InvalidOperationException("the camera is at the object");
            }
            // The head pose is given in local terms, so the rig's own position and yaw are kept.
            Engine.SetHeadPose(head.localPosition, Quaternion.LookRotation(direction));
        }

        // Delivers a pointer event as a touch on a screen button: to the first object up the tree that handles it.
        static void Pointer<T>(GameObject target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            // An inactive object, or one under a CanvasGroup that is not interactable, gets
            // nothing. A note is printed instead, so a script that never reacts can be told apart
            // from one that was never reached.
            if (!target.activeInHierarchy)
            {
                Engine.Print("(" + target.name + " is not active)");
                return;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    Engine.Print("(" + target.name + " is not interactable: " + t.name + ")");
                    return;
                }
            }
            // The same event data goes to every level of the walk up the tree.
            PointerEventData data = new PointerEventData(EventSystem.current);
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                // Execute returns true once some handler on that object has taken the event, which
                // ends the walk up the tree.
                if (ExecuteEvents.Execute(t.gameObject, data, handler))
                {
                    return;
                }
            }
            Engine.Print("(nothing on " + target.name + " takes " + typeof(T).Name + ")");
        }

        // touch FINGER PHASE X Y [DX DY]: fingers held from earlier commands stay down (stationary).
        static void Touch(string[] a)
        {
            // Arguments are finger, phase, x and y. The deltas are used only when both DX and DY
            // are given, otherwise they are zero. The phase name is matched without regard to
            // case.
            Touch touch = new Touch();
            touch.fingerId = int.Parse(a[0], Inv);
            touch.phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), a[1], true);
            touch.position = new Vector2(float.Parse(a[2], Inv), float.Parse(a[3], Inv));
            touch.deltaPosition = a.Length > 5 ? new Vector2(float.Parse(a[4], Inv), float.Parse(a[5], Inv)) : Vector2.zero;
            // The other fingers are kept down but reported as Stationary with no delta. After
            // "touch 0 began 100 200" and then "touch 1 began 300 200", finger 0 is sent as
            // Stationary.
            foreach (int id in held.Keys.ToList())
            {
                Touch other = held[id];
                other.phase = TouchPhase.Stationary;
                other.deltaPosition = Vector2.zero;
                held[id] = other;
            }
            held[touch.fingerId] = touch;
            // The full set of fingers is sent before an ending finger is removed, so this step
            // still sees its Ended or Canceled phase.
            Engine.SetTouches(held.Values.ToArray());
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                held.Remove(touch.fingerId);
            }
        }

        static void Show(string path)
        {
            GameObject go = Find(path);
            Transform t = go.transform;
            // `active` is the object's own flag. The note shows when it is switched on but an
            // inactive parent hides it.
            string s = path + ": active=" + go.activeSelf + (go.activeSelf != go.activeInHierarchy ? " (hidden by a parent)" : "")
                + " pos=" + V(t.position) + " rot=" + V(t.eulerAngles) + " scale=" + V(t.localScale);
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            Image image = go.GetComponent<Image>();
            Text text = go.GetComponent<Text>();
            // Only one alpha is printed, taken first from a CanvasGroup, then from an Image, then
            // from a Text.
            if (group != null)
            {
                s += " alpha=" + F(group.alpha);
            }
            else if (image != null)
            {
                s += " alpha=" + F(image.color.a);
            }
            else if (text != null)
            {
                s += " alpha=" + F(text.color.a);
            }
            if (text != null)
            {
                // Newlines are escaped so that each object's report stays on one output line.
                s += " text=\"" + text.text.Replace("\n", "\\n") + "\"";
            }
            InputField field = go.GetComponent<InputField>();
            if (field != null)
            {
                s += " input=\"" + field.text + "\"";
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                s += " on=" + toggle.isOn;
            }
            if (image != null)
            {
                s += " fill=" + F(image.fillAmount) + " sprite=" + (image.sprite != null ? image.sprite.name : "none");
            }
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                s += " sprite=" + (sr.sprite != null ? sr.sprite.name : "none");
            }
            Light light = go.GetComponent<Light>();
            if (light != null)
            {
                s += " color=(" + F(light.color.r) + ", " + F(light.color.g) + ", " + F(light.color.b) + ") intensity=" + F(light.intensity);
            }
            Animator animator = go.GetComponent<Animator>();
            if (animator != null)
            {
                s += " animator=[" + string.Join(" ", animator.ParameterValues()) + "]";
            }
            SkinnedMeshRenderer face = go.GetComponent<SkinnedMeshRenderer>();
            if (face != null && face.sharedMesh != null)
            {
                for (int i = 0; i < face.sharedMesh.blendShapeCount; i++)
                {
                    s += " " + face.sharedMesh.GetBlendShapeName(i) + "=" + F(face.GetBlendShapeWeight(i));
                }
            }
            Engine.Print(s);
        }

        static void Prefs()
        {
            // Every public const of GlobalConfig.Keys is read as a string key, followed by the
            // extra keys. PlayerPrefs.GetInt gives 0 for a key that was never stored.
            IEnumerable<string> keys = typeof(GlobalConfig.Keys).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral).Select(f => (string)f.GetRawConstantValue()).Concat(otherKeys);
            foreach (string key in keys)
            {
                Engine.Print("pref " + key + " = " + PlayerPrefs.GetInt(key));
            }
        }

        static void Scenes()
        {
            string active = SceneManager.GetActiveScene().name;
            // Lists each scene that holds at least one live root object, once each, and marks the
            // active one.
            foreach (string name in Engine.Roots().Where(r => r != null).Select(r => r.scene.name).Distinct())
            {
                Engine.Print("scene " + name + (name == active ? " (active)" : ""));
            }
        }

        static string F(float f)
        {
            // Prints at most three decimals with no trailing zeros: 1.23456 prints as "1.235" and
            // 2 as "2".
            return f.ToString("0.###", Inv);
        }

        static string V(Vector3 v)
        {
            return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
        }
    }
}

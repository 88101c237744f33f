// Stand-in for Unity's player loop: the host-side API (scenes, frames, input feed) and the lifecycle runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float DeltaTime = 0.02f;
        public static readonly List<string> Output = new List<string>();

        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static bool deferWake, inFrame;
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static SceneState building;
        private static bool creatingAsset, initialized;
        private static double clock;

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Output.Add(line);
        }

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static void Start(string firstScene)
        {
            bool first = !initialized;
            initialized = true;
            if (first)
            {
                // Only the BeforeSceneLoad and AfterSceneLoad passes run here, once around the
                // first scene load, while Unity also runs its earlier load types such as
                // SubsystemRegistration and AfterAssembliesLoaded.
                RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            }
            SceneManager.Load(firstScene, LoadSceneMode.Single);
            if (first)
            {
                RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
            }
        }

        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || asm != typeof(Engine).Assembly && !asm.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"))
                {
                    continue;
                }
                foreach (Type t in asm.GetTypes())
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a != null && a.loadType == when)
                        {
                            m.Invoke(null, null);
                        }
                    }
                }
            }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Run(float seconds)
        {
            double end = clock + seconds - 1e-4;
            while (clock < end)
            {
                Frame();
            }
        }

        private static void Frame()
        {
            inFrame = true;
            // A frame here runs Start, Update, coroutines, LateUpdate, OnAnimatorIK, OnGUI and the
            // end-of-frame coroutines; unlike Unity there is no FixedUpdate phase, and OnGUI is
            // called once per frame rather than once per GUI event.
            foreach (Behaviour b in Behaviours())
            {
                if (!b.m_Started && b.m_OnEnabled && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
            }
            Phase("Update");
            Coroutines.Run(false);
            Phase("LateUpdate");
            Physics.ProcessTriggers();
            foreach (Behaviour b in Behaviours())
            {
                if (b.m_Started && b.m_OnEnabled && b.m_GameObject.GetComponent<Animator>() is Animator a && a.enabled)
                {
                    Call(b, "OnAnimatorIK", 0);
                }
            }
            Phase("OnGUI");
            Coroutines.Run(true);
            Input.EndFrame();
            Object[] dead = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in dead)
            {
                DestroyNow(o);
            }
            var loads = SceneManager.pending.ToArray();
            SceneManager.pending.Clear();
            foreach (var (name, mode) in loads)
            {
                SceneManager.Load(name, mode);
            }
            inFrame = false;
            // Time moves on by the fixed DeltaTime every frame, whereas Unity's deltaTime is the
            // measured duration of the previous frame.
            clock += DeltaTime;
            Time.time = (float)clock;
            Time.frameCount++;
        }

        private static void Phase(string method)
        {
            foreach (Behaviour b in Behaviours())
            {
                if (b.m_Started && b.m_OnEnabled && !b.m_Destroyed)
                {
                    Call(b, method);
                }
            }
        }

        private static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go.m_Components)
                {
                    if (c is Behaviour b)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in all.ToArray())
            {
                SceneState s = go.Root.m_Scene;
                if (!go.m_Destroyed && (s == SceneManager.ddol || SceneManager.loaded.Contains(s)))
                {
                    yield return go;
                }
            }
        }

        internal static List<GameObject> Roots(SceneState scene) => all.FindAll(go => !go.m_Destroyed && go.transform.parent == null && go.m_Scene == scene);

        public static IEnumerable<GameObject> Roots() => SceneObjects().Where(go => go.transform.parent == null).ToList();

        internal static SceneState TargetScene()
        {
            if (creatingAsset)
            {
                return SceneState.Asset;
            }
            if (building == null && SceneManager.active == null)
            {
                SceneManager.active = new SceneState("Untitled");
                SceneManager.loaded.Add(SceneManager.active);
            }
            return building ?? SceneManager.active;
        }

        internal static void Build(SceneState scene, Action build)
        {
            SceneState previous = building;
            bool defer = deferWake;
            building = scene;
            deferWake = true;
            try
            {
                build();
            }
            finally
            {
                building = previous;
                deferWake = defer;
            }
            foreach (GameObject go in Roots())
            {
                Refresh(go);
            }
        }

        // Brings the lifecycle of go and its children in line with their active/enabled state.
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed || !go.Live)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Sync(b);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Sync(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || !go.Live)
            {
                return;
            }
            if (!b.m_Awoken && go.activeInHierarchy)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            bool active = go.activeInHierarchy;
            bool want = active && b.enabled && !b.m_Destroyed && b.m_Awoken;
            if (want && !b.m_OnEnabled)
            {
                b.m_OnEnabled = true;
                Call(b, "OnEnable");
            }
            else if (!want && b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                Call(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, null);
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (!pendingDestroy.Contains(o))
            {
                pendingDestroy.Add(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o))
            {
                return;
            }
            if (o is GameObject go)
            {
                go.transform.parent?.m_Children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (o is Component c)
            {
                // A Transform is skipped without any message here, while Unity refuses it too but
                // logs an error telling the caller to destroy the game object instead.
                if (c is Transform)
                {
                    return;
                }
                Kill(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                o.m_Destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            Component[] comps = go.m_Components.ToArray();
            foreach (Component c in comps)
            {
                if (c is Behaviour b && b.m_OnEnabled)
                {
                    b.m_OnEnabled = false;
                    Call(b, "OnDisable");
                }
            }
            foreach (Component c in comps)
            {
                Kill(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.m_Destroyed = true;
            all.Remove(go);
        }

        private static void Kill(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.m_OnEnabled)
                {
                    b.m_OnEnabled = false;
                    Call(b, "OnDisable");
                }
                if (b is MonoBehaviour mb)
                {
                    Coroutines.Stop(mb, null);
                }
                if (b.m_Awoken)
                {
                    Call(b, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        private static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found != null)
                {
                    break;
                }
            }
            return methods[(type, name, args)] = found;
        }

        private static void Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), name, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                // Any message that returns an IEnumerator is started as a coroutine here,
                // including Update or Awake, while Unity does this only for some messages such as
                // Start and reports an error for Update.
                if (m.Invoke(b, args) is IEnumerator e && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, b, name);
            }
        }

        internal static void Report(Exception e, Object context, string where)
        {
            // An exception is written to Output and standard error instead of Unity's console; as
            // in Unity, the remaining scripts in the same phase still run.
            Print("[exception] " + e.GetType().Name + ": " + e.Message + " (" + context?.GetType().Name + "." + where + ")");
            Console.Error.WriteLine(e);
        }

        internal static void Send(GameObject go, string method, params object[] args)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_OnEnabled && !b.m_Destroyed)
                {
                    Call(b, method, args);
                }
            }
        }

        public static void PressKey(KeyCode key) => Input.SetKeyDown(key);

        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        public static void SetHeadPose(Vector3 position, Quaternion rotation) => XR.InputTracking.SetHeadPose(position, rotation);

        public static void SetLayerName(int layer, string name) => LayerMask.SetName(layer, name);

        public static GameObject NewPrefab(string name)
        {
            creatingAsset = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                creatingAsset = false;
            }
        }

        public static void Reset()
        {
            pendingDestroy.Clear();
            SceneManager.pending.Clear();
            foreach (GameObject go in all.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            all.Clear();
            Coroutines.running.Clear();
            pendingDestroy.Clear();
            SceneManager.Clear();
            building = null;
            deferWake = inFrame = false;
            DeltaTime = 0.02f;
            clock = 0;
            Time.time = 0f;
            Time.frameCount = 0;
            Input.SetTouches(new Touch[0]);
            Input.EndFrame();
            SetHeadPose(Vector3.zero, Quaternion.identity);
            XR.XRSettings.enabled = true;
            PlayerPrefs.Reload();
            Output.Clear();
        }
    }
}

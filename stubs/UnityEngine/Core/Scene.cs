// Stand-in for Unity's UnityEngine.SceneManagement (scenes are built by the Host's registered builders).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneState
    {
        internal static readonly SceneState Asset = new SceneState("");
        internal readonly string name;

        internal SceneState(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        private readonly SceneState m_State;

        internal Scene(SceneState state)
        {
            m_State = state;
        }

        public string name => m_State?.name;
    }

    public static class SceneManager
    {
        internal static readonly SceneState ddol = new SceneState("DontDestroyOnLoad");
        internal static readonly List<SceneState> loaded = new List<SceneState>();
        internal static readonly List<(string, LoadSceneMode)> pending = new List<(string, LoadSceneMode)>();
        internal static SceneState active;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Before any scene has loaded, this gives a Scene whose name is null, unlike Unity, where
        /// an active scene always exists.
        /// </summary>
        public static Scene GetActiveScene() => new Scene(active);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode));

        internal static void Clear()
        {
            loaded.Clear();
            pending.Clear();
            active = null;
            activeSceneChanged = null;
        }

        internal static void Load(string sceneName, LoadSceneMode mode)
        {
            if (!Engine.builders.TryGetValue(sceneName, out var build))
            {
                Engine.Print("[scene] missing " + sceneName);
                return;
            }
            Engine.Print("[scene] load " + sceneName + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            SceneState previous = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.all.ToArray())
                {
                    if (go.transform.parent == null && loaded.Contains(go.m_Scene))
                    {
                        Engine.DestroyNow(go);
                    }
                }
                loaded.Clear();
            }
            var scene = new SceneState(sceneName);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null)
            {
                active = scene;
            }
            Engine.Build(scene, build);
            if (active != previous)
            {
                activeSceneChanged?.Invoke(new Scene(previous), new Scene(active));
            }
        }
    }
}

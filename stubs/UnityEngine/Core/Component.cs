// Stand-in for Unity's Component, Behaviour and MonoBehaviour (coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_OnEnabled;
        internal bool m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    if (m_GameObject != null && m_GameObject.Live)
                    {
                        Engine.Sync(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || gameObject.IsAsset)
            {
                // The error goes to standard error rather than to Unity's console log, where Unity
                // reports it with Debug.LogError; the null return matches Unity.
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }
}

// Stand-in for Unity's GameObject (components, activation, tags, layers, scene membership).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal SceneState m_Scene;
        internal bool m_Active = true;
        private Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            m_Scene = Engine.TargetScene();
            Engine.all.Add(this);
            Attach(new Transform());
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform => m_Transform;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined in the project raises an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here, unlike Unity, where a layer outside 0 to 31 gives an error and
        /// is not set.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_Active;

        public bool activeInHierarchy => m_Active && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene(Root.m_Scene);

        internal GameObject Root => m_Transform.root.gameObject;

        internal bool IsAsset => Root.m_Scene == SceneState.Asset;

        internal bool Live => !m_Destroyed && !IsAsset && !Engine.deferWake;

        public void SetActive(bool value)
        {
            if (m_Active == value)
            {
                return;
            }
            m_Active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (r != null && GetComponent(r) == null)
                    {
                        AddComponent(r);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(c);
            Attach(c);
            if (c is Behaviour b && Live && activeInHierarchy)
            {
                Engine.Sync(b);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t)
            {
                if (m_Transform != null)
                {
                    t.TakeOver(m_Transform);
                    m_Components[0] = t;
                }
                else
                {
                    m_Components.Insert(0, t);
                }
                m_Transform = t;
                return;
            }
            m_Components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => m_Components.FindAll(c => c is T && !c.m_Destroyed).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.gameObject, list, includeInactive);
            }
        }

        /// <summary>
        /// A tag that is not defined simply gives null in this stub, unlike Unity, which throws for
        /// an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}

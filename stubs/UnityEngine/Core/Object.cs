// Stand-in for Unity's UnityEngine.Object (fake null, Instantiate, Destroy, Find*).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.m_Name : m_Name;
            set
            {
                if (this is Component c)
                {
                    c.gameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object or an asset is ignored here with no message, unlike Unity, which logs
            // a warning that DontDestroyOnLoad only works for root GameObjects.
            if (!IsNull(go) && go.transform.parent == null && !go.IsAsset)
            {
                go.m_Scene = SceneManagement.SceneManager.ddol;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Find(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>(Find(type));
            var arr = (Object[])Array.CreateInstance(type, list.Count);
            list.CopyTo(arr);
            return arr;
        }

        private static IEnumerable<Object> Find(Type type)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}

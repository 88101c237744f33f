// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction; persistent calls kept serialized).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events run their serialized persistent calls by reflection, matching method name and
    /// argument types, then call a snapshot of the runtime listeners.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A call wired in the scene: target's method, with the event's args (or none), or with one fixed argument.
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal bool m_HasArgument;
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;
        [SerializeField] internal int m_ArgumentKind; // 0 object, 1 int, 2 float, 3 string, 4 bool

        internal object Argument
        {
            get
            {
                switch (m_ArgumentKind)
                {
                    case 1: return m_IntArgument;
                    case 2: return m_FloatArgument;
                    case 3: return m_StringArgument;
                    case 4: return m_BoolArgument;
                    default: return m_ObjectArgument;
                }
            }
        }

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null)
            {
                return;
            }
            object[] args = m_HasArgument ? new object[] { Argument } : eventArgs;
            MethodInfo method = Find(m_Target.GetType(), m_MethodName, args);
            // With no fixed argument, the call falls back to a parameterless method of that name,
            // whereas Unity fixes at setup whether the event's arguments are passed.
            if (method == null && !m_HasArgument)
            {
                args = Array.Empty<object>();
                method = Find(m_Target.GetType(), m_MethodName, args);
            }
            if (method == null)
            {
                throw new MissingMethodException(m_Target.GetType().Name, m_MethodName);
            }
            method.Invoke(m_Target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static MethodInfo Find(Type type, string name, object[] args)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || (args != null && !Fits(m.GetParameters(), args)))
                    {
                        continue;
                    }
                    return m;
                }
            }
            return null;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private List<Delegate> m_Calls;

        // The Host's wiring (as set in Unity's inspector): target's method, called with the event's args if it takes them, else none.
        public void AddPersistentListener(Object target, string methodName)
        {
            // Unity's runtime events have no AddPersistentListener; there, persistent calls come
            // from the inspector or the editor-only UnityEventTools.
            Add(target, methodName, new PersistentCall());
        }

        // The same with a fixed argument (Object, int, float, string or bool), as Unity's inspector allows.
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            PersistentCall call = new PersistentCall { m_HasArgument = true };
            switch (argument)
            {
                case int i: call.m_IntArgument = i; call.m_ArgumentKind = 1; break;
                case float f: call.m_FloatArgument = f; call.m_ArgumentKind = 2; break;
                case string s: call.m_StringArgument = s; call.m_ArgumentKind = 3; break;
                case bool b: call.m_BoolArgument = b; call.m_ArgumentKind = 4; break;
                case null: break;
                case Object o: call.m_ObjectArgument = o; break;
                default: throw new ArgumentException("unsupported persistent argument: " + argument.GetType().Name);
            }
            Add(target, methodName, call);
        }

        private void Add(Object target, string methodName, PersistentCall call)
        {
            if (target == null || PersistentCall.Find(target.GetType(), methodName, call.m_HasArgument ? new[] { call.Argument } : null) == null)
            {
                throw new ArgumentException("no method " + methodName + " on " + (target == null ? "null" : target.GetType().Name));
            }
            call.m_Target = target;
            call.m_MethodName = methodName;
            (m_PersistentCalls ??= new List<PersistentCall>()).Add(call);
        }

        /// <summary>
        /// Runtime listeners can only be added in this stub; Unity's events also have
        /// RemoveListener and RemoveAllListeners.
        /// </summary>
        protected void AddCall(Delegate call)
        {
            (m_Calls ??= new List<Delegate>()).Add(call);
        }

        // Persistent calls first, then a snapshot of the runtime listeners.
        protected Delegate[] InvokePersistent(params object[] args)
        {
            if (m_PersistentCalls != null)
            {
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                {
                    call.Invoke(args);
                }
            }
            return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(arg0))
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in InvokePersistent(arg0, arg1))
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}

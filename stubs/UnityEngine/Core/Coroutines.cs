// Stand-in for Unity's coroutines and yield instructions (scheduler run by Engine.Step).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Yielding this acts like yield return null here, so the coroutine resumes in the next frame's
    /// coroutine pass, whereas Unity resumes it after the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in running)
            {
                if (co.m_Owner == (object)owner && (which == null || which == co || co.m_Stack.Count > 0 && co.m_Stack.ToArray()[co.m_Stack.Count - 1] == which))
                {
                    co.m_Done = true;
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e, co.m_Owner, "coroutine");
                    co.m_Done = true;
                    break;
                }
                if (co.m_Done)
                {
                    break;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                    }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = cur;
                co.m_Frame = Engine.inFrame ? Time.frameCount : Time.frameCount - 1;
                co.m_Until = Time.time + (cur is WaitForSeconds w ? w.m_Seconds : 0f);
                return;
            }
            running.Remove(co);
            foreach (Coroutine waiter in running.ToArray())
            {
                if (waiter.m_Wait == co)
                {
                    waiter.m_Wait = null;
                    Advance(waiter);
                }
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case Coroutine other:
                    return other.m_Done;
                case WaitForEndOfFrame _:
                    return false;
                case AsyncOperation op:
                    return op.isDone && Time.frameCount > co.m_Frame;
                case WaitForSeconds _:
                    return Time.frameCount > co.m_Frame && Time.time >= co.m_Until - 1e-4f;
                default:
                    return Time.frameCount > co.m_Frame;
            }
        }

        // Runs the coroutines whose wait is over; endOfFrame: those waiting on WaitForEndOfFrame.
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.m_Done)
                {
                    running.Remove(co);
                    continue;
                }
                if (Object.IsNull(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    running.Remove(co);
                    continue;
                }
                if (endOfFrame ? co.m_Wait is WaitForEndOfFrame && co.m_Frame <= Time.frameCount : Ready(co))
                {
                    co.m_Wait = null;
                    Advance(co);
                }
            }
        }
    }
}

// Stand-in for Unity's coroutine scheduler: IEnumerator routines stepped once per frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new();
        internal object m_Wait;
        internal bool m_Done;
    }

    /// <summary>
    /// Unity's WaitUntil derives from CustomYieldInstruction and so is itself an IEnumerator polled
    /// through keepWaiting; this stub is a plain class that Tick and Advance poll through Ready.
    /// </summary>
    public sealed class WaitUntil
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        internal bool Ready => m_Predicate();
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }


        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running) if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        internal static void Clear() => s_Running.Clear();

        // Once per frame: resumes each routine whose wait is over.
        internal static void Tick()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Wait is WaitUntil wu && !wu.Ready) continue;
                if (co.m_Wait is Coroutine inner && !inner.m_Done) continue;
                Advance(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        private static void Advance(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done && co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                if (y is WaitUntil wu && wu.Ready) continue;
                co.m_Wait = y;
                return;
            }
            co.m_Done = true;
        }
    }
}

// Stand-in for the engine's coroutine and yield types: YieldInstruction, Coroutine, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        int m_ranFrame;
        object m_wait;
        Coroutine m_waiter;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        // Runs until the next real wait; a nested IEnumerator starts at once and its end resumes the outer one.
        internal void Run()
        {
            m_ranFrame = Time.s_frame;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.Write(LogType.Exception, e.ToString());
                    m_done = true;
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = top.Current;
                if (m_wait is Coroutine co && !co.m_done)
                {
                    co.m_waiter = this;
                }
                return;
            }
            m_done = true;
            if (m_waiter != null && !m_waiter.m_done)
            {
                m_waiter.m_wait = null;
                m_waiter.Run();
            }
        }

        // Once per frame; a coroutine waiting for another resumes as soon as that one ends.
        internal void Tick()
        {
            if (m_done || m_ranFrame == Time.s_frame)
            {
                return;
            }
            if (m_owner == null || !m_owner.gameObject.activeInHierarchy)
            {
                m_done = true;
                return;
            }
            if ((m_wait is AsyncOperation op && !op.isDone) || (m_wait is Coroutine co && !co.m_done))
            {
                return;
            }
            m_wait = null;
            Run();
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation()
        {
            EngineHost.s_operations.Add(this);
        }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// allowSceneActivation is stored but never read in this stub, so Advance finishes the
        /// operation either way. In Unity, a scene load with it set to false stops at progress 0.9
        /// and keeps isDone false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        // Called once per frame before coroutines run, until isDone; by default completes on the first frame.
        internal virtual void Advance() => Finish();

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

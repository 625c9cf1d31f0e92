// Stand-in for Unity's coroutine yield instructions (Coroutine, WaitFor*, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int lastFrame = -1;
        internal bool done;

        /// <summary>phase 1: after Update, 2: end of frame.</summary>
        internal bool Ready(int phase)
        {
            if (wait is WaitForEndOfFrame) return phase == 2;
            if (phase != 1 || lastFrame == Time.frameCount) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.t >= until - 1e-6;
                case CustomYieldInstruction c:
                    try { return !c.keepWaiting; } catch (Exception e) { Engine.LogEx(e); done = true; return false; }
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Advance()
        {
            lastFrame = Time.frameCount;
            while (stack.Count > 0 && !done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Engine.LogEx(ex); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                wait = e.Current;
                if (wait is IEnumerator n) { stack.Push(n); continue; }
                if (wait is WaitForSeconds w) until = Time.t + w.seconds;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float seconds;
        double until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting
        {
            get { if (until < 0) until = Time.ut + seconds; return Time.ut < until - 1e-6; }
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

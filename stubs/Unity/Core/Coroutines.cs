// Stand-in for Unity's coroutine yield instructions (YieldInstruction, Coroutine, WaitFor*, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method, invoke;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int lastFrame = -1;
        internal bool done;

        /// <summary>phase 0: after FixedUpdate, 1: after Update, 2: end of frame.</summary>
        internal bool Ready(int phase)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return phase == 2;
                case WaitForFixedUpdate _: return phase == 0;
            }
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
                if (wait is IEnumerator n && !(wait is CustomYieldInstruction)) { stack.Push(n); continue; }
                if (wait is WaitForSeconds w) until = Time.t + w.seconds;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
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
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}

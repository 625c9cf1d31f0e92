// Stand-in for UnityEngine.MonoBehaviour (coroutines, Invoke, print).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.Msg(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = Engine.Invoke(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Start(e, methodName, null);
        }
        Coroutine Start(IEnumerator routine, string method, string invoke)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (invoke == null && (go == null || !go.LiveActive))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, root = routine, method = method, invoke = invoke };
            c.stack.Push(routine);
            Engine.routines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(string methodName) { Engine.StopRoutines(r => r.owner == this && r.method == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopRoutines(r => r.owner == this && r.root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopAllCoroutines() { Engine.StopRoutines(r => r.owner == this && r.invoke == null); }

        public void Invoke(string methodName, float time) { Start(InvokeRoutine(methodName, time, -1), null, methodName); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Start(InvokeRoutine(methodName, time, repeatRate), null, methodName); }
        IEnumerator InvokeRoutine(string methodName, float time, float rate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                if (!Engine.Send(this, methodName, null)) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                if (rate < 0) yield break;
                yield return new WaitForSeconds(rate);
            }
        }
        public void CancelInvoke() { Engine.StopRoutines(r => r.owner == this && r.invoke != null); }
        public void CancelInvoke(string methodName) { Engine.StopRoutines(r => r.owner == this && r.invoke == methodName); }
        public bool IsInvoking() { return Engine.routines.Any(r => r.owner == this && r.invoke != null && !r.done); }
        public bool IsInvoking(string methodName) { return Engine.routines.Any(r => r.owner == this && r.invoke == methodName && !r.done); }
    }
}

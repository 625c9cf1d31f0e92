// Stand-in for UnityEngine.MonoBehaviour (coroutines, print).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.Msg(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = Engine.Invoke(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Start(e, methodName);
        }
        Coroutine Start(IEnumerator routine, string method)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (go == null || !go.LiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, method = method };
            c.stack.Push(routine);
            Engine.routines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(string methodName) { Engine.StopRoutines(r => r.owner == this && r.method == methodName); }
    }
}

// Stand-in for UnityEngine.Events (Unity's UnityAction delegates and UnityEvent).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time are not copied by Instantiate (as in Unity): the copy keeps its own event.</summary>
    public abstract class UnityEventBase
    {
        /// <summary>A listener's exception is logged and the other listeners and the game go on, as in Unity.</summary>
        protected static void Call(System.Action listener)
        {
            try { listener(); } catch (System.Exception e) { Engine.LogEx(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.RemoveAll(c => c.Equals(call));
        public void Invoke() { foreach (var c in calls.ToArray()) Call(() => c()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) Call(() => c(arg0)); }
    }
}

// Stand-in for UnityEngine.Component and UnityEngine.Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go?.transform; } }
        internal override string GetName() { return go?.name; }
        internal override void SetName(string v) { if (go != null) go.name = v; }
        internal virtual bool WantsEnable { get { return true; } }

        /// <summary>
        /// Any string is compared as it stands; Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return go.tag == tag; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal override bool WantsEnable { get { return _enabled; } }
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (go != null && go.LiveActive && awoken) Engine.Refresh(this, true);
            }
        }
        public bool isActiveAndEnabled { get { return enabledCalled; } }
    }
}

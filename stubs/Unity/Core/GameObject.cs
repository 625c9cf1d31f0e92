// Stand-in for UnityEngine.GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, keep, dying, _active = true;
        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string is accepted as a tag, unlike Unity, which throws a UnityException when a tag
        /// that is not defined is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, typeof(Transform)) { Engine.objects.Add(this); Engine.comps.Add(transform); }
        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            this.asset = asset;
            transform = (Transform)Engine.Create(transformType);
            transform.gameObject = this;
            this.components.Add(transform);
        }

        internal bool Live { get { return !asset && !destroyed && !dying; } }
        internal bool LiveActive { get { return Live && activeInHierarchy; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = LiveActive;
            _active = value;
            if (was != LiveActive) Engine.ApplyActive(this);
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = Engine.Create(type);
            c.gameObject = this;
            components.Add(c);
            if (Live) Engine.comps.Add(c);
            if (LiveActive) Engine.Refresh(c, true);
            return c;
        }
        Transform ReplaceTransform(Type type)
        {
            var old = transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Engine.Create(type);
            t.gameObject = this;
            t.CopyPose(old);
            t._parent = old._parent;
            if (t._parent != null) t._parent.children[t._parent.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (var ch in t.children) ch._parent = t;
            old.children.Clear();
            old.destroyed = true;
            components[0] = transform = t;
            if (Live) Engine.comps.Add(t);
            return t;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var ch in transform.children.ToArray())
                foreach (var c in ch.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.Roots)
                    if (r.name == parts[0] && r.activeInHierarchy)
                    {
                        var t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.objects.FirstOrDefault(g => g.name == name && !g.destroyed && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.tag == tag && !g.destroyed && g.activeInHierarchy).ToArray(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            if (activeInHierarchy)
                foreach (var c in components.ToArray()) any |= Engine.Send(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}

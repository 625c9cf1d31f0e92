// Stand-in for the deep copy behind Unity's Object.Instantiate (whole hierarchy, fields, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Copies the hierarchies of the roots as live objects, then runs Awake/OnEnable over the copies.</summary>
        internal static Dictionary<object, object> Clone(IList<GameObject> roots, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot, string suffix)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component s, Component d)>();
            var copies = roots.Select(r => Build(r, null, map, pairs)).ToList();
            foreach (var (s, d) in pairs)
            {
                if (s is Behaviour sb) ((Behaviour)d)._enabled = sb._enabled;
                // Every instance field is copied, private and [NonSerialized] ones too. Unity
                // copies only serialized fields and leaves the others as the new component's
                // constructor and initializers set them.
                foreach (var f in Fields(s.GetType()))
                {
                    var v = f.GetValue(s);
                    if (v is Delegate || v is Events.UnityEventBase) continue; // run-time listeners are not serialized, so not copied
                    var own = f.GetValue(d);
                    var nv = Map(v, map);
                    // Collections Unity does not copy (dictionaries, queues, ...) stay as the new component's constructor made them.
                    if (ReferenceEquals(nv, v) && own != null && v is IEnumerable && !(v is string)) continue;
                    f.SetValue(d, nv);
                }
            }
            foreach (var c in copies)
            {
                c.name += suffix;
                if (parent != null) c.transform.SetParent(parent, worldStays);
                if (pos.HasValue) c.transform.position = pos.Value;
                if (rot.HasValue) c.transform.rotation = rot.Value;
                MakeLive(c);
            }
            foreach (var c in copies) if (c.LiveActive) Engine.ApplyActive(c);
            return map;
        }

        static GameObject Build(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name, true, s.transform.GetType()) { tag = s.tag, layer = s.layer, _active = s._active };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.CopyPose(s.transform);
            if (parent != null) { g.transform._parent = parent; parent.children.Add(g.transform); }
            foreach (var c in s.components.Skip(1))
            {
                if (c.destroyed) continue;
                var d = Engine.Create(c.GetType());
                d.gameObject = g;
                g.components.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ch in s.transform.children) Build(ch.go, g.transform, map, pairs);
            return g;
        }

        static void MakeLive(GameObject g)
        {
            foreach (var x in Engine.Hierarchy(g)) { x.asset = false; Engine.objects.Add(x); Engine.comps.AddRange(x.components); }
        }

        /// <summary>Instance fields of t and its bases, down to (not including) the engine's MonoBehaviour/Behaviour/Component.</summary>
        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(object); x = x.BaseType)
                l.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[t] = l.ToArray();
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Type || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object || v is Delegate) return v;
            var t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(Map(x, map));
                return nl;
            }
            // The game's [Serializable] classes are copied by value, as Unity does; the stand-in's own
            // classes (UnityEvent: see UnityEventBase.Own) and the rest are shared.
            if (!t.IsSerializable || t.Assembly == typeof(Object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System") || t.Name.Contains("<")) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            foreach (var f in Fields(t)) f.SetValue(copy, Map(f.GetValue(v), map));
            return copy;
        }
    }
}

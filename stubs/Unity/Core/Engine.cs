// The stand-in's own frame loop and object registry (not a Unity API); used by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Fired by Boot so that stand-in subsystems clear their static state.</summary>
        public static event Action ResetHooks;
        /// <summary>Fired every frame after Update and coroutines (tweens etc.).</summary>
        public static event Action FrameHooks;
        /// <summary>Fired once per frame after FixedUpdate, before Update (physics).</summary>
        public static event Action PhysicsStep;
        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object o, double due)> destroys = new List<(Object, double)>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Scene root GameObjects, in creation order.</summary>
        public static List<GameObject> Roots { get { return objects.Where(g => g.transform._parent == null && !g.destroyed).ToList(); } }

        /// <summary>Components of type T on active GameObjects (enabled, for Behaviours), in hierarchy order.</summary>
        public static List<T> AllActive<T>()
        {
            var l = new List<T>();
            foreach (var r in Roots) Walk(r, l);
            return l;
        }
        static void Walk<T>(GameObject g, List<T> l)
        {
            if (!g.activeInHierarchy || g.destroyed) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) l.Add(t);
            foreach (var ch in g.transform.children.ToArray()) Walk(ch.gameObject, l);
        }

        /// <summary>Resets the world (destroys everything, ResetHooks, Time, PlayerPrefs) and loads scene 0.</summary>
        public static void Boot(string persistentDataPath = null)
        {
            for (int i = 0; i < 3; i++)
                foreach (var r in Roots) DestroyLogged(r);
            foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); comps.Clear(); routines.Clear(); destroys.Clear();
            Resources.Reset();
            SceneManager.Reset();
            Fire(ResetHooks);
            Time.Reset();
            QuitRequested = false;
            Application.Reset(persistentDataPath);
            PlayerPrefs.Load();
            SceneManager.LoadNow(0);
        }

        /// <summary>One frame of dt seconds (unscaled).</summary>
        public static void Step(float dt = 1f / 30)
        {
            Time.Advance(dt);
            RunStarts();
            // FixedUpdate and the physics hook run exactly once per frame whenever time moves,
            // whatever dt is. Unity instead runs them zero or more times per frame on a fixed
            // timestep.
            if (Time.deltaTime > 0) { Broadcast("FixedUpdate"); Fire(PhysicsStep); }
            Broadcast("Update");
            Resume(1);
            Fire(FrameHooks);
            Broadcast("LateUpdate");
            // OnGUI is called once per frame here; Unity calls it once per GUI event, so usually
            // several times a frame.
            Broadcast("OnGUI");
            Resume(2);
            // Destroy requests that are due are carried out only now, after LateUpdate, OnGUI and
            // end-of-frame coroutines. Unity finishes them right after the Update loop, before
            // rendering.
            ProcessDestroys();
            SceneManager.EndOfFrame();
            routines.RemoveAll(c => c.done);
        }

        static void Fire(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList()) { try { d(); } catch (Exception e) { LogEx(e); } }
        }
        internal static void LogEx(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"))));
        }

        static void RunStarts()
        {
            foreach (var c in comps.ToArray())
            {
                if (c.started || !c.enabledCalled || c.destroyed || !(c is Behaviour)) continue;
                c.started = true;
                var r = Call(c, "Start");
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
        }
        static void Broadcast(string msg)
        {
            foreach (var c in comps.ToArray())
                if (c.started && c.enabledCalled && !c.destroyed) Call(c, msg);
        }
        static void Resume(int phase)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed) { r.done = true; continue; }
                if (r.Ready(phase)) r.Advance();
            }
        }

        // ---- messages by name ----
        static readonly Dictionary<(Type, string), MethodInfo> msgCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Msg(Type t, string name, bool withArg = false)
        {
            var key = (t, withArg ? name + "/1" : name);
            if (msgCache.TryGetValue(key, out var m)) return m;
            for (var x = t; x != null && m == null; x = x.BaseType)
            {
                var found = x.GetMethods(All).Where(mi => mi.Name == name && mi.GetParameters().Length <= 1).ToList();
                m = found.FirstOrDefault(mi => mi.GetParameters().Length == (withArg ? 1 : 0)) ?? found.FirstOrDefault();
            }
            return msgCache[key] = m;
        }
        internal static object Call(Component c, string name)
        {
            var m = Msg(c.GetType(), name);
            return m == null || m.GetParameters().Length != 0 ? null : Invoke(c, m, null);
        }
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e) { LogEx(e); return null; }
        }
        /// <summary>SendMessage to one component; false when it has no such method.</summary>
        internal static bool Send(Component c, string name, object arg)
        {
            if (c.destroyed) return false;
            var m = Msg(c.GetType(), name, arg != null);
            if (m == null) return false;
            Invoke(c, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            return true;
        }

        // ---- lifecycle ----
        internal static Component Create(Type t)
        {
            try { return (Component)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { }
            catch (TargetInvocationException e) { LogEx(e); }
            var c = (Component)RuntimeHelpers.GetUninitializedObject(t);
            if (c is Behaviour b) b._enabled = true;
            return c;
        }
        internal static void Refresh(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active)
            {
                if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
                if (c.destroyed || !c.go.LiveActive) return;
            }
            bool on = active && c.WantsEnable;
            if (on && !c.enabledCalled) { c.enabledCalled = true; Call(c, "OnEnable"); }
            else if (!on && c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
        }
        /// <summary>Brings the lifecycle of g's hierarchy in line with g.activeInHierarchy.</summary>
        internal static void ApplyActive(GameObject g)
        {
            bool active = g.LiveActive;
            foreach (var c in g.components.ToArray())
            {
                if (g.LiveActive != active) return;
                Refresh(c, active);
            }
            if (!active) StopRoutines(r => r.owner.go == g);
            foreach (var ch in g.transform.children.ToArray())
                if (ch.go._active && !ch.go.destroyed) ApplyActive(ch.go);
        }
        internal static void StopRoutines(Func<Coroutine, bool> which)
        {
            foreach (var r in routines) if (!r.done && which(r)) r.done = true;
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            var g = o as GameObject ?? (o as Component)?.go;
            if (g != null && g.asset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            destroys.Add((o, Time.t + t));
        }
        static void ProcessDestroys()
        {
            for (int i = 0; i < 10; i++)
            {
                var due = destroys.Where(d => d.due <= Time.t + 1e-6).ToList();
                if (due.Count == 0) return;
                destroys.RemoveAll(d => d.due <= Time.t + 1e-6);
                foreach (var d in due) DestroyLogged(d.o);
            }
        }
        /// <summary>DestroyNow, logging what it throws instead of passing it on.</summary>
        internal static void DestroyLogged(Object o)
        {
            try { DestroyNow(o); } catch (Exception e) { LogEx(e); }
        }
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                Refresh(c, false);
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                comps.Remove(c);
                StopRoutines(r => r.owner == c);
            }
            else if (o is GameObject g)
            {
                var all = Hierarchy(g).ToList();
                foreach (var x in all) x.dying = true;
                foreach (var x in all) foreach (var k in x.components.ToArray()) Refresh(k, false);
                foreach (var x in all) foreach (var k in x.components.ToArray()) if (k.awoken && !k.destroyed) Call(k, "OnDestroy");
                foreach (var x in all) { x.destroyed = true; foreach (var k in x.components) k.destroyed = true; }
                g.transform._parent?.children.Remove(g.transform);
                objects.RemoveAll(x => x.destroyed);
                comps.RemoveAll(x => x.destroyed);
                StopRoutines(r => r.owner.destroyed);
            }
            else o.destroyed = true;
        }
        /// <summary>g and all its descendants, parents before children.</summary>
        internal static IEnumerable<GameObject> Hierarchy(GameObject g)
        {
            yield return g;
            foreach (var ch in g.transform.children) foreach (var x in Hierarchy(ch.go)) yield return x;
        }

        // ---- types by name ----
        static Dictionary<string, Type> types;
        static int asmCount;
        internal static Type FindType(string name)
        {
            if (types == null || (!types.ContainsKey(name) && AppDomain.CurrentDomain.GetAssemblies().Length != asmCount)) BuildTypes();
            types.TryGetValue(name, out var t);
            return t;
        }
        static void BuildTypes()
        {
            // The game's assembly may not be loaded yet: load the application's own assemblies.
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                if (!Path.GetFileName(f).StartsWith("System.") && !Path.GetFileName(f).StartsWith("Microsoft."))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(f)); } catch (Exception) { }
            types = new Dictionary<string, Type>();
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            asmCount = asms.Length;
            foreach (var a in asms)
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in ts)
                    if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { types.TryAdd(t.FullName, t); types.TryAdd(t.Name, t); }
            }
        }
    }
}

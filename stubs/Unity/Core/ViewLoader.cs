// Stand-in for Unity's prefab/scene serialization: parses the plain-text view format (.prefab) into inactive template objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static void Warn(string file, string msg) { Debug.LogWarning("view " + file + ": " + msg); }

        /// <summary>The top-level objects of a view; references are resolved after the whole view is built.</summary>
        internal static List<GameObject> Parse(string text, string file)
        {
            var roots = new List<GameObject>();
            var stack = new List<GameObject>();
            var sets = new List<Action>();
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.TrimEnd('\r', ' ', '\t');
                var body = line.TrimStart(' ');
                if (body.Length == 0 || body[0] == '#') continue;
                int depth = (line.Length - body.Length) / 2;
                if (body[0] == '+')
                {
                    if (depth < 1 || depth > stack.Count) { Warn(file, "component without an object: " + body); continue; }
                    var owner = stack[depth - 1];
                    int sp = body.IndexOf(' ');
                    var tn = sp < 0 ? body.Substring(1) : body.Substring(1, sp - 1);
                    var type = Engine.FindType(tn);
                    if (type == null) { Warn(file, "no type " + tn); continue; }
                    var comp = owner.AddComponent(type);
                    foreach (var (k, v) in Pairs(sp < 0 ? "" : body.Substring(sp + 1)))
                    {
                        var (mt, set) = Member(comp, k);
                        if (mt == null || v == null) { Warn(file, "no member " + k + " on " + type.Name); continue; }
                        sets.Add(() =>
                        {
                            try { set(Convert(v, mt, owner, roots, file)); }
                            catch (Exception e) { Warn(file, "bad value " + k + "=" + v + " on " + type.Name + ": " + e.Message); }
                        });
                    }
                }
                else
                {
                    int cut = new[] { " !", " tag=", " layer=" }.Select(f => body.IndexOf(f, StringComparison.Ordinal)).Where(i => i >= 0).DefaultIfEmpty(-1).Min();
                    var g = new GameObject(cut < 0 ? body : body.Substring(0, cut), true, typeof(Transform));
                    foreach (var f in (cut < 0 ? "" : body.Substring(cut)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (f == "!inactive") g._active = false;
                        else if (f.StartsWith("tag=")) g.tag = f.Substring(4);
                        else if (f.StartsWith("layer=")) g.layer = int.Parse(f.Substring(6), Inv);
                        else Warn(file, "unknown flag " + f);
                    }
                    depth = Math.Min(depth, stack.Count);
                    if (depth == 0) roots.Add(g);
                    else { var p = stack[depth - 1].transform; g.transform._parent = p; p.children.Add(g.transform); }
                    stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(g);
                }
            }
            foreach (var s in sets) s();
            return roots;
        }

        /// <summary>key=value pairs; values may be "quoted", (grouped) or [listed].</summary>
        static List<(string, string)> Pairs(string s)
        {
            var l = new List<(string, string)>();
            int i = 0;
            while (i < s.Length)
            {
                if (s[i] == ' ') { i++; continue; }
                int eq = s.IndexOf('=', i), sp = s.IndexOf(' ', i);
                if (eq < 0 || (sp >= 0 && sp < eq)) { int e = sp < 0 ? s.Length : sp; l.Add((s.Substring(i, e - i), null)); i = e; continue; }
                var key = s.Substring(i, eq - i);
                int start = i = eq + 1, depth = 0;
                bool q = false;
                for (; i < s.Length; i++)
                {
                    char c = s[i];
                    if (q) { if (c == '\\') i++; else if (c == '"') q = false; }
                    else if (c == '"') q = true;
                    else if (c == '(' || c == '[') depth++;
                    else if (c == ')' || c == ']') depth--;
                    else if (c == ' ' && depth <= 0 && NextIsKey(s, i)) break;
                }
                l.Add((key, s.Substring(start, Math.Min(i, s.Length) - start).TrimEnd()));
            }
            return l;
        }

        /// <summary>A bare value runs on over spaces (names like "Shop (1)") until the next key=.</summary>
        static bool NextIsKey(string s, int i)
        {
            var m = System.Text.RegularExpressions.Regex.Match(s.Substring(i), @"^ +(\S*)");
            return m.Groups[1].Length == 0 || System.Text.RegularExpressions.Regex.IsMatch(m.Groups[1].Value, @"^\w+=");
        }

        /// <summary>Field (any visibility) or settable property by exact name, through the base classes.</summary>
        static (Type, Action<object>) Member(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Members);
                if (f != null) return (f.FieldType, v => f.SetValue(target, v));
                var p = t.GetProperty(name, Members);
                if (p != null && p.CanWrite) return (p.PropertyType, v => p.SetValue(target, v));
            }
            return (null, null);
        }

        static object Convert(string v, Type t, GameObject owner, List<GameObject> roots, string file)
        {
            if (v == "null") return null;
            if (v.StartsWith("@")) return Ref(Str(v.Substring(1)), t, owner, roots, file);
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (t.IsArray || list)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var inner = v.StartsWith("[") && v.EndsWith("]") ? v.Substring(1, v.Length - 2) : v;
                var items = Split(inner).Select(x => Convert(x, et, owner, roots, file)).ToList();
                if (list) { var l = (IList)Activator.CreateInstance(t); foreach (var x in items) l.Add(x); return l; }
                var a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var s = Str(v);
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(Vector2)) { var f = Nums(s); return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { var f = Nums(s); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
            if (t == typeof(Color)) return Col(s);
            if (typeof(Object).IsAssignableFrom(t))
            {
                bool image = t == typeof(Sprite) || t == typeof(Texture2D);
                // A Sprite or Texture2D given without a slash is not looked up at all. When such
                // an image is missing, it becomes a blank placeholder named after the path instead
                // of null. Unity leaves a reference to a missing asset empty. Any other missing
                // resource gives null with a warning.
                var asset = image && !s.Contains("/") ? null : Resources.Load(s, t);
                if (asset != null) return asset;
                if (!image) { Warn(file, "no resource " + s + " for " + t.Name); return null; }
                return t == typeof(Sprite) ? (object)Resources.BlankSprite(s) : new Texture2D(2, 2) { name = s };
            }
            return System.Convert.ChangeType(s, Nullable.GetUnderlyingType(t) ?? t, Inv);
        }

        static object Ref(string path, Type t, GameObject owner, List<GameObject> roots, string file)
        {
            var root = owner.transform.root.gameObject;
            GameObject target = null;
            if (path == "." || path == "") target = root;
            else
            {
                target = root.transform.Find(path)?.gameObject;
                var parts = path.Split(new[] { '/' }, 2);
                var r = target == null ? roots.FirstOrDefault(x => x.name == parts[0]) : null;
                if (r != null) target = parts.Length > 1 ? r.transform.Find(parts[1])?.gameObject : r;
                if (target == null && parts.Length == 1) target = roots.SelectMany(Engine.Hierarchy).FirstOrDefault(x => x.name == path);
            }
            if (target == null) { Warn(file, "no object @" + path); return null; }
            if (t.IsAssignableFrom(typeof(GameObject))) return target;
            var c = target.GetComponent(t);
            if (c == null) Warn(file, "no " + t.Name + " on @" + path);
            return c;
        }

        static string Str(string v)
        {
            if (v.Length < 2 || v[0] != '"' || v[v.Length - 1] != '"') return v;
            var sb = new StringBuilder();
            for (int i = 1; i < v.Length - 1; i++)
            {
                if (v[i] != '\\' || i + 1 >= v.Length - 1) { sb.Append(v[i]); continue; }
                char c = v[++i];
                sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
            }
            return sb.ToString();
        }
        /// <summary>Splits at commas that are outside quotes and brackets.</summary>
        static List<string> Split(string s)
        {
            var l = new List<string>();
            int depth = 0, start = 0;
            bool q = false;
            for (int i = 0; i <= s.Length; i++)
            {
                char c = i < s.Length ? s[i] : ',';
                if (q) { if (c == '\\') i++; else if (c == '"') q = false; continue; }
                if (c == '"') q = true;
                else if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                else if (c == ',' && depth == 0) { var x = s.Substring(start, i - start).Trim(); if (x.Length > 0) l.Add(x); start = i + 1; }
            }
            return l;
        }
        static float[] Nums(string s) { return s.Trim('(', ')').Split(',').Select(x => float.Parse(x.Trim(), Inv)).ToArray(); }
        static Color Col(string s)
        {
            if (s.StartsWith("#"))
            {
                var h = s.Substring(1);
                Func<int, float> b = i => System.Convert.ToInt32(h.Substring(i, 2), 16) / 255f;
                return new Color(b(0), b(2), b(4), h.Length >= 8 ? b(6) : 1);
            }
            if (s.StartsWith("(")) { var f = Nums(s); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
            return (Color)typeof(Color).GetProperty(s).GetValue(null);
        }
    }
}

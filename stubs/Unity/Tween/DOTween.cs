// Stand-in for DOTween (DG.Tweening): tweens that really interpolate on the frame loop, in scaled time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutQuint }
    public enum RotateMode { Fast }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal TweenCallback onComplete;
        internal bool killed;
        internal abstract void Apply(float t);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup; // reads the start value when the tween starts
        Action<float> setter;
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target; this.duration = duration; this.startup = startup;
            TweenManager.Add(this);
        }
        internal override void Apply(float t) { if (setter == null) setter = startup(); setter(EaseManager.Evaluate(ease, t)); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here. In DOTween, true rounds the tweened values to
        /// whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () => { var s = target.position; return t => target.position = Vector3.Lerp(s, endValue, t); });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => { var s = target.localScale; return t => target.localScale = Vector3.Lerp(s, endValue, t); });

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, () =>
            {
                // Fast: each axis turns the short way round.
                var s = target.eulerAngles;
                float dx = Short(endValue.x - s.x), dy = Short(endValue.y - s.y), dz = Short(endValue.z - s.z);
                return t => target.rotation = Quaternion.Euler(s.x + dx * t, s.y + dy * t, s.z + dz * t);
            });

        static float Short(float d) => ((d % 360 + 540) % 360) - 180;

        /// <summary>Kills the tweens of this target (completing them first if complete); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new Tweener(target, duration, () => { var s = target.color; return t => target.color = Color.Lerp(s, endValue, t); });

        /// <summary>
        /// As in DOMove, snapping is ignored here. DOTween would round the size to whole numbers.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () => { var s = target.sizeDelta; return t => target.sizeDelta = Vector2.Lerp(s, endValue, t); });

        /// <summary>
        /// Snapping is ignored here as well. DOTween's DOValue would round the slider value to
        /// whole numbers.
        /// </summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () => { var s = target.value; return t => target.value = Mathf.Lerp(s, endValue, t); });
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Runs the live tweens once per frame (Engine.FrameHooks); forgets them on Engine.ResetHooks.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.FrameHooks += Update;
            Engine.ResetHooks += () => tweens.Clear();
        }

        internal static void Add(Tween t) => tweens.Add(t);

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.killed = true; continue; } // target destroyed
                t.elapsed += Time.deltaTime;
                if (t.elapsed < t.duration) { t.Apply(t.elapsed / t.duration); continue; }
                Complete(t);
            }
            tweens.RemoveAll(t => t.killed);
        }

        static void Complete(Tween t)
        {
            t.killed = true;
            t.Apply(1);
            try { t.onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); } // as DOTween's safe mode
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                n++;
                if (complete) Complete(t); else t.killed = true;
            }
            return n;
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuint: return 1 - Mathf.Pow(1 - t, 5);
                default: return 1 - (1 - t) * (1 - t); // OutQuad
            }
        }
    }
}

// Namespaces the game's files name in `using` lines only.
namespace DG.Tweening.Plugins.Core.PathCore { internal class Path { } }
namespace DG.Tweening.Plugins.Options { internal struct VectorOptions { } }

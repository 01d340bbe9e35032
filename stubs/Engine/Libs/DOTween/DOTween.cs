// Stand-in for DOTween's static DOTween class (DG.Tweening): creates tweens and moves every live
// tween once per engine frame (EngineLoop.OnFrame) by Time.deltaTime.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Value(null, duration, () => getter(), x => setter(x), endValue, Lerp);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Value(null, duration, () => getter(), x => setter(x), endValue,
                (a, b, e) => (int)Math.Round(a + (b - a) * (double)e));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Value(null, duration, () => getter(), x => setter(x), endValue, (a, b, e) => a + (b - a) * e);
        }

        // Tweens only the alpha of the colour the getter gives.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(null, duration,
                () => from = getter().a,
                (e, p) => SetAlpha(getter, setter, Lerp(from, endValue, e)),
                () => SetAlpha(getter, setter, endValue));
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Stand-in hook (StandInLibs, on EngineLoop.Reset): drops every tween without callbacks.
        internal static void ResetAll()
        {
            tweens.Clear();
        }

        internal static float Lerp(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        static void SetAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float alpha)
        {
            Color c = getter();
            c.a = alpha;
            setter(c);
        }

        // A tween from the value get() gives when it starts to end; lerp(from, end, easedProgress).
        internal static Tweener Value<T>(UnityEngine.Object target, float duration, Func<T> get, Action<T> set, T end,
            Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return new Tweener(target, duration, () => from = get(), (e, p) => set(lerp(from, end, e)), () => set(end));
        }

        internal static void Add(Tween tween)
        {
            StandInLibs.CheckForReset();
            tweens.Add(tween);
            // Subscribing again after removing keeps exactly one hook, also after a loop reset.
            EngineLoop.OnFrame -= Update;
            EngineLoop.OnFrame += Update;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        // Tweens created with a target (the Component they animate), for the DOKill/DORestart shortcuts.
        internal static List<Tween> WithTarget(object target)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in tweens)
            {
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        static void Update()
        {
            StandInLibs.CheckForReset();
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.TargetGone())
                {
                    t.Kill();
                    continue;
                }
                if (!t.isPlaying || t.completed)
                {
                    continue;
                }
                try
                {
                    t.Goto(t.elapsed + dt);
                }
                catch (Exception e)
                {
                    // A getter or setter that throws kills its tween (its OnKill still runs).
                    EngineLoop.ReportException(e);
                    t.Kill();
                    continue;
                }
                if (t.completed && t.autoKill)
                {
                    t.Kill();
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }
}

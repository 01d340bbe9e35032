// Stand-in for DOTween's shortcut extensions (DG.Tweening) on Transform, RectTransform, Text,
// Graphic and CanvasGroup; the component is the tween's target, so destroying it kills the tween.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 LerpV3(Vector3 a, Vector3 b, float e)
        {
            return a + (b - a) * e;
        }

        static Vector2 LerpV2(Vector2 a, Vector2 b, float e)
        {
            return a + (b - a) * e;
        }

        // ---- Transform ----

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DOLocalMove takes an optional snapping flag. So do its X and Y moves, its
            // anchor moves and DOSizeDelta. None of these shortcuts accept one here.
            return DOTween.Value(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, LerpV3);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, DOTween.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, DOTween.Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.localScale, v => target.localScale = v, endValue, LerpV3);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.localScale.x, v =>
            {
                Vector3 s = target.localScale;
                s.x = v;
                target.localScale = s;
            }, endValue, DOTween.Lerp);
        }

        // Turns each axis the short way round; the end angles are set exactly as given.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = Vector3.zero;
            return new Tweener(target, duration,
                () =>
                {
                    from = target.localEulerAngles;
                    to = new Vector3(from.x + ShortAngle(from.x, endValue.x), from.y + ShortAngle(from.y, endValue.y),
                        from.z + ShortAngle(from.z, endValue.z));
                },
                (e, p) => target.localEulerAngles = LerpV3(from, to, e),
                () => target.localEulerAngles = endValue);
        }

        static float ShortAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        // Moves to endValue while hopping numJumps times up to jumpPower above the straight path.
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = Vector3.zero;
            int jumps = Math.Max(1, numJumps);
            // DOTween's DOLocalJump returns a Sequence and takes an optional snapping flag; this
            // one returns a single Tweener and has no snapping argument.
            return new Tweener(target, duration,
                () => from = target.localPosition,
                (e, p) =>
                {
                    Vector3 pos = LerpV3(from, endValue, e);
                    float f = p * jumps % 1f;
                    pos.y += jumpPower * 4f * f * (1f - f);
                    target.localPosition = pos;
                },
                () => target.localPosition = endValue);
        }

        // Shakes the scale along punch, dying out, and ends back at the starting scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration,
                () => from = target.localScale,
                (e, p) =>
                {
                    float wave = (float)Math.Sin(p * Math.PI * Math.Max(1, vibrato));
                    if (wave < 0)
                    {
                        wave *= Math.Min(1f, Math.Max(0f, elasticity));
                    }
                    target.localScale = from + punch * (wave * (1f - p));
                },
                () => target.localScale = from);
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.anchoredPosition.x, v =>
            {
                Vector2 a = target.anchoredPosition;
                a.x = v;
                target.anchoredPosition = a;
            }, endValue, DOTween.Lerp);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.anchoredPosition.y, v =>
            {
                Vector2 a = target.anchoredPosition;
                a.y = v;
                target.anchoredPosition = a;
            }, endValue, DOTween.Lerp);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, LerpV3);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue, LerpV2);
        }

        // ---- UI ----

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.alpha, v => target.alpha = v, endValue, DOTween.Lerp);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Value(target, duration, () => target.color, v => target.color = v, endValue,
                (a, b, e) => new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e));
        }

        // Types endValue over the old text; with richTextEnabled a tag is never cut in half.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // DOTween's DOText also takes a ScrambleMode and scramble characters; neither is
            // offered here.
            string from = "";
            string end = endValue ?? "";
            return new Tweener(target, duration,
                () => from = target.text ?? "",
                (e, p) =>
                {
                    int n = Math.Min(end.Length, Math.Max(0, (int)Math.Round(end.Length * e)));
                    if (richTextEnabled)
                    {
                        int open = end.LastIndexOf('<', Math.Max(0, n - 1));
                        if (n > 0 && open >= 0 && end.IndexOf('>', open) >= n)
                        {
                            n = end.IndexOf('>', open) + 1;
                        }
                    }
                    target.text = end.Substring(0, n) + (from.Length > n ? from.Substring(n) : "");
                },
                () => target.text = end);
        }

        // ---- Control by target ----

        public static int DOKill(this Component target, bool complete = false)
        {
            var found = DOTween.WithTarget(target);
            foreach (Tween t in found)
            {
                t.Kill(complete);
            }
            return found.Count;
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            var found = DOTween.WithTarget(target);
            foreach (Tween t in found)
            {
                t.Restart(includeDelay);
            }
            return found.Count;
        }

        public static int DORewind(this Component target, bool includeDelay = true)
        {
            var found = DOTween.WithTarget(target);
            foreach (Tween t in found)
            {
                // The includeDelay argument is ignored here, unlike DOTween, which passes it on to
                // each tween's Rewind.
                t.Rewind();
            }
            return found.Count;
        }
    }
}

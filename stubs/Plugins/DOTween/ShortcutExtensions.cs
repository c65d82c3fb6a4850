// Stand-in for the DOTween plug-in's shortcut extension methods (DG.Tweening) on engine components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum PathType { Linear }
    public enum PathMode { Sidescroller2D }

    public static class ShortcutExtensions
    {
        static readonly System.Random rnd = new System.Random();

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f) => a + (b - a) * f;
        internal static Color Lerp(Color a, Color b, float f)
            => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);

        static Tweener F(object tg, DOGetter<float> g, DOSetter<float> s, float end, float d, bool snap = false)
            => DOTween.Make(tg, g, s, end, d, (a, b, f) => snap ? MathF.Round(a + (b - a) * f) : a + (b - a) * f);
        static Tweener V(object tg, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) => DOTween.Make(tg, g, s, end, d, Lerp);
        static Tweener C(object tg, DOGetter<Color> g, DOSetter<Color> s, Color end, float d) => DOTween.Make(tg, g, s, end, d, Lerp);
        static Tweener Alpha(object tg, Func<Color> g, Action<Color> s, float end, float d)
            => F(tg, () => g().a, a => { var c = g(); c.a = a; s(c); }, end, d);

        // Transform
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => V(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => F(t, () => t.localScale.x, x => { var v = t.localScale; v.x = x; t.localScale = v; }, endValue, duration);
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => V(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => V(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => F(t, () => t.localPosition.x, x => { var v = t.localPosition; v.x = x; t.localPosition = v; }, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => F(t, () => t.localPosition.y, y => { var v = t.localPosition; v.y = y; t.localPosition = v; }, endValue, duration, snapping);
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
            => F(t, () => t.localPosition.z, z => { var v = t.localPosition; v.z = z; t.localPosition = v; }, endValue, duration, snapping);

        // Euler angles are tweened as given; LocalAxisAdd adds endValue to the angles the tween starts from.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration,
                mode == RotateMode.LocalAxisAdd ? (a, b, f) => a + b * f : (Func<Vector3, Vector3, float, Vector3>)Lerp);

        // Shakes the local position around where it started, fading out, and puts it back at the end.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
            => DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration, (a, _, f) =>
            {
                if (f >= 1f) return a;
                float k = strength * (1f - f);
                // The vibrato and randomness arguments are ignored here, and each frame takes a
                // fresh random offset scaled by the fading strength, unlike DOTween, which uses
                // vibrato for how much the shake vibrates and randomness for how far its direction
                // may vary.
                var p = a + new Vector3(k * (float)(rnd.NextDouble() * 2 - 1), k * (float)(rnd.NextDouble() * 2 - 1), 0f);
                return snapping ? new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z)) : p;
            });

        // Moves through the waypoints along straight lines at constant speed, from the local position it starts at.
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution = 10)
            => DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration, (a, _, f) =>
            {
                float total = 0f;
                var prev = a;
                foreach (var p in path) { total += Vector3.Distance(prev, p); prev = p; }
                float left = Math.Clamp(f, 0f, 1f) * total;
                prev = a;
                foreach (var p in path)
                {
                    float len = Vector3.Distance(prev, p);
                    if (left <= len && len > 0f) return Lerp(prev, p, left / len);
                    left -= len;
                    prev = p;
                }
                return prev;
            });

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
            => F(t, () => t.anchoredPosition.y, y => { var v = t.anchoredPosition; v.y = y; t.anchoredPosition = v; }, endValue, duration);

        // Graphics (Text, Image and other MaskableGraphics)
        public static Tweener DOFade(this Graphic g, float endValue, float duration) => Alpha(g, () => g.color, c => g.color = c, endValue, duration);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) => C(g, () => g.color, c => g.color = c, endValue, duration);
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) => F(i, () => i.fillAmount, v => i.fillAmount = v, endValue, duration);

        // Writes the new text in over the old one, a share of its characters at a time.
        public static Tweener DOText(this Text t, string endValue, float duration)
            => DOTween.Make(t, () => t.text ?? "", v => t.text = v, endValue ?? "", duration, (a, b, f) =>
            {
                int n = Math.Clamp((int)Math.Round(b.Length * f), 0, b.Length);
                return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
            });

        public static Tweener DOValue(this Slider s, float endValue, float duration) => F(s, () => s.value, v => s.value = v, endValue, duration);
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) => F(g, () => g.alpha, v => g.alpha = v, endValue, duration);
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) => Alpha(r, () => r.color, c => r.color = c, endValue, duration);
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) => C(r, () => r.color, c => r.color = c, endValue, duration);
        public static Tweener DOFade(this AudioSource a, float endValue, float duration) => F(a, () => a.volume, v => a.volume = v, endValue, duration);
        public static Tweener DOFade(this Material m, float endValue, string property, float duration)
            => Alpha(m, () => m.GetColor(property), c => m.SetColor(property, c), endValue, duration);

        // Kills the tweens whose target is this object, completing them first if asked; gives how many.
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

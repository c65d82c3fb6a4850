using DG.Tweening;
using Spine;
using UnityEngine;

/// <summary>
/// Tweens the DOTween shortcuts do not offer: a fade to a whole colour, and a Spine skeleton's tint.
/// </summary>
public static class DOTweenExtensions
{
    public static Tweener DOFade(CanvasGroup target, float endValue, float duration)
    {
        return target.DOFade(endValue, duration);
    }

    public static Tweener DOFade(this SpriteRenderer target, Color endValue, float duration)
    {
        return target.DOColor(endValue, duration);
    }

    public static Tweener DOColor(this Skeleton skeleton, Color endValue, float duration)
    {
        return DOTween.To(() => new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A), color =>
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }, endValue, duration);
    }
}

using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// Stretches the rect over its whole parent.
    /// </summary>
    public static void Fit(this RectTransform rectTransform)
    {
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }
}

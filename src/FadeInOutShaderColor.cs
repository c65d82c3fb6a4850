using System.Collections;
using DG.Tweening;
using UnityEngine;


/// <summary>
/// Pulses the alpha of a LineRenderer's material between 0 and 1 for as long as the object is
/// enabled. Each fade takes fadeTime seconds, and each new fade starts only after the last one has
/// finished.
/// </summary>
public class FadeInOutShaderColor : MonoBehaviour
{
    Material mat;
    public string ShaderColorName = "_TintColor";
    public float fadeTime = 1.0f;

    void Awake()
    {
        // The object must also have a LineRenderer, since OnEnable uses the material taken here.
        mat = this.GetComponent<LineRenderer>().material;
    }

    void OnEnable()
    {
        // Snaps to transparent so that every enable starts from alpha 0.
        mat.DOFade(0f, ShaderColorName, 0f);
        StartCoroutine(FadeInOutCoroutine());
    }

    void OnDisable()
    {
        StopAllCoroutines();
        mat.DOFade(0f, ShaderColorName, 0f);
    }

    IEnumerator FadeInOutCoroutine()
    {
        float endValue = 1f;
        while (true) {
            yield return FadeTween(endValue).WaitForCompletion();

            // Flips the target each time, so the fades run 1, 0, 1 and so on without stopping.
            if (endValue == 1f) {
                endValue = 0f;
            } else {
                endValue = 1f;
            }
        }
    }
    Tween FadeTween(float endValue)
    {
        Tween tween = mat.DOFade(endValue, ShaderColorName, fadeTime);
        return tween;
    }
}

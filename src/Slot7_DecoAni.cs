/*
 * Fades the light sprites' alpha up and down every frame, between roughly 0.5 and 1. Every sprite
 * shifts by Time.deltaTime / fTime, and the first sprite's alpha decides when the direction
 * reverses, so lightSpr must not be empty. The swing from 1 down to 0.5 takes half of fTime: about
 * 0.65 s by default, or about 0.125 s after StartLightAni.
 */
using JALNEDOR.Slot;
using Caltador;
using Spine.Unity;
using UnityEngine;

public class Slot7_DecoAni : MonoBehaviour
{
    public SpriteRenderer[] lightSpr;

    /// <summary>
    /// Starts as false, so the first pass fades down.
    /// </summary>
    private bool bIncrease = false;
    private bool bHeadLightAni = true;

    private float fTime = 1.3f;

    private void Update()
    {
        TweenLightAlpha();
    }

    public void StartLightAni() // 잭팟 트리거 잡혔을 때
    {
        fTime = 0.25f;
    }

    public void EndLightAni() // 스핀 종료 시
    {
        fTime = 1.3f;
    }

    private void TweenLightAlpha()
    {
        if(bIncrease)
        {
            for (int i = 0; i < lightSpr.Length; i++)
            {
                lightSpr[i].color = new Color(lightSpr[i].color.r, lightSpr[i].color.g, lightSpr[i].color.b, lightSpr[i].color.a + Time.deltaTime / fTime);
            }
        }
        else
        {
            for (int i = 0; i < lightSpr.Length; i++)
            {
                lightSpr[i].color = new Color(lightSpr[i].color.r, lightSpr[i].color.g, lightSpr[i].color.b, lightSpr[i].color.a - Time.deltaTime / fTime);
            }
        }

        if (lightSpr[0].color.a >= 1f)
        {
            bIncrease = false;
        }
        else if(lightSpr[0].color.a <= 0.5f)
        {
            bIncrease = true;
        }
    }
}

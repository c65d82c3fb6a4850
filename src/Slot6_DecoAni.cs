/*
 * Pulses the alpha of the light sprites every frame between about 0.5 and 1. Each sprite's alpha
 * moves by the same step, Time.deltaTime / fTime, and the direction flips based on the first
 * sprite's alpha, so lightSpr needs at least one element. fTime is the number of seconds per full
 * unit of alpha. At 1.3 each half swing takes about 0.65 s; StartLightAni's 0.25 shortens that to
 * about 0.125 s.
 */
using JALNEDOR.Slot;
using Caltador;
using Spine.Unity;
using UnityEngine;

public class Slot6_DecoAni : MonoBehaviour
{
    public SpriteRenderer[] lightSpr;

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

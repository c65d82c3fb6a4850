/*
 * Drives reel LED animator states and makes the light sprites' alpha pulse on their own every
 * frame.
 */
using UnityEngine;

public class DecoAni : MonoBehaviour
{
    public Animator[] ledAni;
    /// <summary>
    /// Needs at least one entry, because lightSpr[0] alone decides the pulse direction.
    /// </summary>
    public SpriteRenderer[] lightSpr;

    bool bIncrease = false;
    bool bAccelEffect = false;
    bool bHeadLightAni = true;
    /// <summary>
    /// Seconds it would take to change alpha by a full 1.0. StartLightAni speeds this up to 0.25,
    /// and EndLightAni restores 1.3.
    /// </summary>
    float fTime = 1.3f;


    void Update()
    {
        TweenLightAlpha();
    }

    public void SpinLedAni()
    {
        // Indexes ledAni 0 to 3 directly, so the array needs at least four entries.
        ledAni[0].Play("ReelLedSpin");
        ledAni[1].Play("ReelLedSpin");
        ledAni[2].Play("ReelLedSpin");
        ledAni[3].Play("ReelLedSpin");
    }

    public void StartLightAni()
    {
        fTime = 0.25f;
    }


    public void StartLedAccelEffect()
    {
        bAccelEffect = true;
        ledAni[2].Play("ReelLedAccelEffect");
        ledAni[3].Play("ReelLedAccelEffect");
    }

    /// <summary>
    /// Returns LEDs 2 and 3 to idle only if an accel effect was started.
    /// </summary>
    public void EndLedAccelEffect() {
        if (bAccelEffect)
        {
            ledAni[2].Play("ReelLedIdle");
            ledAni[3].Play("ReelLedIdle");

            bAccelEffect = false;
        }
    }
    

    public void EndLedAni()
    {
        ledAni[0].Play("ReelLedIdle");
        ledAni[1].Play("ReelLedIdle");
        ledAni[2].Play("ReelLedIdle");
        ledAni[3].Play("ReelLedIdle");
    }

    public void EndLightAni()
    {
        fTime = 1.3f;
    }


    /// <summary>
    /// Moves every sprite's alpha by deltaTime/fTime each frame, bouncing between about 0.5 and 1.
    /// At 1.3, going from 0.5 to 1 takes 0.65 s. At 0.25 it takes 0.125 s.
    /// </summary>
    private void TweenLightAlpha()
    {
        if(bIncrease)
        {
            for (int i = 0; i < lightSpr.Length; i++)
            {
                lightSpr[i].color = new Color(lightSpr[i].color.r, lightSpr[i].color.g, lightSpr[i].color.b, lightSpr[i].color.a + (Time.deltaTime/fTime));
            }
        }
        else
        {
            for (int i = 0; i < lightSpr.Length; i++)
            {
                lightSpr[i].color = new Color(lightSpr[i].color.r, lightSpr[i].color.g, lightSpr[i].color.b, lightSpr[i].color.a - (Time.deltaTime / fTime));
            }
        }

        if (lightSpr[0].color.a >= 1f)
        {
            bIncrease = false;
        }
        else if (lightSpr[0].color.a <= 0.5f)
        {
            bIncrease = true;
        }
    }
}

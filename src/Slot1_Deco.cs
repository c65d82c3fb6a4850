/*
 * Plays named animator states on the LED and light animators for each machine mode. Slot1 calls
 * HitMode for wins below the big-win level and WinMode before the big-win popup.
 */
using UnityEngine;
using DG.Tweening;

public class Slot1_Deco : MonoBehaviour
{

    [Separator("Deco")]

    [Header("Led")]
    [SerializeField]
    private Animator[] ledAni = null;

    [Header("Light")]
    [SerializeField]
    private Animator[] lightAni = null;


    public void IdleMode()
    {
        for (int i = 0; i < ledAni.Length; i++)
        {
            ledAni[i].Play("Idle");
        }

        for (int i = 0; i < lightAni.Length; i++)
        {
            lightAni[i].Play("Reel_Effect_Low");
        }
    }

    public void SpinMode()
    {
        for (int i = 0; i < ledAni.Length; i++)
        {
            ledAni[i].Play("Spin");
        }

        for (int i = 0; i < lightAni.Length; i++)
        {
            lightAni[i].Play("Reel_Effect_Hard");
        }
    }

    /// <summary>
    /// Changes only the LEDs, so the lights keep whatever state the last Idle or Spin mode gave
    /// them.
    /// </summary>
    public void HitMode()
    {
        for (int i = 0; i < ledAni.Length; i++)
        {
            ledAni[i].Play("Spin2");
        }
    }

    /// <summary>
    /// Like HitMode, this leaves the light animators unchanged.
    /// </summary>
    public void WinMode()
    {
        for (int i = 0; i < ledAni.Length; i++)
        {
            ledAni[i].Play("Win");
        }
    }
}

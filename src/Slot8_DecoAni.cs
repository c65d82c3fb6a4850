/*
 * Switches decoration animators by state name: three light animators move together between Spin,
 * Idle and Win, and one LED animator between spin and idle.
 */
using UnityEngine;

public class Slot8_DecoAni : MonoBehaviour
{
    /// <summary>
    /// Must hold at least three animators; indices 0 to 2 are played.
    /// </summary>
    public Animator[] LightAni;
    public Animator LedAni;
    

    public void StartLightAni()
    {
        LightAni[0].Play("Spin");
        LightAni[1].Play("Spin");
        LightAni[2].Play("Spin");
    }

    public void EndLightAni()
    {
        LightAni[0].Play("Idle");
        LightAni[1].Play("Idle");
        LightAni[2].Play("Idle");
    }
    public void CongLightAni()
    {
        LightAni[0].Play("Win");
        LightAni[1].Play("Win");
        LightAni[2].Play("Win");
    }

    public void StartLedAni()
    {
        LedAni.Play("Slot8_ReelLed_Spin");
    }

    public void EndLedAni()
    {
        LedAni.Play("Slot8_ReelLed_Idle");
    }
}

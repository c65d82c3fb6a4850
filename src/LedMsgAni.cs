/*
 * Switches among three LED message objects, one active at a time: idle at index 0, spin at index
 * 1, congratulation at index 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Slot;

public class LedMsgAni : MonoBehaviour
{
    public GameObject[] LedMsg;
    public SlotMachine slotmachine;
    /// <summary>
    /// Set by the congratulation message and cleared by the spin message. While set, it keeps
    /// DelayCorouine from switching back to the idle message.
    /// </summary>
    public bool bCon;

    public void IdleLedAni()
    {
        
    }

    public void SpinLedAni()
    {
        if(!gameObject.active)
        {
            gameObject.SetActive(true);
        }

        bCon = false;

        LedMsg[0].gameObject.SetActive(false);
        LedMsg[1].gameObject.SetActive(true);
        LedMsg[2].gameObject.SetActive(false);

    }

    public void CongraturationLedAni()
    {
        bCon = true;

        LedMsg[0].gameObject.SetActive(false);
        LedMsg[1].gameObject.SetActive(false);
        LedMsg[2].gameObject.SetActive(true);
    }


    /// <summary>
    /// Runs only when auto spin is off. After 1.5 s it shows the idle message, unless a
    /// congratulation is showing or the reels are spinning again.
    /// </summary>
    IEnumerator DelayCorouine()
    {
        if (!slotmachine.model.activateAutoSpin.Value)
        {
            yield return new WaitForSeconds(1.5f);

            if (!bCon)
            {
                if (!slotmachine.reelController.IsSpin())
                {
                    LedMsg[0].gameObject.SetActive(true);
                    LedMsg[1].gameObject.SetActive(false);
                    LedMsg[2].gameObject.SetActive(false);
                }
            }
        }        
    }

}

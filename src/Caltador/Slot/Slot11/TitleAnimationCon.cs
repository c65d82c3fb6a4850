/*
 * Drives the title Animator through "Press" and "Start" triggers and toggles the SpriteRenderer on
 * message_6, hiding it only on the first CheckFirstLoop call.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot11
{
        public class TitleAnimationCon : MonoBehaviour
    {
        [HideInInspector] public bool isFirst = true;

        public JALNEDOR.Slot.SlotMachine slot;
        public Animator title_anime;
        public GameObject message_6;

        public void StateCheck()
        {
            // "Press" fires only while auto-spin is off, so during auto-spin this call sends no
            // trigger.
            if (!slot.model.activateAutoSpin.Value)
            {
                title_anime.SetTrigger("Press");
            }
        }

        public void ChangeStateTrigger()
        {
            title_anime.SetTrigger("Start");
        }

        public void CheckFirstLoop()
        {
            // isFirst is cleared on the first call, so later calls change nothing unless isFirst
            // is set true again.
            if (isFirst)
            {
                isFirst = false;
                message_6.gameObject.GetComponent<SpriteRenderer>().enabled = false;                
            }
            else
            {
                return;
            }
        }

        public void rebirthMessage()
        {
            // Reverses the hide from CheckFirstLoop, but isFirst stays false, so CheckFirstLoop
            // will not hide the sprite again.
            message_6.gameObject.GetComponent<SpriteRenderer>().enabled = true;
        }

    }


}

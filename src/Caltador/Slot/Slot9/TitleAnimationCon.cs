/*
 * Drives the title Animator by trigger names and hides or shows the message_3 sprite; the Press
 * trigger depends on the slot's auto-spin flag.
 */
using JALNEDOR;
using JALNEDOR.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot9
{
    public class TitleAnimationCon : MonoBehaviour
    {
        public SlotMachine slot;
        [HideInInspector] public bool isFirst = true;
        public Animator title_anime;
        public GameObject message_3;
        public void StateCheck()
        {
            // Press fires only while auto-spin is off.
            if (!slot.model.activateAutoSpin.Value)
            {
                this.title_anime.SetTrigger("Press");
            }
        }
        public void ChangeStateTrigger()
        {
            this.title_anime.SetTrigger("Start");
        }
        public void CheckFirstLoop()
        {
            // Only the first call hides the sprite; later calls do nothing.
            if(this.isFirst){
                this.isFirst = false;
                this.message_3.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }
            else return;
        }

        /// <summary>
        /// isFirst is not reset here, so CheckFirstLoop will not hide the sprite again.
        /// </summary>
        public void rebirthMessage()
        {
            this.message_3.gameObject.GetComponent<SpriteRenderer>().enabled = true;
        }
    }
}

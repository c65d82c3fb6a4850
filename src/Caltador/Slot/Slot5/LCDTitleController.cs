/*
 * Switches a title screen's animator and its two message sprites between a loop state and a press
 * state. CheckFirstLoop hides both messages on its first call only. RebirthMessage shows them and
 * sets press_flag, which Loop2Press needs before it fires "Press".
 */
using UnityEngine;
using DG.Tweening;
using JALNEDOR.Slot;


namespace Caltador.Slot.Slot5
{
    public class LCDTitleController : MonoBehaviour
    {
        
        public SlotMachine slot;
        
        public Animator title_ani;
        public SpriteRenderer loop_end_message;
        public SpriteRenderer press_message;

        [HideInInspector]
        public bool press_flag = false;

        [HideInInspector]
        public bool isFirst = true;



        public void CheckFirstLoop()
        {
            
            // Later calls change nothing, so messages shown by RebirthMessage are not hidden
            // again.
            if (isFirst)
            {
                isFirst = false;
                this.loop_end_message.enabled = false;
                this.press_message.enabled = false;
            }
            else
            {
                return;
            }
        }
        public void RebirthMessage(){
            this.loop_end_message.enabled = true;
            this.press_message.enabled = true;
            this.press_flag = true;
        }
        public void Loop2Press()
        {
            // Auto spin or free spin in the slot's model blocks the switch even when press_flag is
            // set.
            if(press_flag
                &&!slot.model.activateAutoSpin.Value
                &&!slot.model.isFreeSpin.Value
            ){
            this.press_message.enabled = true;
            title_ani.SetTrigger("Press");}
        }
        public void Press2Loop()
        {
            // press_flag stays true here, so a later Loop2Press can fire "Press" again.
            this.press_message.enabled = false; 
            this.loop_end_message.enabled = true;
            title_ani.SetTrigger("Loop");
        }
    }
}

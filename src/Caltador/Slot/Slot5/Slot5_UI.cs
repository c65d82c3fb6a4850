using UnityEngine;

namespace Caltador.Slot.Slot5
{
    /// <summary>
    /// The machine's animated parts: the LCD title (with its LCDTitleController) and the reel
    /// diamonds.
    /// </summary>
    public class Slot5_UI : MonoBehaviour
    {
        public Animator lcd_Controller;
        public Animator reelDia;
    }
}

using System.Collections;
using JALNEDOR.Popup;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot19
{
    /// <summary>
    /// The slot's machine: the framework machine, whose free-spin result is the slot's own popup (congratulation, or
    /// completed when the free spins won nothing) in place of the common one; it pays the round once that closes.
    /// </summary>
    public class Slot19 : SlotMachine
    {
        const string POPUP_FREESPIN = "Slot19_FreespinPopup";
        const float FREESPIN_POPUP_AUTOCLOSE_TIME = 3.5f;

        public override IEnumerator OpenFreespinsResultPopup()
        {
            bool isDone = false;
            ulong winCoin = model.totalFreespinWinCoin.Value;
            PopupManager.Instance.OpenCachedPopup<Slot19_FreespinPopup>(POPUP_FREESPIN, popup => popup.Init(winCoin,
                winCoin > 0 ? Slot19_FreePopupType.CONGRATULATION : Slot19_FreePopupType.COMPLETED, FREESPIN_POPUP_AUTOCLOSE_TIME, closeType => isDone = true));
            while (!isDone)
            {
                yield return null;
            }
        }
    }
}

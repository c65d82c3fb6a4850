using System.Collections;
using JALNEDOR.Popup;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot22
{
    /// <summary>
    /// The slot's machine: the framework machine, whose free-spin result is the slot's own popup (congratulation, or
    /// completed when the free spins won nothing) in place of the common one; it pays the round once that closes. The
    /// slot's other parts join it through the enter broadcast (Slot22_FreeSpinHUD, Slot22_InstantWinCoinHUD).
    /// </summary>
    public class Slot22 : SlotMachine
    {
        public const string POPUP_FREESPIN = "Slot22_FreespinPopup";
        public const float FREESPIN_POPUP_AUTOCLOSE_TIME = 3.5f;

        public override IEnumerator OpenFreespinsResultPopup()
        {
            bool isDone = false;
            ulong winCoin = model.totalFreespinWinCoin.Value;
            PopupManager.Instance.OpenCachedPopup<Slot22_FreespinPopup>(POPUP_FREESPIN, popup => popup.Init(winCoin,
                winCoin > 0 ? FreePopupType.CONGRATULATION : FreePopupType.COMPLETED, FREESPIN_POPUP_AUTOCLOSE_TIME, closeType => isDone = true));
            while (!isDone)
            {
                yield return null;
            }
        }
    }
}

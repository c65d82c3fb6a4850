/*
 * Shows the total coins won after a spin during free spins. Two per-frame streams poll the reel
 * controller. One hides the number whenever spinning starts. The other waits until a spin result
 * exists, then fires when spinning stops while isFreeSpin is set, isFreeSpinStart is not, and the
 * total win is non-zero.
 */
using JALNEDOR.Slot;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// FreeSpin 총 당첨 수량 노출.
    /// </summary>
    public class FreeSpinsWinHUD : SlotUiBehaviour
    {
        #region Variable

        [SerializeField] JALNEDOR.UI.AnimatedNumberCount m_WinText;

        #endregion

        #region Unity

        protected override void OnInitSlotUI(SlotUI slotUI)
        {
            base.OnInitSlotUI(slotUI);
            m_WinText.gameObject.SetActive(false);

            this.UpdateAsObservable()
                .Select(_ => slotUI.slot.reelController.IsSpin())
                .DistinctUntilChanged()
                .Where(a => a)
                .Subscribe(_ =>
                {
                    m_WinText.gameObject.SetActive(false);
                })
                .AddTo(gameObject);

            // DistinctUntilChanged comes after the HasValue filter, so only spin/stop transitions
            // seen while a result exists are counted.
            this.UpdateAsObservable()
                .Select(_ => slotUI.slot.model.spinResult)
                .Where(a => a.HasValue)
                .Select(_ => slotUI.slot.reelController.IsSpin())
                .DistinctUntilChanged()
                .Where(a => !a && (slotUI.slot.model.isFreeSpin.Value && !slotUI.slot.model.isFreeSpinStart.Value))
                .Select(_ => slotUI.slot.model.spinResult.Value.totalWinCoin)
                .Where(a => a != 0ul)
                .Subscribe(_ =>
                {
                    m_WinText.gameObject.SetActive(true);
                    // Setting 0 without animation first makes every count-up start from zero.
                    m_WinText.SetNumber(0, false);
                    var val = (long)slotUI.slot.model.spinResult.Value.totalWinCoin;
                    m_WinText.SetNumber(val, true);
                })
                .AddTo(gameObject);
        }

        #endregion
    }
}

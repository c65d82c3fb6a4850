/*
 * Bet up/down buttons for a slot. The total-bet text and the buttons' interactable state follow
 * the model's totalBet and the user's coin balance. Clicks change the bet through the slot, while
 * bottomUI.LockButton blocks overlapping requests until the slot's callback answers.
 */
using JALNEDOR.Sound;
using Caltador.Lobby;
using Caltador.Slot;
using Caltador.Util;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    public class BetUI : SlotUiBehaviour
    {
        [SerializeField]
        private Button m_UpButton;
        private InteractableSlotButton m_InteractableUpButton;
        [SerializeField]
        private Button m_DownButton;
        private InteractableSlotButton m_InteractableDownButton;

        [SerializeField]
        private Text m_TotalBetText;

        [SerializeField]
        private SFXPlayer m_betPlusSFX = null;
        [SerializeField]
        private SFXPlayer m_betMinusSFX = null;

        protected override void OnInitSlotUI(SlotUI slotUI)
        {
            base.OnInitSlotUI(slotUI);

            // The model is cast to CaltadorSlotModel to read paylineCount, which multiplies the
            // per-step bet in all the coin checks below.
            CaltadorSlotModel caltadorModel = slotUI.slot.model as CaltadorSlotModel;
            m_InteractableUpButton = m_UpButton.GetComponent<InteractableSlotButton>();
            m_InteractableDownButton = m_DownButton.GetComponent<InteractableSlotButton>();

            slotUI.slot.model.totalBet.Subscribe(totalBet =>
            {
                m_TotalBetText.text = Utils.GetShortenNumber(totalBet, false);
                m_InteractableDownButton.interactable = !slotUI.slot.IsFirstBet();
                // The cost of the next bet is GetNextBet times paylineCount. For example, a next
                // bet of 100 with 20 lines needs 2000 coins, so Up is disabled at 1999 coins. Up
                // is also disabled at the last bet, whatever the balance.
                var nextBet = slotUI.slot.GetNextBet() * (ulong)caltadorModel.paylineCount;
                m_InteractableUpButton.interactable = slotUI.slot.IsLastBet() ? false : Singleton<User>.Instance.coin.Value < nextBet ? false : true;
            }).AddTo(gameObject);

            // Repeats the Up check whenever coins change, because the balance can change without
            // the bet changing.
            Singleton<User>.Instance.coin.Subscribe(x =>
            {
                var nextBet = slotUI.slot.GetNextBet() * (ulong)caltadorModel.paylineCount;
                m_InteractableUpButton.interactable = slotUI.slot.IsLastBet() ? false : Singleton<User>.Instance.coin.Value < nextBet ? false : true;
            }).AddTo(gameObject);

            // ThrottleFirst drops clicks within 100 ms of an accepted one. LockButton then stays
            // true until SetBet's callback runs, whether or not the change succeeded.
            m_UpButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(100)).Subscribe(_ =>
            {
                if (!slotUI.bottomUI.LockButton)
                {
                    slotUI.bottomUI.LockButton = true;
                    slotUI.slot.SetBet(slotUI.slot.GetNextBet(), success =>
                    {
                        slotUI.bottomUI.LockButton = false;
                    });

                    // Checked right after SetBet is called. The plus sound is skipped when
                    // IsPrevLastBet reports true.
                    if (!IsPrevLastBet())
                    {
                        m_betPlusSFX.Play();
                    }
                }
            }).AddTo(gameObject);

            m_DownButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(100)).Subscribe(_ =>
            {
                if (!slotUI.bottomUI.LockButton)
                {
                    slotUI.bottomUI.LockButton = true;
                    // When the previous bet times paylineCount is more than the user's coins, the
                    // more-coin flow opens instead of a bet change, and the lock is released at
                    // once. The minus sound plays in both branches.
                    if ((ulong)(slotUI.slot.GetPrevBet() * (ulong)caltadorModel.paylineCount) > Singleton<User>.Instance.coin.Value)
                    {
                        slotUI.slot.slotHandler.MoreCoin();
                        slotUI.bottomUI.LockButton = false;
                    }
                    else
                    {
                        slotUI.slot.SetBet(slotUI.slot.GetPrevBet(), success =>
                        {
                            slotUI.bottomUI.LockButton = false;
                        });
                    }
                    m_betMinusSFX.Play();
                }
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Returns true only when betChansIndex is at least betChansMaxIndex - 1 and lineBetIndex
        /// is at least lineBetMaxIndex - 1. For example, with both maxima at 5, indices 4 and 4
        /// give true, while 3 and 4 give false.
        /// </summary>
        private bool IsPrevLastBet()
        {
            if (slotUI.slot.model.betChansIndex.Value < slotUI.slot.model.betChansMaxIndex.Value - 1 ||
                slotUI.slot.model.lineBetIndex.Value < slotUI.slot.model.lineBetMaxIndex.Value - 1)
            {
                return false;
            }

            return true;
        }
    }
}

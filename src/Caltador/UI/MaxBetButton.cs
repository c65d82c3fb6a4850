/*
 * Runs the max-bet button. It is enabled only when the bet is not already the last one and the
 * user can pay the max line bet on every payline. An indicator lights at the last bet, and a click
 * sets the max bet. Bet changes and coin changes both recompute this state, and the click uses the
 * same bottomUI.LockButton as the spin buttons.
 */
using JALNEDOR;
using JALNEDOR.Slot;
using UniRx;
using System;
using CaltadorSlot = Caltador.Slot.CaltadorSlotModel;

using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    public class MaxBetButton : SlotUiBehaviour
    {
        [SerializeField]
        Button m_MaxBetButton;
        InteractableSlotButton m_InteractableMaxBetButton;
        [SerializeField]
        GameObject m_MaxBetOn;
        [SerializeField]
        JALNEDOR.Sound.SFXPlayer m_MaxBetSFX;

        bool m_IsFirst = false;

        #region Override Functions

        protected override void OnInitSlotUI(SlotUI slotUI)
        {
            // Set before subscribing because a ReactiveProperty pushes its current value at once.
            // The SFX subscription skips that first value, so the sound plays only on later
            // changes that reach the last bet.
            m_IsFirst = true;

            base.OnInitSlotUI(slotUI);

            CaltadorSlot caltadorModel = slotUI.slot.model as CaltadorSlot;

            m_InteractableMaxBetButton = m_MaxBetButton.GetComponent<InteractableSlotButton>();

            slotUI.slot.model.totalBet.AsObservable().Subscribe(x =>
            {
                // For example, a max line bet of 500 with 20 paylines needs at least 10000 coins.
                // The model must be a CaltadorSlotModel to supply paylineCount.
                m_InteractableMaxBetButton.interactable = !slotUI.slot.IsLastBet() && (Singleton<User>.Instance.coin.Value >= (ulong)((long)GetMaxBet() * caltadorModel.paylineCount));
                m_MaxBetOn.SetActive(slotUI.slot.IsLastBet());
            }).AddTo(gameObject);

            Singleton<User>.Instance.coin.AsObservable().Subscribe(x =>
            {
                m_InteractableMaxBetButton.interactable = !slotUI.slot.IsLastBet() && (Singleton<User>.Instance.coin.Value >= (ulong)((long)GetMaxBet() * caltadorModel.paylineCount));
                m_MaxBetOn.SetActive(slotUI.slot.IsLastBet());
            }).AddTo(gameObject);

            m_MaxBetButton.OnClickAsObservable()
                 .ThrottleFirst(TimeSpan.FromMilliseconds(100))
                 .Subscribe(x =>
                 {
                     if (!slotUI.bottomUI.LockButton)
                     {
                         slotUI.bottomUI.LockButton = true;
                         slotUI.slot.SetBet(GetMaxBet(), (success) =>
                         {
                             slotUI.bottomUI.LockButton = false;
                         });
                     }
                 }).AddTo(gameObject);

            slotUI.slot.model.totalBet.AsObservable().Subscribe(x =>
            {
                if(m_IsFirst)
                {
                    m_IsFirst = false;
                }
                else
                {
                    if(slotUI.slot.IsLastBet())
                        m_MaxBetSFX.Play();
                }
                
            }).AddTo(gameObject);
        }

        public ulong GetMaxBet()
        {
            // At the last bet, the current line bet is already the max. Otherwise the max is read
            // from the bet table at the max indices.
            if (slotUI.slot.IsLastBet())
            {
                return slotUI.slot.model.lineBet.Value;
            }
            else
            {
                var maxBet = slotUI.slot.model.betchans[slotUI.slot.model.betChansMaxIndex.Value][slotUI.slot.model.lineBetMaxIndex.Value];

                return maxBet;
            }
        }
        #endregion
    }
}

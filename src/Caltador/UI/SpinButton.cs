/*
 * Handles the spin, stop, auto-spin and free-spin stop buttons. Clicks are ignored while
 * bottomUI.LockButton is set. Spin and auto-spin take the lock, wait holdTime, then either spin or
 * turn auto spin on, and release the lock afterwards. The stop button appears only after a
 * successful spin and is hidden when the machine reaches idle or end of spin. The auto-spin button
 * follows the model's auto-spin flag.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using UniRx;
using UniRx.Triggers;
using System.Collections;

namespace Caltador.UI
{
    public class SpinButton : SlotUiBehaviour
    {
        [SerializeField]
        Button m_SpinButton;
        [SerializeField]
        Button m_StopButton;
        [SerializeField]
        Button m_AutoSpinButton;
        [SerializeField]
        Button m_FreeSpinStopButton;

        [Space]
        [SerializeField]
        float holdTime = 0.4f;

        SlotMachine m_Slot;
        [HideInInspector]
        public System.Action<bool, System.Action<bool>> spinAction;

        protected override void OnInitSlotUI(SlotUI slotUI)
        {
            base.OnInitSlotUI(slotUI);

            m_Slot = slotUI.slot.GetComponent<SlotMachine>();

            m_StopButton.gameObject.SetActive(false);
            m_AutoSpinButton.gameObject.SetActive(false);
            m_FreeSpinStopButton.gameObject.SetActive(false);

            // Polled each frame; with DistinctUntilChanged, only entries into the idle or end-spin
            // state hide the stop button.
            this.UpdateAsObservable().Select(x => m_Slot.GetCurrentState()).DistinctUntilChanged()
                .Where(x => x == SlotState.IdleState || x == SlotState.EndSpinState)
                .Subscribe(x => OnChangeSlotState(x)).AddTo(gameObject);

            m_Slot.model.activateAutoSpin.AsObservable()
                .Subscribe(x => OnChangeActivateAutoSpin(x)).AddTo(gameObject);
        }

        public void Reset()
        {
            m_SpinButton.interactable = m_StopButton.interactable = true;
            m_StopButton.gameObject.SetActive(false);
        }

        void OnChangeSlotState(SlotState state)
        {
            m_StopButton.gameObject.SetActive(false);
        }

        void OnChangeActivateAutoSpin(bool bAutoSpin)
        {
            m_AutoSpinButton.gameObject.SetActive(bAutoSpin);
        }

        public void OnChangeActivateFreeSpinStop(bool bFreeSpin)
        {
            m_FreeSpinStopButton.gameObject.SetActive(bFreeSpin);
        }

        public void OnClickSpin()
        {
            if (slotUI.bottomUI.LockButton)
                return;

            // The lock is taken before the coin check, so a second click cannot start another spin
            // in the meantime.
            slotUI.bottomUI.LockButton = true;
            if (!m_Slot.CheckCoin())
            {
                m_Slot.slotHandler.MoreCoin();
                return;
            }

            m_SpinButton.interactable = false;
            // Cancels a pending delayed spin or auto-spin so only one runs.
            StopAllCoroutines();
            StartCoroutine(PlaySpin());
        }

        public void OnClickAutoSpin()
        {
            if (slotUI.bottomUI.LockButton)
                return;

            slotUI.bottomUI.LockButton = true;
            if (!m_Slot.CheckCoin())
            {
                m_Slot.slotHandler.MoreCoin();
                slotUI.bottomUI.LockButton = false;
                return;
            }

            StopAllCoroutines();
            StartCoroutine(AutoSpinEnable());
        }

        IEnumerator PlaySpin()
        {
            yield return new WaitForSeconds(holdTime);

            // When spinAction is set, it replaces the default m_Slot.Spin. Either way, the
            // callback frees the lock and shows the stop button only if the spin succeeded.
            if (spinAction == null)
            {
                m_Slot.Spin(true, (success) =>
                {
                    slotUI.bottomUI.LockButton = false;
                    m_StopButton.gameObject.SetActive(success);
                });
            }
            else
            {
                spinAction(true, (success) =>
                {
                    slotUI.bottomUI.LockButton = false;
                    m_StopButton.gameObject.SetActive(success);
                });
            }
        }

        IEnumerator AutoSpinEnable()
        {
            yield return new WaitForSeconds(holdTime);

            // Turning the flag on also shows the auto-spin button through the subscription in
            // OnInitSlotUI.
            slotUI.slot.model.activateAutoSpin.Value = true;
            slotUI.bottomUI.LockButton = false;
        }
        
        public void OnClickStop()
        {
            // Because the spin callback frees the lock, stopping works while the reels turn but
            // not during the holdTime wait.
            if (slotUI.bottomUI.LockButton == true)
            {
                return;
            }

            GameObjectSingleton<SoundManager>.Instance.StopFX(m_Slot.spinSFX.id, false, 0.3f);

            if (m_StopButton.gameObject.activeInHierarchy)
            {
                m_StopButton.gameObject.SetActive(false);
            }
                
            // stop all reel
            m_Slot.StopSpin(true);
        }

        public void OnClickStopAutoSpin()
        {
            if (slotUI.bottomUI.LockButton == true)
            {
                return;
            }

            // Clearing the flag hides the auto-spin button through its subscription before the
            // reels are stopped.
            slotUI.slot.model.activateAutoSpin.Value = false;
            OnClickStop();
        }

        public void OnClickStopFreeSpinStop()
        {
            if (slotUI.bottomUI.LockButton == true)
            {
                return;
            }

            // Performs the same stop as the stop button, without changing auto spin.
            OnClickStop();
        }

        public void LockSpinButton(bool bLock)
        {
            // Sets the lock shared with the other slot buttons; true makes all five click handlers
            // here return early.
            slotUI.bottomUI.LockButton = bLock;
        }
    }
}

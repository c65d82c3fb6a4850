/*
 * Binds the auto-spin toggle to the slot model's activateAutoSpin value in both directions. The
 * model shows or hides the on-indicator object, and the toggle writes the model. Both
 * subscriptions end when this GameObject is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    public class AutoSpinButton : SlotUiBehaviour
    {
        [SerializeField]
        private Toggle m_AutoSpinButton;
        [SerializeField]
        private GameObject m_OnObject;

        protected override void OnInitSlotUI(SlotUI slotUI)
        {
            base.OnInitSlotUI(slotUI);

            slotUI.slot.model.activateAutoSpin.Subscribe(isOn =>
            {
                m_OnObject.SetActive(isOn);
            }).AddTo(gameObject);

            m_AutoSpinButton.OnValueChangedAsObservable().Subscribe(a =>
            {
                slotUI.slot.model.activateAutoSpin.Value = a;
            }).AddTo(gameObject);
        }

    }
}

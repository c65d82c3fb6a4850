/*
 * Tracks the current slot mode string for a display component. When there is no parent
 * BaseSlotMachine or it has no model, it falls back to m_DefaultMode. On the first call that finds
 * a model, UpdateMode caches it and subscribes to mode changes. Later changes reach UpdateMode
 * only when actionType is ALWAYS. With ON_ENABLE, the mode is refreshed only by OnEnable.
 */
using UnityEngine;
using UniRx;
using System;

namespace JALNEDOR.Slot
{
    public abstract class BaseSlotModeDisplay : MonoBehaviour
    {
        public enum SloModeSkinType
        {
            ALWAYS,
            ON_ENABLE,
        }

        public SloModeSkinType actionType = SloModeSkinType.ON_ENABLE;

        [SerializeField]
        protected string m_DefaultMode;

        protected BaseSlotModel m_Model = null;
        protected string m_CurrentMode;
        private bool m_IsStart = false;

        protected virtual void OnEnable()
        {
            UpdateMode(m_Model == null ? null : m_Model.mode.Value);
        }

        private void OnSlotMachineInit(SlotMachine slotMachine)
        {
            UpdateMode(m_Model == null ? null : m_Model.mode.Value);
        }

        protected virtual void UpdateMode(string mode)
        {
            // The parent lookup is retried on every call until a model is found. After that, the
            // subscription is made only once.
            if (m_Model == null)
            {
                BaseSlotMachine target = GetComponentInParent<BaseSlotMachine>();

                if (target == null)
                {
                    m_CurrentMode = m_DefaultMode;
                    return;
                }

                m_Model = target.model;

                if (m_Model == null)
                {
                    m_CurrentMode = m_DefaultMode;
                    return;
                }

                // On that first lookup the argument is replaced by the model's current value, so
                // callers without a model can pass null.
                mode = m_Model.mode.Value;

                // AddTo ties the subscription to this GameObject, so it is disposed when the
                // object is destroyed. DistinctUntilChanged drops repeated equal mode strings.
                m_Model.mode.DistinctUntilChanged().Subscribe(
                    a =>
                    {
                        if (actionType == SloModeSkinType.ALWAYS)
                            UpdateMode(a);
                    }).AddTo(gameObject);
            }

            m_CurrentMode = mode;
        }
    }
}

using JALNEDOR.Slot;
using UniRx;
using UnityEngine;

namespace Caltador.Slot
{
    /// <summary>
    /// Game-specific UI inside a slot machine; from Start on it is told of each mode the model
    /// switches to.
    /// </summary>
    public class BaseGameUI : MonoBehaviour
    {
        protected BaseSlotMachine m_SlotMachine;

        protected virtual void Start()
        {
            m_SlotMachine = GetComponentInParent<BaseSlotMachine>();
            m_SlotMachine.model.mode.DistinctUntilChanged().Subscribe(OnModelModeChange).AddTo(gameObject);
        }

        protected virtual void OnModelModeChange(string newMode)
        {
        }
    }
}

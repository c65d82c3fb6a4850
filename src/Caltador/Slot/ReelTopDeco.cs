using JALNEDOR.Slot;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Caltador.Slot
{
    /// <summary>
    /// Decoration above the reels that follows the slot machine it sits in: from Start on it is
    /// told of each state the machine enters and each mode the model switches to.
    /// </summary>
    public abstract class ReelTopDeco : MonoBehaviour
    {
        protected SlotMachine m_SlotMachine;

        protected virtual void Start()
        {
            m_SlotMachine = GetComponentInParent<SlotMachine>();

            this.UpdateAsObservable().Select(_ => m_SlotMachine.GetCurrentState()).DistinctUntilChanged()
                .Subscribe(state => OnSlotStateChange(new SlotStateChangeEvent(state))).AddTo(gameObject);
            m_SlotMachine.model.mode.DistinctUntilChanged()
                .Subscribe(mode => OnModelModeChange(new ModelModeChangeEvent(mode))).AddTo(gameObject);
        }

        /// <summary>
        /// Sent by the slot machine once its reels, paylines and UI are set up.
        /// </summary>
        protected virtual void OnSlotMachineInit()
        {
        }

        protected virtual void OnModelModeChange(ModelModeChangeEvent newMode)
        {
        }

        protected virtual void OnSlotStateChange(SlotStateChangeEvent newState)
        {
        }
    }
}

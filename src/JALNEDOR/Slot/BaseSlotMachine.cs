/*
 * Stores the model and the two handlers passed to Init for subclasses to use, and leaves Enter to
 * each concrete machine.
 */
using UnityEngine;

namespace JALNEDOR.Slot
{
    public abstract class BaseSlotMachine : MonoBehaviour
    {
        public BaseSlotModel model { get; private set; }

        public ISlotHandler slotHandler;
        public ISlotUiHandler slotUiHandler;


        public virtual void Init(BaseSlotModel model, ISlotHandler slotHandler, ISlotUiHandler slotUiHandler)
        {
            this.model = model;
            this.slotHandler = slotHandler;
            this.slotUiHandler = slotUiHandler;
        }

        public abstract void Enter();
    }
}

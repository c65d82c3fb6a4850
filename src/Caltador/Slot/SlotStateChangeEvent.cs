using JALNEDOR.Slot;

namespace Caltador.Slot
{
    /// <summary>
    /// The state the slot machine has just entered.
    /// </summary>
    public class SlotStateChangeEvent
    {
        public readonly SlotState state;

        public SlotStateChangeEvent(SlotState state)
        {
            this.state = state;
        }
    }
}

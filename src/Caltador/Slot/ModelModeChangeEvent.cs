namespace Caltador.Slot
{
    /// <summary>
    /// The mode ("normal", "freespin"...) the slot model has just switched to.
    /// </summary>
    public class ModelModeChangeEvent
    {
        public readonly string mode;

        public ModelModeChangeEvent(string mode)
        {
            this.mode = mode;
        }
    }
}

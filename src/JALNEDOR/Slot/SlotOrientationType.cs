/*
 * Lists the two screen orientations for the slot, landscape and portrait.
 */
namespace JALNEDOR.Slot
{
    public enum SlotOrientationType
    {
        LANDSCAPE,
        PORTRAIT,
    }
}

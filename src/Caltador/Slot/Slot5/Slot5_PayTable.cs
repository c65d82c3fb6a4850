/*
 * Slot5's pay table adds nothing to the common PayTable it inherits.
 */
using Caltador.Popup;

namespace Caltador.Slot.Slot5
{
    public class Slot5_PayTable : PayTable
    {
    }
}

/*
 * Gives this machine its own pay-table type, taking all behaviour unchanged from PayTable.
 */
using Caltador.Popup;

namespace Caltador.Slot.Slot16
{
    public class Slot16_PayTable : PayTable
    {
    }
}

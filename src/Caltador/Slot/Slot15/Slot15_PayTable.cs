/*
 * Gives this machine its own pay-table type, taking all behaviour unchanged from PayTable.
 */
using Caltador.Popup;

namespace Caltador.Slot.Slot15
{
    public class Slot15_PayTable : PayTable
    {
    }
}

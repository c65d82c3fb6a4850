/*
 * Slot1's paytable popup type. It adds nothing to Caltador.Popup.PayTable.
 */
namespace Caltador.Slot.Slot1
{
    public class Slot1_PayTable : Caltador.Popup.PayTable
    {

    }
}

/*
 * Pay table popup for this machine, using all of PayTable's behaviour unchanged.
 */
using Caltador.Popup;


namespace Caltador.Slot.Slot8
{
    public class Slot8_PayTable : PayTable
    {
    }
}

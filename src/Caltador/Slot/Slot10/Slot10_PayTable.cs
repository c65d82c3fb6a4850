/*
 * Declares an empty PayTable subclass that Slot10 caches and opens as its pay table.
 */
using UnityEngine;

using JALNEDOR.Popup;

namespace Caltador.Slot.Slot10
{
    public class Slot10_PayTable : Caltador.Popup.PayTable
    {

    }
}

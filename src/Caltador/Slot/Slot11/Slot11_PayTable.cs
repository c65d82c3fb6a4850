/*
 * Declares an empty PayTable subclass that Slot11 caches and opens as its pay table.
 */
using UnityEngine;

using JALNEDOR.Popup;
using Caltador.Popup;

namespace Caltador.Slot.Slot11
{
    public class Slot11_PayTable : PayTable
    {
    }
}

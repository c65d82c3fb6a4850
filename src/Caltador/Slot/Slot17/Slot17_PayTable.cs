/*
 * Declares a Slot17 pay table popup that adds nothing to the shared PayTable base.
 */
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using Caltador.Popup;

namespace Caltador.Slot.Slot17
{
    public class Slot17_PayTable : Caltador.Popup.PayTable
    {
    }
}

/*
 * Gives the third slot its own pay-table popup type on top of PayTable.
 */
using Caltador.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot3
{
    public class Slot3_PayTable : PayTable
    {
    }
}

/*
 * Declares the Slot12 pay table as its base PayTable with nothing added.
 */
using Caltador.Popup;
using Spine.Unity;
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    public class Slot12_PayTable : PayTable
    {
    }
}

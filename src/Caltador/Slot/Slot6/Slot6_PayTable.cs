/*
 * Empty PayTable subclass that gives this machine's pay table popup its own cache type.
 */
using UnityEngine;
using Caltador.Popup;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot6
{
    public class Slot6_PayTable : PayTable
    {
    }
}

/*
 * Declares the Slot29 bottom bar as a SlotBottomUI subclass that adds only an empty constructor.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using JALNEDOR.Sound;
using JALNEDOR.UI;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot29{
    public class Slot29_BottomUI : SlotBottomUI
    {
        public Slot29_BottomUI() {

        }
    }
}

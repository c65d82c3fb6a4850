/*
 * Loading popup whose Init does nothing, so opening it adds no setup.
 */
using JALNEDOR.Popup;
using UnityEngine;

namespace Caltador.Popup {
    public class NetLoadingPopup : JALNEDOR.Popup.Popup {

        public override void Init() {
        }
    }
}

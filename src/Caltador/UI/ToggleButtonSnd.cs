/*
 * A Toggle that plays the lobby info button sound at half volume when clicked while off. The check
 * reads isOn before the base class flips it.
 */
using Caltador.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Caltador.UI
{
    public class ToggleButtonSnd : UnityEngine.UI.Toggle
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (isOn == false)
            {
                if (CaltadorLobbySound.Instance != null)
                {
                    CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
                }
            }
            base.OnPointerClick(eventData);
        }
    }
}

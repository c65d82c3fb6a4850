/*
 * Shows a poster for one slot and, when its button is pressed, sends the player to the lobby with
 * that slot remembered as the place to view. Call Init first, because OnButtonClicked saves
 * whatever slot kind Init stored, and the field stays 0 until then.
 */
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Gacha {
    public class GachaUnlockPopup : JALNEDOR.Popup.Popup {
        [SerializeField]
        private Image m_Poster;

        private int m_SlotKind;

        public void Init(int slotKind) {
            SetPoster(slotKind);

            m_SlotKind = slotKind;
        }

        public void OnButtonClicked() {
            Caltador.Lobby.LobbyViewLocationManager.Save(Caltador.Lobby.LobbyItemType.SLOT, m_SlotKind);

            Scene.Scene.Load(Constants.SCENE_LOBBY_LOADING);

            Close();
        }

        private void SetPoster(int slotID) {
            // If there is no slot entry or it has no image, the sprite is left as it was and no
            // error is raised.
            SlotDataListItem find = Singleton<Slot.SlotDataManager>.Instance.GetItem(slotID);

            if (null != find) {
                Texture2D poster = find.image;

                if (null != poster) {
                    // The sprite covers the whole texture, with its pivot at the centre.
                    m_Poster.sprite = Sprite.Create(poster, new Rect(0, 0, poster.width, poster.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
    }
}

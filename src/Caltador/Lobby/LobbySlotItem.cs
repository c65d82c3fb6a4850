/*
 * Lobby slot item that loads a poster image, shows a pressed scale and opens the slot's game when
 * executed. Init keeps the slot info, hides the download element for UPDATE slots, hides the
 * poster and requests it from posterURL through DownloadManager, showing it once a non-null
 * texture arrives. Execute acts only for ids below 1000 that SlotDataManager has an item for: it
 * saves the item location and loads the game loading scene with the slot's id, version and info.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNEDOR.Popup;

namespace Caltador.Lobby
{
    public class LobbySlotItem : LobbyDownloadItem, IPointerDownHandler
    {
        private LobbySlotInfo m_SlotInfo;
        private RectTransform m_rect;

        protected override void Awake()
        {
            base.Awake();
            m_rect = GetComponent<RectTransform>();
        }

        public void Init(LobbyBaseView view, LobbySlotInfo info, string downloadID)
        {
            base.Init(view, info, downloadID);

            Image image = GetComponent<Image>();

            m_SlotInfo = info;

            if (info.attribute == LobbySlotAttribute.UPDATE)
            {
                m_DownloadElement.gameObject.SetActive(false);
            }

            // The poster stays hidden when posterURL is null or empty or the download yields no
            // texture.
            m_Poster.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(m_SlotInfo.posterURL))
            {
                GameObjectSingleton<Net.DownloadManager>.Instance.WebDownloadImageInCache(m_SlotInfo.posterURL, (texture) =>
                {
                    if (texture != null)
                    {
                        m_Poster.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        m_Poster.gameObject.SetActive(true);
                    }
                }, false);
            }

            Color _color = image.color;
            if (m_SlotInfo.size == 1)
            {
                _color.a = 0f;
                image.color = _color;
            }
            else
            {
                _color.a = 1f;
                image.color = _color;
            }


            if (m_SlotInfo.kind == LobbySlotKind.VIDEO)
            {
               _color.a = 1f;
                image.color = _color;
            }
            else
            {
                _color.a = 0f;
                image.color = _color;
            }
        }

        /// <summary>
        /// Empty override, so the base class Start does not run for this item.
        /// </summary>
        protected override void Start()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void Execute()
        {
            // Ids of 1000 or more do nothing when executed.
            if (m_SlotInfo.id >= 1000)
            {
                return;
            }

            JALNEDOR.Slot.SlotDataListItem listItem = Singleton<Caltador.Slot.SlotDataManager>.Instance.GetItem(m_SlotInfo.id);

            if (listItem == null)
            {
                return;
            }

            // The location is saved before Scene.Load leaves the lobby.
            LobbyViewLocationManager.Save(LobbyItemType.SLOT, m_SlotInfo.id);
            Caltador.Scene.Scene.Load(Constants.SCENE_GAME_LOADING, m_SlotInfo.id, m_SlotInfo.version, m_SlotInfo);
        }

        private void OnDownloadCompleteHandler(string id, Texture2D texture, bool success)
        {
            if (!m_SlotInfo.posterURL.Equals(id))
            {
                return;
            }

            if (success && texture != null)
            {
                m_Poster.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                m_Poster.gameObject.SetActive(false);
            }
        }

        private void AddPopupCache()
        {
            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_INITIALBET_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Popup.InitialBetPopup>
                    (DEF.CACHED_INITIALBET_POPUP_ID, PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + "InitialBetPopup", "InitialBetPopup", 0.3f, 0, false, string.Empty), true);
            }
        }

        private void RemovePopupCache()
        {
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.RemovePopupCache(DEF.CACHED_INITIALBET_POPUP_ID);
        }

        /// <summary>
        /// Maintenance slots ignore the press; any other slot shrinks to 98 percent in x and y, so
        /// a 300 by 400 item draws at 294 by 392.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (m_SlotInfo.attribute == LobbySlotAttribute.MAINTENANCE)
            {
                return;
            }

            base.transform.localScale = new Vector3(0.98f, 0.98f, 1f);
        }
    }
}

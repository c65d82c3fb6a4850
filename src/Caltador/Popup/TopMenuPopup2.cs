/*
 * Drop-down game menu. Init places the menu at a given X, shows the pay table item only in a game
 * scene and the Facebook item only when the user is logged out, and copies the sound, music and
 * notification settings into their sliders. It then sizes the menu from the number of buttons. The
 * item handlers close this popup and open a cached menu popup in INGAME mode. The slider handlers
 * write the new setting back to Settings and, for sound and music, set the volume.
 */
using Caltador.Platform;
using Caltador.UI;

using UnityEngine;
using UnityEngine.UI;

using JALNEDOR.Sound;
using Caltador.Scene;

namespace Caltador.Popup
{

    public class TopMenuPopup2 : JALNEDOR.Popup.Popup
    {
        [SerializeField] private RectTransform m_MenuObject;
        [SerializeField] private RectTransform m_BgObject;
        [SerializeField] private GameObject m_PaytableButtonObject;
        [SerializeField] private GameObject m_FBButtonObject;
        [SerializeField] private SliderButton m_SoundButton;
        [SerializeField] private SliderButton m_MusicButton;
        [SerializeField] private SliderButton m_NotiButton;

        public float offsetX = -50f;
        public float itemHeight = 81f;
        public float itemMarginTop = 20f;
        public float itemMarginBottom = 20f;

        public void Init(float positionX)
        {
            // Only the X position changes; offsetX shifts the menu 50 units left of positionX by
            // default.
            m_MenuObject.position = new Vector3(positionX + offsetX, m_MenuObject.position.y, m_MenuObject.position.z);

            // The pay table item shows only when the running scene has a GameScene, which
            // OnPaytableHandler depends on when it fetches that component.
            m_PaytableButtonObject.SetActive(Scene.Scene.runningScene.GetComponent<GameScene>() != null);
            m_FBButtonObject.SetActive(!FBMananger.Instance.IsLoggedIn);

            m_SoundButton.isOn = Settings.sound;
            m_MusicButton.isOn = Settings.music;
            m_NotiButton.isOn = Settings.notification;

            // GetComponentsInChildren skips inactive objects by default, so the pay table and
            // Facebook items are counted only while they are shown.
            int size = m_MenuObject.GetComponentsInChildren<Button>().Length;

            // Width follows the background; height is one itemHeight per button plus both margins,
            // so 5 buttons give 81 × 5 + 20 + 20 = 445.
            m_MenuObject.sizeDelta = new Vector2(m_BgObject.rect.width, itemHeight * size + itemMarginTop + itemMarginBottom);
        }

        public void OnPaytableHandler()
        {
            // The item shows only in a game scene, whose bottom bar opens the slot's pay table.
            Close();
            Scene.Scene.runningScene.GetComponent<GameScene>().slotUI.bottomUI.OnClickPayTable();
        }

        public void OnFbConnectHandler()
        {
            OpenMenuPopup<FBConnectPopup>(DEF.CACHED_FB_CONNECT_POPUP_ID);
        }

        public void OnRateUsHandler()
        {
            // The menu's items open the menu popups every scene caches (Scene.CachedPopups).
            OpenMenuPopup<MenuRateUsPopup>(DEF.CACHED_MENU_RATEUS_POPUP_ID);
        }

        public void OnSettingsHandler()
        {
            OpenMenuPopup<MenuSettingsPopup>(DEF.CACHED_MENU_SETTINGS_POPUP_ID);
        }

        public void OnAboutHandler()
        {
            OpenMenuPopup<MenuAboutPopup>(DEF.CACHED_MENU_ABOUT_POPUP_ID);
        }

        void OpenMenuPopup<T>(string id) where T : PausePopup
        {
            // This menu closes before the chosen popup opens.
            Close();
            JALNEDOR.Popup.PopupManager.Instance.SequenceOpenCachedPopup<T>(id, (popup) => popup.Init(PausePopupType.INGAME), null);
        }

        public void OnSoundHandler()
        {
            // One chained assignment stores the slider state in Settings and reuses it; the volume
            // is either 1 or 0, never a value in between.
            bool value = Settings.sound = m_SoundButton.isOn;
            SoundManager.Instance.FxVolume = (value) ? 1 : 0;
        }

        public void OnMusicHandler()
        {
            bool value = Settings.music = m_MusicButton.isOn;
            SoundManager.Instance.BgmVolume = (value) ? 1 : 0;
        }

        public void OnNotificationHandler()
        {
            Settings.notification = m_NotiButton.isOn;
        }
    }
}

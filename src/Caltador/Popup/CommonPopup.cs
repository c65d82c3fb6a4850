/*
 * Shows a one-button message popup. A CommonPopupType picks its text and button label, and the
 * caller is told whether the button or the close control dismissed it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
    public class CommonPopup : PausePopup
    {
        /// <summary>
        /// Messages are stored in mixed case and upper-cased in Init.
        /// </summary>
        private const string INACTIVITY_MSG = "You are being timed out due to inactivity.\nPlease start again";
        private const string INACTIVITY_BUTTON = "ReStart";

        private const string SENDGIFT_MSG = "You just sent a gift to your friend";
        private const string SENDGIFT_BUTTON = "Ok";

        private const string TEMP_1_MSG = "접속 끊김";
        private const string TEMP_1_BUTTON = "Ok";

        private const string TEMP_2_MSG = "Remain time 갱신";
        private const string TEMP_2_BUTTON = "Ok";

        [SerializeField]
        private Text m_txtMsg = null;

        [SerializeField]
        private Text m_txtBtn = null;

        public JALNEDOR.SFXAudioClipInfo btnSFX;

        /// <summary>
        /// Called after Close, with OK for the main button or CLOSE for the close control; Init has
        /// to set it before either click.
        /// </summary>
        private Action<MsgCloseType> m_OnCloseCallback;
        private CommonPopupType m_type = CommonPopupType.NONE;

        public void Init(CommonPopupType type, Action<MsgCloseType> onCloseCallback)
        {
            base.Init(PausePopupType.INGAME);

            m_type = type;
            m_OnCloseCallback = onCloseCallback;

            // Each listed type upper-cases its message and label, and ToUpper leaves the Korean
            // text unchanged. A type with no case here, such as NONE, leaves the texts as they
            // were.
            switch (type)
            {
                case CommonPopupType.INACTIVITY:
                    m_txtMsg.text = INACTIVITY_MSG.ToUpper();
                    m_txtBtn.text = INACTIVITY_BUTTON.ToUpper();
                    break;
                case CommonPopupType.SENDGIFT:
                    m_txtMsg.text = SENDGIFT_MSG.ToUpper();
                    m_txtBtn.text = SENDGIFT_BUTTON.ToUpper();
                    break;
                case CommonPopupType.TEMP_1:
                    m_txtMsg.text = TEMP_1_MSG.ToUpper();
                    m_txtBtn.text = TEMP_1_BUTTON.ToUpper();
                    break;
                case CommonPopupType.TEMP_2:
                    m_txtMsg.text = TEMP_2_MSG.ToUpper();
                    m_txtBtn.text = TEMP_2_BUTTON.ToUpper();
                    break;
            }
        }

        public void OnClickButton()
        {
            // Both click handlers share the same sound and call order and differ only in the
            // MsgCloseType passed to the callback.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(btnSFX.id, btnSFX.audioClip, 0.5f, 1, 0f, 0f, 0f, false, 0.3f);
            Close();
            m_OnCloseCallback(MsgCloseType.OK);
        }

        public void OnClickClose()
        {
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(btnSFX.id, btnSFX.audioClip, 0.5f, 1, 0f, 0f, 0f, false, 0.3f);
            Close();
            m_OnCloseCallback(MsgCloseType.CLOSE);
        }
    }
}

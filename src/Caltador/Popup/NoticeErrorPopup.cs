/*
 * Shows an error or notice message chosen by NoticeType, with one action button, and reports how
 * it was dismissed. Init stores the type and the callback, then fills the message and button
 * labels from paired constants, uppercased. Both buttons play the same sound, close the popup and
 * then invoke the callback with OK or CLOSE. The caller's callback, such as a retry flow, decides
 * what happens next.
 */
using System;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup {
public class NoticeErrorPopup : PausePopup {
    
    /// <summary>
    /// Each message constant is paired with a button label; the \n breaks split the message across
    /// lines.
    /// </summary>
    private const string CONNECTION_ERROR_MSG = "We Encountered an error\nwhile trying to connect";
    private const string CONNECTION_ERROR_BUTTON = "ReConnect";
    
    private const string ERROR_MSG = "We're sorry.\nAn error has occurred";
    private const string ERROR_BUTTON = "Ok";
    
    private const string FB_ERROR_MSG = "Unfortunately,\nan error has occurred\nwhen you log-in with Facebook.\nPlease try again";
    private const string FB_ERROR_BUTTON = "Retry";
    
    private const string PAYMENT_ERROR_MSG = "Unfortunately, an error has occurred\nduring the process of payment.\nPlease try again\n(Contact us, if the condition persists)";
    private const string PAYMENT_ERROR_BUTTON = "Ok";
    
    private const string UPDATE_MSG = "The Newest version waits you.\nDo Update and have more fun";
    private const string UPDATE_BUTTON = "Update Now";

    private const string INFORMATION_ERROR_MSG = "Go to log-in page\ndue to information error";
    private const string INFORMATION_ERROR_BUTTON = "I understand";
    
    [SerializeField] private Text m_txtMsg;
    [SerializeField] private Text m_txtBtn;

    private Action<MsgCloseType> m_OnCloseCallback;
    private NoticeType m_type;
    /// <summary>
    /// Sound played by both OnClickButton and OnClickClose; its id and clip are read without a
    /// check.
    /// </summary>
    public JALNEDOR.SFXAudioClipInfo btnSFX;

    /// <summary>
    /// Init has to run before either button is clicked, because both invoke m_OnCloseCallback
    /// without a null check. The popup always pauses as INGAME, wherever it is opened from.
    /// </summary>
    public void Init(NoticeType type, Action<MsgCloseType> onCloseCallback) {
        
        base.Init(PausePopupType.INGAME);

        m_type = type;
        m_OnCloseCallback = onCloseCallback;
        
        // A NoticeType with no case here leaves both labels with their previous text. On a cached
        // popup, that is the last message shown.
        switch (type) {
            case NoticeType.CONNECTION:
                m_txtMsg.text = CONNECTION_ERROR_MSG.ToUpper();
                m_txtBtn.text = CONNECTION_ERROR_BUTTON.ToUpper();
                break;
            case NoticeType.COMMON:
                m_txtMsg.text = ERROR_MSG.ToUpper();
                m_txtBtn.text = ERROR_BUTTON.ToUpper();
                break;
            case NoticeType.FACEBOOK:
                m_txtMsg.text = FB_ERROR_MSG.ToUpper();
                m_txtBtn.text = FB_ERROR_BUTTON.ToUpper();
                break;
            case NoticeType.PAYMENT:
                m_txtMsg.text = PAYMENT_ERROR_MSG.ToUpper();
                m_txtBtn.text = PAYMENT_ERROR_BUTTON.ToUpper();
                break;
            case NoticeType.UPDATE:
                m_txtMsg.text = UPDATE_MSG.ToUpper();
                m_txtBtn.text = UPDATE_BUTTON.ToUpper();
                break;
            case NoticeType.INFORMATION:
                m_txtMsg.text = INFORMATION_ERROR_MSG.ToUpper();
                m_txtBtn.text = INFORMATION_ERROR_BUTTON.ToUpper();
                break;
        }
        
        
    }

    public void OnClickButton() {
        
        SoundManager.Instance.PlayFX(btnSFX.id, btnSFX.audioClip, 0.5f);
        
        // Close runs before the callback, so the callback can reopen or re-Init this popup without
        // this Close undoing it.
        Close();
        
        m_OnCloseCallback.Invoke(MsgCloseType.OK);
    }

    public void OnClickClose() {
        
        SoundManager.Instance.PlayFX(btnSFX.id, btnSFX.audioClip, 0.5f);
        
        Close();
        
        m_OnCloseCallback.Invoke(MsgCloseType.CLOSE);
    }
}}

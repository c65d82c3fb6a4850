using JALNEDOR.Popup;
using Caltador.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Scene
{
    /// <summary>
    /// Offers guest and Facebook login, or logs in by itself when the player was logged in and
    /// did not sign out, then goes to the lobby loading scene.
    /// </summary>
    public class LoginScene : Scene
    {
        [SerializeField] private Button m_btnGuest;
        [SerializeField] private Button m_btnFacebook;
        [SerializeField] private Slider m_progress;
        [SerializeField] private Text m_txtProgress;

        protected override void Awake()
        {
            base.Awake();

            m_btnGuest.onClick.AddListener(OnClickGuest);
            m_btnFacebook.onClick.AddListener(OnClickFacebook);
        }

        protected override void OnEnterScene()
        {
            base.OnEnterScene();

            // Sign-out sets both to 0, so only a player who logged in (or connected Facebook) and never
            // signed out skips the buttons.
            if (Settings.LastLogin != 0 || Settings.IsFacebookUser == 1)
            {
                LogIn(Settings.IsFacebookUser != 1);
            }
            else
            {
                ShowButtons(true);
            }
        }

        public void OnClickGuest()
        {
            LogIn(true);
        }

        public void OnClickFacebook()
        {
            LogIn(false);
        }

        private void LogIn(bool isGuest)
        {
            ShowButtons(false);

            LoginManager.Instance.LogIn(isGuest, (LoginInfo info) =>
            {
                UpdateProgress(info.progress);

                if (info.state == LoginState.COMPLETE)
                {
                    // Recorded only after the server accepted the login, so a failed one is not
                    // retried by itself on the next start.
                    Settings.IsFacebookUser = isGuest ? 0 : 1;
                    Settings.LastLogin = (int)TimeUtil.UnixTimeStamp();
                    Load(Constants.SCENE_LOBBY_LOADING);
                }
                else if (info.state == LoginState.FAILED)
                {
                    // The notice's button retries the same login; closing it offers the buttons again.
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(isGuest ? NoticeType.CONNECTION : NoticeType.FACEBOOK, (closeType) =>
                    {
                        if (closeType == MsgCloseType.OK)
                        {
                            LogIn(isGuest);
                        }
                        else
                        {
                            ShowButtons(true);
                        }
                    }));
                }
            });
        }

        private void ShowButtons(bool show)
        {
            m_btnGuest.gameObject.SetActive(show);
            m_btnFacebook.gameObject.SetActive(show);
            m_progress.gameObject.SetActive(!show);
        }

        private void UpdateProgress(float value)
        {
            m_progress.value = value;
            m_txtProgress.text = $"{value * 100} %";
        }
    }
}

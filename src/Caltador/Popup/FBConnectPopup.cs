using JALNEDOR.Popup;
using Caltador.Platform;

namespace Caltador.Popup
{
    /// <summary>
    /// Offers a guest to connect Facebook. Once connected, the player is marked a Facebook user
    /// and the login scene logs in again with Facebook.
    /// </summary>
    public class FBConnectPopup : PausePopup
    {
        public void OnClickConnect()
        {
            FBMananger.Instance.LogIn((success, userId) =>
            {
                if (!success)
                {
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.FACEBOOK, closeType => { }));
                    return;
                }

                Settings.IsFacebookUser = 1;
                Close();
                Scene.Scene.Load(Constants.SCENE_LOGIN);
            });
        }

        public void OnClickClose()
        {
            Close();
        }
    }
}

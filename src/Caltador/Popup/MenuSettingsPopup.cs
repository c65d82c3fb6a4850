/*
 * Shows the account settings popup. Init fills the UID and version labels and picks the Facebook
 * connect button or the sign-out button from Settings.IsFacebookUser. For a Facebook user it shows
 * the name and downloads the profile picture into rawPhoto; otherwise it shows GUEST with the
 * default image. The three toggles are seeded from Settings in Init, and the OnValueChange
 * handlers copy a toggle's state back to Settings. Sign-out clears the stored login state and
 * loads the login scene, while connecting to Facebook closes this popup and opens the cached
 * FBConnectPopup in its place.
 */
using System;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using Caltador.Lobby;
using Caltador.Net;
using Caltador.Platform;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup {
public class MenuSettingsPopup : PausePopup {

    [SerializeField]
    Image imgDefaultPhoto;
    [SerializeField]
    RawImage rawPhoto;

    [SerializeField]
    Text userName;
    [SerializeField]
    Toggle toggleAllowFriend;
    [SerializeField]
    Toggle toggleNotification;
    [SerializeField]
    Toggle toggleContentMgr;

    [SerializeField]
    private Text txtUID;
    [SerializeField]
    private Text txtVersion;

    [SerializeField]
    private GameObject goFBConnect;
    [SerializeField]
    private GameObject goSignout;

    void Start() {
    }
    void OnDestroy() {
    }
    
    /// <summary>
    /// Runs on each opening. The default image is shown first and is swapped for rawPhoto only when
    /// the download callback delivers a texture, so until then the placeholder stays visible.
    /// </summary>
    public override void Init(PausePopupType pauseType) {
        base.Init(pauseType);

        string uid = User.Instance.userID.Value;
        string version = Constants.APP_VERSION;
        txtUID.text = uid;
        txtVersion.text = version;
        imgDefaultPhoto.gameObject.SetActive(true);
        rawPhoto.gameObject.SetActive(false);

        // IsFacebookUser is compared against 1; any other value, including 0, is treated as a
        // guest account.
        if (!Settings.IsFacebookUser.Equals(1)) {
            goFBConnect.SetActive(true);
            goSignout.SetActive(false);
        }
        else {
            goFBConnect.SetActive(false);
            goSignout.SetActive(true);
        }
        
        if(Settings.IsFacebookUser.Equals(1)) {
            userName.text = String.Format("{0} {1}", User.Instance.fbUser.Value.first_name, User.Instance.fbUser.Value.last_name);

            // When the image arrives, the callback puts the texture on rawPhoto and swaps it in
            // for the placeholder.
            DownloadManager.Instance.WebDownloadImageInCache(User.Instance.fbUser.Value.pic_url, delegate(Texture2D texture) {
                this.rawPhoto.texture = texture;
                imgDefaultPhoto.gameObject.SetActive(false);
                rawPhoto.gameObject.SetActive(true);
            }, false);
        }
        else {
            userName.text = "GUEST";
        } 
        // Toggles are seeded last. Setting isOn can raise the toggle's onValueChanged; if the
        // handlers below are bound to it, they write the same value back to Settings.
        toggleAllowFriend.isOn = Settings.IsAllowFriendRequest;
        toggleNotification.isOn = Settings.notification;
        toggleContentMgr.isOn = Settings.IsContentManagement;
    }
    
    /// <summary>
    /// Facebook logout, the IsFacebookUser reset, LastLogin and the user ID are all written before
    /// the login scene load starts, so those values are already stored when it begins.
    /// </summary>
    public void OnClickSignOut() {
        if (CaltadorLobbySound.Instance != null) {
            CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
        }
        
        if(Settings.IsFacebookUser.Equals(1)) {
            FBMananger.Instance.LogOut();
            Settings.IsFacebookUser = 0;
        }

        Settings.LastLogin = 0;

        User.Instance.userID.Value = "0";
        Caltador.Scene.Scene.Load(Constants.SCENE_LOGIN);
        
        Close ();
    }
    
    public void OnClickConnectFB() {
        if (CaltadorLobbySound.Instance != null) {
            CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
        }
        
        // Closes first, then queues FBConnectPopup through SequenceOpenCachedPopup and initialises
        // it as INGAME.
        Close();
        PopupManager.Instance.SequenceOpenCachedPopup<FBConnectPopup> (DEF.CACHED_FB_CONNECT_POPUP_ID, delegate (FBConnectPopup x) {
            x.Init(PausePopupType.INGAME);
        }, null);
    }
    
    public void OnClickClose() {
        if (CaltadorLobbySound.Instance != null) {
            CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
        }
        Close();
    }
    
    /// <summary>
    /// Each toggle handler copies the toggle state straight into Settings, without any further
    /// check.
    /// </summary>
    public void OnValueChangeAllowFriend(Toggle toggle) {
        Settings.IsAllowFriendRequest = toggle.isOn;
    }
    
    public void OnValueChangeNotification(Toggle toggle) {
        Settings.notification = toggle.isOn;
    }
    public void OnValueChangeContentManage(Toggle toggle) {
        Settings.IsContentManagement = toggle.isOn;
    }
    /// <summary>
    /// Matches a download by comparing its id with the current Facebook picture URL, so results for
    /// any other image are ignored. Only a successful, non-null texture replaces the placeholder.
    /// </summary>
    void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
        if (User.Instance.fbUser.Value.pic_url.Equals(id)) {
            if (success && texture != null) {
                this.rawPhoto.texture = texture;
                imgDefaultPhoto.gameObject.SetActive(false);
                rawPhoto.gameObject.SetActive(true);
            }
        }
    }
}}

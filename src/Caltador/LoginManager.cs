/*
 * Runs the login sequence, as a guest keyed by the device identifier or through Facebook, and
 * reports each stage with a progress value to one caller-supplied callback. Both paths meet in
 * RequestCommonLogin, which stores the session data on the User singleton and sends the server
 * request. LoginHandler checks the reply, stores the user id and the lobby popup list, and then
 * reports COMPLETE. Every stage passes through DispatchProgress, which turns the state into a 0..1
 * value and remembers it, so later stages are measured against the one before.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Caltador.Model;
using Caltador.Net;
using Caltador.Platform;

namespace Caltador
{
	public class LoginManager : Singleton<LoginManager>
	{
		private Action<LoginInfo> m_OnProgressCallback;
		private float m_ProgressStep = 0;
		private float m_CurrentProgressValue = 0;
		private LoginState m_Currentstate;
		private bool m_IsGuest;

		private LoginManager()
		{
			// The step is one over the number of LoginState names less two. With five names it is
			// 1/3, so three distinct steps carry progress from 0 to 1.
			int length = System.Enum.GetNames(typeof(LoginState)).Length;
			m_ProgressStep = 1f / (length - 2);
		}

		public void LogIn(bool isGuest = true, Action<LoginInfo> onProgressCallback = null)
        {
			// A later call replaces this callback, so only the most recent caller hears about
			// progress.
			m_OnProgressCallback = onProgressCallback;

			// Reporting NONE here sets progress back to 0 before a new attempt.
			DispatchProgress(LoginState.NONE);

            m_IsGuest = isGuest;

            if (isGuest)
            {
                RequestCommonLogin(null, Settings.deviceUniqueIdentifier);
            }
            else
            {
                FBLogin();
            }
        }

		private void InitStubHandler(CFHTTPResponse resp)
		{
            // Gives the same guest or Facebook branch as LogIn, using the m_IsGuest value that
            // LogIn last stored.
            if (!resp.isSuccess)
            {
                DispatchProgress(LoginState.FAILED);
                return;
            }

            if (m_IsGuest)
            {
                RequestCommonLogin(null, Settings.deviceUniqueIdentifier);
            }
            else
            {
                FBLogin();
            }
        }

		private void LoginComplte()
		{
			DispatchProgress(LoginState.COMPLETE);
		}

        public void LogOut()
        {
            // A guest session does nothing here, because only a Facebook login is ended and sent
            // back to the login scene.
            if (FBMananger.Instance.IsLoggedIn)
            {
                FBMananger.Instance.LogOut();
                Scene.Scene.Load(Constants.SCENE_LOGIN);
            }
        }

        private void FBLogin()
        {
            if (FBMananger.Instance.IsLoggedIn)
            {
                // If a Facebook session already exists, the login dialog is skipped. The empty
                // user id does no harm because the handler takes the uid from GetMe.
                FbLoginHandler(true, string.Empty);
            }
            else
            {
                FBMananger.Instance.LogIn(FbLoginHandler);
            }
        }

        protected void FbLoginHandler(bool success, string userId)
        {
            if (success)
            {
                FBMananger.Instance.GetMe(fbuser =>
                {
                    if (fbuser == null)
                    {
                        DispatchProgress(LoginState.FAILED);
                        return;
                    }

                    FBMananger.Instance.GetAppFriends(appFriends =>
                    {
                        // The server request starts before the friend list is stored, so
                        // LoginHandler may run before fbAppFriends is updated.
                        RequestCommonLogin(fbuser, fbuser.uid);

                        // A null friend result leaves the earlier list in place.
                        if (appFriends != null)
                        {
                            Singleton<User>.Instance.fbAppFriends.Clear();
                            Singleton<User>.Instance.fbAppFriends = appFriends;
                        }
                    });
                });
            }
            else
            {
                DispatchProgress(LoginState.FAILED);
            }
        }

        private void RequestCommonLogin(FBUser fbUser, string sessID)
        {
            // A null fbUser is what marks a guest login. The caller passes the device identifier
            // as sessID for a guest and the Facebook uid otherwise.
            bool guest = (fbUser == null);

            DispatchProgress(LoginState.LOGIN);
            // For a guest this sets fbUser to null, which clears any Facebook user left from
            // before.
            Singleton<User>.Instance.fbUser.Value = fbUser;
            Singleton<User>.Instance.sessID.Value = sessID;

            if (guest)
            {
                CFHTTPManager.Instance.Send(CFHTTPManagerExtensions.MakeLogin(CFHTTPManager.Instance), LoginHandler);
            }
            else
            {
                CFHTTPManager.Instance.Send(CFHTTPManagerExtensions.MakeFBLogin(CFHTTPManager.Instance, fbUser), LoginHandler);
            }
        }

		private void LoginHandler(CFHTTPResponse resp)
		{
			if (!resp.isSuccess) {
				DispatchProgress(LoginState.FAILED);
				return;
			}

			JsonData json = resp.json;

			// A missing "state" reads as empty, which is not "ok", so the login fails.
			string state = JsonWrapper.GetString(json, "state", string.Empty);

			bool isSuccess = string.Equals(state, "ok");

			if (!isSuccess) {
				DispatchProgress(LoginState.FAILED);
				return;
			}

			// A missing "userid" is stored as an empty string, and the login still counts as a
			// success.
			Singleton<User>.Instance.userID.Value = JsonWrapper.GetString(json, "userid", string.Empty);

            Settings.UserID = Singleton<User>.Instance.userID.Value;

			// The popups are parsed before COMPLETE is sent, so the callback finds them already on
			// User.
			ParseLobbyPopupInfo(json);
			LoginComplte();
		}

		private LoginInfo MakeProgressInfo(LoginState state)
		{
			// NONE and FAILED reset progress to 0 and COMPLETE sets it to 1. Any other state adds
			// one step, but only when it differs from the previous state. With a step of 1/3, NONE
			// gives 0 and LOGIN then gives 1/3. A second LOGIN stays at 1/3.
			if (state == LoginState.NONE || state == LoginState.FAILED)
			{
				m_CurrentProgressValue = 0;
			} else if (state == LoginState.COMPLETE) {
				m_CurrentProgressValue = 1;
			} else {
				if (state != m_Currentstate) {
					m_CurrentProgressValue = Mathf.Clamp (m_CurrentProgressValue + m_ProgressStep, 0, 1);
				}
			}

			return new LoginInfo () {
				state = state,
				progress = m_CurrentProgressValue,
			};
		}

		private void DispatchProgress(LoginState state)
		{
			LoginInfo info = MakeProgressInfo (state);

			// The state is stored only after MakeProgressInfo has compared against it. Storing it
			// first would make every state look repeated, and progress would never rise.
			m_Currentstate = state;

			if (m_OnProgressCallback != null) {
				m_OnProgressCallback.Invoke (info);
			}	
		}

		private void ParseLobbyPopupInfo(JsonData json)
		{
			JsonData popupInfo = json.GetArray("popups");

            // With no "popups" array, the list already on User is kept.
            if (popupInfo != null)
            {
                var popups = new List<LobbyPopupInfo>();

                for (int i = 0; i < popupInfo.Count; i++)
                {
                    var data = new LobbyPopupInfo();

                    data.index = JsonWrapper.GetLong(popupInfo[i], "index", 0);
                    data.type = JsonWrapper.GetInt(popupInfo[i], "type", 0);
                    data.viewOrder = JsonWrapper.GetInt(popupInfo[i], "viewOrder", 0);
                    // The prefix is added even when bgUrl is missing, which leaves the bare
                    // prefix.
                    var bgUrl = string.Format("{0}{1}", Constants.SLOT_INGAME_URL, JsonWrapper.GetString(popupInfo[i], "bgUrl", string.Empty));
                    data.bgURL = bgUrl;
                    data.clickDestType = JsonWrapper.GetInt(popupInfo[i], "clickDestType", 0);
                    data.clickURL = JsonWrapper.GetString(popupInfo[i], "clickUrl", string.Empty);
                    // Only a value of exactly 1 shows the popup. A missing or other value hides
                    // it.
                    data.isShow = JsonWrapper.GetInt(popupInfo[i], "show", 0) == 1 ? true : false;
                    data.aux = JsonWrapper.GetString(popupInfo[i], "aux", string.Empty);
                    data.options = JsonWrapper.GetString(popupInfo[i], "options", string.Empty);
                    data.remark = JsonWrapper.GetString(popupInfo[i], "remarks", string.Empty);
                    data.fromTime = JsonWrapper.GetString(popupInfo[i], "from_time", string.Empty);
                    data.toTime = JsonWrapper.GetString(popupInfo[i], "to_time", string.Empty);

                    popups.Add(data);
                }

                Singleton<User>.Instance.lobbyPopupInfos = popups;
            }
		}
	}
}

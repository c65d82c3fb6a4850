/*
 * Send-gift tab that chooses among panels: guests see guest info, while other users see the
 * Facebook panel. Inside it the friend list shows only when at least one of User.fbAppFriends is
 * giftable; otherwise the empty notice shows. Invite asks the FBMananger singleton to invite
 * friends.
 */
using Caltador.Lobby;
using Caltador.Net;
using Caltador.Platform;
using Caltador.Popup;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class TabSendGift : InboxContent
    {
        [SerializeField]
        GameObject m_GuestInfo = null;
        [SerializeField]
        GameObject m_FbUserInfo = null;
        [SerializeField]
        GameObject m_EmptyInfo = null;
        [SerializeField]
        GameObject m_FbFriendList = null;

        public override void Init(int dataCount = 0)
        {
            // The base always receives 0; dataCount is ignored because visibility here depends on
            // the friend list.
            base.Init(0);

            UpdateData();
        }

        protected override void UpdateData()
        {
            if (Guest)
            {
                m_GuestInfo.SetActive(true);
                m_FbUserInfo.SetActive(false);
            }
            else
            {
                m_GuestInfo.SetActive(false);
                m_FbUserInfo.SetActive(true);

                // No friends at all shows the empty notice.
                if (Singleton<User>.Instance.fbAppFriends.Count == 0)
                {
                    ShowFbFriendList(false);
                }
                else
                {
                    // Friends are counted only by the giftable flag; a single giftable friend is
                    // enough to show the list.
                    int giftableCount = 0;
                    List<FBAppFriend> friends = Singleton<User>.Instance.fbAppFriends;
                    for (int i = 0; i < friends.Count; i++)
                    {
                        if (friends[i].giftable)
                        {
                            giftableCount += 1;
                        }
                    }

                    if (giftableCount > 0)
                    {
                        ShowFbFriendList(true);
                    }
                    else
                    {
                        ShowFbFriendList(false);
                    }
                }
            }
        }

        private void ShowFbFriendList(bool show)
        {
            m_FbFriendList.SetActive(show);
            m_EmptyInfo.SetActive(!show);
        }

        public void OnClickInvite()
        {
            Singleton<FBMananger>.Instance.InviteFriends();
        }

        public void OnClickConnectFB()
        {
        }
    }
}

/*
 * Lists the user's friends from User.fbAppFriends and sends them gifts. Selection lives in each
 * FBAppFriend's selected flag, set per cell or for all at once. A send posts friend ids (one, or
 * several comma-joined) through CFHTTPManager; on reply the loading popup is closed and the ids
 * under "send_gift.send_fb_ids" are removed from tableData before the table redraws. Request and
 * parse failures open a notice popup.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using Caltador.UI;
using Caltador.Net;
using Caltador.Platform;
using Caltador.Popup;
using Caltador.Lobby;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System;

namespace Caltador.Lobby
{
    public class SendGiftTableViewController : TableViewController<FBAppFriend>
    {
        protected override void Start()
        {
            base.Start();

            LoadData();
        }

        private void LoadData()
        {
            tableData = Singleton<User>.Instance.fbAppFriends;

            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            // Every row has the same fixed height of 92.
            return 92f;
        }

        public void OnPressCell(SendGiftTableViewCell cell)
        {
            try {
            } catch (Exception) {
            }

        }

        public void OnSelectValueChanged(SendGiftTableViewCell cell)
        {
            try
            {
                // DataIndex indexes tableData; an out-of-range index or null reference is
                // swallowed.
                tableData[cell.DataIndex].selected = cell.ToggleSelect.isOn;
            }
            catch (Exception) {
            }
        }

        public void OnSelectAllValueChanged(bool selected)
        {
            try {
                for (int i=0; i< tableData.Count; i++)
                {
                    tableData[i].selected = selected;
                }
                // Redrawing lets visible toggles follow the new selection.
                UpdateContents();
            } 
            catch (Exception)
            {
            }           
        }

        public void OnSendGift(SendGiftTableViewCell cell)
        {
            if ((CaltadorLobbySound.Instance != null))
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
                // A single friend is sent by id with an empty game-friend string.
                RequestSendGift(tableData[cell.DataIndex].id, string.Empty);
            }
            catch (Exception)
            {
                OnErrorPopup();
            }
        }

        public void OnSendGiftSelected()
        {
            if ((CaltadorLobbySound.Instance != null))
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
                List<string> fbFriends = new List<string>();
                for (int i = 0; i < tableData.Count; i++)
                {
                    FBAppFriend friend = tableData[i];
                    if (friend.selected)
                    {
                        fbFriends.Add(friend.id);
                    }
                }
                // With nothing selected no request is made.
                if (fbFriends.Count > 0)
                {
                    string sendIds = MakeFriendsString(fbFriends);
                    RequestSendGift(sendIds, string.Empty);
                }
            }
            catch(Exception)
            {
                OnErrorPopup();
            }
        }
        
        public void RequestSendGift(string fbFriends, string gameFriends)
        {
            // The request names the "send_gift" call, which is also the key ParseSendGift reads
            // from the reply.
            var connection = CFHTTPManager.Instance.Send(CFHTTPManagerExtensions.MakeSendGiftApi(CFHTTPManager.Instance, new List<string> {"send_gift"}, fbFriends, gameFriends), (resp) => {
                // The loading popup is closed first, whatever the outcome.
                PopupManager.Instance.Close(PopupManager.Instance.GetPopup(DEF.CACHED_NETWORK_LOADING_POPUP_ID));

                if (resp.isSuccess == false || resp.json == null)
                {
                    OnFailed();
                }
                else
                {
                    ParseSendGift(resp.json);
                }
            });
        }

        private void ParseSendGift(JsonData data)
        {
            List<ulong> giftRemainTimes = new List<ulong>();
            try
            {
                // json parsing
                JsonData sendGift = data["send_gift"];
                string sendSuccessIds = JsonWrapper.GetString(sendGift, "send_fb_ids", string.Empty);
                // For example "11,22" gives ["11","22"]. An empty reply string gives one empty
                // entry, which matches a friend only if that friend's id is empty.
                List<string> results = new List<string>(sendSuccessIds.Split(','));
                RemoveGiftedFriend(results);
            }
            catch (Exception)
            {
                OnErrorPopup();
            }
        }

        private void RemoveGiftedFriend(List<string> friends)
        {

            // Walking backwards keeps RemoveAt from shifting rows not yet checked; break stops
            // after the first match for a row.
            for (int i = tableData.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < friends.Count; j++)
                {
                    if (tableData[i].id.Equals(friends[j]))
                    {
                        tableData.RemoveAt(i);
                        break;
                    }
                }
            }

            UpdateContents();
        }

        private string MakeFriendsString(List<string> friends)
        {
            StringBuilder sb = new StringBuilder();
            for(int i=0; i<friends.Count; i++)
            {
                sb.Append(friends[i]);
                sb.Append(",");
            }
            // For ["a","b"] the builder holds "a,b," and TrimEnd gives "a,b"; an empty list gives
            // "".
            string result = sb.ToString().TrimEnd(',');
            return result;
        }

        private System.Collections.IEnumerator LateClosePopup()
        {
            // Waits three seconds, then closes the cached loading popup.
            yield return new WaitForSeconds(3.0f);

            PopupManager.Instance.Close(PopupManager.Instance.GetPopup(DEF.CACHED_NETWORK_LOADING_POPUP_ID));
        }

        private void OnFailed()
        {
            // A failed or empty response shows the CONNECTION notice; OnErrorPopup below shows the
            // COMMON notice for parse and request exceptions.
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.CONNECTION, delegate (MsgCloseType closeType)
            {
            }), null);
        }

        private void OnErrorPopup()
        {
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.COMMON, delegate (MsgCloseType closeType)
            {
            }), null);
        }        
    }
}

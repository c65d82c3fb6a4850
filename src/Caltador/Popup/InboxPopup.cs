using System;
using System.Collections.Generic;
using JALNEDOR.Popup;
using Caltador.Lobby;
using Caltador.Net;
using LitJson;
using UnityEngine;

namespace Caltador.Popup
{
    /// <summary>
    /// The inbox tab shows received gifts and messages, the send-gift tab the friends to send to.
    /// </summary>
    public enum InboxType
    {
        INBOX,
        SENDGIFT,
    }

    /// <summary>
    /// Inbox and send-gift popup; the close callback runs after every close.
    /// </summary>
    public class InboxPopup : PausePopup
    {
        [SerializeField] private GameObject m_goInbox;
        [SerializeField] private GameObject m_goSendGift;

        private Action m_onCloseCallback;

        public void Init(InboxType inboxType, PausePopupType pauseType, Action onCloseCallback)
        {
            base.Init(pauseType);

            // One tab is shown at a time, the one the caller asked for.
            m_goInbox.SetActive(inboxType == InboxType.INBOX);
            m_goSendGift.SetActive(inboxType == InboxType.SENDGIFT);
            m_onCloseCallback = onCloseCallback;

            if (inboxType == InboxType.INBOX)
            {
                RequestInboxList();
            }
            else
            {
                m_goSendGift.GetComponent<TabSendGift>().Init();
            }
        }

        /// <summary>
        /// Loads the inbox (user_inbox, kind "query") into its table. A failed answer shows a
        /// connection notice: OK asks again, a close closes the inbox.
        /// </summary>
        private void RequestInboxList()
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeInBoxListApi(new List<string> { "user_inbox" }, "query", 0, 0), (resp) =>
            {
                if (!resp.isSuccess || resp.json == null || !resp.json.ContainsKey("user_inbox"))
                {
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.CONNECTION, (closeType) =>
                    {
                        if (closeType == MsgCloseType.OK)
                        {
                            RequestInboxList();
                        }
                        else
                        {
                            Close();
                        }
                    }));
                    return;
                }

                JsonData list = resp.json["user_inbox"]["inbox_list"];
                List<InBoxInfo> infos = new List<InBoxInfo>();
                for (int i = 0; i < list.Count; i++)
                {
                    InBoxInfo info = new InBoxInfo();
                    info.inboxId = JsonWrapper.GetULong(list[i], "inboxid");
                    info.category = ConvertCategory(JsonWrapper.GetString(list[i], "cat"));
                    info.subCategory = ConvertSubCategory(JsonWrapper.GetString(list[i], "sub"));
                    info.name = JsonWrapper.GetString(list[i], "name");
                    info.senderId = JsonWrapper.GetULong(list[i], "sender_id");
                    info.pay = JsonWrapper.GetLong(list[i], "pay");
                    info.due = JsonWrapper.GetString(list[i], "due");
                    info.photoUrl = JsonWrapper.GetString(list[i], "photo_url", string.Empty);
                    info.content = JsonWrapper.GetString(list[i], "content");
                    info.remain = JsonWrapper.GetLong(list[i], "remain");
                    info.resendFlag = JsonWrapper.GetInt(list[i], "resend");
                    infos.Add(info);
                }

                m_goInbox.GetComponent<TabInbox>().Init(infos.Count);
                m_goInbox.GetComponentInChildren<InBoxTableViewController>(true).LoadData(infos);
            });
        }

        public void OnClickClose()
        {
            Close();
        }

        public override void Close()
        {
            base.Close();

            if (m_onCloseCallback != null)
            {
                m_onCloseCallback();
            }
        }

        /// <summary>
        /// The server's "cat" value, by name or number; an unknown one gives the first category.
        /// </summary>
        public static InBoxCategory ConvertCategory(string category)
        {
            InBoxCategory result;
            Enum.TryParse(category, true, out result);
            return result;
        }

        /// <summary>
        /// The server's "sub" value, by name or number; an unknown one gives the first subcategory.
        /// </summary>
        public static InBoxSubCategory ConvertSubCategory(string subCategory)
        {
            InBoxSubCategory result;
            Enum.TryParse(subCategory, true, out result);
            return result;
        }
    }
}

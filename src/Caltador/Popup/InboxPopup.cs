using System;
using Caltador.Lobby;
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

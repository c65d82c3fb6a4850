/*
 * Inbox tab that shows either an empty-state object or the message list, chosen from the count
 * passed to Init.
 */
using Caltador.Net;
using Caltador.Platform;
using Caltador.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class TabInbox : InboxContent
    {
        [SerializeField]
        GameObject m_EmptyInfo = null;
        [SerializeField]
        GameObject m_InboxList = null;

        int m_dataount = 0;

        public override void Init(int dataCount = 0)
        {
            base.Init(dataCount);

            m_dataount = dataCount;

            UpdateData();
        }

        protected override void UpdateData()
        {
            // Only a count of exactly zero shows the empty state; any other value, negative
            // included, shows the list.
            if (m_dataount == 0)
            {
                ShowDataPage(false);
            }
            else
            {
                ShowDataPage(true);
            }
        }

        private void ShowDataPage(bool bShow)
        {
            m_EmptyInfo.SetActive(!bShow);

            m_InboxList.SetActive(bShow);
        }
    }
}

/*
 * Shows the daily quest list as a table view with fixed 92-unit rows. LoadData replaces the table
 * data and refreshes it, and Start finds the DailyQuestPopup among the parents.
 */
using System.Collections.Generic;
using Caltador.Model;
using Caltador.Net;
using Caltador.Popup;
using Caltador.UI;
using UnityEngine;
using UnityEngine.UI;


namespace Caltador.Lobby
{
    public class QuestTableViewController : TableViewController<QuestItemInfo>
    {
        int m_CurrentRetryCnt;

        DailyQuestPopup m_questPopup;

        protected override void Start()
        {
            base.Start();
            m_questPopup = GetComponentInParent<DailyQuestPopup>();
        }

        public void LoadData(List<QuestItemInfo> questInfo)
        {
            tableData = questInfo;
            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 92;
        }
    }
}

/*
 * Renders one daily quest row. A completed quest shows the complete mark and its maximum as the
 * current count. Otherwise the row shows the current count and a progress bar that animates from
 * empty. The title, description, total and reward are set in every case.
 */
using DG.Tweening;
using Caltador.Model;
using Caltador.UI;
using Caltador.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class QuestTableViewCell : TableViewCell<QuestItemInfo>
    {
        [SerializeField] GameObject m_groupProgress;
        [SerializeField] Image m_imgProgress;
        [SerializeField] GameObject m_imgComplete;
        
        [SerializeField] Text m_txtCurCount;
        [SerializeField] Text m_txtTotalCount;

        [SerializeField] Text m_txtTitle;
        [SerializeField] Text m_txtDescription;
        [SerializeField] Text m_txtPayCoin;

        public override void UpdateContent(QuestItemInfo questData)
        {
            base.UpdateContent(questData);
            
            // The same completion rule as QuestButtonView: either the completed flag or a count at
            // or above the maximum.
            if (questData.completed || questData.curCount >= questData.maxCount)
            {
                m_groupProgress.gameObject.SetActive(false);
                m_imgComplete.SetActive(true);
                m_txtCurCount.text = Utils.GetShortenNumber(questData.maxCount, true);
            }
            else
            {
                m_groupProgress.gameObject.SetActive(true);
                m_imgProgress.fillAmount = 0;
                // The fill restarts at 0 on each update, so 3 of 10 animates to 0.3 over 0.5 s;
                // SetUpdate(true) uses unscaled time, so the tween still runs when timeScale is 0.
                m_imgProgress.DOFillAmount(questData.curCount / (float)questData.maxCount, 0.5f).SetUpdate(true);
                m_imgComplete.SetActive(false);
                m_txtCurCount.text = Utils.GetShortenNumber(questData.curCount, true);
            }

            m_txtTotalCount.text = Utils.GetShortenNumber(questData.maxCount, true);
            
            m_txtTitle.text = questData.title;
            m_txtDescription.text = questData.description;
            m_txtPayCoin.text = questData.payCoin.ToString("#,#0");
        }
    }
}

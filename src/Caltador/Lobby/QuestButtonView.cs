/*
 * Switches a quest button between a progress counter and a completed panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class QuestButtonView : MonoBehaviour
    {
        [SerializeField] GameObject m_statePanel;
        [SerializeField] Text m_txtCurCount;
        [SerializeField] Text m_txtMaxCount;
        [SerializeField] GameObject m_completePanel;

        public void SetText(int curCount, int maxCount, bool isCompleted)
        {
            // The quest counts as complete when flagged or when the count reaches the maximum,
            // such as 5 of 5 or 6 of 5; the counter texts are then left unchanged.
            if (curCount >= maxCount || isCompleted)
            {
                m_statePanel.SetActive(false);
                m_completePanel.SetActive(true);
            }
            else
            {
                m_txtCurCount.text = curCount.ToString();
                m_txtMaxCount.text = maxCount.ToString();
                m_statePanel.SetActive(true);
                m_completePanel.SetActive(false);
            }
        }
    }
}

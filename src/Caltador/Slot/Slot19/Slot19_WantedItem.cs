using System;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot19
{
    /// <summary>
    /// One wanted poster of the free-spin gauge: poster m_Index holds symbols 4 * m_Index + 1 to
    /// 4 * m_Index + 4 of the running total, and calls back once when it becomes full.
    /// </summary>
    public class Slot19_WantedItem : MonoBehaviour
    {
        private const int FULL_COUNT = 4;

        [SerializeField] private int m_Index;
        [SerializeField] private GameObject m_Progress;
        [SerializeField] private GameObject m_Char;
        [SerializeField] private GameObject m_GoldBadge;
        [SerializeField] private Image m_FillImage;

        public int curCount { get; private set; }
        public bool isFull { get { return curCount >= FULL_COUNT; } }

        public void SetActiveProgress(bool active)
        {
            m_Progress.SetActive(active);
        }

        public void SetActiveChar(bool active)
        {
            m_Char.SetActive(active);
        }

        public void SetActiveGoldBadge(bool active)
        {
            m_GoldBadge.SetActive(active);
        }

        public void Fill(int totalFillCount, Action onFull)
        {
            if (isFull)
                return;

            curCount = Mathf.Clamp(totalFillCount - m_Index * FULL_COUNT, 0, FULL_COUNT);
            m_FillImage.fillAmount = (float)curCount / FULL_COUNT;

            if (isFull && onFull != null)
                onFull();
        }

        /// <summary>
        /// Empties the poster; only the first one shows its character and the gold badge.
        /// </summary>
        public void Release()
        {
            curCount = 0;
            m_FillImage.fillAmount = 0f;
            SetActiveChar(m_Index == 0);
            SetActiveGoldBadge(m_Index == 0);
        }
    }
}

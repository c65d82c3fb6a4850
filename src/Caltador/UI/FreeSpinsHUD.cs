/*
 * Shows the free-spin counter in a panel that slides in and out. The text takes one of three
 * forms: "current / total", a bare remaining count, or a count-up driven by a coroutine.
 * OnInitSlotUI creates the StringBuilder used by the first form and hides the panel, so counts
 * should be set only after initialization.
 */
using UnityEngine;
using System.Text;
using JALNEDOR;
using DG.Tweening;
using UnityEngine.UI;

namespace Caltador.UI
{
    public class FreeSpinsHUD : SlotUiBehaviour
    {
        [SerializeField] GameObject m_Content;
        [SerializeField] Text m_FreeSpinsText;

        StringBuilder m_SB;
        int m_CurrentCount, m_RemainCount, m_TotalCount;

        protected override void OnInitSlotUI(SlotUI slotUI)
        {
            base.OnInitSlotUI(slotUI);
            m_SB = new StringBuilder();
            SetActive(false);
        }

        public void SetActive(bool value)
        {
            m_Content.SetActive(value);
        }

        /// <summary>
        /// Starts a 0.5 s vertical slide to y 170 to show or to y -170 to hide. When showing, the
        /// panel is activated at once so the slide can be seen. When hiding, it waits 1 s so the
        /// slide has ended before the panel is deactivated.
        /// </summary>
        public System.Collections.IEnumerator setHUDActive(bool value)
        {
            if (value)
            {
                m_Content.transform.DOLocalMoveY(170f, 0.5f);
            }
            else
            {
                m_Content.transform.DOLocalMoveY(-170f, 0.5f);
                yield return new WaitForSeconds(1f);
            }
            m_Content.SetActive(value);
            yield return null;
        }

        public void SetCount(int cnt, int totalCnt)
        {
            m_CurrentCount = cnt;
            m_TotalCount = totalCnt;
            // Clears the reused builder; for example, SetCount(3, 10) shows "3 / 10".
            m_SB.Length = 0;
            m_SB.Append(m_CurrentCount.ToString());
            m_SB.Append(" / ");
            m_SB.Append(m_TotalCount.ToString());
            m_FreeSpinsText.text = m_SB.ToString();
        }

        public void SetCount(int remainCnt)
        {
            m_RemainCount = remainCnt;
            m_FreeSpinsText.text = remainCnt.ToString();
        }

        public void AddFreeSpinCount(int current, int total)
        {
            // A current of 0 counts up from 1 to total. Otherwise total minus current is shown as
            // the remaining count; for example, current 4 with total 10 shows 6.
            if(current == 0)
            {
                StartCoroutine(SetFreeSpinCount(current, total));
            }
            else
            {
                SetCount(total - current);
            }
        }

        public System.Collections.IEnumerator SetFreeSpinCount(int current, int total)
        {
            while (current < total)
            {
                current++;
                m_FreeSpinsText.text = current.ToString();
                // Each step waits 0.5/total s, so the whole count takes about half a second; for
                // example, total 10 waits 0.05 s per step.
                yield return new WaitForSeconds(0.5f/total);
            }
        }

        public int GetRemainCount()
        {
            // Holds the value last passed to the one-argument SetCount; the counting coroutine
            // does not change it.
            return m_RemainCount;
        }
    }
}

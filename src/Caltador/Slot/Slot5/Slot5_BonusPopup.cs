using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot5
{
    /// <summary>
    /// Summary of the wheels bonus: how many wheels turned and the sum of their multipliers; it
    /// closes by itself.
    /// </summary>
    public class Slot5_BonusPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField] private Text m_txtBonusCount;
        [SerializeField] private Text m_txtSum;
        [SerializeField] private float m_AutoCloseDelay = 2.5f;

        public void Init(int bonusCnt, int sum)
        {
            base.Init();
            m_txtBonusCount.text = bonusCnt.ToString();
            m_txtSum.text = sum.ToString("#,##0");
            StopAllCoroutines();
            StartCoroutine(AutoClose());
        }

        private IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(m_AutoCloseDelay);
            Close();
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using Caltador.Lobby;
using Caltador.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    /// <summary>
    /// The class card of the class-up popup: fills the old class's gauge from the points before the
    /// purchase, then shows the new class with its points. Runs on unscaled time inside the pause
    /// popup.
    /// </summary>
    public class MembershipClassUpItem : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private Text m_txtClass;
        [SerializeField] private Text m_txtPoint;
        [SerializeField] private Image m_imgGauge;
        [SerializeField] private GameObject m_goBonusCoin;
        [SerializeField] private GameObject m_goCardFX;

        private ResponseBuyProduct m_resBuyProduct;
        private List<MembershipItemInfo> m_classInfos;

        public void HideUI()
        {
            m_canvasGroup.alpha = 0f;
            m_goBonusCoin.SetActive(false);
            m_goCardFX.SetActive(false);
        }

        /// <summary>
        /// Shows the class before the purchase with its gauge at the old points.
        /// </summary>
        public void Init(ResponseBuyProduct resBuyProduct, List<MembershipItemInfo> classInfos, MembershipMyInfo myInfo)
        {
            m_resBuyProduct = resBuyProduct;
            m_classInfos = classInfos;
            var old = resBuyProduct.membershipInfo;
            ShowClass(old.oldMembershipGrade, old.oldCurPoint, old.oldMembershipStartPoint, old.oldMaxPoint);
        }

        public void FadeIn()
        {
            m_canvasGroup.DOFade(1f, 0.5f).SetUpdate(true);
        }

        public void FadeOut()
        {
            m_canvasGroup.DOFade(0f, 0.5f).SetUpdate(true);
        }

        /// <summary>
        /// The old gauge runs full, then the new class shows and its gauge runs to the new points.
        /// </summary>
        public IEnumerator MembershipGaugeCoroutine()
        {
            yield return m_imgGauge.DOFillAmount(1f, 0.5f).SetUpdate(true).WaitForCompletion();
            ShowClass(m_resBuyProduct.membershipGrade, m_resBuyProduct.membershipStartPoint,
                m_resBuyProduct.membershipStartPoint, m_resBuyProduct.membershipMaxPoint);
            yield return m_imgGauge.DOFillAmount(Fill(m_resBuyProduct.membershipPoint, m_resBuyProduct.membershipStartPoint,
                m_resBuyProduct.membershipMaxPoint), 0.5f).SetUpdate(true).WaitForCompletion();
            m_txtPoint.text = m_resBuyProduct.membershipPoint.ToString("#,#0");
        }

        public void OpenBonusCoin()
        {
            m_goBonusCoin.SetActive(true);
        }

        public void ActiveCardFX()
        {
            m_goCardFX.SetActive(true);
        }

        private void ShowClass(int grade, int point, int startPoint, int maxPoint)
        {
            var info = m_classInfos == null ? null : m_classInfos.Find(x => x.id == grade);
            m_txtClass.text = info != null ? info.title.ToUpper() : string.Empty;
            m_txtPoint.text = point.ToString("#,#0");
            m_imgGauge.fillAmount = Fill(point, startPoint, maxPoint);
        }

        private static float Fill(int point, int startPoint, int maxPoint)
        {
            return maxPoint > startPoint ? Mathf.Clamp01((float)(point - startPoint) / (maxPoint - startPoint)) : 1f;
        }
    }
}

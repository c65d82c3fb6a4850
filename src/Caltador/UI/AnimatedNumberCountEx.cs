using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    /// <summary>
    /// A number in its text with thousands separators that counts up on unscaled time, so it runs
    /// inside a pause popup too.
    /// </summary>
    public class AnimatedNumberCountEx : MonoBehaviour
    {
        public Text text;
        public float duration = 1f;

        private long m_number;
        private Tween m_tween;

        public void SetNumber(long number, bool animate)
        {
            if (m_tween != null)
            {
                m_tween.Kill();
                m_tween = null;
            }

            if (!animate || duration <= 0)
            {
                Show(number);
                return;
            }
            m_tween = DOTween.To(() => m_number, Show, number, duration).SetUpdate(true);
        }

        private void Show(long number)
        {
            m_number = number;
            text.text = number.ToString("#,#0");
        }
    }
}

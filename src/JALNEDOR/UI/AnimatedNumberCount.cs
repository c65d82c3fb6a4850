using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALNEDOR.UI
{
    /// <summary>
    /// Shows a number in its text with thousands separators; SetNumber with animate counts from the shown number to the
    /// new one over duration seconds.
    /// </summary>
    public class AnimatedNumberCount : MonoBehaviour
    {
        public Text text;
        public float duration = 1f;

        private long m_number;
        private Tween m_tween;

        public void SetNumber(long number, bool animate = true)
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
            m_tween = DOTween.To(() => m_number, Show, number, duration);
        }

        private void Show(long number)
        {
            m_number = number;
            text.text = Format(number);
        }

        protected virtual string Format(long number)
        {
            return number.ToString("#,#0");
        }
    }
}

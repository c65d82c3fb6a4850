using DG.Tweening;
using UnityEngine;

namespace Caltador.Popup
{
    /// <summary>
    /// Pages of a pay table side by side in grid, with a copy of the last page before the first
    /// and of the first after the last, so paging wraps around: on reaching a copy the grid jumps
    /// to the page it copies.
    /// </summary>
    public class PayTableScrollViewController : MonoBehaviour
    {
        public RectTransform grid;
        [SerializeField] private float m_PageWidth = 1280f;
        [SerializeField] private float m_Duration = 0.3f;

        private int m_Page = 1;
        private Tween m_Tween;

        public bool isAnimating { get; private set; }

        /// <summary>
        /// Shows the first page.
        /// </summary>
        public void Refresh()
        {
            if (m_Tween != null)
            {
                m_Tween.Kill();
            }
            isAnimating = false;
            SetPage(1);
        }

        public void Move(int dir)
        {
            isAnimating = true;
            m_Page += dir;
            m_Tween = DOTween.To(() => grid.anchoredPosition.x, x => grid.anchoredPosition = new Vector2(x, grid.anchoredPosition.y),
                -m_Page * m_PageWidth, m_Duration).OnComplete(() =>
            {
                int pageCount = grid.childCount - 2;
                if (m_Page < 1)
                {
                    SetPage(pageCount);
                }
                else if (m_Page > pageCount)
                {
                    SetPage(1);
                }
                isAnimating = false;
            });
        }

        private void SetPage(int page)
        {
            m_Page = page;
            grid.anchoredPosition = new Vector2(-page * m_PageWidth, grid.anchoredPosition.y);
        }
    }
}

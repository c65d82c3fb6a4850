using DG.Tweening;

namespace Caltador.Slot.Slot4
{
    /// <summary>
    /// Free-spin counter of the machine: the body slides between its hidden and shown heights.
    /// </summary>
    public class Slot4_FreeSpinLCD : FreeSpinLCD
    {
        public override void Show(bool bShow, bool bAnim = false)
        {
            IsShow = bShow;
            m_GoBody.SetActive(true);
            m_GoBody.transform.DOLocalMoveY(bShow ? m_PosShow : m_PosHide, bAnim ? 0.5f : 0f)
                .OnComplete(() => m_GoBody.SetActive(IsShow));
        }
    }
}

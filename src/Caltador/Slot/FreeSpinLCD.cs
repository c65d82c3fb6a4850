using JALNEDOR.UI;
using UnityEngine;

namespace Caltador.Slot
{
    /// <summary>
    /// Free-spin counter of a slot: a body shown during free spins and the count in it. bop is the
    /// count now shown.
    /// </summary>
    public class FreeSpinLCD : MonoBehaviour
    {
        [SerializeField] protected GameObject m_GoBody;
        [SerializeField] protected AnimatedNumberCount m_TxtFreeSpinCount;
        /// <summary>Heights of the body when shown and when hidden, for sliding subclasses.</summary>
        [SerializeField] protected float m_PosShow;
        [SerializeField] protected float m_PosHide;

        protected int bop;

        public bool IsShow { get; protected set; }

        public virtual void Init()
        {
            m_GoBody.SetActive(false);
            ResetValues();
        }

        public virtual void Show(bool bShow, bool bAnim = false)
        {
            IsShow = bShow;
            m_GoBody.SetActive(bShow);
        }

        public virtual void SetFreeSpinCount(int freeCount, bool bAnim = false)
        {
            bop = freeCount;
            m_TxtFreeSpinCount.SetNumber(freeCount, bAnim);
        }

        protected virtual void ResetValues()
        {
            SetFreeSpinCount(0);
        }
    }
}

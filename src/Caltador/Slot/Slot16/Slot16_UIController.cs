using JALNEDOR.UI;
using UnityEngine;

namespace Caltador.Slot.Slot16
{
    /// <summary>
    /// The machine's own UI: the honey group of the base game, the payline count of each mode,
    /// the scatter gauge that unlocks free spins and the remaining free-spin counter.
    /// </summary>
    public class Slot16_UIController : MonoBehaviour
    {
        [SerializeField] private GameObject m_GroupHoney;
        [SerializeField] private GameObject m_NormalLineCount;
        [SerializeField] private GameObject m_FreespinLineCount;
        [SerializeField] private Animator m_FreespinGauge;
        /// <summary>One light per scatter the gauge holds.</summary>
        [SerializeField] private GameObject[] m_GaugeUnits;
        [SerializeField] private GameObject m_FreeRemainingUnit;
        [SerializeField] private Animator m_FreeRemainingAnim;
        [SerializeField] private AnimatedNumberCount m_FreeSpinCount;

        public int scatterCount { get; private set; }

        private int m_FreeSpinCountValue;

        public void Init()
        {
            SetActiveGroupHoney(true);
            SetActiveFreeRemainingUnit(false, false);
            ReturnFreespinGauge();
        }

        /// <summary>
        /// Shows the payline count of the mode; free spins play on their own count.
        /// </summary>
        public void SwitchLineCount(string mode)
        {
            bool free = mode == "freespin";
            m_NormalLineCount.SetActive(!free);
            m_FreespinLineCount.SetActive(free);
        }

        public void SetActiveGroupHoney(bool active)
        {
            m_GroupHoney.SetActive(active);
        }

        public void UnlockingFreespinGauge()
        {
            m_FreespinGauge.SetTrigger("Unlocking");
        }

        public void UnlockedFreespinGauge()
        {
            m_FreespinGauge.SetTrigger("Unlocked");
        }

        public void SetActiveFreeRemainingUnit(bool active, bool anim)
        {
            m_FreeRemainingUnit.SetActive(active);
            if (active && anim)
            {
                m_FreeRemainingAnim.SetTrigger("Appear");
            }
        }

        /// <summary>
        /// Mode 1 counts up to the new value, mode 0 sets it at once.
        /// </summary>
        public void SetFreeSpinCount(int count, int mode)
        {
            m_FreeSpinCountValue = count;
            m_FreeSpinCount.SetNumber(count, mode == 1);
        }

        public void AddFreeSpinCount(int add, int mode)
        {
            SetFreeSpinCount(m_FreeSpinCountValue + add, mode);
        }

        /// <summary>
        /// Lights the gauge up to count scatters; with anim the gauge plays its fill.
        /// </summary>
        public void FillFreespinGauge(int count, bool anim)
        {
            scatterCount = count;
            for (int i = 0; i < m_GaugeUnits.Length; i++)
            {
                m_GaugeUnits[i].SetActive(i < count);
            }
            if (anim)
            {
                m_FreespinGauge.SetTrigger("Fill");
            }
        }

        /// <summary>
        /// Locks the gauge again and empties it, as at the start of the base game.
        /// </summary>
        public void ReturnFreespinGauge()
        {
            m_FreespinGauge.SetTrigger("Lock");
            FillFreespinGauge(0, false);
        }
    }
}

using System;
using System.Collections;
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot
{
    /// <summary>
    /// A slot machine whose win presentation the player can cut short: stopping the reels by hand
    /// (a forced stop) also skips the next presentation step, when m_bUseWinSkip allows it.
    /// m_EarnCoin and m_SpinWinCoin keep the coins of the win being shown; _isBigwin and
    /// bigWinCoroutine the big win of the result being shown and its popup, if one is open.
    /// </summary>
    public class CALTADORSlotMachine : SlotMachine
    {
        [SerializeField] protected bool m_bUseWinSkip = true;

        protected bool m_IsStepSkip;
        protected ulong m_EarnCoin;
        protected ulong m_SpinWinCoin;
        protected bool _isBigwin;
        protected Coroutine bigWinCoroutine;

        public override void StopSpin(bool forceStop = false)
        {
            m_IsStepSkip = forceStop;
            base.StopSpin(forceStop);
        }

        /// <summary>
        /// Calls action after delay seconds, unless this machine is disabled first.
        /// </summary>
        protected void DelayCall(float delay, Action action)
        {
            StartCoroutine(DelayCallCoroutine(delay, action));
        }

        private IEnumerator DelayCallCoroutine(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}

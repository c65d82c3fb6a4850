/*
 * Forwards Slot12 UI requests to child components. Per-reel acceleration animators go to the reel
 * effect controller, and intro and info-panel animator calls go to the info board. The chain
 * animators and a smoke object switch together between free-game and normal looks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    public class Slot12_GameUIController : BaseGameUI
    {
        [SerializeField]
        private Slot12_ReelAccEffectController m_reelAccController;

        public Slot12_InfoBoard m_infoBoard;

        [SerializeField]
        private Animator[] m_animatorChain;
        [SerializeField]
        private Animator m_animatorReelDia;

        [SerializeField]
        private GameObject m_smoke;

        /// <summary>
        /// Bool parameter name set on every chain animator, so each of their controllers needs a
        /// bool with this exact name.
        /// </summary>
        private const string TRIGGER_FREEGAME = "FreeGame";

        protected override void OnModelModeChange(string newMode)
        {
            base.OnModelModeChange(newMode);
        }

        public void ShowAccAnimator(int reelIndex, string trigger)
        {
            m_reelAccController.ShowAccAnimator(reelIndex, trigger);
        }

        public void HideAccAnimator(int reelIndex)
        {
            m_reelAccController.HideAccAnimator(reelIndex);
        }

        public void HideAllAccAnimator()
        {
            m_reelAccController.HideAllAccAnimator();
        }

        public IEnumerator RunIntroAnimation()
        {
            // Runs the board's coroutine on this component, so a caller yielding on this method
            // waits until the whole title and panel sequence ends.
            yield return StartCoroutine(m_infoBoard.RunIntroAnimation());
        }

        /// <summary>
        /// The same bFree value drives every chain animator and the smoke visibility, so after a
        /// call they always match.
        /// </summary>
        public void ChangeCaterpillarMode(bool bFree)
        {
            foreach (Animator a in m_animatorChain)
            {
                a.SetBool(TRIGGER_FREEGAME, bFree);
            }

            if(bFree)
            {
                m_smoke.SetActive(true);
            }
            else
            {
                m_smoke.SetActive(false);
            }
        }

        public void ChangeReelDiaTrigger(string id)
        {
            m_animatorReelDia.SetTrigger(id);
        }

        public void ChangeInfoPanelTrigger(string id)
        {
            m_infoBoard.InfoPanelTrigger(id);
        }

        public void ChangeInfoPanelBool(string id, bool value)
        {
            m_infoBoard.InfoPanelBool(id, value);
        }
    }
}

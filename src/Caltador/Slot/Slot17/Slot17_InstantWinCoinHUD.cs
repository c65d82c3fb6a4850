/*
 * Positions and fades an instant-win coin label and a shadow copy of it, choosing a free-spin or
 * normal position from the parent slot's model. Showing kills any running hide, snaps the label
 * into place at full opacity with the shadow at 0.4, and counts both texts up to the amount.
 * Hiding floats the label up by a set distance while both texts fade over twice the move time, and
 * the numbers are cleared only when the move completes. The first hide after Awake skips the
 * animation and clears at once.
 */
using DG.Tweening;
using UnityEngine;
using JALNEDOR.UI;

namespace Caltador.Slot.Slot17
{
    public class Slot17_InstantWinCoinHUD : InstantWinCoinHUD
    {
        private Slot17 m_SlotMachine;
        [SerializeField] private AnimatedNumberCount m_InstantWinCoinsTextShadow;

        [Space]
        [SerializeField] private Vector3 m_NormalPos;
        [SerializeField] private Vector3 m_FreespinPos;
        [SerializeField] private AnimationCurve m_MoveAnimCurve;
        [SerializeField] private float m_MoveDuration = 0.5f;
        [SerializeField] private float m_MoveDistance = 250f;
        private Vector3 targetPos;
        private bool m_IsFirstStart;
        private Tweener m_HideTween;

        void Awake()
        {
            // Awake must run before ShowInstantWinCoins, which reads the model through this
            // reference.
            m_SlotMachine = GetComponentInParent<Slot17>();
            m_IsFirstStart = true;
        }

        public override void ShowInstantWinCoins(ulong coins)
        {
            // Stops a running hide (move and both fades) so neither its completion nor its fade-out
            // clears the coins being shown now.
            m_HideTween.Kill();
            m_InstantWinCoinsText.text.DOKill();
            m_InstantWinCoinsTextShadow.text.DOKill();
            // The free-spin position is used only while free spins run and the start flag is
            // cleared. The spin that begins free spins still uses the normal position.
            if (m_SlotMachine.model.isFreeSpin.Value && !m_SlotMachine.model.isFreeSpinStart.Value)
                targetPos = m_FreespinPos;
            else
                targetPos = m_NormalPos;

            transform.localPosition = targetPos;

            // Zero-duration fades set the alpha at once, undoing a partial fade left by an earlier
            // hide.
            m_InstantWinCoinsText.text.DOFade(1, 0);
            m_InstantWinCoinsTextShadow.text.DOFade(0.4f, 0);
            base.ShowInstantWinCoins(coins);

            m_InstantWinCoinsTextShadow.gameObject.SetActive(true);
            m_InstantWinCoinsTextShadow.SetNumber((long)coins, true);
        }



        public override void HideInstantWinCoinsText()
        {
            // The first hide after Awake clears both labels without moving or fading them.
            if (m_IsFirstStart)
            {
                m_IsFirstStart = false;
                base.HideInstantWinCoinsText();
                m_InstantWinCoinsTextShadow.SetNumber(0, false);
                m_InstantWinCoinsTextShadow.gameObject.SetActive(false);
                return;
            }

            // The move starts from targetPos, the position the last show used. With the defaults
            // the label rises 250 units over 0.5 seconds while the fades run for 1 second, so the
            // numbers are cleared while the texts are still partly visible.
            m_HideTween = gameObject.transform.DOLocalMoveY(targetPos.y + m_MoveDistance, m_MoveDuration)
                                    .SetEase(m_MoveAnimCurve)
                                    .OnStart(() =>
                                    {
                                        m_InstantWinCoinsText.text.DOFade(0, m_MoveDuration * 2);
                                        m_InstantWinCoinsTextShadow.text.DOFade(0, m_MoveDuration * 2);
                                    })
                                    .OnComplete(() =>
                                    {
                                        base.HideInstantWinCoinsText();
                                        m_InstantWinCoinsTextShadow.SetNumber(0, false);
                                        m_InstantWinCoinsTextShadow.gameObject.SetActive(false);
                                    });

        }
    }
}

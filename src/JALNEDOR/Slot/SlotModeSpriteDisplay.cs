/*
 * Toggles SpriteRenderers by mode and fades between them with DOTween. An unknown mode changes
 * nothing. Otherwise every entry's running tween is completed first. The renderer that matches is
 * then activated and faded in, unless it is already current. Active renderers that do not match
 * are faded out and deactivated when the fade finishes. The first renderer ever shown appears
 * without a fade.
 */
using DG.Tweening;
using UnityEngine;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Mode에 따라 지정된 Sprite를 On/Off하는 클래스.
    /// </summary>
    public class SlotModeSpriteDisplay : BaseSlotModeDisplay
    {
        /// <summary>Mode에 따라 지정된 GameObject를 On/Off된 정보들.</summary>
        [SerializeField] private SlotModeSpriteInfo[] m_InfoList;
        /// <summary>
        /// Renderer shown last, so a repeated mode does not fade the same sprite in again.
        /// </summary>
        private SpriteRenderer m_CurrentSprite;

        public float duration = 0.2f;

        /// <summary>
        /// Stays true until the first renderer is shown, so the first shown renderer appears at its
        /// own color without a fade.
        /// </summary>
        private bool m_FirstStart = true;

        protected override void UpdateMode(string mode)
        {
            base.UpdateMode(mode);

            // mode 문자열이 m_InfoList에 없는 경우에는 스킵한다.
            var invalid = true;
            for (var i = 0; i < m_InfoList.Length; i++)
            {
                if (string.Equals(m_InfoList[i].mode, m_CurrentMode))
                {
                    invalid = false;
                    break;
                }
            }

            if (invalid)
            {
                return;
            }

            // 순회를 돌며 현재 Mode인 값만 활성화.
            for (var i = 0; i < m_InfoList.Length; i++)
            {
                var info = m_InfoList[i];
                // Completing the tween runs any pending fade-out callback, which deactivates that
                // object. Because this happens before the matched renderer is activated below, the
                // callback cannot hide the sprite that is about to be shown.
                info.spriteRenderer.DOKill(true);

                if (string.Equals(info.mode, m_CurrentMode))
                {
                    if (info.spriteRenderer == m_CurrentSprite)
                    {
                        continue;
                    }

                    m_CurrentSprite = info.spriteRenderer;
                    // Activation comes before the fade, so a sprite hidden by an earlier fade-out
                    // shows again.
                    info.spriteRenderer.gameObject.SetActive(true);

                    if (m_FirstStart)
                    {
                        m_FirstStart = false;
                    }
                    else
                    {
                        // The whole color is reset to white with alpha 0 before fading in, so any
                        // tint on the sprite is replaced.
                        info.spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
                        info.spriteRenderer.DOFade(1f, duration);
                    }
                }
                else
                {
                    // Only visible renderers fade out; inactive ones stay as they are.
                    if (info.spriteRenderer.gameObject.activeInHierarchy)
                    {
                        // info is declared inside the loop, so each callback deactivates its own
                        // renderer.
                        info.spriteRenderer.DOFade(0f, duration)
                            .OnComplete(() => { info.spriteRenderer.gameObject.SetActive(false); });
                    }
                }
            }
        }

        /// <summary>Mode 별 Sprite On/Off 정보.</summary>
        [System.Serializable]
        public class SlotModeSpriteInfo
        {
            /// <summary>Mode 문자열.</summary>
            public string mode;

            /// <summary>On/Off할 Sprite.</summary>
            public SpriteRenderer spriteRenderer;
        }
    }
}

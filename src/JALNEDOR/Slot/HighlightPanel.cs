/*
 * Shows and hides a sprite highlight with DOTween fades of length duration. Awake disables the
 * renderer and zeroes its alpha, so the first Show fades in from fully transparent.
 */
using DG.Tweening;
using UnityEngine;

namespace JALNEDOR.Slot
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class HighlightPanel : MonoBehaviour, IHighlightPanel
    {
        private SpriteRenderer m_sprite;
        public Color color = new Color(1f, 1f, 1f, 0.5f);
        public float duration = 0.15f;

        private void Awake()
        {
            m_sprite = GetComponent<SpriteRenderer>();
            m_sprite.enabled = false;

            m_sprite.color = new Color(color.r, color.g, color.b, 0f);
        }

        public void Show()
        {
            Hide();

            // The Hide call above starts a fade-out, and this DOKill ends it at once, so only the
            // fade-in toward color continues.
            m_sprite.DOKill();
            m_sprite.enabled = true;
            m_sprite.DOColor(color, duration).SetEase(Ease.Linear);
        }

        public void Hide()
        {
            m_sprite.DOKill();
            // Hide fades alpha to 0 but leaves the renderer enabled.
            m_sprite.DOFade(0f, duration).SetEase(Ease.Linear);
        }
    }
}

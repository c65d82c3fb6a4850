using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    /// <summary>
    /// Dim overlay behind a slide-out menu; a click on it (its Button) is handled by the menu.
    /// Shown and hidden with an optional fade.
    /// </summary>
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(CanvasGroup))]
    public class BlackPanel : MonoBehaviour
    {
        [SerializeField]
        float m_FadeDuration = 0.3f;

        public void ShowBgPanel(bool anim)
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.DOKill();
            gameObject.SetActive(true);
            if (anim)
            {
                canvasGroup.alpha = 0f;
                canvasGroup.DOFade(1f, m_FadeDuration);
            }
            else
            {
                canvasGroup.alpha = 1f;
            }
        }

        public void HideBgPanel(bool anim)
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.DOKill();
            if (anim && gameObject.activeInHierarchy)
            {
                canvasGroup.DOFade(0f, m_FadeDuration).OnComplete(() => gameObject.SetActive(false));
            }
            else
            {
                canvasGroup.alpha = 0f;
                gameObject.SetActive(false);
            }
        }
    }
}

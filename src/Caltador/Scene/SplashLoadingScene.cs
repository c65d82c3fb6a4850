/*
 * Splash scene. On entry it fades the logo in over 2 seconds, holds it for m_splashDuration, fades
 * it out over 1 second, waits 1 more second and loads the login scene. Each step is started by the
 * previous step's completion, so with the defaults login loads about 6 seconds after entry.
 */
using DG.Tweening;
using Caltador.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Scene
{
    public class SplashLoadingScene : Scene
    {
        [SerializeField]
        private Image m_logo;
        public float m_splashDuration = 2.0f;

        protected override void OnEnterScene()
        {
            m_logo.DOFade(1, 2.0f).OnComplete(() =>
            {
                StartCoroutine(LogoFadeOut());
            });
        }

        private IEnumerator LogoFadeOut()
        {
            yield return new WaitForSeconds(m_splashDuration);
            m_logo.DOFade(0, 1.0f).OnComplete(() =>
            {
                StartCoroutine(LateLogin());
            });
        }

        private IEnumerator LateLogin()
        {
            yield return new WaitForSeconds(1.0f);
            Load(Constants.SCENE_LOGIN);
        }
    }
}

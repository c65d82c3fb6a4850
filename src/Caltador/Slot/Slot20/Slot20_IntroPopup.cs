/*
 * Plays a timed intro animation, then closes the popup and runs an optional callback. Init resets
 * the base popup, stores the callback and starts the coroutine, which calls Close after about
 * three seconds.
 */
using System;
using System.Collections;
using JALNEDOR.Popup;
using UnityEngine;

namespace Caltador.Slot.Slot20
{
    public class Slot20_IntroPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        private Animator      m_Anim;
        private Action        m_OnCloseCallback = null;

        void Awake()
        {
            m_Anim.gameObject.SetActive(false);
        }

        public void Init(Action onCloseCallback = null)
        {
            base.Init();
            m_OnCloseCallback = onCloseCallback;
            StartCoroutine(IntroAnimation());
        }

        private IEnumerator IntroAnimation()
        {
            m_Anim.gameObject.SetActive(true);
            // The animation plays for two seconds, then the End trigger gets one second for its
            // exit before Close runs.
            yield return new WaitForSeconds(2f);
            m_Anim.SetTrigger("End");
            yield return new WaitForSeconds(1f);
            Close();
        }

        public override void Close()
        {
			m_Anim.gameObject.SetActive(false);
			base.Close();
            // The callback runs after the base close, so the caller sees the popup already closed.
            if(m_OnCloseCallback != null)
                m_OnCloseCallback();
        }
    }
}

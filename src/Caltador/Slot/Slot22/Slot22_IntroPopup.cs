/*
 * Plays the slot's intro animation as a popup. Init starts it; after 2 s the "End" trigger fires,
 * and 0.5 s later the popup closes itself.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot22
{
    public class Slot22_IntroPopup : JALNEDOR.Popup.Popup
    {
        private const string POPUP_END = "End";

        [SerializeField]
        private Animator m_Anim;

        private System.Action   m_OnCloseCallback;

        private void Awake()
        {
            m_Anim.gameObject.SetActive(false);
        }
        public void Init( System.Action onCloseCallback = null)
        {
            base.Init();

            m_OnCloseCallback = onCloseCallback;

            StartCoroutine(IntroAnimation());
        }

        private IEnumerator IntroAnimation()
        {
            
            m_Anim.gameObject.SetActive(true);

            yield return new WaitForSeconds(2f);

            m_Anim.SetTrigger(POPUP_END);
            yield return new WaitForSeconds(0.5f);
            Close();
        }

        /// <summary>
        /// Hides the animation, closes through the base, then runs the callback given to Init, if
        /// there is one.
        /// </summary>
        public override void Close()
        {
            m_Anim.gameObject.SetActive(false);
            base.Close();
            if(m_OnCloseCallback != null)
            {
                m_OnCloseCallback();
            }
        }
    }
}

using System;
using System.Collections;
using UnityEngine;

namespace Caltador.Slot.Slot15
{
    /// <summary>
    /// Plays the machine's intro when the slot is entered, closes itself after the intro time and
    /// then runs the callback.
    /// </summary>
    public class Slot15_IntroPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField] private Animator m_Anim;
        [SerializeField] private float m_IntroTime = 3f;

        private Action m_OnCloseCallback;

        public void Init(Action onCloseCallback)
        {
            base.Init();
            m_OnCloseCallback = onCloseCallback;
            StartCoroutine(IntroAnimation());
        }

        private IEnumerator IntroAnimation()
        {
            m_Anim.SetTrigger("Start");
            yield return new WaitForSeconds(m_IntroTime);
            Close();
        }

        public override void Close()
        {
            base.Close();
            if (m_OnCloseCallback != null)
            {
                Action callback = m_OnCloseCallback;
                m_OnCloseCallback = null;
                callback();
            }
        }
    }
}

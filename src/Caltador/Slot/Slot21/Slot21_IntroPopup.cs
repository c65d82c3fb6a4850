/*
 * Plays a title Spine animation once, closes itself after four seconds, and calls the optional
 * callback after the base Close.
 */
using System;
using JALNEDOR.Popup;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot21
{
    public class Slot21_IntroPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        private SkeletonAnimation m_Anim;

        /// <summary>
        /// Stored by Init and invoked from Close, so it fires on the timed close and on any direct
        /// Close call.
        /// </summary>
        private Action m_OnCloseCallback;

        void Awake()
        {
            // Hidden until Init so nothing shows before the animation starts.
            m_Anim.gameObject.SetActive(false);
        }

        public void Init(Action onCloseCallback = null)
        {
            base.Init();
            m_OnCloseCallback = onCloseCallback;
            StartCoroutine(IntroAnimation());
        }

        IEnumerator IntroAnimation()
        {
            m_Anim.gameObject.SetActive(true);
            m_Anim.Initialize(false);
            m_Anim.state.SetAnimation(0, "Title", false);
            yield return new WaitForSeconds(4f);
            Close();
        }

        public override void Close()
        {
            m_Anim.gameObject.SetActive(false);
            base.Close();
            if (m_OnCloseCallback != null)
                m_OnCloseCallback();
        }
    }
}

/*
 * Closes the popup by itself after the delay given to Init and tells an optional callback whether
 * the timer (AUTO) or an earlier Close (MANUAL) ended it. Close hands the popup to the manager,
 * runs the callback, then stops the timer and any skip coroutine. Update sends Space presses to
 * two hooks that subclasses can override.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JALNEDOR.Popup
{
    public class AutoClosePopup : Popup
    {
        public enum CloseType
        {
            AUTO,
            MANUAL
        }

        protected Action<CloseType> m_OnCloseCallback;
        protected CloseType m_CloseType;
        protected float m_AutoCloseDelay;
        protected bool m_EnableSpaceKey;
        protected Coroutine m_SkipCloseCoroutine;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // The null check starts the skip coroutine only while the field holds none, so
                // repeated presses do not stack copies.
                if(m_SkipCloseCoroutine == null)
                {
                    m_SkipCloseCoroutine = StartCoroutine(OnSkipCloseCoroutine());
                }

                if (m_EnableSpaceKey)
                {
                    
                    onSpaceInput();
                   
                }  
            }
        }

        public virtual void onSpaceInput()
        {

        }


        protected virtual IEnumerator OnSkipCloseCoroutine()
        {
            yield return null;
        }
        

        public virtual void Init(float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            Init();
            m_EnableSpaceKey = false;
            m_OnCloseCallback = onCloseCallback;
            m_AutoCloseDelay = autoCloseDelay;
            StartCoroutine("AutoCloseCoroutine");
        }

        IEnumerator AutoCloseCoroutine()
        {
            // Any Close that runs before the delay ends reports MANUAL, and only the timer path
            // sets AUTO just before closing.
            m_CloseType = CloseType.MANUAL;
            yield return new WaitForSeconds(m_AutoCloseDelay);
            m_CloseType = CloseType.AUTO;
            Close();
        }

        public override void Close()
        {
            base.Close();

            if (m_OnCloseCallback != null)
                m_OnCloseCallback(m_CloseType);

            // Stopping by name matches the timer that Init started by name, so a manual Close
            // cancels the pending auto close.
            StopCoroutine("AutoCloseCoroutine");

            if (m_SkipCloseCoroutine != null)
                StopCoroutine(m_SkipCloseCoroutine);
        }
    }
}

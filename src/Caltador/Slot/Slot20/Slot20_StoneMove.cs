/*
 * Keeps the attached Animator's Vertical and Horizontal parameters changing at random while the
 * object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot20
{
    public class Slot20_StoneMove : MonoBehaviour
    {

        private Animator        m_Animator;
        void Awake()
        {
            m_Animator = GetComponent<Animator>();
        }

        void OnEnable()
        {
            // The loop starts on each enable and stops on disable, so it never runs on an inactive
            // object.
            StartCoroutine(AnimValueCoroutine());
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator AnimValueCoroutine()
        {
            while(true)
            {
                // Random.Range with int bounds excludes the upper one, so each value is 0, 1 or 2,
                // changed every two seconds.
                m_Animator.SetInteger("Vertical", Random.Range(0, 3));
                m_Animator.SetInteger("Horizontal", Random.Range(0, 3));
                yield return new WaitForSeconds(2f);
            }
        }
    }
}

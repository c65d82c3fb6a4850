/*
 * Drives a Spine character on a UI canvas through a jump-in, a jump-out and a looping random idle,
 * and can slide it sideways. Each Play method stops running coroutines first, so starting any new
 * state ends the idle loop.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot22
{
    public class Slot22_Mouse : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic m_skel;

        /// <summary>
        /// The skeleton starts transparent, so the jumpout animation that PlayDisable queues here
        /// is not visible; only PlayEnable sets an opaque white color.
        /// </summary>
        private void Awake()
        {
            m_skel.gameObject.SetActive(false);
            m_skel.color = Color.clear;
            PlayDisable();
        }

        public void PlayIdle()
        {
            StopAllCoroutines();
            m_skel.gameObject.SetActive(true);
            StartCoroutine(IdleCoroutine());
        }

        private IEnumerator IdleCoroutine()
        {
            var animDelay = 0f;

            while (true)
            {
                // Range(0, 10) on ints excludes 10, so the draw is 0 to 9: idle four times in ten,
                // idle2 five times in ten, idle3 once in ten.
                var rnd = Random.Range(0, 10);

                switch (rnd)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        m_skel.AnimationState.SetAnimation(0, "idle", false);
                        animDelay = 2.4f;
                        break;                  
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        m_skel.AnimationState.SetAnimation(0, "idle2", false);
                        animDelay = 2f;
                        break;    
                    case 9:
                        m_skel.AnimationState.SetAnimation(0, "idle3", false);
                        animDelay = 2f;
                        break;                    
                }

                // The wait per clip is fixed here, so if a clip's length in the skeleton data
                // changes, this value must change too or the next SetAnimation cuts the clip off
                // or leaves a gap.
                yield return new WaitForSeconds(animDelay);
            }
        }

        public void PlayEnable()
        {
            StopAllCoroutines();
            m_skel.color = Color.white;
            m_skel.gameObject.SetActive(true);
            m_skel.AnimationState.SetAnimation(0, "jumpup", false);
        }

        public void PlayDisable()
        {
            StopAllCoroutines();
            m_skel.gameObject.SetActive(true);
            m_skel.AnimationState.SetAnimation(0, "jumpout", false);
        }

        public void Move(bool isFreespin)
        {
            // Slides the skeleton to local x 50 during free spins and back to 0 otherwise, over
            // half a second.
            m_skel.transform.DOLocalMoveX(isFreespin ? 50 : 0, 0.5f);
        }
    }
}

/*
 * Controls one minigame box, made of an Animator and a Spine graphic. While the box is enabled,
 * the Animator's Vertical and Horizontal integers are re-randomized to 0 or 1 every three seconds,
 * and the caller sets the graphic's skin, animation, colour and visibility. Validate must run
 * before use, because it fills the fields that every other member reads.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot15
{
    public class Slot15_Box : MonoBehaviour
    {
        private Button m_Button;
        private Animator m_Animator;
        private SkeletonGraphic m_Skel;

        public void Validate()
        {
            m_Button = GetComponentInChildren<Button>();
            m_Animator = GetComponent<Animator>();
            m_Skel = GetComponentInChildren<SkeletonGraphic>();
        }
        public Button Button { get { return m_Button; } }
        /// <summary>
        /// Reset to false on enable and on disable, and set to true only by SetActiveReward.
        /// </summary>
        public bool IsOn { get; private set; }

        private void OnEnable()
        {
            IsOn = false;
            StartCoroutine(AnimValueCoroutine());
        }

        private void OnDisable()
        {
            IsOn = false;
            StopAllCoroutines();
            // Stopping all coroutines ends the animator loop, and the button goes back to local
            // position zero for the next time the box is shown.
            m_Button.gameObject.transform.localPosition = Vector3.zero;
        }

        private IEnumerator AnimValueCoroutine()
        {
            while (true)
            {
                m_Animator.SetInteger("Vertical", Random.Range(0, 2));
                m_Animator.SetInteger("Horizontal", Random.Range(0, 2));
                yield return new WaitForSeconds(3.0f);
            }
        }

        /// <summary>
        /// Returns the box to the default skin and idle pose and removes the tint applied by
        /// SetGrayColor.
        /// </summary>
        public void SetBody()
        {
            m_Skel.initialSkinName = "default";
            m_Skel.Initialize(true);
            m_Skel.AnimationState.SetAnimation(0, "1_Idle", false);
            m_Skel.color = Color.white;
        }

        /// <summary>
        /// With fade, showing sets alpha to zero and fades to one over a second, activating the
        /// graphic as the fade starts, while hiding fades out and deactivates the graphic on
        /// completion. Without fade, alpha is restored to one only when showing.
        /// </summary>
        public void SetActiveBody(bool isOn, bool fade = false)
        {
            if (fade)
            {
                if (isOn)
                {
                    m_Skel.DOFade(0f, 0f);
                    m_Skel.DOFade(1f, 1f).OnStart(() => m_Skel.gameObject.SetActive(isOn));
                }
                else
                {
                    m_Skel.DOFade(1f, 0f);
                    m_Skel.DOFade(0f, 1f).OnComplete(()=> m_Skel.gameObject.SetActive(isOn));
                }
            }
            else
            {
                if (isOn)
                {
                    m_Skel.DOFade(1f, 0f);
                }
                m_Skel.gameObject.SetActive(isOn);
            }
        }

        /// <summary>
        /// Swaps the skin but keeps the current colour, so a gray tint stays.
        /// </summary>
        public void SetReward(string skinName)
        {
            m_Skel.initialSkinName = skinName;
            m_Skel.Initialize(true);
            m_Skel.AnimationState.SetAnimation(0, "1_Idle", false);
        }

        public void SetActiveReward()
        {
            IsOn = true;
            m_Skel.AnimationState.SetAnimation(0, "3_Select", false);
        }

        public void SetGrayColor()
        {
            m_Skel.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
        }
    }
}

/*
 * Shows the free-spin counter bar. Init hides it. Show either places it at its shown height and in
 * front with a sound, or hides it and resets the base values. SetFreeSpinCount writes the count at
 * once or counts toward it one step at a time.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Sound;

namespace Caltador.Slot.Slot22
{
    public class Slot22_FreeSpinLCD : FreeSpinLCD
    {
        [Separator("Slot22_FreeSpinLCD")]
        [SerializeField]
        private Text                m_FreeCountText;

        public SFXAudioClipInfo     freeCountBarSFX;
        public SFXAudioClipInfo     freeCountSFX;

        public override void Init()
        {
            base.Init();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Showing snaps the bar to m_PosShow with a zero-duration tween and draws it above its
        /// siblings. Hiding only deactivates it and calls ResetValues.
        /// </summary>
        public override void Show( bool bShow, bool bAnim = false)
        {
            IsShow = bShow;
            var targetPosY = bShow ? m_PosShow : m_PosHide;

            if (bShow == true)
            {
                gameObject.transform.DOLocalMoveY(targetPosY, 0f);
                gameObject.SetActive(true);
                gameObject.transform.SetAsLastSibling();

                var soundManager = GameObjectSingleton<SoundManager>.Instance;
                soundManager.PlayFX( freeCountBarSFX.id, freeCountBarSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            }
            else
            {
                    gameObject.SetActive(false);
                    ResetValues();
            }
            
        }

        /// <summary>
        /// Without bAnim, bop and the text jump straight to freeCount.
        /// </summary>
        public override void SetFreeSpinCount(int freeCount, bool bAnim = false)
        {
            if (bAnim)
            {
                StartCoroutine(FreeCountCoroutine(freeCount));
            }
            else
            {
                bop = freeCount;
                m_FreeCountText.text = bop.ToString();
            }
        }

        /// <summary>
        /// Steps bop by one toward freeCount; each step is a 0.1 s text tween plus the count sound.
        /// For example, bop 7 to 10 takes three steps (about 0.3 s), and 10 down to 8 takes two. No
        /// handle is kept, so a second call runs alongside the first.
        /// </summary>
        private IEnumerator FreeCountCoroutine(int freeCount)
        {
            int rnd = 0;

            int addValue = freeCount - bop;
            int addCount = Mathf.Abs(addValue);
            while(rnd < addCount)
            {
                if(addValue < 0)
                {
                    bop--;
                }
                else
                {
                    bop++;
                }
                var tweenText = m_FreeCountText.DOText(bop == 10 ? ":" : bop.ToString(), 0.1f);
                var soundManager = GameObjectSingleton<SoundManager>.Instance;
                soundManager.PlayFX( freeCountSFX.id, freeCountSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                yield return tweenText.WaitForCompletion();
                rnd++;
            }
        }
    }
}

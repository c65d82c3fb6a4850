/*
 * Plays the info board intro and relays animator commands to it. Start hides the title (scaled to
 * zero and inactive) and the panel, and makes the background transparent. RunIntroAnimation then
 * reverses this in a timed sequence: the title pops in with a sound, shrinks away after one
 * second, and then the panel appears while its background fades in.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    public class Slot12_InfoBoard : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteTitle;
        [SerializeField] private SpriteRenderer spriteInfoBG;

        [SerializeField]
        private GameObject goInfoPanel;

        [SerializeField]
        private Animator m_animatorInfoBoard;

        [SerializeField]
        private Slot12 mSlot;

        public SFXAudioClipInfo introSFX;

        private void Start()
        {
            spriteInfoBG.DOFade(0f, 0f);
            spriteTitle.transform.localScale = Vector3.zero;
            spriteTitle.gameObject.SetActive(false);
            goInfoPanel.SetActive(false);
        }

        public IEnumerator RunIntroAnimation()
        {
            // On pads the title stays inactive, but its tweens still run and the sequence keeps
            // the same 1.5 second timing.
            if (!mSlot.isPad)
            {
                spriteTitle.gameObject.SetActive(true);
            }
            goInfoPanel.SetActive(false);

            spriteTitle.DOFade(1f, 1f);
            spriteTitle.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
            SoundManager.Instance.PlayFX(introSFX.id, introSFX.audioClip, 1);
            yield return new WaitForSeconds(1f);

            spriteTitle.DOFade(0f, 0.5f);
            spriteTitle.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack);
            yield return new WaitForSeconds(.5f);

            goInfoPanel.SetActive(true);
            spriteInfoBG.DOFade(1f, .5f);
        }

        public void InfoPanelTrigger(string id)
        {
            m_animatorInfoBoard.SetTrigger(id);
        }

        public void InfoPanelBool(string id, bool value)
        {
            m_animatorInfoBoard.SetBool(id, value);
            // Whenever "Spinning" is set, true or false, a board still in the layer-0 "TitleCong"
            // state also gets the "Start" trigger.
            if(id.Equals("Spinning"))
            {
                if(m_animatorInfoBoard.GetCurrentAnimatorStateInfo(0).IsName("TitleCong"))
                {
                    m_animatorInfoBoard.SetTrigger("Start");
                }
            }
        }
    }
}

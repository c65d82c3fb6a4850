/*
 * Shows and hides a free-spin counter panel by moving it between two Y positions and playing a
 * Spine intro or outro clip. Show(true) moves the panel into view, plays the start clip and a bar
 * sound, then reveals the count text 0.75 seconds later through Invoke. Show(false) resets values,
 * plays the end clip, hides the text at once and moves the panel away after 1.5 seconds. Animated
 * count updates also play a short run of tick sounds.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Caltador.Slot.Slot17
{
    public class Slot17_FreeSpinLCD : FreeSpinLCD
    {
        [Separator("Slot17_FreeSpinLCD")]
        public JALNEDOR.SFXAudioClipInfo freeCountSFX;
        public JALNEDOR.SFXAudioClipInfo freeCountBarSFX;
        [SerializeField] private SkeletonGraphic m_Skel;
        public override void Init()
        {
            base.Init();
            // Moving the panel to the last sibling draws it over its siblings in the same parent.
            gameObject.transform.SetAsLastSibling();

            if (m_Skel != null)
            {
                // The skeleton is reinitialized and then hidden, so Show can switch it on and set
                // its clip.
                m_Skel.Initialize(true);
                m_Skel.gameObject.SetActive(false);
            }

            m_TxtFreeSpinCount.gameObject.SetActive(false);
        }
        public override void Show(bool bShow, bool bAnim = false)
        {
            IsShow = bShow;
            if (bShow)
            {
                gameObject.transform.localPosition = new Vector3(gameObject.transform.position.x, m_PosShow, gameObject.transform.position.z);
                m_Skel.gameObject.SetActive(true);
                m_Skel.AnimationState.SetAnimation(0, "1_Start", false);

                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(freeCountBarSFX.id, freeCountBarSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                // Invoke finds the method by its string name, so renaming ShowFreeCount or HideLCD
                // stops these delayed calls without a compile error.
                Invoke("ShowFreeCount", 0.75f);
            }
            else
            {
                ResetValues();
                m_Skel.AnimationState.SetAnimation(0, "3_End", false);
                m_TxtFreeSpinCount.gameObject.SetActive(false);
                // The 1.5-second wait lets the end clip play before HideLCD switches off the
                // skeleton and moves the panel to m_PosHide.
                Invoke("HideLCD", 1.5f);
            }
        }
        void ShowFreeCount()
        {
            m_TxtFreeSpinCount.gameObject.SetActive(true);
        }
        void HideLCD()
        {
            m_Skel.gameObject.SetActive(false);
            gameObject.transform.localPosition = new Vector3(gameObject.transform.position.x, m_PosHide, gameObject.transform.position.z);
        }
        public override void SetFreeSpinCount(int freeCount, bool bAnim = false)
        {
            bop = freeCount;
            m_TxtFreeSpinCount.SetNumber(freeCount, bAnim);
            // The tick count is fixed at ten whatever freeCount is. With 0.1-second waits the
            // ticks span about one second.
            if (bAnim) StartCoroutine(SetFreeSpinCountSFX(10));
        }
        public IEnumerator SetFreeSpinCountSFX(int freeCount)
        {
            int rnd = 0;
            while (rnd < freeCount)
            {
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(freeCountSFX.id, freeCountSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                yield return new WaitForSeconds(0.1f);
                rnd++;
            }
            yield return null;
        }
    }
}

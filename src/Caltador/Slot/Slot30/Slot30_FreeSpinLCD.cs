/*
 * A free-spin counter LCD that moves itself under the running game scene's bottom UI and shows or
 * hides its body with no animation. When a count change is animated, it plays one sound per unit
 * of difference from bop, spread over about one second, before handing the count to the base
 * display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.UI;

using UnityEngine.UI;
using Caltador.Scene;
using UnityEngine.Events;

namespace Caltador.Slot.Slot30
{
    public class Slot30_FreeSpinLCD : FreeSpinLCD
    {
        public SFXAudioClipInfo freeCountSFX;

        public override void Init()
        {
            var gameScene = Scene.Scene.runningScene as GameScene;
            gameObject.transform.SetParent(gameScene.slotUI.bottomUI.transform, false);
            // The body is placed using this object's world x and z as local coordinates, with
            // m_PosShow as its height.
            m_GoBody.transform.localPosition = new Vector3(gameObject.transform.position.x, m_PosShow, gameObject.transform.position.z);

            gameObject.transform.SetAsLastSibling();
            m_GoBody.SetActive(false);
            // bop is cleared before the count is set to zero, so the next animated change is
            // measured from zero.
            bop = 0;
            SetFreeSpinCount(0);
        }

        public override void Show(bool bShow, bool bAnim = false)
        {
            IsShow = bShow;
            m_GoBody.SetActive(bShow);
        }

        public override void SetFreeSpinCount(int freeCount, bool bAnim = false)
        {
            if (bAnim)
            {
                // The coroutine starts before the base call, so the difference uses bop as it was
                // before this update. For example, bop 3 and freeCount 8 give 5 sounds, 0.2 s
                // apart.
                StartCoroutine(PlayFreeSpinCountSFX(Mathf.Abs(freeCount - bop)));
            }

            base.SetFreeSpinCount(freeCount, bAnim);
        }

        IEnumerator PlayFreeSpinCountSFX(int addCount)
        {
            // With a difference of zero the interval is infinite, but the loop body never runs, so
            // it is never waited on.
            float sfxPerDuration = 1f / addCount;
            for (int i = 0; i < addCount; i++)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(freeCountSFX.id, freeCountSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
                yield return new WaitForSeconds(sfxPerDuration);
            }
        }
    }
}

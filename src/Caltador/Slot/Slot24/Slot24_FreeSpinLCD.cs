/*
 * A free spin counter that shows or hides its body without animation. When the count is set with
 * animation, it plays one tick sound per spin added or removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot24
{
	public class Slot24_FreeSpinLCD : FreeSpinLCD
	{
		public JALNEDOR.SFXAudioClipInfo freeCountSFX;

		public override void Init()
		{
			m_GoBody.SetActive(false);

			bop = 0;
			SetFreeSpinCount(0, false);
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
				// bop is read before base.SetFreeSpinCount runs. For example, going from 5 to 8
				// plays three ticks a third of a second apart; no change plays none.
				StartCoroutine(PlayFreeSpinCountSFX(Mathf.Abs(freeCount - bop)));
			}

			base.SetFreeSpinCount(freeCount, bAnim);
		}

		IEnumerator PlayFreeSpinCountSFX(int addCount)
		{
			float sfxPerDuration = 1f / addCount;
			for (int i = 0; i < addCount; i++)
			{
				GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(freeCountSFX.id, freeCountSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
				yield return new WaitForSeconds(sfxPerDuration);
			}
		}
	}
}

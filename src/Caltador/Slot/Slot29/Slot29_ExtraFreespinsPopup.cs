/*
 * Shows an auto-closing popup that announces extra free spins. Reset re-initialises the base popup
 * with the delay and callback, plays the one-shot "extra_bonus" Spine animation, stores the count
 * and starts ShowExtraFreespin. That coroutine writes the comma-formatted count into the text and
 * closes the popup about one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using System;
using System.Collections;
using Spine.Unity;
using JALNEDOR;

namespace Caltador.Slot.Slot29{
	public class Slot29_ExtraFreespinsPopup : AutoClosePopup {

		[Header("* Slot29 - Piggy Gold ")]
		[Header("- Spine")]
		public SkeletonGraphic freeSpinIntro_1;
		[Header("- Txt")]
		public Text txtFreeSpin;

		private Slot29 m_slotMachine;
		private int m_freespinCnt;

		public void Init(Slot29 slotMachine, int freespinCnt, float autoCloseDelay, System.Action<CloseType> onCloseCallback = null){
			base.Init(autoCloseDelay, onCloseCallback);
		}

        public void Reset(int freespins,float autoCloseDelay, System.Action<CloseType> onCloseCallback){
			base.Init(autoCloseDelay, onCloseCallback);
            freeSpinIntro_1.gameObject.SetActive(true);
            freeSpinIntro_1.AnimationState.SetAnimation(0, "extra_bonus", false);
            m_freespinCnt = freespins;
            StartCoroutine(ShowExtraFreespin());
        }

        IEnumerator ShowExtraFreespin()
        {
            txtFreeSpin.gameObject.SetActive(true);
            txtFreeSpin.text = StringUtil.ToComma(m_freespinCnt);

            // The count stays on screen for one second, and Close runs one frame after that.
            yield return new WaitForSeconds(1f);

            yield return null;
            Close();
        }

        public override void Close()
        {
			base.Close();
        }
    }
}

/*
 * Runs the popup that announces a free-spins award and then hands off to the slot machine's
 * free-spin UI. Init plays the "piggy_bonus" intro, stores the slot and count, and starts
 * ShowFreespin. After 0.1 s that coroutine fills in the count, plays the start sound and shows the
 * messages and the button, and 0.3 s later it enables space input. Close, whether called from
 * space input or from elsewhere, runs ShowFreespinIntroAni once. That coroutine hides those
 * elements, switches to the "free_game_intro" animation and, after 0.8 s, calls showFreeUI on the
 * slot before the base close.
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
	public class Slot29_FreespinsPopup : AutoClosePopup {

		[Header("* Slot19 - Piggy Gold ")]
        [Header("- SFX")]
        public SFXAudioClipInfo freegameStart;
        public SFXAudioClipInfo freegameStartEffect;
        [Header("- Spine")]
        public SkeletonGraphic freeSpinIntro_1;
        public SkeletonGraphic freeSpinIntro_2;
		[Header("- Image")]
		public Image leftMsg;
		public Image rightMsg;
		[Header("- Txt")]
		public Text txtFreeSpin;
		[Header("- Button")]
		public Button button;

		private Slot29 m_slotMachine;
		private int m_freespinCnt;
		/// <summary>
		/// Set by the first Close and cleared only by Init, so the intro sequence and showFreeUI
		/// run at most once per Init.
		/// </summary>
		private bool m_isClosing;

		public void Init(Slot29 slotMachine, int freespinCnt, float autoCloseDelay, System.Action<CloseType> onCloseCallback = null){
			base.Init(autoCloseDelay, onCloseCallback);
			m_isClosing = false;

            freeSpinIntro_1.gameObject.SetActive(true);
            freeSpinIntro_1.AnimationState.SetAnimation(0, "piggy_bonus", false);
            m_slotMachine = slotMachine;
            m_freespinCnt = freespinCnt;
            StartCoroutine(ShowFreespin());
			// ShowFreespin waits 0.1 s before it writes the count, so this blank is what shows
			// until then.
			txtFreeSpin.text = string.Empty;

			// Starts the coroutine by its method name, AutoCloseCoroutine, which Unity looks up on
			// this component.
			StartCoroutine("AutoCloseCoroutine");
		}

        IEnumerator ShowFreespin()
        {
			yield return new WaitForSeconds(0.1f);

            txtFreeSpin.gameObject.SetActive(true);
            txtFreeSpin.text = StringUtil.ToComma(m_freespinCnt);

            SoundManager.Instance.PlayFX(freegameStart.id, freegameStart.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			leftMsg.gameObject.SetActive(true);
			rightMsg.gameObject.SetActive(true);
			button.gameObject.SetActive(true);

			yield return new WaitForSeconds(0.3f);
			// Space input is enabled only after the messages and the button have been visible for
			// 0.3 s, and onSpaceInput sends it to Close.
			m_EnableSpaceKey = true;

			yield return null;
        }

		public override void onSpaceInput(){
			Close();
		}

		IEnumerator ShowFreespinIntroAni() {

            SoundManager.Instance.PlayFX(freegameStartEffect.id, freegameStartEffect.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			
			txtFreeSpin.gameObject.SetActive(false);
			leftMsg.gameObject.SetActive(false);
			rightMsg.gameObject.SetActive(false);
			button.gameObject.SetActive(false);

            freeSpinIntro_1.gameObject.SetActive(false);
            freeSpinIntro_2.gameObject.SetActive(true);
            freeSpinIntro_2.AnimationState.SetAnimation(0, "free_game_intro", false);

            yield return new WaitForSeconds(0.8f);

            m_slotMachine.showFreeUI();
			// Calls the base Close directly, because this class's Close would return at once with
			// m_isClosing already set.
			base.Close();
		}

		/// <summary>
		/// Only the first call starts the intro; later calls are ignored until the popup is
		/// initialised again.
		/// </summary>
		public override void Close()
		{
			if (m_isClosing) return;
			m_isClosing = true;
			StartCoroutine(ShowFreespinIntroAni());
		}
    }
}

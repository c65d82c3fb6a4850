/*
 * Shows the free-spins result as a "congratulation" Spine animation with the won amount in an
 * animated counter and a set of buttons chosen by popup type. Init hides the optional buttons,
 * sets the number and starts TextAnimation. After 0.5 s that coroutine fades in the counter and
 * the close button, plus share and collect-with-share for type 1, collect for type 2 or OK for
 * type 3. After another 1.5 s it switches to the looping animation and enables space input. Space
 * input calls Share for type 1 and Close for every other type.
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
	class Slot29_FreespinsResultPopup : AutoClosePopup {
		[SerializeField] SkeletonGraphic skAni = null;
		[SerializeField] JALNEDOR.UI.AnimatedNumberCount txtwon = null;

		public Button btnClose;     //MaybeLate
		public Button btnOk;        //Okay
		public Button btnCollect;        //Collect
		public Button btnShare;

		public Button btnCollectWithShare;

		public GameObject pnCollectnShare;
		int m_nPopupType;
		ulong _winCoins;

		public void Init(long coins, int nPopupType, float autoCloseDelay, System.Action<CloseType> onCloseCallback = null){
			base.Init(autoCloseDelay, onCloseCallback);

			initButtons();

			skAni.gameObject.SetActive(true);
			skAni.AnimationState.SetAnimation(0, "congratulation", false);
			_winCoins = (ulong)coins;
			txtwon.SetNumber(coins,true);

			m_nPopupType = nPopupType;

			// For type 1 the collect-and-share panel appears at once, while its buttons fade in
			// later with TextAnimation.
			if (m_nPopupType == 1) {
				pnCollectnShare.SetActive(true);
			}

			StartCoroutine(TextAnimation());
		}

		void initButtons()
		{
			// btnClose is not hidden here, because TextAnimation activates it on every run
			// regardless of type.
			pnCollectnShare.SetActive(false);
			btnOk.gameObject.SetActive(false);
			btnCollect.gameObject.SetActive(false);
			btnShare.gameObject.SetActive(false);
			btnCollectWithShare.gameObject.SetActive(false);
		}

		IEnumerator TextAnimation(){
			yield return new WaitForSeconds(0.5f);

			txtwon.GetComponent<CanvasGroup>().DOFade(1f, 1f);
			txtwon.gameObject.transform.DOLocalMoveX(0f, 0.5f);
			// Each button's graphic is set to full transparency before it is activated, so the 0.5
			// s DOFade to 1 starts from invisible.
			btnClose.targetGraphic.color = new Color32(255, 255, 255, 0);
			btnClose.gameObject.SetActive(true);
			btnClose.targetGraphic.DOFade(1f, 0.5f);
			if(m_nPopupType == 1) {
				btnShare.targetGraphic.color = new Color32(255,255,255,0);
				btnShare.gameObject.SetActive(true);
				btnShare.targetGraphic.DOFade(1f, 0.5f);

				btnCollectWithShare.targetGraphic.color = new Color32(255, 255, 255, 0);
				btnCollectWithShare.gameObject.SetActive(true);
				btnCollectWithShare.targetGraphic.DOFade(1f, 0.5f);
			} else if(m_nPopupType == 2) {
				btnCollect.targetGraphic.color = new Color32(255, 255, 255, 0);
				btnCollect.gameObject.SetActive(true);
				btnCollect.targetGraphic.DOFade(1f, 0.5f);
			} else if(m_nPopupType == 3) {
				btnOk.targetGraphic.color = new Color32(255, 255, 255, 0);
				btnOk.gameObject.SetActive(true);
				btnOk.targetGraphic.DOFade(1f, 0.5f);
			}

			yield return new WaitForSeconds(1.5f);

			skAni.AnimationState.SetAnimation(0, "congratulation_loop", true);
			m_EnableSpaceKey = true;
			yield return null;
		}


		public override void Close()
		{
			// Stopping coroutines prevents a pending TextAnimation from showing buttons or
			// enabling space input after the popup has closed.
			StopAllCoroutines();
			base.Close();
		}

		public override void onSpaceInput(){
			if(m_nPopupType == 1) {
				Share();
			} else {
				Close();
			}
		}

		public void Share(){
		}


	}
}

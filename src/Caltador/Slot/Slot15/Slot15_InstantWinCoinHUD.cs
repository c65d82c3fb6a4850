/*
 * Places and shows the instant-win coin text for Slot15. During free spins, once the free-spin
 * start has passed, the HUD sits at -180 instead of -240. Showing kills any running fade and
 * restores full alpha. The first hide is immediate, and later hides fade over 0.5 seconds before
 * the base hide runs.
 */
using UnityEngine;
using DG.Tweening;

using JALNEDOR.UI;

namespace Caltador.Slot.Slot15 {
	public class Slot15_InstantWinCoinHUD : InstantWinCoinHUD {
		private Slot15 m_SlotMachine;
		private Vector3 m_NormalPos;
		private Vector3 m_FreespinPos;

		private bool m_IsFirstStart;
		private Tweener m_FadeTween;

		void Awake() {
			m_SlotMachine = GetComponentInParent<Slot15>();
			m_NormalPos = new Vector3( 0f, -240f, 0f );
			m_FreespinPos = new Vector3( 0f, -180f, 0f );

			int originRatio = 0;
			// Integer checks for two screen shapes. Width 1850 gives 100, and 100 * 9 matches a
			// height of 900. Width 2436 gives 1, which matches a height of 1125.
			originRatio = (int)(Screen.currentResolution.width / 18.5f);
			if ( ( originRatio * 9 ) == Screen.currentResolution.height ) {
				m_InstantWinCoinsText.transform.localPosition = new Vector3( 0f, 50f, 0f );
			}
			originRatio = (int)(Screen.currentResolution.width / 2436f);
			if ( ( originRatio * 1125 ) == Screen.currentResolution.height ) {
				m_InstantWinCoinsText.transform.localPosition = new Vector3( 0f, 50f, 0f );
			}

			m_IsFirstStart = true;
		}

		public override void ShowInstantWinCoins(ulong coins) {
			if ( m_SlotMachine.model.isFreeSpin.Value && !m_SlotMachine.model.isFreeSpinStart.Value ) {
				transform.localPosition = m_FreespinPos;
			} else {
				transform.localPosition = m_NormalPos;
			}
			
			// Killing the fade stops a pending hide from completing and hiding the coins that are
			// about to show.
			m_FadeTween.Kill(false);
			m_InstantWinCoinsText.text.color = new Color(1f, 1f, 1f, 1f);

			StopAllCoroutines();
			m_InstantWinCoinsText.gameObject.SetActive(true);
			m_InstantWinCoinsText.SetNumber( (long)coins, true );
		}

		public void SetInstantWinCoins(ulong coins) {
			m_InstantWinCoinsText.SetNumber( (long)coins, false );
		}

		public override void HideInstantWinCoinsText() {
			// The first call hides without a fade; every later call fades out first.
			if ( m_IsFirstStart ) {
				m_IsFirstStart = false;
				base.HideInstantWinCoinsText();
			} else {
				m_FadeTween = m_InstantWinCoinsText.text.DOFade( 0f, 0.5f ).OnComplete( ()=>{
					base.HideInstantWinCoinsText();
				} );
			}
		}
	}
}

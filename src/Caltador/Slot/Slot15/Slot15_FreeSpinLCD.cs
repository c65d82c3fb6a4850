/*
 * Drives the free-spin counter panel for this slot. Init moves the panel under the bottom UI and
 * hides the count text. Show plays the skeleton's start, idle or end animation while fading the
 * text in or out. SetFreeSpinCount either writes the number at once or counts toward it one step
 * at a time, and bop holds the number currently on screen for both paths.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

using Caltador.Slot;
using Caltador.Scene;
using JALNEDOR;
using JALNEDOR.UI;
using JALNEDOR.Slot;
using JALNEDOR.Sound;

namespace Caltador.Slot.Slot15 {
	public class Slot15_FreeSpinLCD : FreeSpinLCD {
		[Separator("Slot15 Only")]

		[SerializeField]
		private Text m_FreeCountText;
		public SFXAudioClipInfo freeCountSFX;
		[SerializeField]
		private SkeletonGraphic m_Skel;

		// =========================================
		// Public
		// =========================================
		public override void Init() {
			GameScene gameScene = Caltador.Scene.Scene.runningScene as GameScene;
			transform.SetParent(gameScene.slotUI.bottomUI.transform, false);

			m_FreeCountText.text = "0";
			// Alpha zero keeps the text invisible until Show fades it in.
			m_FreeCountText.color = new Color(1f, 1f, 1f, 0f);
		}

		public override void Show(bool bShow, bool bAnim = false) {
			if ( bShow ) {
				m_GoBody.SetActive(true);
				// The first show plays the start animation and fades the text in after a
				// one-second delay; a repeat show jumps to idle and sets full alpha at once.
				if ( !IsShow ) {
					IsShow = true;
					m_Skel.AnimationState.SetAnimation(0, "1_Start", false);
					m_FreeCountText.DOFade(1f, 1f).SetDelay( 1f );
				} else {
					m_Skel.AnimationState.SetAnimation(0, "2_Idle", false);
					m_FreeCountText.DOFade(1f, 0f);
				}
			} else {
				IsShow = false;
				m_Skel.AnimationState.SetAnimation(0, "3_End", false);
				// The body is deactivated only after the one-second fade-out finishes, so the end
				// animation and fade stay visible.
				m_FreeCountText.DOFade( 0f, 1f ).OnComplete( ()=>{
					m_GoBody.SetActive(false);
				} );
			}
		}

		public override void SetFreeSpinCount(int freeCount, bool bAnim = false) {
			if ( bAnim ) {
				StartCoroutine( FreeCountCoroutine( freeCount ) );
			} else {
				bop = freeCount;
				m_FreeCountText.text = bop.ToString();
			}
		}

		// =========================================
		// Private
		// =========================================
		private IEnumerator FreeCountCoroutine(int freeCount) {
			int rnd = 0;
			// Example: bop 3 and freeCount 5 give addValue 2, so two steps show 4 then 5; a
			// negative addValue counts down instead.
			int addValue = freeCount - bop;
			int addCount = Mathf.Abs( addValue );

			while ( rnd < addCount ) {
				if ( addValue < 0 ) {
					bop--;
				} else {
					bop++;
				}

				Tween tweenText = m_FreeCountText.DOText( bop.ToString(), 0.1f );
				SoundManager.Instance.PlayFX(freeCountSFX.id, freeCountSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f );

				// Waiting for each 0.1-second text tween lets every step show and play its sound
				// before the next one.
				yield return tweenText.WaitForCompletion();

				rnd++;
			}
		}
	}
}

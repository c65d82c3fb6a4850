/*
 * Shows a win celebration popup for one win total and tier. Init stores the amount, tier and close
 * callback, then restarts ShowAnimationCoroutine. That coroutine counts the coin text up from zero
 * and scales the body. It plays one Spine animation and particle stage per tier up to the win's
 * tier, then runs the end animation and fade and calls Close. The skip button replaces the
 * coroutine with a DOTween sequence that jumps to the final amount and runs the same ending.
 * winTypeDpInfo is indexed by the WinType value minus one, so its entries must follow the enum
 * order.
 */
namespace Caltador.Slot.Slot18
{
	using JALNEDOR;
	using JALNEDOR.Popup;
	using JALNEDOR.Sound;
	using DG.Tweening;
	using Spine.Unity;
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class Slot18_SlotWinPopup : Popup {

		/// <summary>
		/// Timing, animation and sound settings for one win tier.
		/// </summary>
		[Serializable]
		public class WinTypeDpInfo
		{
			public WinType winType;

			[Space(5)]
			public string startAnim;
			public float startDuration;

			[Space(5)]
			public float idleDuration;

			[Space(5)]
			public float endDelay;
			public string endAnim;
			public float endDuration;

			[Space(5)]
			public SFXAudioClipInfo winSFX;
			public float winDuration;

			[Space(5)]
			public float coinUpDuration;	
		}

		[Serializable]
		public class PopupFX
		{
			[SerializeField]
			private ParticleSystem thunderFX;

			[SerializeField]
			private ParticleSystem[] twinkleFX;

			[SerializeField]
			private ParticleSystem flareFX;

			[SerializeField]
			private ParticleSystem coinEffectFX;

			[SerializeField]
			private ParticleSystem coinShowerFX;

			public void TwinkleEffect()
			{
				foreach (var iter in twinkleFX)
				{
					iter.Play();
				}
			}

			public void ThunderEffect()
			{
				thunderFX.Play();
			}

			public void FlareEffect()
			{
				flareFX.Play();
			}

			public void CoinEffect()
			{
				coinEffectFX.Play();
			}

			public void CoinShowerEffect()
			{
				coinShowerFX.Play();
			}

			public void CoinShowerEffectStop()
			{
				coinShowerFX.Stop();
			}

			/// <summary>
			/// Replaces burst 0 with a single burst at time 0 that emits exactly particleCount
			/// particles.
			/// </summary>
			public void SetCoinEffectEmission(int particleCount)
			{
				coinEffectFX.emission.SetBurst(0,
					new ParticleSystem.Burst (
						0, new ParticleSystem.MinMaxCurve(particleCount, particleCount) , 1, 0.01f
					)
				);
			}
		}

		[SerializeField]
		private GameObject m_Body;
		[SerializeField]
		private SkeletonAnimation m_SkeletonAnim;
		[SerializeField]
		private Text m_WincoinCount;
		[SerializeField]
		private Button m_SkipButton;
		[Space(10)]
		public SFXAudioClipInfo skipSFX;

		public SFXAudioClipInfo popupSFX;
		public SFXAudioClipInfo popupCloseSFX;

		[Space(10)]
		public WinTypeDpInfo[] winTypeDpInfo;

		private Tweener m_PopupScaleTween;
		private Tweener m_TweenCoin;

		private ulong m_WinCoin;
		private WinType m_WinType;

		/// <summary>
		/// Invoked from Close after the popup has hidden itself.
		/// </summary>
		private Action m_OnCloseCallback;

		public PopupFX m_PopupFX;
		public GameObject m_PopupFX_New;

		/// <summary>
		/// Everything stays hidden until Init starts the show.
		/// </summary>
		void Awake()
		{
			m_SkeletonAnim.Initialize(true);
			m_SkeletonAnim.gameObject.SetActive(false);
			m_SkipButton.gameObject.SetActive(false);

			m_Body.SetActive(false);
		}

		public void Init(ulong totalWinCoin, WinType winType, Action onCloseCallback = null)
		{
			base.Init();

			m_OnCloseCallback = onCloseCallback;

			m_WinCoin = totalWinCoin;
			m_WinType = winType;

			// Stopping first lets a second Init restart the show instead of running two in
			// parallel.
			StopAllCoroutines();
			StartCoroutine(ShowAnimationCoroutine());
		}

		public override void Close()
		{
			m_SkeletonAnim.gameObject.SetActive(false);
			m_Body.SetActive(false);

			base.Close();

			if (m_OnCloseCallback != null)
			{
				m_OnCloseCallback();
			}
		}

		void RefreshUI()
		{
			// A zero-duration fade makes the text transparent at once; it then fades in over 1.5
			// seconds.
			m_WincoinCount.text = "0";
			m_WincoinCount.DOFade(0, 0);
			m_Body.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Counts from 0 to the stored win total over coinUpDuration with thousands grouping, so
		/// 1234567 shows as "1,234,567". The tween is kept so skipping can kill it. The skip button
		/// is hidden once counting ends, so skipping is only offered during the count.
		/// </summary>
		IEnumerator UpdateWincoin(ulong winCoin, WinTypeDpInfo winTypeDp)
		{
			float duration = winTypeDp.coinUpDuration;

			ulong m_TweenWinCoin = 0;
			m_TweenCoin = DOTween.To(
				() => m_TweenWinCoin,
				 x => m_TweenWinCoin = x,
				 m_WinCoin,
				 duration
				).OnUpdate(() => {
				 m_WincoinCount.text = m_TweenWinCoin.ToString("#,#0");
			 });

			yield return new WaitForSeconds(duration);
			m_SkipButton.gameObject.SetActive(false);

			yield return new WaitForSeconds(0.3f);
		}

		IEnumerator ShowAnimationCoroutine()
		{
			m_Body.transform.localScale = Vector3.one;
			m_Body.SetActive(true);
			m_WincoinCount.gameObject.SetActive(true);

			RefreshUI();

			m_WincoinCount.DOFade(1f, 1.5f);
			// Example: a tier whose enum value is 3 gives index 2, and the loop below plays three
			// stages.
			int winTypeNum = (int)m_WinType - 1;
			float scaleValue = 1.05f;
			if(m_WinType == WinType.MEGAWIN) { scaleValue = 1.05f; }
			else if(m_WinType == WinType.EPIKWIN) { scaleValue = 1.05f; }
			m_PopupScaleTween = m_Body.transform.DOScale(scaleValue, winTypeDpInfo[winTypeNum].coinUpDuration);
			StartCoroutine(UpdateWincoin(m_WinCoin, winTypeDpInfo[winTypeNum]));

			SoundManager.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
			yield return new WaitForSeconds(0.2f);
			SoundManager.Instance.PlayFX(winTypeDpInfo[winTypeNum].winSFX.id, winTypeDpInfo[winTypeNum].winSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);

			m_PopupFX_New.SetActive(true);
			if(m_WinType != WinType.JACKPOT) {
				int currentNum;
				// Stage i uses entry i's start animation and a coin burst of (i+1)·30 particles.
				// Thunder is added from stage 1, flare and coin shower from stage 2, so higher
				// tiers replay the lower tiers' build-up first.
				for (int i = 0; i < winTypeNum + 1; i++){
					currentNum = i;
					m_SkeletonAnim.gameObject.SetActive(true);
					m_SkeletonAnim.AnimationState.SetAnimation(0, winTypeDpInfo[currentNum].startAnim, false);
					if(i == 0) { m_SkipButton.gameObject.SetActive(true); }
					m_PopupFX.TwinkleEffect();
					m_PopupFX.SetCoinEffectEmission((i + 1) * 30);
					m_PopupFX.CoinEffect();

					if (i > 0) { m_PopupFX.ThunderEffect(); }
					if (i > 1) { m_PopupFX.FlareEffect(); m_PopupFX.CoinShowerEffect(); }

					yield return new WaitForSeconds(winTypeDpInfo[currentNum].startDuration);
					yield return new WaitForSeconds(winTypeDpInfo[i].idleDuration);
				}
			} else {
				// Jackpot skips the build-up and plays entry 3's animation with every effect and
				// 120 particles at once.
				int currentNum = 3;
				m_SkeletonAnim.gameObject.SetActive(true);
				m_SkeletonAnim.AnimationState.SetAnimation(0, winTypeDpInfo[currentNum].startAnim, false);
				m_SkipButton.gameObject.SetActive(true);
				m_PopupFX.TwinkleEffect();
				m_PopupFX.SetCoinEffectEmission(120);
				m_PopupFX.CoinEffect();
				m_PopupFX.ThunderEffect();
				m_PopupFX.FlareEffect();
				m_PopupFX.CoinShowerEffect();
				yield return new WaitForSeconds(winTypeDpInfo[currentNum].startDuration);
				yield return new WaitForSeconds(winTypeDpInfo[3].idleDuration);
			}

			// The ending uses the actual tier's entry, not the jackpot entry.
			yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDelay);
			m_SkeletonAnim.AnimationState.SetAnimation(0, winTypeDpInfo[winTypeNum].endAnim, false);
			m_WincoinCount.DOFade(0f, winTypeDpInfo[winTypeNum].endDuration);

			SoundManager.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
			m_PopupFX_New.SetActive(false);
			yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDuration);
			m_WincoinCount.gameObject.SetActive(false);
			Close();
		}

		/// <summary>
		/// Stopping all coroutines halts both the show and the count coroutine. The DOTween coin
		/// tween keeps running until the sequence kills it and writes the final amount. The body
		/// snaps to its final scale.
		/// </summary>
		public void OnClickSkip()
		{
			m_SkipButton.gameObject.SetActive(false);

			StopAllCoroutines();
			m_PopupScaleTween.Kill();

			int winTypeNum = (int)m_WinType - 1;
			float scaleValue = 1.05f;
			m_Body.transform.localScale = new Vector2(scaleValue, scaleValue);			

			var seq = DOTween.Sequence();
			seq.Append(1.5f, ()=> {
				m_SkeletonAnim.AnimationState.SetAnimation(0, winTypeDpInfo[winTypeNum].startAnim, false);
				m_TweenCoin.Kill();
				m_WincoinCount.text = m_WinCoin.ToString("#,#0");

				SoundManager.Instance.StopFX(winTypeDpInfo[winTypeNum].winSFX.id, false, 0.3f);
				SoundManager.Instance.PlayFX(skipSFX.id, skipSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
			});

			// The end animation and fade start after a further endDuration, and the popup closes
			// once they have played for endDuration.
			seq.Append(winTypeDpInfo[winTypeNum].endDuration, () => {
				m_SkeletonAnim.AnimationState.SetAnimation(0, winTypeDpInfo[winTypeNum].endAnim, false);
				m_WincoinCount.DOFade(0f, winTypeDpInfo[winTypeNum].endDuration);

				SoundManager.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
				m_PopupFX_New.SetActive(false);
			});
			seq.AppendInterval(winTypeDpInfo[winTypeNum].endDuration);

			seq.OnComplete(()=> {
				 m_WincoinCount.gameObject.SetActive(false);
				Close();
			});
		}
	}
}

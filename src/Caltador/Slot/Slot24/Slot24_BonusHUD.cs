/*
 * Drives the bonus compass HUD. It keeps the latest bonus info, fills the gauge bar with particle
 * effects, plays the compass burst for bonus points and opens the map popup from its buttons. On
 * slot enter it caches the map popup, shows itself and fills the gauge without effects. Each time
 * the machine enters the result state it reads fresh info from the model. When a result carries a
 * pick, BonusCoroutine plays the map, the pick game and the win popup in order, with the HUD
 * buttons disabled throughout.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using Caltador.Lobby;
using LitJson;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using UniRx;
using UniRx.Triggers;

namespace Caltador.Slot.Slot24
{
	public class Slot24_BonusHUD : MonoBehaviour
	{
		// popup
		const string POPUP_BONUSMAP = "Slot24_BonusMapPopup";

		[SerializeField] GameObject m_Body;

		[SerializeField] SkeletonGraphic m_SkelCompass = null;
		[SerializeField] GameObject m_CompassFx = null;

		[SerializeField] Button m_BtnCompass = null;
		[SerializeField] Button m_BtnInfo = null;

		[SerializeField] Slider m_GaugeBar = null;
		[SerializeField] ParticleSystem[] m_GaugeFX = null;

		public JALNEDOR.SFXAudioClipInfo compassBurstSFX;

		/// <summary>
		/// The gauge count that fills the bar; FillGauge divides by it.
		/// </summary>
		[SerializeField] int m_MaxCount = 120;
		[SerializeField] int m_GaugeValue;

		// info
		BonusInfo m_BonusInfo = new BonusInfo();

		void Awake()
		{
			m_BtnCompass.onClick.AddListener(OnClickInfo);
			m_BtnInfo.onClick.AddListener(OnClickInfo);

			m_Body.SetActive(false);
		}

		void OnDestroy()
		{
			m_BtnCompass.onClick.RemoveListener(OnClickInfo);
			m_BtnInfo.onClick.RemoveListener(OnClickInfo);
		}

		public void Init(int gaugeValue = 0)
		{
			m_GaugeValue = gaugeValue;
			// m_GaugeValue is set first, so FillGauge never sees a drop. Effects are off, so the
			// bar snaps to the value.
			FillGauge(gaugeValue, false);
		}

		void SetLayout()
		{
		}

		public void PlayCompassFX(int bnsCount)
		{
			// The coroutine is started by name so this string StopCoroutine can cancel a running
			// burst. Each new call restarts the sequence.
			StopCoroutine("CompassFXCoroutine");
			StartCoroutine("CompassFXCoroutine", bnsCount);
		}

		IEnumerator CompassFXCoroutine(int bnsCount)
		{
			yield return new WaitForSeconds(1f);
			m_CompassFx.SetActive(true);
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(compassBurstSFX.id, compassBurstSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			yield return new WaitForSeconds(1f);
			m_CompassFx.SetActive(false);

			// More than ten bonus points earns a second burst.
			if (bnsCount > 10)
			{
				m_CompassFx.SetActive(true);
				GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(compassBurstSFX.id, compassBurstSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
				yield return new WaitForSeconds(1f);
				m_CompassFx.SetActive(false);
			}
		}

		public void Open()
		{
			m_Body.SetActive(true);
		}

		public void Close()
		{
			m_Body.SetActive(false);
		}

		public void SetInteractableButton(bool isOn)
		{
			m_BtnCompass.interactable = isOn;
			m_BtnInfo.interactable = isOn;
		}

		public void UpdateBonusInfo(BonusInfo bonusInfo, bool playFX = true)
		{
			m_BonusInfo = bonusInfo;
			FillGauge(m_BonusInfo.GaugeCount, playFX);
		}
		
		public void FillGauge(int gaugeValue, bool playFX = true)
		{
			// 값이 줄었을 때에는 무조건 게이지만 채운다.
			if( gaugeValue < m_GaugeValue )
			{
				playFX = false;
			}	

			m_GaugeValue = gaugeValue;

			// For example, 60 of 120 gives 0.5. fxIdx is then 2, which plays the first three
			// particle systems, and the bar tweens to 0.57 after 0.2 s.
			float val = (float)m_GaugeValue / (float)m_MaxCount;

			if (playFX == true)
			{
				m_SkelCompass.AnimationState.SetAnimation(0, "stop", false);

				// The five effect slots split the range into fifths. A full gauge gives 5, which
				// is clamped to the last index, 4.
				int fxIdx = (int)(val * 5f);
				if (fxIdx > 4)
				{
					fxIdx = 4;
				}

				for (int i = 0; i <= fxIdx; i++)
				{
					m_GaugeFX[i].Play();
				}

				// The target is the value plus 0.07. Above 0.92 and below 1 it is held at 0.99, so
				// a nearly full gauge never reads as full. For example, 0.9 gives 0.97 and 0.95
				// gives 0.99.
				m_GaugeBar.DOValue(val > 0.92f && val < 1f? 0.99f : val+0.07f, 1f).SetDelay(0.2f);
			}
			else
			{
				// Same target as above, but a zero-length tween snaps the bar.
				m_GaugeBar.DOValue(val > 0.92f && val < 1f? 0.99f : val+0.07f, 0f);
			}
		}

		// The folder has no machine class: the slot's enter broadcast starts the HUD on the machine's model. Each result
		// brings the gauge ("gauge"), the points it added ("bonus_count") and the map ("caltador_extras": map, and on the
		// spin that fills the gauge the pick game's choice, seed and jackpot): that leg's map, pick game and win play out.
		void OnSlotMachineEnter()
		{
			SlotMachine slot = GetComponentInParent<SlotMachine>();
			CaltadorSlotModel model = (CaltadorSlotModel)slot.model;
			// Caches the map popup so later OpenCachedPopup calls reuse it.
			PopupManager.Instance.AddPopupCache<Slot24_BonusMapPopup>(POPUP_BONUSMAP, PopupOptions.New(model.assetBundleName, fileName: POPUP_BONUSMAP));
			Open();
			UpdateBonusInfo(ReadBonusInfo(model), false);
			// Samples the machine state every frame. DistinctUntilChanged makes the handler run
			// once each time the state becomes ResultState, and AddTo ends the subscription when
			// this object is destroyed.
			this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged().Where(state => state == SlotState.ResultState).Subscribe(_ =>
			{
				BonusInfo info = ReadBonusInfo(model);
				if (model.bonusCount > 0) PlayCompassFX(model.bonusCount);
				UpdateBonusInfo(info);
				// A ChoiceResult above zero starts the bonus sequence. It is also used, minus one,
				// to index the multiplier table in BonusCoroutine.
				if (info.ChoiceResult > 0) StartCoroutine(BonusCoroutine(model.assetBundleName, info));
			}).AddTo(gameObject);
		}

		static BonusInfo ReadBonusInfo(CaltadorSlotModel model)
		{
			JsonData ex = model.caltadorExtras;
			// Only a jackpot value of 1 counts as jackpot. Map, choice and seed come from the
			// extras JSON; the gauge comes from the model.
			return new BonusInfo { GaugeCount = model.gauge.Value, MapCount = JsonWrapper.GetInt(ex, "map"), ChoiceResult = JsonWrapper.GetInt(ex, "choice"), SeedCoin = JsonWrapper.GetLong(ex, "seed"), IsJackpot = JsonWrapper.GetInt(ex, "jackpot") == 1 };
		}

		IEnumerator BonusCoroutine(string assetBundleName, BonusInfo info)
		{
			SetInteractableButton(false);
			// The wait gives the gauge tween and compass burst started on this same result time to
			// play before the map opens.
			yield return new WaitForSeconds(2f);
			bool isDone = false;
			// Passing a callback puts the map in its animated mode, which closes itself. isDone is
			// reset before each following popup.
			PopupManager.Instance.OpenCachedPopup<Slot24_BonusMapPopup>(POPUP_BONUSMAP, popup => popup.Init(info, () => isDone = true));
			while (!isDone) yield return null;
			isDone = false;
			PopupManager.Instance.Open<Slot24_BonusChoicePopup>(PopupOptions.New(assetBundleName, fileName: "Slot24_BonusChoicePopup"), popup => popup.Init(info, () => isDone = true));
			while (!isDone) yield return null;
			isDone = false;
			// The pick game pays its gauge's multiple of the seed: x2, x3, x5 or x10 (as the panel shows them).
			long winCoins = info.SeedCoin * new long[] { 2, 3, 5, 10 }[info.ChoiceResult - 1];
			PopupManager.Instance.Open<Slot24_BonusWinPopup>(PopupOptions.New(assetBundleName, fileName: "Slot24_BonusWinPopup"), popup => popup.Init(winCoins, info.IsJackpot, Constants.SLOT_WIN_POPUP_AUTOCLOSE_TIME, closeType => isDone = true));
			while (!isDone) yield return null;
			SetInteractableButton(true);
		}

		void OnClickInfo()
		{
			GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.OpenCachedPopup<Slot24_BonusMapPopup>(
				POPUP_BONUSMAP
				, 
				(popup) => {
					// Without a callback the map shows current progress statically and can be
					// closed at once.
					popup.Init(m_BonusInfo);
				}
			);
		}
	}
}

/*
 * Runs one slot machine's game cycle as a coroutine state machine: entry plays an intro popup and
 * wakes the reels, idle starts spins, the spin state waits for a new server result, and the result
 * state plays that result's dragon, hit, cascade and free spin steps. Each result's extras feed
 * m_CascadeInfo, and m_Hatched records whether the cascade gauge filled. The hatched dragons then
 * either swap symbols or double the respin win, which builds up in m_totalRespinWinCoin across
 * cascade steps until the respin ends. Free spin progress is kept in m_FreespinTotalCount and
 * m_totalFreespinWinCoin and shown on the LCD. Popups are cached when the machine is entered and
 * removed when it exits.
 */
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using Caltador.Popup;
using Caltador.Util;
using LitJson;
using UnityEngine;
using UniRx;
using System;
using System.Text;
using DG.Tweening;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
	public class Slot20 : SlotMachine
	{
		/// <summary>
		/// Each key is both the popup cache key and the asset file name loaded from the model's
		/// bundle, and AddPopups and RemovePopups must use the same keys.
		/// </summary>
		const string POPUP_INTRO              = "Slot20_IntroPopup";
		const string POPUP_FREESPIN           = "Slot20_FreespinPopup";
		const string POPUP_PAYTABLE           = "Slot20_PayTable";
		const string POPUP_SLOTWIN            = "Slot20_SlotWinPopup";

		/// <summary>
		/// Auto-close time in seconds, passed to every free spin popup Init call.
		/// </summary>
		const float SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME       = 5.0f;

		[Separator("Slot20")]
		[SerializeField]
		SymbolPosition_Setting symbolPositionSetting;
		
		[SerializeField]
		Slot20_BonusHUD m_BonusHUD;

		[SerializeField]
		Slot20_FreeSpinLCD m_FreeSpinLCD;
		
		/// <summary>
		/// Shake settings passed to DOShakePosition once on entry.
		/// </summary>
		[SerializeField][Header("- Values")]
		float m_BgShakeDuration = 5.0f;
		[SerializeField]
		float m_BgShakeStrength = 0.05f;
		[SerializeField]
		int   m_BgShakeVibrato = 10;
		[SerializeField]
		Transform     m_Bg;
		[SerializeField]
		SpriteRenderer m_FreeBg;
		[SerializeField]
		Image m_BottomFreeBg;

		/// <summary>
		/// Number of free spins awarded. IdleState subtracts the remaining count to get the number
		/// already played: with 10 awarded and 7 left, the LCD shows 3.
		/// </summary>
		int m_FreespinTotalCount;
		[SerializeField]
		Image m_FakeBlackPanel;

		CaltadorSlotModel m_CaltadorSlotModel;
		/// <summary>
		/// Set by CascadeCoroutine when the cascade gauge reaches its threshold. It is cleared on
		/// the next result that takes the non-cascade branch, so the dragon steps in ResultState
		/// run for only one result.
		/// </summary>
		bool m_Hatched = false;
		/// <summary>
		/// Polled after each DragonHatching call. This class only resets it to false, so the result
		/// coroutines wait until something else sets it true.
		/// </summary>
		public bool m_Breath = false;
		/// <summary>
		/// Sums each cascade step's own win, is doubled by each type 1 dragon, and is paid out and
		/// zeroed when a respin chain ends with a win.
		/// </summary>
		ulong m_totalRespinWinCoin;
		/// <summary>
		/// Seeded from the model on re-entry, grows by each paid respin total during free spins, is
		/// shown in the result popup and is zeroed when free spins end.
		/// </summary>
		ulong m_totalFreespinWinCoin;
		
		public GameObject waterEffectObj;
		public GameObject winMultipleEffect;
		
		/// <summary>
		/// Holds the values parsed from each result's extras. The dragon fields are overwritten
		/// only by positive values, so they carry over between cascade steps until Release runs in
		/// CascadeCoroutine's non-cascade branch.
		/// </summary>
		struct CascadeDataInfo
		{
			public int cascadeCount;
			public int dragonType1;
			public int dragonType2;
			public int dragonPos1;
			public int dragonPos2;
			
			public void Release()
			{
				cascadeCount = 0;
				dragonType1 = 0;
				dragonType2 = 0;
				dragonPos1 = 0;
				dragonPos2 = 0;
			}
		}
		
		[Header("- FreeInfoSfx")]
		[SerializeField] SFXAudioClipInfo[] freeInfoSfx;

		public bool IsFreeSpin { get; private set; }

		CascadeDataInfo m_CascadeInfo;
		/// <summary>
		/// Set on free spin re-entry. While it is set, IdleState leaves the LCD alone, and
		/// SpinState updates the LCD once on the first new result and then clears it.
		/// </summary>
		bool m_ReentyFreespin;
		
		protected override void OnSlotMachineEnter()
		{	
			m_Hatched = false;
			AddPopups();
			
			base.OnSlotMachineEnter();

			symbolPositionSetting.SetSymbolPositionSetting();
			// On non-pad devices the top and bottom UI are hidden at once, so that EnterState can
			// fade them in after the intro.
			if (!Constants.IS_PAD)
			{
				slotUiHandler.OnTopUiActive(false, 0f);
				slotUiHandler.OnBottomUiActive(false, 0f);
			}

			m_FreeSpinLCD.Init();
			
			// Several dragon and win-type steps read this cast model, so the model must be a
			// CaltadorSlotModel.
			m_CaltadorSlotModel = model as CaltadorSlotModel;
		}

		protected override void OnSlotMachineExit()
		{
			base.OnSlotMachineExit();

			RemovePopups();
		}

		void AddPopups()
		{
			// The final true argument is passed to all four cache registrations alike.
			PopupManager.Instance.AddPopupCache<Slot20_IntroPopup>(POPUP_INTRO, PopupOptions.New(model.assetBundleName, fileName: POPUP_INTRO), true);
			PopupManager.Instance.AddPopupCache<Slot20_SlotWinPopup>(POPUP_SLOTWIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_SLOTWIN), true);
			PopupManager.Instance.AddPopupCache<Slot20_FreespinPopup>(POPUP_FREESPIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_FREESPIN), true);
			PopupManager.Instance.AddPopupCache<PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, fileName: POPUP_PAYTABLE), true);
		}

		void RemovePopups()
		{
			PopupManager.Instance.RemovePopupCache(POPUP_INTRO);
			PopupManager.Instance.RemovePopupCache(POPUP_SLOTWIN);
			PopupManager.Instance.RemovePopupCache(POPUP_FREESPIN);
			PopupManager.Instance.RemovePopupCache(POPUP_PAYTABLE);
		}
		
		protected override void OnClickPayTable()
		{
			PopupManager.Instance.OpenCachedPopup<PayTable>(POPUP_PAYTABLE, a =>
			{
				a.Init();
			});
		}
		
		protected override void OnChangeMode(string mode)
		{
			// Any other mode string leaves IsFreeSpin unchanged, but the HUD is still refreshed
			// with the current value.
			if (string.Equals(mode, normalMode))
			{
				IsFreeSpin = false;
			}
			else if (string.Equals(mode, freespinMode))
			{
				IsFreeSpin = true;
			}

			m_BonusHUD.SetMode(IsFreeSpin);
		}

		//메인 입장.
		protected override IEnumerator EnterState()
		{
			// The intro popup blocks until its callback fires. The background shake is started
			// without waiting, and IdleState begins only after the fixed waits and the UI fade-in.
			yield return StartCoroutine(IntroAnimation());

			BgShakeEffect();
			
			m_BonusHUD.Init();

			yield return new WaitForSeconds(2.0f);

			for (int i = 0; i < reelController.GetCount(); ++i)
			{
				var spin = reelController.GetReel(i).spin;
				// Sent with DontRequireReceiver, so a spin without an AwakeSymbols handler is
				// skipped instead of logging an error.
				spin.SendMessage("AwakeSymbols", SendMessageOptions.DontRequireReceiver);
			}

			yield return new WaitForSeconds(0.5f);
			
			if (!Constants.IS_PAD)
			{
				slotUiHandler.OnTopUiActive(true, 1f);
				slotUiHandler.OnBottomUiActive(true, 1f);

				yield return new WaitForSeconds(1.0f);
			}
			
			PlayNormalBGM();
			
			m_State = SlotState.IdleState;
			yield return null;
		}

		protected override void HandlingReentryFreespins()
		{
			base.HandlingReentryFreespins();
			
			// The free spin total and win total are restored from the model, so the LCD count and
			// the final result popup include spins played before re-entry.
			m_FreespinTotalCount = model.freeSpins.Value;
			m_totalFreespinWinCoin = model.totalFreespinWinCoin.Value;
			m_ReentyFreespin = true;
			m_FreeBg.DOFade(1.0f,1.0f);
			m_BottomFreeBg.DOFade(1.0f,1.0f);
		}

		void BgShakeEffect()
		{
			// The randomness is 90 degrees and snapping is off.
			m_Bg.DOShakePosition(m_BgShakeDuration, m_BgShakeStrength, m_BgShakeVibrato, 90f, false);
		}

		IEnumerator IntroAnimation()
		{
			// Polled each frame and set only by the intro popup's close callback.
			var isDone = false;
			
			SoundManager.Instance.PlayFX(introSFX.id, introSFX.audioClip, 1f, 1, 0, 0, 0f, false, 0.3f);
			PopupManager.Instance.OpenCachedPopup<Slot20_IntroPopup>(POPUP_INTRO, a =>
			{
				a.Init(()=>{isDone = true;});
			});

			while (!isDone)
			{
				yield return null;
			}
		}
		//대기중..
		protected override IEnumerator IdleState()
		{
			// Each frame starts at most one spin, in priority order: respin, then free spin, then
			// auto spin. The state moves to SpinState once any reel is spinning.
			while (m_State == SlotState.IdleState)
			{
				if (model.isRespinTrigger)
				{
					Spin();
				}
				else if(model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
				{
					if (!m_ReentyFreespin)
					{
						// When the last consumed result is still the model's current one, one more
						// spin is subtracted. With 10 awarded and 7 left, the LCD shows 2 instead
						// of 3. SetFreespins clamps a negative count to 0.
						if (m_CurrentSpinResult != null &&
						    m_CurrentSpinResult == model.spinResult)
						{
							yield return StartCoroutine(SetFreespins(true, (m_FreespinTotalCount - model.freeSpinCount.Value) - 1, m_FreespinTotalCount));
						}
						else
						{
							yield return StartCoroutine(SetFreespins(true, m_FreespinTotalCount - model.freeSpinCount.Value, m_FreespinTotalCount));
						}
					}
						
					Spin();
				}
				else if (model.activateAutoSpin.Value)
				{
					// If an auto spin can't be afforded, MoreCoin is called and auto spin is
					// switched off, so the loop does not retry every frame.
					if (CheckCoin())
					{
						Spin();
					}
					else
					{
						MoreCoin();
						model.activateAutoSpin.Value = false;
					}
				}

				if (reelController.IsSpin())
				{
					m_State = SlotState.SpinState;
				}

				yield return null;
			}
			yield break;
		}
		//스핀중..
		protected override IEnumerator SpinState()
		{
			PlaySpinSFX();

			ClearPaylines();
			StopLoopHitSymbolsAndDrawPaylines();

			// Zero is passed to OnWinSpin only when no cascade is running, so the running respin
			// total shown during a cascade chain is left in place.
			if (m_CascadeInfo.cascadeCount < 1)
			{
				OnWinSpin(0);
			}
			
			// Symbols are reset with the sticky flag false whenever sticky symbols are present, so
			// those symbols stay in place.
			ResetSymbols(!ContainsStickySymbols());

			var isForceStop = false;
			var isStop = false;

			while (m_State == SlotState.SpinState)
			{
				// The force-stop handler runs at most once per spin.
				if (!isForceStop && reelController.IsForceStop())
				{
					isForceStop = true;
					OnForceStopHandler();
				}

				if (!reelController.IsSpin())
				{
					m_State = SlotState.EndSpinState;
				}

				if (!isStop && model.spinResult != null)
				{
					// A new result is detected by comparing it with m_CurrentSpinResult, which
					// ResultState sets when it consumes a result. The reels are stopped only once
					// per spin.
					if (m_CurrentSpinResult != model.spinResult.Value)
					{
						//재입장시에는 먼저 Freespin count를 갱신해주어야함.
						
						if (m_ReentyFreespin)
						{
							// On re-entry the LCD count must be set before the reels stop, because
							// IdleState skipped it while the flag was set.
							m_ReentyFreespin = false;
							yield return StartCoroutine(SetFreespins(true, m_FreespinTotalCount - model.freeSpinCount.Value, m_FreespinTotalCount));
						}
						
						StopSpin();
						isStop = true;
						OnStopHandler();
					}
				}

				yield return null;
			}
		}

		protected override void PlaySpinSFX()
		{
			// Respin steps play no spin sound.
			if (!model.isRespinTrigger)
			{
				base.PlaySpinSFX();
			}
		}

		//결과처리.
		protected override IEnumerator ResultState()
		{
			// Storing the result marks it as consumed for the comparisons in IdleState and
			// SpinState.
			m_CurrentSpinResult = model.spinResult.Value;
			var spinData = model.spinResult.Value;

			if (removeAllStickySymbolsNoRespin)
			{
				if (ContainsStickySymbols() && !model.isRespinTrigger)
				{
					RemoveAllStickySymbols();
				}
			}
			
			var totalWinCoin = winCoinsType == ResultWincoinsType.ALL ?
				spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
			
			
			// Must run before the dragon steps below, which read m_CascadeInfo.
			ParseCaltadorExtrasData(m_CaltadorSlotModel.caltadorExtras);

			// SwapSymbolCoroutine acts only on dragon types above 1. With types 1 and 0 it is
			// skipped, and with types 2 and 0 it runs.
			if (m_Hatched && (m_CascadeInfo.dragonType1 != 1 || m_CascadeInfo.dragonType2 > 1))
			{
				yield return StartCoroutine(SwapSymbolCoroutine());
			}

			// A type 1 dragon doubles the accumulated respin win. A total of 500 becomes 1000, and
			// a second type 1 dragon below makes it 2000.
			if (m_Hatched && m_CascadeInfo.dragonType1 == 1)
			{
				yield return StartCoroutine(m_BonusHUD.DragonHatching(m_CascadeInfo.dragonType1, GetSymbolInPos(m_CascadeInfo.dragonPos1)));
				while (!m_Breath)
				{
					yield return null;
				}
				m_totalRespinWinCoin *= 2;
				OnWinSpin(m_totalRespinWinCoin);
				winMultipleEffect.SetActive(true);
				m_Breath = false;
				yield return new WaitForSeconds(2.0f);
				yield return StartCoroutine(m_BonusHUD.DragonEffectAndDisable(m_CascadeInfo.dragonType1));
				winMultipleEffect.SetActive(false);
			}

			if (m_Hatched && m_CascadeInfo.dragonType2 == 1)
			{
				yield return StartCoroutine(m_BonusHUD.DragonHatching(m_CascadeInfo.dragonType2, GetSymbolInPos(m_CascadeInfo.dragonPos2)));
				while (!m_Breath)
				{
					yield return null;
				}
				m_totalRespinWinCoin *= 2;
				OnWinSpin(m_totalRespinWinCoin);
				m_Breath = false;
				winMultipleEffect.SetActive(true);
				yield return new WaitForSeconds(2.0f);
				yield return StartCoroutine(m_BonusHUD.DragonEffectAndDisable(m_CascadeInfo.dragonType2));
				winMultipleEffect.SetActive(false);
			}

			// Hits are skipped when the cascade count is below 4 and dragon 1 is type 1, or below
			// 3 and dragon 2 is type 1. With count 2 and types 2 and 1, the outer test passes and
			// the inner test fails, so no hits are shown.
			if (m_CascadeInfo.cascadeCount >= 4 || m_CascadeInfo.dragonType1 != 1)
			{
				if (m_CascadeInfo.cascadeCount >= 3 || m_CascadeInfo.dragonType2 != 1)
				{
					yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
				}
			}

			// At the end of a respin chain the whole accumulated total, not the last step's win,
			// decides the big win popup and is paid. Inside free spins it also adds to the free
			// spin total.
			if (model.isRespinEnd)
			{
				HideInstantWinCoinsText();
				if (IsBigWin(m_totalRespinWinCoin))
				{
					SoundManager.Instance.PauseBGM();
					yield return StartCoroutine(OpenBigwinPopup(m_totalRespinWinCoin));
					SoundManager.Instance.ResumeBGM();
				}
				
				if (m_totalRespinWinCoin > 0)
				{
					EarnCoin(m_totalRespinWinCoin);
					yield return new WaitForSeconds(1.0f);

					if (model.isFreeSpin.Value)
					{
						m_totalFreespinWinCoin += m_totalRespinWinCoin;
					}
					
					m_totalRespinWinCoin = 0;
				}	
			}

			ClearPaylines();

			// A free spin trigger outside free mode highlights the scatters, switches the LCD to
			// charge mode and shows the awarded count as both the current and the total count.
			if (!IsFreeSpin && model.freeSpins.Value > 0)
			{
				yield return StartCoroutine(ShowScatterSymbols());
				//Show LCD UI Freespin Count.
				m_FreeSpinLCD.ChangeCharge();
				yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value, model.freeSpins.Value, true));
				m_FreespinTotalCount = model.freeSpins.Value;
			}

			// Runs after the hit and dragon steps. It decides whether the next respin cascades and
			// resets the cascade state when the chain ends.
			yield return StartCoroutine(CascadeCoroutine(spinData));

			if (model.isFreeSpin.Value)
			{
				yield return StartCoroutine(FreespinCoroutine(spinData));
			}

			// The mode and looping highlights are set only when no further respin follows. Looping
			// hits restart outside free spins, or at free spin end when no symbols were saved to
			// restore.
			if (model.isRespinTrigger)
			{
				yield return StartCoroutine(RespinCoroutine(spinData));
			}
			else
			{
				if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
				{	
					SetMode(freespinMode);
				}
				else
				{
					SetMode (normalMode);
				}
				
				if (!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
				{	
					StartLoopHitSymbolsAndDrawPaylines();	
				}
			}
			
			m_State = SlotState.IdleState;
		}

		protected override void PlayScatterHitSFX()
		{
			SoundManager.Instance.PlayFX (scatterHitSFX.id, scatterHitSFX.audioClip, 1f, 1, 0, 0, 0f, false, 0.3f);
		}
		
		protected override IEnumerator ShowScatterSymbols()
		{
			// Records the scatter rows of each reel, one list per reel. The highlight runs only
			// when all reels together hold 3 or more scatters.
			var scatterSymbolCount = 0;
			var indexList = new List<List<int>>();
			for (var i = 0; i < reelController.GetCount(); i++)
			{
				var indexes = new List<int>();
				indexList.Add(indexes);
				var reel = reelController.GetReel(i);
				for (var j = 0; j < reel.activeSymbolCount; j++)
				{
					if (reel.GetSymbol(j).scatter)
					{
						scatterSymbolCount++;
						indexes.Add(j);
					}
				}
			}

			if (scatterSymbolCount >= 3)
			{
				ResetSymbols(false);
				ShowHighlightPanel();
				reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT, SymbolState.NO_HIT);

				PlayScatterHitSFX();

				yield return new WaitForSeconds(symbolAnimationTime);
			}
		}

		/// <summary>
		/// The cascade count is always replaced. A dragon value of 0 or below leaves the earlier
		/// step's value, so dragon data survives through a cascade chain.
		/// </summary>
		private void ParseCaltadorExtrasData(JsonData caltadorExtras)
		{
			var cascadeCount = JsonWrapper.GetInt(caltadorExtras, "cascadecount");
			var dragonType1 = JsonWrapper.GetInt(caltadorExtras, "dragontype1");
			var dragonType2 = JsonWrapper.GetInt(caltadorExtras, "dragontype2");
			var dragonPos1 = JsonWrapper.GetInt(caltadorExtras, "dragonpos1");
			var dragonPos2 = JsonWrapper.GetInt(caltadorExtras, "dragonpos2");
			
			m_CascadeInfo.cascadeCount = cascadeCount;
			if (dragonType1 > 0)
			{
				m_CascadeInfo.dragonType1 = dragonType1;
			}
			if (dragonType2 > 0)
			{
				m_CascadeInfo.dragonType2 = dragonType2;
			}
			if (dragonPos1 > 0)
			{
				m_CascadeInfo.dragonPos1 = dragonPos1;
			}
			if (dragonPos2 > 0)
			{
				m_CascadeInfo.dragonPos2 = dragonPos2;
			}

			var sb = new StringBuilder();
			sb.Append(" dragonType1 : " + dragonType1);
			sb.Append(" dragonPos1 : " + dragonPos1);
			sb.Append(" dragonType2 : " + dragonType2);
			sb.Append(" dragonPos2 : " + dragonPos2);
			sb.Append(" cascadecount : " + cascadeCount);
		}

		/// <summary>
		/// Returns true whenever a hit list object exists, even if it is empty. As a side effect it
		/// marks the current result as consumed.
		/// </summary>
		public bool CheckHitSymbols()
		{
			bool isHit = false;
			m_CurrentSpinResult = model.spinResult;
			var spinData = model.spinResult.Value;
			var hitSymbolData = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? 
				spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

			if (hitSymbolData != null)
			{
				isHit = true;
			}
			else
			{
				isHit = false;
			}

			return isHit;

		}

		/// <summary>
		/// Called by SwapSymbolCoroutine after the second dragon's swap, so the changed symbols
		/// show as hits.
		/// </summary>
		public void ShowHitEffect()
		{
			m_CurrentSpinResult = model.spinResult;
			var spinData = model.spinResult.Value;
			var hitSymbolData = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? 
				spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

			if (hitSymbolData != null)
			{
				ResetSymbols(true);
				HitSymbols(hitSymbolData);
				DrawPaylinesAll();
			}
		}

		/// <summary>
		/// Starts the hit coroutine without waiting for it to finish.
		/// </summary>
		public void ShowHitSymbols()
		{
			m_CurrentSpinResult = model.spinResult;
			var spinData = model.spinResult.Value;
			StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
		}

		/// <summary>
		/// For each dragon above type 1: it waits for hatching and the m_Breath signal, plays the
		/// type's effect, and unless the type is 3 waits and sets symbol ID 256 at the dragon's
		/// position. m_Breath is reset after dragon 1 so that dragon 2 waits for its own signal.
		/// </summary>
		IEnumerator SwapSymbolCoroutine()
		{
			// Dragon Type1 처리
			if (m_CascadeInfo.dragonType1 > 1)
			{
				yield return StartCoroutine(m_BonusHUD.DragonHatching(m_CascadeInfo.dragonType1, GetSymbolInPos(m_CascadeInfo.dragonPos1)));
				while (!m_Breath)
				{
					yield return null;
				}
				
				switch (m_CascadeInfo.dragonType1)
				{
					case 2 :
					{
						var position = GetSymbolInPos(m_CascadeInfo.dragonPos1);
						// The water effect moves to the x of the HUD position of the dragon's
						// first cell and keeps its own y.
						waterEffectObj.transform.localPosition = new Vector2(m_BonusHUD.symbolPosArray[position[0]].x, waterEffectObj.transform.localPosition.y);
						waterEffectObj.SetActive(true);
						OnBreathHitEffect(m_CascadeInfo.dragonPos1,"ShowWaterEffect");
					}
						break;
					case 3 :
						break;
					case 4 :
						OnBreathHitEffect(m_CascadeInfo.dragonPos1,"ShowLightEffect");
						break;
				}

				if (m_CascadeInfo.dragonType1 != 3)
				{
					yield return new WaitForSeconds(1.0f);
					SetSymbolInPos(m_CascadeInfo.dragonPos1, 256);	
				}
				
				m_BonusHUD.PlaySymbolLightSfx();
				yield return StartCoroutine(m_BonusHUD.DragonEffectAndDisable(m_CascadeInfo.dragonType1));
				m_Breath = false;
			}

			// Dragon Type2 처리
			if (m_CascadeInfo.dragonType2 > 1)
			{
				yield return StartCoroutine(m_BonusHUD.DragonHatching(m_CascadeInfo.dragonType2, GetSymbolInPos(m_CascadeInfo.dragonPos2)));
				while (!m_Breath)
				{
					yield return null;
				}
				switch (m_CascadeInfo.dragonType2)
				{
					case 1 :
						break;
					case 2 :
						{
							var position = GetSymbolInPos(m_CascadeInfo.dragonPos2);
							waterEffectObj.transform.localPosition = new Vector2(m_BonusHUD.symbolPosArray[position[0]].x, waterEffectObj.transform.localPosition.y);
							waterEffectObj.SetActive(true);
							OnBreathHitEffect(m_CascadeInfo.dragonPos2,"ShowWaterEffect");
						}
						break;
					case 3 :
						break;
					case 4 :
						OnBreathHitEffect(m_CascadeInfo.dragonPos2,"ShowLightEffect");
						break;
				}

				if (m_CascadeInfo.dragonType2 != 3)
				{
					// The second dragon waits 1.2 seconds instead of 1.0 before its symbol
					// changes.
					yield return new WaitForSeconds(1.2f);
					SetSymbolInPos(m_CascadeInfo.dragonPos2, 256);	
				}
				
				ShowHitEffect();
				m_BonusHUD.PlaySymbolLightSfx();
				yield return StartCoroutine(m_BonusHUD.DragonEffectAndDisable(m_CascadeInfo.dragonType2));
			}

			// Reset here as well, so a result with only dragon 2 still leaves the flag false.
			m_Breath = false;
			waterEffectObj.SetActive(false);
		}

		/// <summary>
		/// Waits for the multiply animation, then shows the hits and paylines. Returns at once when
		/// the hit type is NONE or there is no hit list.
		/// </summary>
		protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
		{
			if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
			{
				yield break;
			}
			
			var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ?
				spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

			if (data != null)
			{
				yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));

				ResetSymbols(true);
				HitSymbols(data);
				DrawPaylinesAll();
				
				ulong winCoins = 0;
				ulong oriWinCoins = 0;
				if (multiplyType == ResultMultiplyAnimationType.NONE)
				{
					winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
					oriWinCoins = winCoins;

					if (model.isFreeSpin.Value)
					{
						winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
					}
					else if (keepWinCoinWhileRespin && model.isRespin)
					{
						winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
					}
				}
				else
				{
					winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
					oriWinCoins = winCoins;
					if (model.isFreeSpin.Value)
					{
						var spinWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
						winCoins = model.totalFreespinWinCoin.Value - spinWinCoins + winCoins;
					}
					else if (keepWinCoinWhileRespin && model.isRespin)
					{
						var spinWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
						winCoins = model.totalRespinWinCoin.Value - spinWinCoins + winCoins;
					}
				}

				// Only the step's own win is added. It is the original or the multiplied value,
				// depending on multiplyType and winCoinsType. Cascade wins of 100 and then 250
				// show 100 and then 350 through OnWinSpin.
				m_totalRespinWinCoin += oriWinCoins;
				
				if (oriWinCoins > 0)
				{
					ShowInstantWinCoins(oriWinCoins);
					PlayWinAndStopSFXSequence();
					OnWinSpin(m_totalRespinWinCoin);
				}

				yield return new WaitForSeconds(symbolAnimationTime);
			}
		}
		
		/// <summary>
		/// The cascade branch runs only for a respin with hits before the gauge hatched. Each reel
		/// gets its hit rows and a stop delay that grows by 0.05 after each reel with a hit. With
		/// hits on reels 0 and 2 of 5, the delays are 0, 0.05, 0.05, 0.1 and 0.1.
		/// </summary>
		IEnumerator CascadeCoroutine(SpinResult spinData)
		{
			ResetSymbols(false);
			
			var hitSymbolData =
				spinData.hitReelIndexList;
			
			if (hitSymbolData != null && !m_Hatched && model.isRespinTrigger)
			{
				var reelStopDelay = 0.0f;
				var hitSymbols = new List<Symbol>();
				
				for (var i = 0; i < reelController.GetCount(); ++i)
				{

					var reel = reelController.GetReel(i);
					var spin = reel.spin as Slot20_CascadeVerticalSpin;
					var list = new List<int>();
					spin.IsCascade = true;
					var hit = false;
					
					for (var j = 0; j < reel.activeSymbolCount; ++j)
					{
						var symbol = reel.GetSymbol(j);
						
						// hitSymbolData needs one row list per reel index.
						if (hitSymbolData[i].Contains(j))
						{
							hit = true;
							hitSymbols.Add(symbol);
							list.Add(j);
							symbol.SendMessage("SetReelIndex", i);
						}
					}
					
					spin.hitSymbolList = list;
					spin.SetReelStopDelay(reelStopDelay);

					if (hit)
					{
						reelStopDelay += 0.05f;
					}
				}
				foreach (var hitSymbol in hitSymbols)
				{
					hitSymbol.SetState(SymbolState.ETC_2);
					yield return new WaitForSeconds(0.05f);
				}
				
				yield return new WaitForSeconds(0.5f);
				m_BonusHUD.FillGauge(m_CascadeInfo.cascadeCount);
				
				// The gauge hatches at a cascade count of 3 during free spins and 4 otherwise.
				if (m_CascadeInfo.cascadeCount >= (IsFreeSpin ? 3 : 4))
				{
					m_Hatched = true;
				}
				
				foreach (var hitSymbol in hitSymbols)
				{
					// Hit symbols are deactivated so the cascading spin can refill their cells.
					hitSymbol.gameObject.SetActive(false);
				}
				hitSymbols.Clear();
			}
			else
			{
				// Any other result ends the chain: the hatched flag clears, every reel gets delays
				// of 0, 0.05, 0.1 and so on, and the cascade data and HUD are released.
				if (m_Hatched)
				{
					m_Hatched = false;
				}
				var reelStopDelay = 0.0f;
				
				for (var i = 0; i < reelController.GetCount(); ++i)
				{
					var reel = reelController.GetReel(i);
					var spin = reel.spin as Slot20_CascadeVerticalSpin;
					spin.hitSymbolList.Clear();
					spin.IsCascade = false;
					spin.SetReelStopDelay(reelStopDelay);
					reelStopDelay += 0.05f;
				}
				
				m_CascadeInfo.Release();
				m_BonusHUD.Release();
			}
		}
		
		/// <summary>
		/// On free spin start: symbols are saved if configured, the LCD is set, the intro popup
		/// plays, and a timed background, HUD and sound sequence follows. On free spin end: the
		/// result popup plays, the LCD hides, the totals reset, and normal mode and music return
		/// before saved symbols are restored.
		/// </summary>
		protected override IEnumerator FreespinCoroutine(SpinResult spinData) 
		{
			if (model.isFreeSpinStart.Value)
			{
				if (saveBeforeFreespinSymbols)
				{
					SaveSymbols();
				}

				m_FreeSpinLCD.ChangeRemain();
				
				yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value, model.freeSpins.Value, true));
				m_FreespinTotalCount = model.freeSpins.Value;
				yield return StartCoroutine(OpenFreeGamePopup());
				SoundManager.Instance.StopBGM();
				
				for (var i = 0; i < reelController.GetCount(); ++i)
				{
					var spin = reelController.GetReel(i).spin;
					spin.SendMessage("FreeIntroSymbols", SendMessageOptions.DontRequireReceiver);
				}
				
				yield return new WaitForSeconds(1.0f);

				m_FreeBg.DOFade(1.0f,1.0f);
				m_BottomFreeBg.DOFade(1.0f,1.0f);
				
				m_BonusHUD.bodyAni.enabled = true;
				m_BonusHUD.bodyAni.StopPlayback();
				m_BonusHUD.bodyAni.Play("Slot20_BonusHUD");
				m_BonusHUD.enteranceFx.SetActive(true);
				
				// freeInfoSfx must hold at least four entries.
				SoundManager.Instance.PlayFX(freeInfoSfx[0].id, freeInfoSfx[0].audioClip, 1f, 1, 0, 0, 0f, false, 0.3f);
				SoundManager.Instance.PlayFX(freeInfoSfx[1].id, freeInfoSfx[1].audioClip, 1f, 1, 0, 0, 0f, false, 0.3f);
				yield return new WaitForSeconds(1.0f);
				
				SoundManager.Instance.PlayFX(freeInfoSfx[2].id, freeInfoSfx[2].audioClip, 1f, 1, 0, 0, 0f, false, 0.3f);
				SetMode(freespinMode);
				
				yield return new WaitForSeconds(1.5f);
				
				SoundManager.Instance.PlayFX(freeInfoSfx[3].id, freeInfoSfx[3].audioClip, 1f, 1, 0, 0, 0f, false, 0.3f);
				yield return new WaitForSeconds(1.5f);
				
				m_BonusHUD.enteranceFx.SetActive(false);
				PlayFreespinBGM();
				m_BonusHUD.EggFallAni();
			}
			else if (model.isFreeSpinEnd.Value)
			{
				SoundManager.Instance.StopBGM();
				
				yield return StartCoroutine(OpenFreespinsResultPopup());
				
				yield return StartCoroutine(SetFreespins(false, 0, model.freeSpins.Value));
				m_FreespinTotalCount = 0;
				m_totalFreespinWinCoin = 0;
				m_BonusHUD.FreeEndAni();
				m_FreeBg.DOFade(0.0f,1.0f);
				m_BottomFreeBg.DOFade(0.0f,1.0f);
				yield return new WaitForSeconds(1.0f);

				SetMode(normalMode);
				PlayNormalBGM();
				m_BonusHUD.FreeEndAfterNormalAni();
				yield return new WaitForSeconds(3.0f);

				if (saveBeforeFreespinSymbols)
				{
					LoadSymbols();	
					HideHighlightPanel();
				}
			}
		}

		/// <summary>
		/// A negative count is clamped to 0. Turning the LCD on waits one second only if it was
		/// hidden, and turning it off hides it at once. The count is set in both cases.
		/// </summary>
		IEnumerator SetFreespins(bool isOn, int freeCount, int totalCount, bool bAnim = false)
		{
			if (freeCount < 0)
			{
				freeCount = 0;
			}
			
			if (isOn)
			{	
				if (!m_FreeSpinLCD.IsShow)
				{
					m_FreeSpinLCD.Show(true, bAnim);
					yield return new WaitForSeconds(1.0f);
				}
			}
			else
			{
				m_FreeSpinLCD.Show(isOn, bAnim);
			}

			yield return StartCoroutine(m_FreeSpinLCD.SetFreeSpinCount(freeCount, bAnim));
		}

		void OnBreathHitEffect(int pos, string typeName)
		{
			// ConvertPosition gives one row list per reel. Only rows listed for that position
			// receive the message.
			var list = Utils.ConvertPosition(pos, model.reelColumn, model.reelRow);
			for (var i = 0; i < reelController.GetCount(); ++i)
			{
				var reel = reelController.GetReel(i);
				for (var j = 0; j < reel.activeSymbolCount; ++j)
				{
					if (list[i].Contains(j))
					{
						reel.GetSymbol(j).SendMessage(typeName.ToString(), SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		
		void SetSymbolInPos(int pos, int symbolID)
		{
			var list = Utils.ConvertPosition(pos, model.reelColumn, model.reelRow);
			for (var i = 0; i < reelController.GetCount(); ++i)
			{
				var reel = reelController.GetReel(i);
				for (var j = 0; j < reel.activeSymbolCount; ++j)
				{
					if (list[i].Contains(j))
					{
						var symbol = reel.SetSymbol(j, symbolID);
					}
				}
			}
		}
		
		List<int> GetSymbolInPos(int pos)
		{
			var symbolInPos = new List<int>();
			var list = Utils.ConvertPosition(pos, model.reelColumn, model.reelRow);
			for (var i = 0; i < reelController.GetCount(); ++i)
			{
				var reel = reelController.GetReel(i);
				for (var j = 0; j < reel.activeSymbolCount; ++j)
				{
					if (list[i].Contains(j))
					{
						// The index is reel times 3 plus row, so reel 2 row 1 gives 7.
						symbolInPos.Add(i * 3 + j);
					}
				}
			}
			return symbolInPos;
		}
		
		public override IEnumerator OpenBigwinPopup(ulong winCoins)
		{	
			yield return StartCoroutine(base.OpenBigwinPopup(winCoins));
			
			var winType = GetWinType(winCoins);

			// After the base popup, a NONE tier falls back to BIGWIN, so the win popup always gets
			// a tier.
			if (winType.Equals(WinType.NONE))
			{
				winType = WinType.BIGWIN;
			}
			
			var isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot20_SlotWinPopup>(POPUP_SLOTWIN, a =>
			{
				a.Init(winCoins, winType, () =>
				{
					isDone = true;
				});
			});
			while (!isDone)
			{
				yield return null;
			}
		}

		WinType GetWinType(ulong winCoins)
		{
			// Both values are ulong, so the division drops the fraction before the cast: 2500 over
			// a bet of 1000 gives a ratio of 2. A total bet of 0 throws DivideByZeroException.
			var ratio = (float) (winCoins / m_CaltadorSlotModel.totalBet.Value);

			if (ratio >= (float) CaltadorBigWinType.Big && ratio < (float) CaltadorBigWinType.Mega)
			{
				return WinType.BIGWIN;
			}

			if (ratio >= (float) CaltadorBigWinType.Mega && ratio < (float) CaltadorBigWinType.Caltador)
			{
				return WinType.MEGAWIN;
			}

			if (ratio >= (float) CaltadorBigWinType.Caltador)
			{
				return WinType.EPIKWIN;
			}

			return WinType.NONE;
		}

		public override IEnumerator OpenFreeGamePopup()
		{
			// The music is paused while the intro popup is open, and the close type from the
			// callback is ignored.
			SoundManager.Instance.PauseBGM();
			
			var isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot20_FreespinPopup>(POPUP_FREESPIN, x => 
				x.Init((ulong)model.freeSpins.Value, Slot20_FreePopupType.INTRO,
					SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
			{
				isDone = true;
			}));

			while (!isDone)
			{
				yield return null;
			}
			
			SoundManager.Instance.ResumeBGM();
		}

		public override IEnumerator OpenFreespinsResultPopup()
		{
			var isDone = false;
			// A positive free spin total opens the congratulation popup with that amount.
			// Otherwise the completed popup opens with 0.
			if (m_totalFreespinWinCoin > 0)
			{
				PopupManager.Instance.OpenCachedPopup<Slot20_FreespinPopup>(POPUP_FREESPIN, x =>
					x.Init(m_totalFreespinWinCoin, Slot20_FreePopupType.CONGRATULATION,
						SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
						{
							isDone = true;
						}));
			}
			else
			{
				PopupManager.Instance.OpenCachedPopup<Slot20_FreespinPopup>(POPUP_FREESPIN, x =>
					x.Init(0, Slot20_FreePopupType.COMPLETED,
						SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
						{
							isDone = true;
						}));
			}

			while (!isDone)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Opens the win popup with a given tier and amount without the base popup, pausing the
		/// music while it is open.
		/// </summary>
		IEnumerator OpenBigWinPopupDebug(WinType winType, ulong totalWinCoin)
		{
			SoundManager.Instance.PauseBGM();
			
			var isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot20_SlotWinPopup>(POPUP_SLOTWIN, a =>
			{
				a.Init(totalWinCoin, winType, () =>
				{
					isDone = true;
				});
			});
			while (!isDone)
			{
				yield return null;
			}
			
			SoundManager.Instance.ResumeBGM();
		}

		/// <summary>
		/// Opens the free spin popup chosen by type with fixed arguments and waits for its close
		/// callback.
		/// </summary>
		IEnumerator OpenFreePopupDebug(Slot20_FreePopupType freePopupType)
		{
			SoundManager.Instance.PauseBGM();

			var isDone = false;

			if (freePopupType == Slot20_FreePopupType.INTRO)
			{
				PopupManager.Instance.OpenCachedPopup<Slot20_FreespinPopup>(POPUP_FREESPIN, x => 
					x.Init((ulong)model.freeSpins.Value, Slot20_FreePopupType.INTRO,
						SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
						{
							isDone = true;
						}));
			} else if (freePopupType == Slot20_FreePopupType.CONGRATULATION)
			{
				PopupManager.Instance.OpenCachedPopup<Slot20_FreespinPopup>(POPUP_FREESPIN, x => 
					x.Init(3114171, Slot20_FreePopupType.CONGRATULATION,
						SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
						{
							isDone = true;
						}));
			} else if (freePopupType == Slot20_FreePopupType.COMPLETED)
			{
				PopupManager.Instance.OpenCachedPopup<Slot20_FreespinPopup>(POPUP_FREESPIN, x => 
					x.Init(0, Slot20_FreePopupType.COMPLETED,
						SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
						{
							isDone = true;
						}));
			}

			while (!isDone)
			{
				yield return null;
			}
			
			SoundManager.Instance.ResumeBGM();
		}
	}
}

/*
 * Runs one slot machine's game flow on top of SlotMachine's state coroutines. Entering registers
 * five cached popups and exiting removes them. EnterState plays the intro, then music, then
 * switches to IdleState. IdleState starts spins, SpinState stops the reels once a new result
 * arrives, and ResultState animates hits, pays coins and, when a result has freeGame equal to 2,
 * runs the whole free-game entry inline, ending with a first free spin. Fields shared by these
 * coroutines carry the free-game state: choiceNum comes from model.freekind on reentry and is
 * otherwise read after the choice popup (given this instance) closes, bClone makes reels 2 and 3
 * copy reel 1's strips, and m_FreespinTotalCount and scatterCount track counts between calls.
 */
using System;
using LitJson;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using Caltador.Popup;

namespace Caltador.Slot.Slot23 {

	public class Slot23 : SlotMachine 
	{
		[Separator ("Slot23")]
		private const float SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME = 2.5f;
		/// <summary>
		/// Each popup name is both its cache key and its asset file name in AddPopup, and
		/// OnSlotMachineExit removes the same five keys, so the two lists must stay in step.
		/// </summary>
		private const string POPUP_INTRO = "Slot23_IntroPopup";
		private const string POPUP_PAYTABLE = "Slot23_PayTable";
		private const string POPUP_SLOTWIN = "Slot23_SlotWinPopup";
		private const string POPUP_FREESPIN = "Slot23_FreeSpinPopup";
		private const string POPUP_CHOICE = "Slot23_ChoicePopup";

		/// <summary>
		/// NormalUI and FreeModeUI fade regularCover and freeCover in opposite directions, looping
		/// over freeCover.Length, so regularCover needs at least as many entries.
		/// </summary>
		[SerializeField] private SpriteRenderer[] regularCover;
		[SerializeField] private SpriteRenderer[] freeCover;
		[SerializeField] private SpriteRenderer freeBg;
		[SerializeField] private GameObject normalParticle;
		[SerializeField] private SpriteRenderer titleImg;
		/// <summary>
		/// Indexed with choiceNum - 1, so choiceNum must be between 1 and the array length whenever
		/// a flag is played.
		/// </summary>
		[SerializeField] private Animator[] flagAni;

		[SerializeField] private GameObject transitionFX;
		[SerializeField] private Animator transitionAni;
		[SerializeField] private Animator cloneFX;

		/// <summary>
		/// Set on reentry when choiceNum is 2 and cleared when free spins end; it drives
		/// ReelCloneSetting, cloneFX, the strip copy in SpinState and which reels make stop sounds.
		/// </summary>
		public bool bClone = false;
		/// <summary>
		/// FreespinCoroutine sets this before showing the retrigger popup and waits each frame
		/// until it is false again; this class never clears it.
		/// </summary>
		public bool bRetrigger = false;
		public int choiceNum = 0;

		/// <summary>
		/// Passed to Spin for the first free spin after the choice popup; this class never assigns
		/// it.
		/// </summary>
		[SerializeField] public JsonData tempJson;
		[SerializeField] private Slot23_FreeSpinLCD m_FreeSpinLCD;
		[SerializeField] private Slot23_RetriggerPopup m_RetriggerPopup;
		public Slot23_VerticalSpin[] verticalSpins;


		/// <summary>
		/// Free-spin total as last shown; FreespinCoroutine treats model.freeSpins rising above it
		/// as a retrigger.
		/// </summary>
		private int m_FreespinTotalCount;
		private CaltadorSlotModel m_CaltadorSlotModel;
		[SerializeField] private SFXAudioClipInfo frameSfx;
		[SerializeField] private SFXAudioClipInfo transitionSfx;
		/// <summary>
		/// Counts reels that have matched in order in OnReelSlowdownEndHandler, selecting the next
		/// sctSFX entry; reset at free-game entry and at the end of ResultState.
		/// </summary>
		private int scatterCount = 0;
		[SerializeField] private SFXAudioClipInfo[] sctSFX;
		[SerializeField] private SFXAudioClipInfo[] wildSFX;

		/// <summary>
		/// Stores the model cast for FreespinCoroutine's extras lookup and registers popups before
		/// the base enter logic runs. On phones the top and bottom UI stay hidden until EnterState
		/// fades them back after the intro.
		/// </summary>
		protected override void OnSlotMachineEnter ()
		{
			m_CaltadorSlotModel = model as CaltadorSlotModel;
			AddPopup ();
			if(!Constants.IS_PAD)
			{
				slotUiHandler.OnTopUiActive (false);
				slotUiHandler.OnBottomUiActive (false);	
			}
			base.OnSlotMachineEnter ();

			m_FreeSpinLCD.Init ();
			symbolPositionSetting.SetSymbolPositionSetting ();
		}

		protected override void OnSlotMachineExit ()
		{
			// Releases exactly the keys that AddPopup registered.
			PopupManager.Instance.RemovePopupCache (POPUP_PAYTABLE);			
			PopupManager.Instance.RemovePopupCache (POPUP_INTRO);
			PopupManager.Instance.RemovePopupCache (POPUP_SLOTWIN);
			PopupManager.Instance.RemovePopupCache (POPUP_FREESPIN);
			PopupManager.Instance.RemovePopupCache (POPUP_CHOICE);
			base.OnSlotMachineExit ();
		}

		/// <summary>
		/// The intro popup must close first. On phones the UI then fades in over 1 second and the
		/// coroutine waits out that fade. Music follows: normal music on a fresh entry, free-spin
		/// music when HandlingReentryFreespins has flagged a reentry.
		/// </summary>
		protected override IEnumerator EnterState ()
		{
			yield return StartCoroutine (IntroAnimation ());
			// Must be set before PlayNormalBGM, which ignores every call made while this is false.
			bIntro = true;
			if(!Constants.IS_PAD)
			{
				slotUiHandler.OnTopUiActive (true, 1f);
				slotUiHandler.OnBottomUiActive (true, 1f);
				yield return new WaitForSeconds (1f);
			}
			if(!bReentry)
			{
				PlayNormalBGM();
			}
			else
			{
				PlayFreespinBGM();
			}
			m_State = SlotState.IdleState;
		}

		bool bIntro = false;
		bool bReentry = false;

		[SerializeField] private SymbolPosition_Setting symbolPositionSetting;

		/// <summary>
		/// Any call made before the intro finishes plays nothing.
		/// </summary>
		protected override void PlayNormalBGM()
		{
			if(bIntro)
			{
				SoundManager.Instance.PlayBGM (normalBGM, 1f, 0f, 0f, 0f, false, 0.3f);
			}
		}

		/// <summary>
		/// Restores free-spin state after reentry. choiceNum comes from model.freekind, and with a
		/// CONTINUE handling type the mode, LCD, progress and accumulated win are restored too. The
		/// free-mode look, the total count and the flag are restored whatever the type, and clone
		/// reels are set up when choiceNum is 2.
		/// </summary>
		protected override void HandlingReentryFreespins ()
		{
			choiceNum = model.freekind.Value;
			bReentry = true;
			if ( prevFreespinsHandleType == ReentryFreespinsType.CONTINUE ) {
				// 재연시 연속된 프리스핀이 존재하는 상태이므로 SetMode(freeMode), OnFreespinDisplayActive, OnFreespinProgress, OnWinSpin를 호출합니다.
				SetMode ("choice"+ choiceNum.ToString());
				OnFreespinDisplayActive ( true );
				OnFreespinProgress ( model.freeSpinCount.Value, model.freeSpins.Value );
				OnWinSpin ( model.totalFreespinWinCoin.Value );
			} 
			FreeModeUI();

			m_FreespinTotalCount = model.freeSpins.Value;

			if(choiceNum == 2) {
				bClone = true;
				ReelCloneSetting();
			}
			// Toggling the object off and on restarts its animator, so "Flag" plays from the
			// beginning; ResultState uses the same sequence.
			flagAni[choiceNum-1].gameObject.SetActive(false);
			flagAni[choiceNum-1].StopPlayback();
			flagAni[choiceNum-1].gameObject.SetActive(true);
			flagAni[choiceNum-1].Play("Flag");
		}

		/// <summary>
		/// Polls each frame until the intro popup's callback sets isDone. If the callback never
		/// fires, EnterState never reaches the idle state.
		/// </summary>
		IEnumerator IntroAnimation ()
		{
			bool isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot23_IntroPopup>(POPUP_INTRO, (a) =>
			{
				a.Init (() =>
				{
					isDone = true;
				});
			});

			while (!isDone)
			{
				yield return null; 
			}
		}

		/// <summary>
		/// Every popup is registered under its constant name, loaded from the model's asset bundle.
		/// </summary>
		private void AddPopup ()
		{
			PopupManager.Instance.AddPopupCache<Slot23_IntroPopup> (POPUP_INTRO, PopupOptions.New (model.assetBundleName, fileName: POPUP_INTRO), true);
			PopupManager.Instance.AddPopupCache<Slot23_SlotWinPopup> (POPUP_SLOTWIN, PopupOptions.New (model.assetBundleName, fileName: POPUP_SLOTWIN), true);
			PopupManager.Instance.AddPopupCache<PayTable> (POPUP_PAYTABLE, PopupOptions.New (model.assetBundleName, fileName: POPUP_PAYTABLE), true);
			PopupManager.Instance.AddPopupCache<Slot23_FreeSpinPopup> (POPUP_FREESPIN, PopupOptions.New (model.assetBundleName, fileName: POPUP_FREESPIN), true);
			PopupManager.Instance.AddPopupCache<Slot23_ChoicePopup> (POPUP_CHOICE, PopupOptions.New (model.assetBundleName, POPUP_CHOICE, string.Empty, 0.9f), true);
		}

		protected override void OnClickPayTable ()
		{
			PopupManager.Instance.OpenCachedPopup<PayTable> (POPUP_PAYTABLE, (a) =>
			{
				a.Init();
			});
		}

		/// <summary>
		/// Checks each frame in priority order: a pending respin, then a running free spin
		/// (refreshing the LCD first), then auto-spin. Auto-spin spins only if CheckCoin passes;
		/// otherwise it calls MoreCoin and switches auto-spin off. The state changes only after the
		/// reel controller reports spinning, not merely because Spin was called.
		/// </summary>
		protected override IEnumerator IdleState ()
		{
			while (m_State == SlotState.IdleState)
			{
				if (model.isRespinTrigger)
				{
					Spin ();
				}
				else if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
				{
					// prev spin result와 current spin result가 같지 않을 경우 FreeSpinsProgress 코루틴을 한번 수행하여 FreeSpinCount를 보정해줍니다.
					if ( m_CurrentSpinResult != null && m_CurrentSpinResult == model.spinResult ) {
						// Shows the count minus one for the spin about to start: total 10 and
						// freeSpinCount 3 show 6. SetFreespins clamps negative values to 0.
						yield return StartCoroutine (SetFreespins (true, m_FreespinTotalCount - model.freeSpinCount.Value - 1, m_FreespinTotalCount)); // without animation
					}
					else {
						yield return StartCoroutine (SetFreespins (true, m_FreespinTotalCount - model.freeSpinCount.Value - 1, m_FreespinTotalCount));
					}
					Spin ();
				}
				else if (model.activateAutoSpin.Value)
				{
					if( CheckCoin() ) {
						Spin ();
					}
					else {
						MoreCoin();
						// Clearing the flag keeps MoreCoin from being called again on every frame.
						model.activateAutoSpin.Value = false;
					}
				}

				if( reelController.IsSpin() ) {
					m_State = SlotState.SpinState;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Clone mode starts cloneFX on the first spin and switches it to its idle clip on later
		/// spins. The loop runs until the reels stop, handles a force stop once, and stops the
		/// reels once when a result arrives whose value differs from m_CurrentSpinResult.
		/// </summary>
		protected override IEnumerator SpinState ()
		{
			PlaySpinSFX ();
			OnWinSpin (0);
			if(bClone)
			{
				if(!cloneFX.gameObject.active)
				{
					cloneFX.gameObject.SetActive(true);
					cloneFX.Play ("CloneFX_Start");
				}
				else
				{
					cloneFX.StopPlayback();
					cloneFX.Play ("CloneFX_Idle");
				}
			}
			HideInstantWinCoinsText ();
			ClearPaylines ();
			StopLoopHitSymbolsAndDrawPaylines ();
			// respin중 보이는 win코인을 유지할 경우 total win코인을 초기화합니다.
			if (keepWinCoinWhileRespin) {
				// This condition reduces to: not in free spins and no respin pending, or free
				// spins have ended, or a respin has ended outside free spins.
				if (((!model.isFreeSpin.Value && !model.isRespinTrigger) ||
					(model.isFreeSpinEnd.Value && !model.isRespinTrigger) ||
					(model.isRespinEnd && ((!model.isFreeSpin.Value) || (model.isFreeSpinEnd.Value)) ||
						(model.isFreeSpinEnd.Value && model.isRespinTrigger)))
				) {
					OnWinSpin (0);
				}
			} else {
				if (!model.isFreeSpin.Value) {
					OnWinSpin (0);
				}
			}

			// The argument is false whenever sticky symbols are on the reels.
			ResetSymbols (!ContainsStickySymbols ());

			bool isForceStop = false;
			bool isStop = false;
			while (m_State == SlotState.SpinState)
			{
				if( false == isForceStop && reelController.IsForceStop() ) {
					isForceStop = true;
					OnForceStopHandler();
				}

				if( false == reelController.IsSpin() ) {
					m_State = SlotState.EndSpinState;
				}

				// The isStop flag and the value comparison make StopSpin run once per new result,
				// not on every frame of the loop.
				if( false == isStop && null != model.spinResult && (null == m_CurrentSpinResult || m_CurrentSpinResult.Value != model.spinResult.Value ) ) {
					if(bClone) {
						// Reels 2 and 3 receive reel 1's strips just before stopping, so in clone
						// mode all three stop on reel 1's strips.
						reelController.GetReel(2).SetReelStrips(reelController.GetReel(1).GetReelStrips());
						reelController.GetReel(3).SetReelStrips(reelController.GetReel(1).GetReelStrips());
					}
					StopSpin (false); // 결과를 받게되면 스핀을 멈춥니다.
					isStop = true;

					OnStopHandler();
				}

				yield return null;
			}
		}

		/// <summary>
		/// Records the result, plays hit, multiply and bucks animations, and pays any win. It then
		/// runs free-game entry when freeGame is 2, followed by the free-spin, respin or
		/// return-to-normal handling, and finally goes back to idle.
		/// </summary>
		protected override IEnumerator ResultState ()
		{
			// SpinState and IdleState compare later results with this value, so it must be stored
			// before any waiting.
			m_CurrentSpinResult = model.spinResult.Value;
			SpinResult spinData = model.spinResult.Value;

			// 리스핀이 없을경우 Sticky Symbol을 제거합니다.
			if ( removeAllStickySymbolsNoRespin && ContainsStickySymbols () &&
				!model.isRespinTrigger ) {
				RemoveAllStickySymbols ();
			}

			// The choice between these two lists and these two win totals depends on the class's
			// configuration fields.
			List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;
			ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

			if(bClone && data != null)
			{
				// When there are hit reels, the clone effect is told to end; the same condition
				// hides it at the end of this method.
				cloneFX.SetTrigger("End");
			}

			yield return StartCoroutine ( HitSymbolsAndDrawPaylinesCoroutine ( spinData ) ); // 심볼히트 애니메이션 및 페이라인 그리기
			yield return StartCoroutine ( MultiplySymbolsCoroutine ( spinData ) ); // 심볼 Multiply 애니메이션
			yield return StartCoroutine(BucksCoroutine(spinData));
			ClearPaylines ();

			if( totalWinCoin > 0 ) {
				EarnCoin ( model.spinResult.Value.totalEarnCoin );
				yield return new WaitForSeconds (1f); // 코인 획득 후 1초 대기
			}
			if(m_CurrentSpinResult != null)
			{
				if(m_CurrentSpinResult.Value.freeGame == 2)
				{
					scatterCount = 0;
					yield return StartCoroutine (ShowScatterSymbols ());
					yield return StartCoroutine (OpenFreeGamePopup ());
					PlayFreespinBGM ();
					FreeModeUI();
					if ( saveBeforeFreespinSymbols ) {
						SaveSymbols (); // 프리스핀 진입 전의 심볼상태를 저장합니다.
					}
					HideHighlightPanel ();
					yield return new WaitForSeconds (1.5f);
					transitionFX.gameObject.SetActive(true);
					SoundManager.Instance.PlayFX(transitionSfx.id, transitionSfx.audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);
					yield return new WaitForSeconds(0.5f);
					
					// Gathers the first three rows of every reel whose symbol ID is at least 16
					// and below 1024. Each gets "ChangeEffect" in random order, 0.2 seconds apart,
					// so five such symbols take 1 second.
					List<RandomArrayValue> randomList = new List<RandomArrayValue>();
					for (int i = 0; i < m_ReelController.GetCount (); i++) {
						for (int j = 0; j < 3; j++) {
							Symbol symbol = m_ReelController.GetReel (i).GetSymbol (j);
							if (symbol.ID >= 16 && symbol.ID < 1024) {
								RandomArrayValue temp = new RandomArrayValue();
								temp.x = i;
								temp.y = j;
								randomList.Add(temp);
							}
						}
					}
					int loopCount = randomList.Count;
					for(int i=0; i<loopCount; i++){
						// The integer overload excludes the upper bound, so count is always a
						// valid index. Removing that entry afterwards visits each position exactly
						// once.
						int count = UnityEngine.Random.RandomRange(0, randomList.Count);
						int id = m_ReelController.GetReel (randomList[count].x).GetSymbol (randomList[count].y).ID * 128;
						m_ReelController.GetReel (randomList[count].x).GetSymbol (randomList[count].y).SendMessage("ChangeEffect", SendMessageOptions.DontRequireReceiver);
						randomList.RemoveAt(count);
						yield return new WaitForSeconds(0.2f);
					}

					// IDs are replaced only after every effect has played, each becoming ID × 128:
					// ID 20 becomes 2560.
					for (int i = 0; i < m_ReelController.GetCount (); i++) {
						for (int j = 0; j < 3; j++) {
							Symbol symbol = m_ReelController.GetReel (i).GetSymbol (j);
							if (symbol.ID >= 16 && symbol.ID < 1024) {
								m_ReelController.GetReel (i).SetSymbol(j , symbol.ID * 128);
							}
						}
					}
					
					m_FreespinTotalCount = spinData.freeSpin;
					
					int freespinCount = spinData.freeIndex; // 재통신스핀경우
					// The pause after this scales with the total: 8 free spins wait 0.1 × 8 + 0.5
					// = 1.3 seconds, then 1 more second before the choice popup.
					yield return StartCoroutine ( SetFreespins ( true, m_FreespinTotalCount, m_FreespinTotalCount, true) );
					yield return new WaitForSeconds (model.freeSpins.Value * 0.1f +  0.5f);
					yield return new WaitForSeconds (1f);
					yield return StartCoroutine (OpenChoicePopup());

					// choiceNum is read only after the choice popup has closed.
					flagAni[choiceNum-1].gameObject.SetActive(false);
					flagAni[choiceNum-1].StopPlayback();
					flagAni[choiceNum-1].gameObject.SetActive(true);
					flagAni[choiceNum-1].Play("Flag");

					SetMode ("choice"+ choiceNum.ToString() );

					SoundManager.Instance.ResumeBGM();
					// The LCD drops by one before the first free spin starts here.
					yield return StartCoroutine (SetFreespins (true, m_FreespinTotalCount - 1, m_FreespinTotalCount, true));

					// The first free spin runs inside this coroutine. m_State is set so the
					// SpinState loop runs; SpinState sets EndSpinState when the reels stop, and
					// this method then continues with the new result.
					Spin (false, tempJson);
					m_State = SlotState.SpinState;
					yield return StartCoroutine(SpinState());
					m_CurrentSpinResult = model.spinResult.Value;
					SpinResult spinData2 = model.spinResult.Value;
					ulong totalWinCoin2 = winCoinsType == ResultWincoinsType.ALL ? spinData2.totalWinCoin : spinData2.totalWinCoinExceptNotExistLine;
					// A big-win popup is opened here only when the hit type is NONE, because in
					// that case HitSymbolsAndDrawPaylinesCoroutine exits immediately and never
					// checks for a big win itself.
					if( hitSymbolsAllType == ResultHitSymbolsAllType.NONE && IsBigWin ( totalWinCoin2) ) {
						yield return StartCoroutine ( OpenBigwinPopup ( totalWinCoin2 ) ); // 빅윈 팝업

					}

					yield return StartCoroutine ( HitSymbolsAndDrawPaylinesCoroutine ( spinData2 ) ); // 심볼히트 애니메이션 및 페이라인 그리기
					yield return StartCoroutine ( MultiplySymbolsCoroutine ( spinData2 ) ); // 심볼 Multiply 애니메이션
					yield return StartCoroutine(BucksCoroutine(spinData2));
			
					if( totalWinCoin2 > 0 ) {
						EarnCoin ( model.spinResult.Value.totalEarnCoin );
						yield return new WaitForSeconds (1f); // 코인 획득 후 1초 대기
					}
				}
			}
			if ( model.isFreeSpin.Value ) {
				yield return StartCoroutine ( FreespinCoroutine ( spinData ) ); // indepent FreespinCoroutine
			}

			if ( model.isRespinTrigger ) {
				yield return StartCoroutine ( RespinCoroutine ( spinData ) );
			}
			else {
				if ( !model.isFreeSpin.Value || model.isFreeSpinEnd.Value ) {
					// normal mode 로 전환합니다.
					SetMode ( normalMode );
				}

				// The looping hit display restarts only when auto-spin is off, and only outside
				// free spins or after free spins end without restored symbols (LoadSymbols would
				// replace the board).
				if ( !model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols) ) {
					if( model.activateAutoSpin.Value == false ) {
						StartLoopHitSymbolsAndDrawPaylines ();
					}
				}

			}

			m_State = SlotState.IdleState;
			scatterCount = 0;
			if(bClone && data != null) {
				cloneFX.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Applies the same ID × 128 replacement as ResultState to one position.
		/// </summary>
		private void ChangeSymbols(int x, int y) {
			int id = m_ReelController.GetReel (x).GetSymbol (y).ID * 128;
			m_ReelController.GetReel (x).SetSymbol (y, id);
		}

		

		/// <summary>
		/// Draws hits and paylines, then works out the win to display. In free spins or kept
		/// respins, the accumulated total is adjusted by this spin's amounts. A big win reruns the
		/// hit animation around the popup, and when hits were shown the coroutine waits 1.3
		/// seconds.
		/// </summary>
		protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine ( SpinResult spinData )
		{
			if ( hitSymbolsAllType == ResultHitSymbolsAllType.NONE ) {
				yield break;
			}

			List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;
			if ( null != data ) {
				HitSymbols (data, true);
				DrawPaylinesAll ();
			}

			ulong winCoins = 0;
			ulong oriWinCoins = 0;
			if ( multiplyType == ResultMultiplyAnimationType.NONE ) {
				winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
				oriWinCoins = winCoins;

				if ( model.isFreeSpin.Value ) {
					// Example: free total 500, totalWinCoin 120, line-filtered win 100 gives 500 −
					// (120 − 100) = 480.
					winCoins = model.totalFreespinWinCoin.Value - ( spinData.totalWinCoin - winCoins );
				}
				else {
					if (keepWinCoinWhileRespin && model.isRespin) {
						winCoins = model.totalRespinWinCoin.Value - ( spinData.totalWinCoin - winCoins );
					}
				}
			}
			else {
				winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
				oriWinCoins = winCoins;

				if ( model.isFreeSpin.Value ) {
					ulong temp = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
					// Example: free total 500, win 120, unmultiplied win 40 gives 500 − 120 + 40 =
					// 420.
					winCoins = model.totalFreespinWinCoin.Value - temp + winCoins;
				}
				else {
					if (keepWinCoinWhileRespin && model.isRespin) {
						ulong temp = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
						winCoins = model.totalRespinWinCoin.Value - temp + winCoins;
					}
				}
			}

			// jackpot
			winCoins += spinData.totalJackpotCoin;
			oriWinCoins += spinData.totalJackpotCoin;

			// Big-win status uses the unmultiplied amount plus jackpot. The hit sequence runs
			// alongside the popup and is stopped when the popup closes, after which the hits are
			// redrawn.
			if ( IsBigWin ( oriWinCoins ) ) {
				yield return new WaitForSeconds ( symbolAnimationTime );
				ResetSymbols ( true );

				Coroutine hitSymbolsAndDrawPaylinesSeq = StartCoroutine ( HitSymbolsAndDrawPaylinesSequence ( symbolAnimationTime, hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES, true ) ); // loop playback not supported feature
				yield return StartCoroutine ( OpenBigwinPopup ( oriWinCoins ) ); // 빅윈 팝업
				StopCoroutine ( hitSymbolsAndDrawPaylinesSeq );
				ResetSymbols ( true );
				HitSymbols (data, true); // 히트 되었던 심볼 애니메이션을 재실행 시킵니다.
				DrawPaylinesAll ();
			}

			if ( 0 < winCoins ) {
				// winCoins only decides whether this call happens; the value shown is oriWinCoins.
				if ( (false == model.isFreeSpin.Value) || (model.isFreeSpin.Value && 0 < oriWinCoins) ) {
					OnWinSpin ( oriWinCoins );
				}
			}

			if ( 0 < oriWinCoins ) {
				ShowInstantWinCoins ( oriWinCoins );
				PlayWinAndStopSFXSequence ();
			}

			if ( null != data ) {
				yield return new WaitForSeconds ( 1.3f );
			}
			
		}

		/// <summary>
		/// In clone mode only reels 0, 1 and 4 make sounds, which keeps the copied reels 2 and 3
		/// silent. Symbol 1024 plays an escalating sound only when reelIndex − 1 equals
		/// scatterCount: reel 1 with a count of 0 plays sctSFX[0], and reel 2 with a count of 1
		/// plays sctSFX[1]. Any other reel plays sctSFX[0]. One of the wild or stop sounds also
		/// plays in either case.
		/// </summary>
		protected override void OnReelSlowdownEndHandler (int reelIndex, Reel reel) {
			if(!bClone || (bClone && (reelIndex == 0 || reelIndex == 1 || reelIndex == 4))) {
				if(reel.ContainSymbol(1024)) {
					if(reelIndex - 1 == scatterCount) {
						SoundManager.Instance.PlayFX(sctSFX[scatterCount].id, sctSFX[scatterCount].audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);
						scatterCount++;
					} else {
						SoundManager.Instance.PlayFX(sctSFX[0].id, sctSFX[0].audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);
					}

				}
				if(reel.ContainSymbol(512)) {
					SoundManager.Instance.PlayFX(wildSFX[0].id, wildSFX[0].audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);

				} else if(reel.ContainSymbol(65536)) {
					SoundManager.Instance.PlayFX(wildSFX[1].id, wildSFX[1].audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);
				} 
				else
				{
					SoundManager.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);
				}
			}
		}


		/// <summary>
		/// Handles three cases: free-spin start (scatters and LCD), free-spin end (result popup,
		/// restoring the normal look and turning cloning off), and any other spin where a rise in
		/// model.freeSpins means a retrigger.
		/// </summary>
		protected override IEnumerator FreespinCoroutine ( SpinResult spinData )
		{
			if ( true == model.isFreeSpinStart.Value ) {
				yield return StartCoroutine ( ShowScatterSymbols () );
				yield return StartCoroutine ( SetFreespins (true, model.freeSpinCount.Value, model.freeSpins.Value) );
			}
			else if ( true == model.isFreeSpinEnd.Value ) {
				yield return StartCoroutine ( SetFreespins (false, 0, model.freeSpins.Value, true) );

				yield return StartCoroutine ( OpenFreespinsResultPopup () ); // 프리스핀 결과 팝업
				SetMode ( normalMode ); // 프리스핀 상태에서 노멀상태로 전환
				flagAni[choiceNum-1].Play("FlagDisable");
				NormalUI();
				bClone = false;
				ReelCloneSetting();
				cloneFX.gameObject.SetActive(false);

				if ( saveBeforeFreespinSymbols ) {
					LoadSymbols (); // 프리스핀 시작 전에 저장한 심볼상태로 되돌립니다.
					HideHighlightPanel ();
				}

				yield return new WaitForSeconds ( 1.0f );
			}
			else {
				// freespin count가 처음 연출 된 상태에서 증가했을 때
				if ( model.freeSpins.Value > m_FreespinTotalCount ) {
					m_FreespinTotalCount = model.freeSpins.Value;
					yield return StartCoroutine ( ShowScatterSymbols () );
					// RetriggerCoroutine
					int rtCount = 0;
					// Falls back to 0 when the model has no extras.
					if ( m_CaltadorSlotModel.caltadorExtras != null ) {
						rtCount = JsonWrapper.GetInt ( m_CaltadorSlotModel.caltadorExtras, "choice", 0);
					}
					List<int> posList = new List<int>();
					List<Symbol> tempSymbolList = new List<Symbol>();
					// Records the first row holding symbol 1024 on each of reels 1 to 3. The loop
					// below expects exactly three matches, since it indexes three entries.
					for (int i=1; i<4; i++) {
						for(int j=0; j<3; j++) {
							if(reelController.GetReel(i).GetSymbol(j).ID == 1024) {
								tempSymbolList.Add(reelController.GetReel(i).GetSymbol(j));
								posList.Add(j);
								break;
							}
						}
					}
					for(int i=0; i<3; i++) {
						tempSymbolList[i].SetState(SymbolState.ETC_1);
					}
					cloneFX.gameObject.SetActive(false);
					bRetrigger = true;
                    m_RetriggerPopup.ShowRetriggerPopup(rtCount, posList); // 재연출 팝업
					while (bRetrigger) {
						yield return null;
					}
					// Remaining count is total minus freeSpinCount, e.g. 15 − 5 shows 10.
					yield return StartCoroutine ( SetFreespins ( true, m_FreespinTotalCount - model.freeSpinCount.Value, m_FreespinTotalCount ) );
					yield return new WaitForSeconds (1f); // 로직 보정 완료 후 1초 대기
					for(int i=0;i<3;i++) {
						tempSymbolList[i].SetState(SymbolState.NO_HIT);
					}
					yield return new WaitForSeconds(2f);
				}
			}
		}

		/// <summary>
		/// Clamps a negative count to 0. Showing the LCD adds a 0.5 second wait only when it was
		/// hidden; turning it off hides it without waiting. The count is written in either case.
		/// </summary>
		private IEnumerator SetFreespins ( bool isOn, int freeCount, int totalCount, bool bAnim = false )
		{
			if ( freeCount < 0 ) {
				freeCount = 0;
			}

			if ( isOn ) {
				if ( !m_FreeSpinLCD.IsShow ) {
					m_FreeSpinLCD.Show ( true, bAnim );
					yield return new WaitForSeconds ( 0.5f );
				}
			}
			else {
				m_FreeSpinLCD.Show ( false, bAnim );
			}
			m_FreeSpinLCD.SetFreeSpinCount(freeCount, bAnim);
		}


		/// <summary>
		/// Fades back over 1 second and hides the transition effect that ResultState switched on at
		/// free-game entry.
		/// </summary>
		private void NormalUI() {
			freeBg.DOFade(Color.clear, 1f);
			for(int i=0;i<freeCover.Length;i++) {
				freeCover[i].DOFade(Color.clear, 1f);
				regularCover[i].DOFade(Color.white, 1f);
			}
			titleImg.DOFade(Color.white, 1f);
			transitionFX.gameObject.SetActive(false);
			normalParticle.gameObject.SetActive(true);
		}

		/// <summary>
		/// Mirror of NormalUI; it also restarts the camera zoom and plays the frame sound.
		/// </summary>
		private void FreeModeUI() {
			freeBg.DOFade(Color.white, 1f);
			for(int i=0;i<freeCover.Length;i++) {
				freeCover[i].DOFade(Color.white, 1f);
				regularCover[i].DOFade(Color.clear, 1f);
			}
			titleImg.DOFade(Color.clear, 1f);
			transitionAni.StopPlayback();
			transitionAni.Play("CameraZoom");
			normalParticle.gameObject.SetActive(false);


			SoundManager.Instance.PlayFX(frameSfx.id, frameSfx.audioClip, 1f, 1, 0, 0f, 0f, false, 0.3f);
		}

		/// <summary>
		/// Clone mode starts reels 1 to 3 with no delay, gives them a stop delay of −0.01 and gives
		/// reel 0 a stop delay of 2. It also disables rows 0 to 2 of the first acceleration effect.
		/// Turning it off restores stop delays of 0.1 and 0.3. verticalSpins is indexed by reel 1
		/// to 3, so it needs at least four entries.
		/// </summary>
		public void ReelCloneSetting() {
			if(bClone) {
				for (int i=1; i<=3; i++) {
					m_ReelController.GetReelInfo(i).startDelay = 0f;
					m_ReelController.GetReelInfo(i).stopDelay = -0.01f;
					verticalSpins[i].CloneSetting(bClone);
					model.reelAccEffectInfoList[0].enabledRows[i-1] = false;
				}
				m_ReelController.GetReelInfo(0).stopDelay = 2f;
			}
			else {
				for (int i=1; i<=3; i++) {
					m_ReelController.GetReelInfo(i).startDelay = 0f;
					m_ReelController.GetReelInfo(i).stopDelay = 0.1f;
					model.reelAccEffectInfoList[0].enabledRows[i-1] = true;
					verticalSpins[i].CloneSetting(bClone);
				}
				m_ReelController.GetReelInfo(0).stopDelay = 0.3f;
			}
		}

		/// <summary>
		/// Pauses music and waits for the intro variant of the free-spin popup to close;
		/// ResultState starts free-spin music afterwards.
		/// </summary>
		public override IEnumerator OpenFreeGamePopup ()
		{
			SoundManager.Instance.PauseBGM ();
			bool isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot23_FreeSpinPopup> (POPUP_FREESPIN, ( x ) =>
				{
					x.Init (0, FreePopupType.INTRO, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME , ( closeType ) =>
								{
									isDone = true;
								});
				});

			while (!isDone)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Passes this instance to the choice popup and waits for its callback.
		/// </summary>
		public IEnumerator OpenChoicePopup() {
			bool isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot23_ChoicePopup>(POPUP_CHOICE, x =>
				x.Init(this, () => {
					isDone = true;
				})
			);
			while (!isDone) {
				yield return null;
			}
		}

		/// <summary>
		/// Stops music with the given fade. The congratulation variant shows when free spins won
		/// anything and the completed variant when they won 0. Music resumes after the popup
		/// closes.
		/// </summary>
		public override IEnumerator OpenFreespinsResultPopup ()
		{
			SoundManager.Instance.StopBGM ( true, 0.3f );

			bool isDone = false;		
			ulong m_totalFreespinWinCoin = model.totalFreespinWinCoin.Value;
			if ( 0 < m_totalFreespinWinCoin ) {
				PopupManager.Instance.OpenCachedPopup<Slot23_FreeSpinPopup>(POPUP_FREESPIN, ( x ) =>
				{
					x.Init (m_totalFreespinWinCoin, FreePopupType.CONGRATULATION, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME , ( closeType ) =>
						{
							isDone = true;
						});
				});
			}
			else {
				PopupManager.Instance.OpenCachedPopup<Slot23_FreeSpinPopup>(POPUP_FREESPIN, ( x ) =>
				{
					x.Init (0, FreePopupType.COMPLETED, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME , ( closeType ) =>
						{
							isDone = true;
						});
				});
			}

			while (!isDone)
			{
				yield return null;
			}
			SoundManager.Instance.ResumeBGM ();
		}

		/// <summary>
		/// Follows the same open-and-wait flow as OpenChoicePopup.
		/// </summary>
		public IEnumerator DebugOpenChoicePopup() {
			bool isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot23_ChoicePopup>(POPUP_CHOICE, x =>
				x.Init(this, () => {
					isDone = true;
				})
			);
			while (!isDone) {
				yield return null;
			}
		}

		/// <summary>
		/// Runs the base big-win flow first, then this game's own win popup, requesting BIGWIN when
		/// the model's winType is NONE.
		/// </summary>
		public override IEnumerator OpenBigwinPopup ( ulong winCoins )
		{
			yield return StartCoroutine ( base.OpenBigwinPopup ( winCoins ) );
			
			SoundManager.Instance.PauseBGM ();


			WinType t = ( model as CaltadorSlotModel ).winType;
			// ===============================================
			// 빅윈 연출 데이터가 유효하지 않은 경우 BIGWIN으로 요청합니다.
			// ===============================================
			if ( t.Equals(WinType.NONE) ) {
				t = WinType.BIGWIN;
			}
				
			bool isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot23_SlotWinPopup>(POPUP_SLOTWIN, ( a ) =>
				{
					a.Init (winCoins, t, () =>
						{
							isDone = true;
						});
				});


			while (!isDone)
			{
				yield return null;
			}
			SoundManager.Instance.ResumeBGM ();


		}

		/// <summary>
		/// Takes the win type directly, with no base call and no NONE substitution.
		/// </summary>
		private IEnumerator OpenBigWinPopupDebug ( WinType winType, ulong totalWinCoin ) {
			// BGM Off
			SoundManager.Instance.PauseBGM ();

			// open popup
			bool isDone = false;
			PopupManager.Instance.OpenCachedPopup<Slot23_SlotWinPopup>(POPUP_SLOTWIN, ( a ) =>
				{
					a.Init (totalWinCoin, winType, () =>
						{
							isDone = true;
						});
				});

			// 팝업 표시 중 대기
			while ( false == isDone ) {
				yield return null;
			}

			// BGM On
			SoundManager.Instance.ResumeBGM ();
		}
	}
}

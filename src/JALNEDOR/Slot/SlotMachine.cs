/*
 * Runs a reel slot game as a Unity component. Init sets up the symbols, reels, paylines and UI
 * from the model. Enter asks the server to enter the game and set the bet, and the
 * OnSlotMachineEnter message then starts a coroutine state machine that cycles through the Enter,
 * Idle, Spin, EndSpin and Result states, each state naming the next in m_State. IdleState starts
 * spins for respins, free spins or auto spin. SpinState waits for a new server result and stops
 * the reels. ResultState plays the win, multiply, bucks, free-spin and respin steps in a fixed
 * order and then returns to idle. Server calls go through slotHandler and display calls through
 * slotUiHandler, while the model and m_CurrentSpinResult hold the state that all states share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using JALNEDOR;
using JALNEDOR.UI;
using JALNEDOR.Sound;

namespace JALNEDOR.Slot {
	[DisallowMultipleComponent]
	public class SlotMachine : BaseSlotMachine {
		/// <summary>
		/// Read by HandlingReentryFreespins when the player enters while free spins are still
		/// running. CONTINUE switches to freespinMode and restores the HUD and the win display.
		/// NONE leaves everything as it was.
		/// </summary>
		public enum ReentryFreespinsType {
			NONE,
			CONTINUE,
		}

		/// <summary>
		/// Read by HandlingReentryRespin. STICKY_SYMBOLS rebuilds the sticky symbols from
		/// model.enterExtras, starting at index 0.
		/// </summary>
		public enum ReentryRespinType {
			NONE,
			STICKY_SYMBOLS,
		}

		/// <summary>
		/// ALL shows spinData.totalWinCoin. PAYLINES shows totalWinCoinExceptNotExistLine, and the
		/// Ori totals follow the same choice.
		/// </summary>
		public enum ResultWincoinsType {
			ALL,
			PAYLINES
		}

		public enum ResultSkipType {
			NONE = 0,
			CLEAR,
		}

		/// <summary>
		/// NONE skips the first hit display in ResultState. PAYLINES uses
		/// hitReelIndexListExceptNotExistLine and ALL uses hitReelIndexList. PAYLINES also makes
		/// the looping display skip lines whose index is negative.
		/// </summary>
		public enum ResultHitSymbolsAllType {
			NONE = 0,
			ALL,
			PAYLINES,
		}

		/// <summary>
		/// Cadence of the looping display after a result. PAYLINES lights all positions of a line
		/// at once and waits once per line. SYMBOL lights positions one at a time and waits after
		/// each one. NONE disables the loop.
		/// </summary>
		public enum ResultHitSymbolsLoopType {
			NONE = 0,
			PAYLINES,
			SYMBOL,
		}

		/// <summary>
		/// Controls where MultiplySymbolsCoroutine waits multiplyAnimationTime. SYMBOL waits after
		/// each multiply symbol, REEL after each reel that has multiply data, and ALL once at the
		/// end.
		/// </summary>
		public enum ResultMultiplyAnimationType {
			NONE = 0,
			SYMBOL,
			REEL,
			ALL,
		}

		/// <summary>
		/// STICKY_SYMBOLS makes RespinCoroutine lay sticky symbols from spinData.extras after the
		/// respin popup.
		/// </summary>
		public enum ResultRespinSymbolsType {
			NONE,
			STICKY_SYMBOLS,
		}

		/// <summary>
		/// SYMBOL, REEL and ALL follow the same wait pattern as the multiply animation. SCATTER
		/// replaces the extra-symbol animation with the scatter highlight and a free-spin HUD
		/// refresh when extra free spins start.
		/// </summary>
		public enum ResultExtraSymbolAnimationType {
			NONE = 0,
			SYMBOL,
			REEL,
			ALL,
			SCATTER,
		}

		/// <summary>
		/// ALWAYS checks every result for bucks. NO_RESPIN checks only results that did not trigger
		/// a respin.
		/// </summary>
		public enum ResultBucksType {
			NONE,
			ALWAYS,
			NO_RESPIN,
		}

		/// <summary>
		/// ONCE randomizes the mystery symbols in the reel strips a single time in InitReels. EVERY
		/// randomizes them again each time IdleState starts.
		/// </summary>
		public enum RandomMysterySymbolsType {
			NONE,
			ONCE,
			EVERY,
		}

		/// <summary>
		/// SetMode writes these strings into model.mode and into the reel-strip helper.
		/// OnChangeMode compares against normalMode and freespinMode only, so entering a respin
		/// mode starts no new BGM. The respin modes default to the same strings as the main modes,
		/// and SetMode skips a mode that is already set.
		/// </summary>
		[Separator("Mode")]
		[LabelOverride("Normal")]
		public string normalMode = "normal";
		[LabelOverride("Freespin")]
		public string freespinMode = "freespin";
		[LabelOverride("Respin-Normal")]
		public string normalRespinMode = "normal";
		[LabelOverride("Respin-Freespin")]
		public string freespinRespinMode = "freespin";

		[Separator("Re-entry")]
		[LabelOverride("Freespin")]
		public ReentryFreespinsType prevFreespinsHandleType = ReentryFreespinsType.CONTINUE;
		[LabelOverride("Respin")]
		public ReentryRespinType prevRespinHandleType;

		[Separator("Spin Result")]
		[Header("General")]
		[LabelOverride("Result Interval")]
		[Range(0, 20f)] public float resultDelayTime = 0.1f;
		[LabelOverride("Symbol Anim Time")]
		[Range(0, 20f)] public float symbolAnimationTime = 2f;
		[LabelOverride("Win Duration Time")]
		public float winDurationTime = 1f;
		[LabelOverride("Win Delay Time")]
		public float winDelayTime = 1f;
		[LabelOverride("Win SFX Duration")]
		[Range(0, 20f)] public float winSfxDurationTime = 1f;
		[LabelOverride("Show Win Coin")]
		public ResultWincoinsType winCoinsType = ResultWincoinsType.ALL;
		[LabelOverride("Show Hit Symbols")]
		public ResultHitSymbolsAllType hitSymbolsAllType = ResultHitSymbolsAllType.PAYLINES;

		[LabelOverride("Show Hit Loop")]
		public ResultHitSymbolsLoopType loopHitSymbolsAndPaylines = ResultHitSymbolsLoopType.PAYLINES;
		[LabelOverride("Include Paylines")]
		public List<int> includePaylineList = new List<int>();
		public bool resetSymbolsOnResultState;

		public ResultSkipType resultSkipType;

		[Space(4)]
		[Header("Multiply")]
		[LabelOverride("Show Anim")]
		public ResultMultiplyAnimationType multiplyType;
		[LabelOverride("Data Start Index")]
		[Range(0, 64)]
		public int multiplyDataStartIndex;
		[LabelOverride("Anim Time")]
		[Range(0, 20f)] public float multiplyAnimationTime = 2f;
		[Range(0, 30)]
		public int fixedMultiplyValue = 0;
		/// <summary>
		/// Index k of the last entry equal to a symbol's multiply value becomes that symbol's
		/// MULTIPLY state index, and no match gives 0. For example, with [2,3,5] a value of 5 gives
		/// state 2.
		/// </summary>
		public int[] convertMultiplyValueToStateIndexList;
		[Tooltip("If Size is 0, then extra values are used as multiply value.")]
		public MultiplySymbolInfo[] convertSymbolIDToMultiplyValue;

		[LabelOverride("Keep WinCoin")]
		public bool keepWinCoinWhileRespin = true;

		/// <summary>
		/// When true, ResultState clears all sticky symbols as soon as a result did not trigger a
		/// respin.
		/// </summary>
		public bool removeAllStickySymbolsNoRespin = true;	

		[Space(4)]
		[Header("Respin")]
		[LabelOverride("Type")]
		public ResultRespinSymbolsType respinType;
		[LabelOverride("Data Start Index")]
		[Range(0, 64)]
		public int respinDataStartIndex;

		[Space(4)]
		[Header("Freespin")]
		[LabelOverride("Start Delay")]
		public float freeSpinStartDelay;
		[LabelOverride("End Delay")]
		public float freeSpinEndDelay;
		[HideInInspector]
		public bool activeFreespinHudAfterPopup;

		[LabelOverride("Anim Type")]
		public ResultExtraSymbolAnimationType extraSymbolType;
		[Space(4)]
		[Header("Extra Symbol")]
		[LabelOverride("Anim Time")]
		[Range(0, 20f)] public float extraSymbolAnimationTime = 1f;
		[LabelOverride("Fixed Value")]
		[Range(0, 20f)] public int fixedExtraSymbolValue = 1;

		[Space(4)]
		[Header("Bucks")]
		[LabelOverride("Type")]
		public ResultBucksType bucksType = ResultBucksType.NONE;
		[Range(0, 20f)]
		public int minimumBucksCount = 4;
		
		[Space(4)]
		[Header("ETC")]
		public bool saveBeforeFreespinSymbols = true;
		public RandomMysterySymbolsType randomizeMysterySymbolsType = RandomMysterySymbolsType.ONCE;

		[Separator("Sound")]

		[Header("BGM")]
		public AudioClip normalBGM;
		public AudioClip freespinBGM;

		[Header("SFX")]
		public SFXAudioClipInfo introSFX;
		public SFXAudioClipInfo spinSFX;
		public SFXAudioClipInfo stopSFX;
		public SFXAudioClipInfo winSFX;
		public SFXAudioClipInfo winStopSFX;
		public SFXAudioClipInfo multiplySFX;
		public SFXAudioClipInfo scatterHitSFX;
		public SFXAudioClipInfo extraSFX;
		public SFXAudioClipInfo stickySFX;
		public SFXAudioClipInfo respinSFX;
		public SFXAudioClipInfo bucksSFX;

		[Space(20)]
		protected ReelController m_ReelController;
		/// <summary>
		/// Collected from the whole hierarchy under transform.root, inactive objects included.
		/// Other code can add or remove HUDs through AddInstantWinCoin and RemoveInstantWinCoin.
		/// </summary>
		private List<IInstantWinCoinHUD> m_InstantWinCoinHUDList;
		/// <summary>
		/// Only components under this object that GetComponentsInChildren finds, which by default
		/// leaves out inactive objects.
		/// </summary>
		private IHighlightPanel[] m_HighlightPanelArray;
		
		/// <summary>
		/// Builds each reel's strip. With no target, the strip is random; with a result, it is
		/// built from that result's symbols for the current mode.
		/// </summary>
		private ReelStripsHelper m_ReelStripsHelper;

		public ReelController reelController {
			get { return m_ReelController; }
		}

		[HideInInspector]
		public bool ignoreForceStop;

		[HideInInspector]
		public bool ignoreStop;

		public IPaylines paylines { get; private set; }

		protected SlotState m_State;
		/// <summary>
		/// Set when ResultState begins. IdleState and SpinState compare it with model.spinResult to
		/// tell a result already shown from a new one.
		/// </summary>
		protected SpinResult? m_CurrentSpinResult;
		/// <summary>
		/// Handle of the looping hit display, kept so that StopLoopHitSymbolsAndDrawPaylines can
		/// end it before the next spin.
		/// </summary>
		protected Coroutine m_HitSymbolsAndDrawPaylinesSeq;

		/// <summary>
		/// Both arrays are indexed [reel, row]. The sticky array holds 0 where a cell had no sticky
		/// symbol.
		/// </summary>
		private int[,] m_SaveSymbolIdList;
		private int[,] m_SaveStickySymbolIdList;

		protected bool m_IsResultSkip;

		/// <summary>
		/// Order matters here. The reels must exist before the paylines, because InitPayliens
		/// passes reelController, which InitReels assigns. The paylines are added to the model
		/// before any setup runs.
		/// </summary>
		public override void Init(BaseSlotModel model, ISlotHandler slotHandler, ISlotUiHandler slotUiHandler) {
			base.Init(model, slotHandler, slotUiHandler);

			for (int i = 0; i < includePaylineList.Count; i++) {
				model.IncludePaylineForWinPay(includePaylineList[i]);
			}

			InitSymbolsManager();
			InitReels();
			InitPayliens();
			InitUI();

			// BroadcastMessage reaches every component on this GameObject and its children.
			// DontRequireReceiver avoids an error when none of them handles the message.
			BroadcastMessage("OnSlotMachineInit", this, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Each failure path ends in Exit: no enter data, enter data the model cannot parse, or a
		/// bet the server rejects. Only full success broadcasts OnSlotMachineEnter, and that
		/// message starts the state machine on this same component.
		/// </summary>
		public override void Enter() {
			RequestSlotEnter((enterJsonData) => {
				if (enterJsonData != null) {
					if (model.ParseEnterData(enterJsonData)) {
						ulong bet = model.lineBet.Value; 
						SetBet(bet, (betSuceess) => {
							if (betSuceess) {
								BroadcastMessage("OnSlotMachineEnter", SendMessageOptions.DontRequireReceiver);
							} else {
								Exit();
							}
						});
						
					} else {
						Exit();
					}
				} else {
					Exit();
				}
			});
		}

		private void InitSymbolsManager() {
			SymbolManager.Instance.Init(model.symbolInfoList.ToArray(), 5);
		}

		/// <summary>
		/// Each reel receives a random strip from the helper and a random start position.
		/// Random.Range with integers excludes the upper bound, so the start is between 0 and
		/// length-1.
		/// </summary>
		private void InitReels() {
			m_ReelController = GetComponentInChildren<ReelController>();

			// The helper starts with the literal "normal" mode. SetMode overwrites helper.mode
			// later.
			m_ReelStripsHelper = new ReelStripsHelper(model.reelStripList, model.mysterySymbolsList, "normal");

			if(randomizeMysterySymbolsType == RandomMysterySymbolsType.ONCE) {
				m_ReelStripsHelper.SetRandomMysterySymbols();
			}

			for (int i = 0; i < reelController.GetCount(); i++) {
				ReelStrips reelStrip = m_ReelStripsHelper.CreateReelStrips(i);
				reelStrip.Jump(Random.Range(0, reelStrip.length));

				reelController.GetReel(i).SetReelStrips(reelStrip);
			}

			reelController.Init();

			// These subscriptions are removed in OnSlotMachineExit.
			m_ReelController.onSlowdownEnd += OnReelSlowdownEndHandler;
			m_ReelController.onSlowdownStart += OnReelSlowdownStartHandler;
			m_ReelController.onEnd += OnReelEndHandler;
			m_ReelController.onIdle += OnReelIdleHandler;
			m_ReelController.onSpin += OnReelSpinHandler;
		}

		private void InitPayliens() {
			paylines = GetComponentInChildren<IPaylines>();
			if (paylines != null) {
				paylines.Init(reelController, model.paylines);
			}
		}

		/// <summary>
		/// When the model includes its own slot UI, slotUiHandler is cleared. Every On... UI
		/// forwarder below then returns without doing anything.
		/// </summary>
		private void InitUI() {
			if (model.includeSlotUI) {
				slotUiHandler = null;
			}

			m_InstantWinCoinHUDList = new List<IInstantWinCoinHUD>();
			IInstantWinCoinHUD[] instantWinCoinHUDArray = transform.root.GetComponentsInChildren<IInstantWinCoinHUD>(true);
			foreach (IInstantWinCoinHUD instantWinCoinHUDItem in instantWinCoinHUDArray) {
				m_InstantWinCoinHUDList.Add(instantWinCoinHUDItem);
			}

			m_HighlightPanelArray = GetComponentsInChildren<IHighlightPanel>();
		}

		/// <summary>
		/// The state machine starts before the reentry checks, but its first state only waits one
		/// frame, so the mode and HUD are set before IdleState can spin.
		/// </summary>
		protected virtual void OnSlotMachineEnter() {
			m_State = SlotState.EnterState;
			StartCoroutine(FSMCoroutine());
			HideInstantWinCoinsText();

			string enterMode = model.mode.Value;
			if(model.isFreeSpin.Value) {
				HandlingReentryFreespins();
			}

			if (model.isRespinTrigger) {
				HandlingReentryRespin();
			}

			// normalMode is forced only when model.mode still holds the value it had on entry. A
			// reentry handler that wrote a different mode string keeps that mode.
			if(enterMode == model.mode.Value) {
				SetMode(normalMode, true);
			}

			PlayIntroSFX();
		}

		protected virtual void OnSlotMachineExit() {
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.StopFxAll();

			// Null check for when InitReels never ran.
			if (m_ReelController != null) {
				m_ReelController.onSlowdownEnd -= OnReelSlowdownEndHandler;
				m_ReelController.onSlowdownStart -= OnReelSlowdownStartHandler;
				m_ReelController.onEnd -= OnReelEndHandler;
				m_ReelController.onIdle -= OnReelIdleHandler;
				m_ReelController.onSpin -= OnReelSpinHandler;
			}
		}

		protected virtual void OnDestroy() {
			SymbolManager.Instance.Release();
		}

		#region Exit Section
		/// <summary>
		/// OnSlotMachineExit is broadcast first, so sound stops and the reel events are released
		/// before the server call. A pending respin or unfinished free spins cause a give-up
		/// request; any other state sends a plain leave.
		/// </summary>
		public void Exit() {
			BroadcastMessage("OnSlotMachineExit", SendMessageOptions.DontRequireReceiver);

			if (model.isRespinTrigger || (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)) {
				RequestSlotGiveUp();
			} else {
				RequestSlotLeave();
			}

			OnExit();
		}
		#endregion

		#region Mode Section
		/// <summary>
		/// Null or empty modes are ignored. An unchanged mode is ignored unless force is set, and
		/// force is used on entry to replay the BGM. A call with one argument, SetMode(x), binds to
		/// the one-parameter overload below, which passes force false.
		/// </summary>
		protected void SetMode(string mode, bool force = false) {
			if (string.IsNullOrEmpty(mode) || (string.Equals(GetMode(), mode) && !force)) {
				return;
			}

			model.mode.Value = mode;
			m_ReelStripsHelper.mode = mode;

			OnChangeMode(mode);
		}

		protected void SetMode(string id) {
			SetMode(id, false);
		}

		protected string GetMode() {
			return model.mode.Value;
		}

		/// <summary>
		/// Any mode other than normalMode and freespinMode, such as a separate respin mode, leaves
		/// the current BGM playing.
		/// </summary>
		protected virtual void OnChangeMode(string mode) {
			if(string.Equals(mode, normalMode)) {
				PlayNormalBGM();
			} else if(string.Equals(mode, freespinMode)) {
				PlayFreespinBGM();
			}
		}
		#endregion

		#region Pay Table Section
		protected virtual void OnClickPayTable() {
		}
		#endregion

		#region State Section
		/// <summary>
		/// StartCoroutine(string) finds the coroutine method by name on this component, so each
		/// SlotState member must have exactly the name of a state method, and subclass overrides
		/// are picked up. A state that ends without changing m_State simply runs again. The slot
		/// handler is notified before every state.
		/// </summary>
		IEnumerator FSMCoroutine() {
			while (true) {
				string nextState = m_State.ToString();
				OnStateChange(m_State);
				yield return StartCoroutine(nextState);
			}
		}

		public SlotState GetCurrentState() {
			return m_State;
		}

		protected virtual IEnumerator EnterState() {
			yield return null;
			m_State = SlotState.IdleState;
		}

		/// <summary>
		/// Priority is respin first, then unfinished free spins, then auto spin. The state moves to
		/// SpinState when the reels spin, whatever started them, so a Spin call from a button also
		/// leaves idle.
		/// </summary>
		protected virtual IEnumerator IdleState() {
			if(m_State == SlotState.IdleState) {
				if(randomizeMysterySymbolsType == RandomMysterySymbolsType.EVERY) {
					m_ReelStripsHelper.SetRandomMysterySymbols();
				}
			}
			while (m_State == SlotState.IdleState) {
				if (model.isRespinTrigger) {
					Spin();
				} else if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value) {
					// While the model still holds the result already shown, the HUD shows the
					// upcoming spin number. For example, a count of 3 of 10 displays as 4 of 10;
					// on reentry, m_CurrentSpinResult is null and the count is shown unchanged.
					if (m_CurrentSpinResult != null && m_CurrentSpinResult == model.spinResult) {
						SetFreespins(true, model.freeSpinCount.Value + 1, model.freeSpins.Value);
					} else {
						SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value);
					}
					Spin();
				} else if (model.activateAutoSpin.Value) {
					// When auto spin runs out of coins, MoreCoin is called and auto spin is turned
					// off, so the machine stays idle.
					if (CheckCoin()) {
						Spin();
					} else {
						MoreCoin();
						model.activateAutoSpin.Value = false;
					}
				}

				if (reelController.IsSpin()) {
					m_State = SlotState.SpinState;
				}

				yield return null;
			}
		}

		/// <summary>
		/// The previous result's instant win, paylines and loop are cleared before anything else,
		/// so nothing from the last spin is left on screen while the reels run.
		/// </summary>
		protected virtual IEnumerator SpinState() {
			PlaySpinSFX();

			HideInstantWinCoinsText();
			ClearPaylines();
			StopLoopHitSymbolsAndDrawPaylines();
			if (keepWinCoinWhileRespin) {
				// With keepWinCoinWhileRespin, the win display is reset to 0 only at a plain spin,
				// after free spins have ended, or when a respin chain ends outside free spins. It
				// keeps its value during ongoing free spins and respin chains.
				if(
					(!model.isFreeSpin.Value && !model.isRespinTrigger ||
						(model.isFreeSpinEnd.Value && !model.isRespinTrigger) ||
						(model.isRespinEnd && (!model.isFreeSpin.Value || model.isFreeSpinEnd.Value) || 
						(model.isFreeSpinEnd.Value && model.isRespinTrigger)))) {
					OnWinSpin(0);
				}
			} else if (!model.isFreeSpin.Value) {
				OnWinSpin(0);
			}

			// The highlight panel stays visible while sticky symbols remain on the reels.
			ResetSymbols(!ContainsStickySymbols());

			bool isForceStop = false;
			bool isStop = false;

			while (m_State == SlotState.SpinState) {
				// The force-stop hook runs at most once per spin.
				if (!isForceStop && reelController.IsForceStop()) {
					isForceStop = true;
					OnForceStopHandler();
				}

				if (reelController.IsSpin() == false) {
					m_State = SlotState.EndSpinState;
				}

				// A non-null result that differs from the one already shown means the server
				// answer has arrived. The reels are then told to stop exactly once. Spin cleared
				// model.spinResult, so this waits for the new answer.
				if (!isStop && model.spinResult != null && (m_CurrentSpinResult == null || m_CurrentSpinResult != model.spinResult)) {
					StopSpin();
					isStop = true;
					OnStopHandler();
				}

				yield return null;
			}
		}

		protected virtual IEnumerator EndSpinState() {
			StopSpinSFX();

			yield return new WaitForSeconds(resultDelayTime);

			m_State = SlotState.ResultState;
		}

		/// <summary>
		/// m_CurrentSpinResult is set first so that IdleState and SpinState treat this result as
		/// shown. The steps run in order: big win popup, hit display, multiply, bucks, then free
		/// spins or payout, then respin or mode change and the loop.
		/// </summary>
		protected virtual IEnumerator ResultState() {
			m_CurrentSpinResult = model.spinResult;

			SpinResult spinData = model.spinResult.Value;

			if (removeAllStickySymbolsNoRespin) {
				if (ContainsStickySymbols() && !model.isRespinTrigger) {
					RemoveAllStickySymbols();
				}
			}

			// The big win check uses the same total that winCoinsType selects for display.
			ulong totalWinCoin = (winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine);
			bool isBigWin = IsBigWin(totalWinCoin);

			if(isBigWin) {
				yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));
			}

			yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

			yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));

			yield return StartCoroutine(BucksCoroutine(spinData));

			ClearPaylines();

			// Outside free spins each result pays its totalEarnCoin immediately. Inside free
			// spins, FreespinCoroutine pays totalFreespinWinCoin once when they end.
			if (model.isFreeSpin.Value) {
				yield return StartCoroutine(FreespinCoroutine(spinData));
			} else {
				EarnCoin(model.spinResult.Value.totalEarnCoin);
			}

			if (model.isRespinTrigger) {
				yield return StartCoroutine(RespinCoroutine(spinData));
			} else {
				if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value) {
					SetMode(freespinMode);
				} else {
					SetMode(normalMode);
				}

				// The loop is not started when symbols were restored after free spins, because the
				// reels then show the saved symbols rather than this result's symbols.
				if (model.isFreeSpin.Value == false || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols)) {
					StartLoopHitSymbolsAndDrawPaylines();
				}
			}

			m_State = SlotState.IdleState;
		}

		#endregion

		#region Pay Result
		/// <summary>
		/// Runs only when totalWinCoin differs from totalOriWinCoin, that is, when the result's pay
		/// was changed by multipliers. The win display climbs from the pay before multipliers, one
		/// multiply symbol at a time.
		/// </summary>
		protected virtual IEnumerator MultiplySymbolsCoroutine(SpinResult spinData) {
			if(multiplyType == ResultMultiplyAnimationType.NONE) {
				yield break;
			}

			if (spinData.totalWinCoin != spinData.totalOriWinCoin) {
				Dictionary<int, MultiplyDataGroup> multiDataDic = null;
				if (fixedMultiplyValue > 0) {
					multiDataDic = ConvertMultiplyData(fixedMultiplyValue);
				} else {
					int totalMultipleCount = model.reelColumn * model.reelRow;
					long[] multiplyArray = new long[totalMultipleCount];
					for (int i = 0; i < totalMultipleCount; i++) {
						int multiplySymbolIndex = (int)spinData.extras[i + multiplyDataStartIndex];

						if (convertSymbolIDToMultiplyValue.Length > 0) {
							multiplyArray[i] = 0;
							MultiplySymbolInfo[] multiplySymbolInfos = convertSymbolIDToMultiplyValue;
							foreach (MultiplySymbolInfo multiplySymbolInfo in multiplySymbolInfos) {
								if (multiplySymbolIndex == multiplySymbolInfo.symbolIndex) {
									multiplyArray[i] = multiplySymbolInfo.multiplyValue;
									break;
								}
							}
						} else {
							multiplyArray[i] = multiplySymbolIndex;
						}
					}
					multiDataDic = ConvertMultiplyData(multiplyArray);
				}

				ulong pureWinCoin = spinData.totalOriWinCoin;
				ulong winCoin = pureWinCoin;
				if(model.totalFreespinWinCoin.Value != 0) {
					if(model.isFreeSpin.Value) {
						// During free spins, the start value is the running total minus this
						// spin's multiplier bonus. For example, a total of 500 with totalWinCoin
						// 120 and totalOriWinCoin 40 starts at 420 and climbs back to 500.
						winCoin = model.totalFreespinWinCoin.Value - spinData.totalWinCoin + spinData.totalOriWinCoin; 
					} else {
						winCoin = pureWinCoin;
					}
				} else if(model.totalRespinWinCoin.Value != 0) {
					if(keepWinCoinWhileRespin && model.isRespin) {
						winCoin = model.totalRespinWinCoin.Value - spinData.totalWinCoin + spinData.totalOriWinCoin; 
					} else {
						winCoin = pureWinCoin;
					}
				}

				// Reels are visited left to right. Reels without a group in the dictionary have no
				// multiply coins and are skipped.
				for (int i = 0; i < model.reelColumn; i++) {
					if (multiDataDic.ContainsKey(i)) {
						MultiplyDataGroup multiData = multiDataDic[i];
						for (int j = 0; j < multiData.datas.Count; j++) {
							MultiplyData data = multiData.datas[j];
							pureWinCoin += data.coins;
							winCoin += data.coins;
							OnWinSpin(winCoin);
							ShowInstantWinCoins(pureWinCoin);

							int stateIndex = 0;
							if (convertMultiplyValueToStateIndexList != null) {
								for (int k = 0; k < convertMultiplyValueToStateIndexList.Length; k++) {
									if (convertMultiplyValueToStateIndexList[k] == data.multiplyValue) {
										stateIndex = k;
									}
								}
							}

							Symbol symbol = data.symbol;
							symbol.SetState(SymbolState.MULTIPLY, stateIndex);
							if (multiplyType == ResultMultiplyAnimationType.SYMBOL) {
								PlayMultiplySFX();
								yield return new WaitForSeconds(multiplyAnimationTime);
							}
						}

						if (multiplyType == ResultMultiplyAnimationType.REEL) {
							PlayMultiplySFX();
							yield return new WaitForSeconds(multiplyAnimationTime);
						}
					}
				}

				if (multiplyType == ResultMultiplyAnimationType.ALL) {
					PlayMultiplySFX();
					yield return new WaitForSeconds(multiplyAnimationTime);
				}
			}
		}

		/// <summary>
		/// Rows holding scatter symbols get HIT and every other row gets NO_HIT. true is passed in
		/// the position that HitSymbols uses for ignoreStickySymbols.
		/// </summary>
		protected virtual IEnumerator ShowScatterSymbols() {
			ResetSymbols(false);

			List<List<int>> indexList = new List<List<int>>();
			for (int i = 0; i < reelController.GetCount(); i++) {
				List<int> subIndexList = new List<int>();
				indexList.Add(subIndexList);
				Reel reel = reelController.GetReel(i);
				for (int j = 0; j < reel.activeSymbolCount; j++) {
					if (reel.GetSymbol(j).scatter) {
						subIndexList.Add(j);
					}
				}
			}

			ShowHighlightPanel();
			reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT, SymbolState.NO_HIT, true);
			PlayScatterHitSFX();
			yield return new WaitForSeconds(symbolAnimationTime);
		}

		/// <summary>
		/// Rows are scanned bottom to top on each reel. Every extra symbol also refreshes the
		/// free-spin HUD from the model's current count.
		/// </summary>
		protected virtual IEnumerator ShowExtraSymbols() {
			if(extraSymbolType == ResultExtraSymbolAnimationType.NONE) {
				yield break;
			}
			
			ShowHighlightPanel();

			bool isHit = false;
			for (int i = 0; i < reelController.GetCount(); i++) {
				bool isReelHit = false;
				Reel reel = reelController.GetReel(i);
				for (int j = model.reelRow - 1; j >= 0; j--) {
					Symbol scatterSymbol = reel.GetSymbol(j);
					if (scatterSymbol.extra) {
						isHit = true;
						isReelHit = true;
						scatterSymbol.SetState(SymbolState.EXTRA, 0);
						OnFreespinProgress(model.freeSpinCount.Value, model.freeSpins.Value);
						if (extraSymbolType == ResultExtraSymbolAnimationType.SYMBOL) {
							PlayExtraSFX();
							yield return new WaitForSeconds(extraSymbolAnimationTime);
						}
					}
				}

				if (isReelHit && extraSymbolType == ResultExtraSymbolAnimationType.REEL) {
					PlayExtraSFX();
					yield return new WaitForSeconds(extraSymbolAnimationTime);
				}
			}

			if (isHit && extraSymbolType == ResultExtraSymbolAnimationType.ALL) {
				PlayExtraSFX();
				yield return new WaitForSeconds(extraSymbolAnimationTime);
			}
		}

		/// <summary>
		/// Each cell's id is read from extras at widthIndex plus startIndex. An id of 0 means no
		/// sticky symbol at that cell, and indices past the end of extras are skipped.
		/// </summary>
		protected virtual IEnumerator ShowStickySymbolsForRespin(List<long> extras, int startIndex = 0, bool showHighlightPanel = true) {
			int rowIndex = -1;
			for (int i = 0; i < model.reelColumn * model.reelRow; i++) {
				// reelIndex comes from the converted index modulo reelColumn. rowIndex starts at
				// -1 and counts how many times a converted index has landed on reel 0.
				int widthIndex = SlotUtil.ConvertPosIndex(i, model.reelColumn, model.reelRow);
				int reelIndex = widthIndex % model.reelColumn;
				if (reelIndex == 0) {
					rowIndex++;
				}

				if (widthIndex + startIndex >= extras.Count) {
					continue;
				}

				int id = (int)extras[widthIndex + startIndex];
				if (id != 0) {
					Reel reel = reelController.GetReel(reelIndex);
					reel.SetSymbol(rowIndex, id);
					reel.AddStickySymbol(rowIndex);
				}
			}

			if (showHighlightPanel) {
				ShowHighlightPanel();
			}

			PlayStickySFX();
			yield return new WaitForSeconds(symbolAnimationTime);
			HideHighlightPanel();
		}

		/// <summary>
		/// The amount sent to the win display has this spin's multiplier bonus taken out, so that
		/// MultiplySymbolsCoroutine can add it back in steps. The instant win coin shows this
		/// spin's amount only.
		/// </summary>
		protected virtual IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData) {
			if(hitSymbolsAllType == ResultHitSymbolsAllType.NONE) {
				yield break;
			}

			List<List<int>> data = (hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList);
			if(data != null) {
				HitSymbols(data);
				DrawPaylinesAll();
				PlayWinAndStopSFXSequence();
			}

			ulong winCoins = 0;
			ulong oriWinCoins = 0;

			if(multiplyType == ResultMultiplyAnimationType.NONE) {  
				winCoins = (winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine);
				oriWinCoins = winCoins;
				if(model.isFreeSpin.Value) {
					// During free spins the running total is shown, minus whatever part of this
					// spin winCoinsType leaves out. For example, a running total of 300 with a
					// spin total of 50, of which 40 is included, shows 290.
					winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
				} else if(keepWinCoinWhileRespin && model.isRespin) {
					winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
				}
			} else {
				winCoins = (winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine);
				oriWinCoins = winCoins;
				if(model.isFreeSpin.Value) {
					ulong totalWinCoin = (winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine);
					// With multipliers, the multiplied total is swapped for the Ori total. For
					// example, 500 - 120 + 40 shows 420.
					winCoins = model.totalFreespinWinCoin.Value - totalWinCoin + winCoins;
				} else if(keepWinCoinWhileRespin && model.isRespin) {
					ulong totalWinCoin = (winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine);
					winCoins = model.totalRespinWinCoin.Value - totalWinCoin + winCoins;
				}
			}

			winCoins += spinData.totalJackpotCoin;
			oriWinCoins += spinData.totalJackpotCoin;
			
			if (winCoins > 0) {
				// During free spins the display is updated only when this spin itself won, so a
				// losing free spin leaves the running total unchanged on screen.
				if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0)) {
					OnWinSpin(winCoins);
				}
			}

			if(oriWinCoins > 0) {
				ShowInstantWinCoins(oriWinCoins);
			}
			
			if(data != null) {
				yield return new WaitForSeconds(symbolAnimationTime);
			}
		}

		/// <summary>
		/// The win sound coroutine is started but not awaited, so it runs alongside the symbol
		/// animation.
		/// </summary>
		protected virtual void PlayWinAndStopSFXSequence() {
			StartCoroutine(PlayWinSFXCoroutine());
		}

		protected virtual IEnumerator PlayWinSFXCoroutine() {
			PlayWinSFX();
			yield return new WaitForSeconds(winSfxDurationTime);
			StopWinSFX();
			PlayWinStopSFX();
		}
		#endregion

		#region Refactoring
		/// <summary>
		/// The largest bucks value across all payline hits is compared with minimumBucksCount. For
		/// example, hits carrying 2, 5 and 3 bucks with a minimum of 4 open the popup with 5.
		/// </summary>
		protected virtual IEnumerator BucksCoroutine(SpinResult spinData) {
			if(bucksType == ResultBucksType.NONE) {
				yield break;
			}

			if((bucksType == ResultBucksType.NO_RESPIN && !model.isRespinTrigger) || 
			(bucksType == ResultBucksType.ALWAYS)) {
				int bucks = 0;
				for(int i=0; i<spinData.paylineHitDataList.Count; i++) {
					PaylineHitInfo paylineHitInfo = spinData.paylineHitDataList[i];
					int paylineHitBucks = paylineHitInfo.bucks;
					if(paylineHitBucks > bucks) {
						bucks = paylineHitBucks;
					}
				}

				if(bucks >= minimumBucksCount) {
					PlayBucksSFX();
					yield return StartCoroutine(OpenBucksPopup(bucks));
				}
			}
		}

		/// <summary>
		/// Only the first matching branch runs, checked in this order: free spins start, free spins
		/// end, extra free spins start.
		/// </summary>
		protected virtual IEnumerator FreespinCoroutine(SpinResult spinData) {
			if(model.isFreeSpinStart.Value) {
				if(saveBeforeFreespinSymbols) {
					// This snapshot is of the reels as they stand on the triggering result, taken
					// before the scatter highlight changes symbol states.
					SaveSymbols();
				}

				yield return StartCoroutine(ShowScatterSymbols());

				if(activeFreespinHudAfterPopup) {
					yield return StartCoroutine(OpenFreeGamePopup());
					SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value);
					SetMode(freespinMode);
				} else { 	
					SetMode(freespinMode);
					SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value);
					yield return StartCoroutine(OpenFreeGamePopup());
				}

				yield return new WaitForSeconds(freeSpinStartDelay);
			} else if(model.isFreeSpinEnd.Value) {
				yield return StartCoroutine(OpenFreespinsResultPopup());
				// The HUD is hidden and the whole free-spin total is paid once. The saved reels
				// are then restored so play resumes with the symbols saved at the start.
				SetFreespins(false, 0, 0);
				EarnCoin(model.totalFreespinWinCoin.Value);
				SetMode(normalMode);
				if(saveBeforeFreespinSymbols) {
					LoadSymbols();
					HideHighlightPanel();
				}
			} else if(model.isExtraFreeSpinStart.Value) {
				ResetSymbols(true);
				if (extraSymbolType == ResultExtraSymbolAnimationType.SCATTER) {
					yield return StartCoroutine(ShowScatterSymbols());
					SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value);
				} else {
					yield return StartCoroutine(ShowExtraSymbols());
				}
				yield return StartCoroutine(OpenExtraPopup());
			}
		}

		/// <summary>
		/// The sticky symbol display is started but not awaited. ResultState therefore returns to
		/// IdleState, which spins again for a pending respin, while the display is still running.
		/// </summary>
		protected virtual IEnumerator RespinCoroutine(SpinResult spinData) {
			SetMode(model.isFreeSpin.Value ? freespinRespinMode : normalRespinMode);
			ResetSymbols(true);
			PlayRespinSFX();
			yield return StartCoroutine(OpenRespinPopup());
			if (respinType == ResultRespinSymbolsType.STICKY_SYMBOLS) {
				StartCoroutine(ShowStickySymbolsForRespin(spinData.extras, respinDataStartIndex));
			}
		}
		#endregion

		#region Loop Result
		/// <summary>
		/// The loop runs only outside free spins or after they end, and never while a respin is
		/// pending. Any previous loop is stopped first, so only one runs at a time.
		/// </summary>
		protected virtual void StartLoopHitSymbolsAndDrawPaylines() {
			if(model.spinResult == null || model.isRespinTrigger) {
				return;
			}

			if(loopHitSymbolsAndPaylines != ResultHitSymbolsLoopType.NONE && model.spinResult.Value.hitReelIndexList != null) {
				if((!model.isFreeSpinStart.Value && !model.isFreeSpin.Value) || (model.isFreeSpinEnd.Value && model.isFreeSpin.Value)) {
					StopLoopHitSymbolsAndDrawPaylines();
					m_HitSymbolsAndDrawPaylinesSeq = StartCoroutine(HitSymbolsAndDrawPaylinesSequence(symbolAnimationTime, hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES));
				}
			}
		}

		protected virtual void StopLoopHitSymbolsAndDrawPaylines() {
			if(m_HitSymbolsAndDrawPaylinesSeq != null) {
				StopCoroutine(m_HitSymbolsAndDrawPaylinesSeq);
				m_HitSymbolsAndDrawPaylinesSeq = null;
			}
		}

		protected virtual void ClearPaylines() {
			if(paylines != null) {
				paylines.Clear();
			}
		}
		#endregion

		#region Bet
		/// <summary>
		/// onComplete receives true only when data came back and the model parsed it. The bet
		/// display is updated only in that case.
		/// </summary>
		public void SetBet(ulong bet, System.Action<bool> onComplete = null) {
			int prevBetChansIndex = model.betChansIndex.Value;
			RequestSlotBet(bet, (jsonData) => {
				bool isSuccess = false;
				if(jsonData != null) {
					isSuccess = model.ParseBetData(jsonData);
					if(isSuccess) {
						OnBetChange(model.totalBet.Value);
					}
				}

				if(onComplete != null) {
					onComplete(isSuccess);
				}
			});
		}

		/// <summary>
		/// Walks the bet lists of model.betchans as one flat sequence. For example, with
		/// [[1,2],[5,10]], channel 0 index 1 gives 5, the first bet of channel 1. At the last bet
		/// the current bet is returned.
		/// </summary>
		public ulong GetNextBet()
		{
			if(IsLastBet()) {
				return model.lineBet.Value;
			}

			ulong nextBet = ( ( model.lineBetIndex.Value + 1) >= model.betchans[model.betChansIndex.Value].Count) ? model.betchans[model.betChansIndex.Value + 1][0] : model.betchans[ model.betChansIndex.Value ][ model.lineBetIndex.Value + 1 ];

			return nextBet;
		}

		/// <summary>
		/// Mirror of GetNextBet. For example, with [[1,2],[5,10]], channel 1 index 0 gives 2, the
		/// last bet of channel 0. At the first bet the current bet is returned.
		/// </summary>
		public ulong GetPrevBet()
		{
			if(IsFirstBet()) {
				return model.lineBet.Value;
			}

			ulong prevBet = model.lineBetIndex.Value == 0 ? model.betchans[model.betChansIndex.Value-1][model.betchans[model.betChansIndex.Value-1].Count-1] : model.betchans[ model.betChansIndex.Value ][ model.lineBetIndex.Value - 1 ];

			return prevBet;
		}

		public bool IsFirstBet()
		{
			return model.lineBetIndex.Value == 0 && model.betChansIndex.Value == 0;
		}

		public bool IsLastBet()
		{
			return model.betChansIndex.Value >= model.betChansMaxIndex.Value && (model.lineBetIndex.Value >= model.lineBetMaxIndex.Value);
		}
		#endregion

		#region Spin
		public virtual void Spin() {
			// The cast picks the (bool, Action) overload. A bare null would also fit the JsonData
			// and int[] overloads, and the call would not compile.
			Spin(true, (System.Action<bool>)null);
		}

		public virtual void Spin(bool enableAutoPay, System.Action<bool> onCompleteCallback = null) {
			Spin(enableAutoPay, null, int.MaxValue, onCompleteCallback);
		}

		public virtual void Spin(bool enableAutoPay, JsonData jsonData, System.Action<bool> onCompleteCallback = null) {
			Spin(enableAutoPay, jsonData, int.MaxValue, onCompleteCallback);
		}

		public virtual void Spin(bool enableAutoPay, int[] startReelIndexArr, System.Action<bool> onCompleteCallback = null) {
			Spin(enableAutoPay, null, startReelIndexArr, onCompleteCallback);
		}

		public virtual void Spin(bool enableAutoPay, int reelIndexFlag = int.MaxValue, System.Action<bool> onCompleteCallback = null) {
			Spin(enableAutoPay, null, reelIndexFlag, onCompleteCallback);
		}

		public virtual void Spin(bool enableAutoPay, JsonData jsonData, int[] startReelIndexArr, System.Action<bool> onCompleteCallback = null) {
			Spin(enableAutoPay, jsonData, reelController.ConvertIndexFlag(startReelIndexArr), onCompleteCallback);
		}

		/// <summary>
		/// Every overload ends here. int.MaxValue is the default flag used when no reel subset is
		/// given.
		/// </summary>
		public virtual void Spin(bool enableAutoPay, JsonData jsonData, int reelIndexFlag, System.Action<bool> onCompleteCallback = null) {
			// A spin while the reels are moving is rejected, and the callback gets false.
			if (reelController.IsSpin()) {
				if(onCompleteCallback != null) {
					onCompleteCallback(false);
				}
				return;
			}

			// Clearing the result makes SpinState wait for the new one before stopping the reels.
			model.spinResult = null;

			// The bet is paid only for spins the player pays for. Respins and unfinished free
			// spins skip payment even when enableAutoPay is set.
			if (enableAutoPay && !model.isRespinTrigger) {
				if(model.isFreeSpin.Value == false || (model.isFreeSpin.Value && model.isFreeSpinEnd.Value)) {
					if (CheckCoin()) {
						PayCoin();
					} else {
						MoreCoin();
						if(onCompleteCallback != null) {
							onCompleteCallback(false);
						}
						return;
					}
				}
			}

			// The reels start before the request, so they are already spinning while the server
			// answers. Supplied jsonData skips the request and is parsed as if the server had sent
			// it.
			reelController.StartSpin(reelIndexFlag);

			if (jsonData == null) {
				RequestSpin(onCompleteCallback);
			} else {
				SpinHandler(jsonData, onCompleteCallback);
			}
		}

		private void RequestSpin(System.Action<bool> onCompleteCallback = null) {
			// && binds tighter than ||. Unfinished free spins or pending respins use the next
			// request, and everything else uses a regular spin request. When no data comes back,
			// SpinHandler is skipped and the callback is not called.
			if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value || model.respin > 0) {
				RequestSlotNext((jsonData) => {
					if (jsonData != null) {
						SpinHandler(jsonData, onCompleteCallback);
					}
				});
				return;
			}

			RequestSlotSpin((jsonData) => {
				if (jsonData != null) {
					SpinHandler(jsonData, onCompleteCallback);
				}
			});
		}

		/// <summary>
		/// On successful parsing, each reel gets a strip built from the result's symbols for that
		/// reel, which the reel later stops on. The callback receives the parse outcome either way.
		/// </summary>
		protected virtual void SpinHandler(JsonData jsonData, System.Action<bool> onCompleteCallback) {
			bool isSuccess = model.ParseSpinData(jsonData);
			if (isSuccess) {
				for (int i = 0; i < reelController.GetCount(); i++) {
					ReelStrips reelStrips = m_ReelStripsHelper.CreateReelStrips(i, model.spinResult.Value.symbols[i]);

					reelStrips = OnSpinHandler(i, reelStrips);

					Reel reel = reelController.GetReel(i);
					reel.SetReelStrips(reelStrips);
				}
			}
			if (onCompleteCallback != null) {
				onCompleteCallback(isSuccess);
			}
		}

		/// <summary>
		/// Hook that lets a subclass change or replace each reel's result strip before the reel
		/// receives it.
		/// </summary>
		protected virtual ReelStrips OnSpinHandler(int reelIndex, ReelStrips reelStrips) {
			return reelStrips;
		}

		public virtual void StopSpin(bool forceStop = false) {
			StopSpin(int.MaxValue, forceStop);
		}

		public void StopSpin(int[] reelIndexArr, bool forceStop = false) {
			StopSpin(reelController.ConvertIndexFlag(reelIndexArr), forceStop);
		}

		public void StopSpin(int reelIndexFlag, bool forceStop = false) {
			StopSpin(null, false, reelIndexFlag, forceStop);
		}

		/// <summary>
		/// Does nothing until a result exists, so the reels cannot stop before the server has
		/// answered.
		/// </summary>
		public void StopSpin(int[] nudgeCountArr, bool nudgeImmediately, int reelIndexFlag, bool forceStop = false) {
			if (model.spinResult == null || ignoreStop) {
				return;
			}

			if (ignoreForceStop) {
				forceStop = false;
			}

			reelController.StopSpin(nudgeCountArr, nudgeImmediately, reelIndexFlag, forceStop);
		}

		protected virtual void OnStopHandler() {
		}

		protected virtual void OnForceStopHandler() {
		}

		/// <summary>
		/// Does nothing while the reels spin or when hitIndexList is null. Listed rows get HIT and
		/// the other rows get NO_HIT.
		/// </summary>
		public virtual void HitSymbols(List<List<int>> hitIndexList, bool showHighlightSymbols = true, int stateIndex=0, int otherIndex=0, bool ignoreStickySymbols = false) {
			if (reelController.IsSpin() || hitIndexList == null) {
				return;
			}

			reelController.SetSymbolsStateOnAllReels(hitIndexList, SymbolState.HIT, SymbolState.NO_HIT, ignoreStickySymbols, stateIndex, otherIndex);

			if (showHighlightSymbols) {
				ShowHighlightPanel();
			}
		}

		/// <summary>
		/// Puts every symbol back in the NORMAL state. Passing false keeps the highlight panel,
		/// which callers do when they are about to highlight again.
		/// </summary>
		protected virtual void ResetSymbols(bool hideHighlightSymbols = true) {
			reelController.SetSymbolsStateOnAllReels(SymbolState.NORMAL);
			if (hideHighlightSymbols) {
				HideHighlightPanel();
			}
		}
		#endregion

		#region Save/Load
		/// <summary>
		/// The arrays are allocated once, sized reelColumn by reelRow, and reused by later saves.
		/// Each sticky symbol's id is kept separately, and 0 marks a cell without one.
		/// </summary>
		protected virtual void SaveSymbols()
		{
			if(m_SaveSymbolIdList == null) {
				m_SaveSymbolIdList = new int[model.reelColumn, model.reelRow];
				m_SaveStickySymbolIdList = new int[model.reelColumn, model.reelRow];
			}

			for (int i = 0; i < reelController.GetCount(); i++) {
				Reel reel = reelController.GetReel(i);
				for (int j = 0; j < reel.activeSymbolCount; j++) {
					int id = reel.GetSymbol(j, false).ID;
					m_SaveSymbolIdList[i,j] = id;
					if(reel.IsStickySymbol(j)) {
						m_SaveStickySymbolIdList[i, j] = reel.GetSymbol(j, true).ID;
					} else {
						m_SaveStickySymbolIdList[i, j] = 0;
					}
				}
			}
		}

		/// <summary>
		/// Does nothing if SaveSymbols never ran. After the ids and sticky symbols are written
		/// back, each reel's symbol positions are refreshed.
		/// </summary>
		protected virtual void LoadSymbols()
		{
			if(m_SaveSymbolIdList == null) {
				return;
			}

			for(int i=0; i<m_SaveSymbolIdList.GetLength(0); i++) {
				Reel reel = reelController.GetReel(i);
				for(int j=0; j<m_SaveSymbolIdList.GetLongLength(1); j++) {
					int id = m_SaveSymbolIdList[i,j];
					reel.SetSymbol(j, id);
					int stickyId = m_SaveStickySymbolIdList[i, j];
					if(stickyId != 0) {
						reel.AddStickySymbol(j, stickyId);
					}
				}
			}

			for(int i=0; i< m_ReelController.GetCount(); i++) {
				m_ReelController.GetReel(i).spin.ForceUpdateSymbolsPos();
			}
		}
		#endregion

		protected bool HasSavedSymbols()
		{
			return m_SaveSymbolIdList != null;
		}

		/// <summary>
		/// int.Parse throws a FormatException for a non-numeric symbolID. isExistLine picks lines
		/// with index 0 or above, or else negative lines. A line is added when the first hit
		/// position on any reel holds the id, and the break adds each line at most once.
		/// </summary>
		protected virtual List<PaylineHitInfo> GetPaylineHitInfoList(string symbolID, bool isExistLine = false) {
			if (!model.spinResult.HasValue) {
				return null;
			}

			SpinResult pureSpinResult = model.spinResult.Value;
			List<PaylineHitInfo> returnList = new List<PaylineHitInfo>();
			int symbolIDByInt = int.Parse(symbolID);
			for (int i = 0; i < pureSpinResult.paylineHitDataList.Count; i++) {
				PaylineHitInfo paylineData = pureSpinResult.paylineHitDataList[i];

				if ((isExistLine && paylineData.line >= 0) || (!isExistLine && paylineData.line < 0)) {
					for (int j = 0; j < paylineData.reelPositionList.Count; j++) {
						if (paylineData.reelPositionList[j].Count > 0) {
							int symBolIndex = paylineData.reelPositionList[j][0];
							int id = pureSpinResult.symbols[j][symBolIndex];
							if (id == symbolIDByInt) {
								returnList.Add(paylineData);
								break;
							}
						}
					}
				}
			}
			return returnList;
		}

		protected virtual void DrawPaylinesAll() {
			if(paylines == null || !model.spinResult.HasValue) {
				return;
			}

			// Every payline hit is drawn, including negative line indices; paylines.Draw receives
			// them as they are.
			for(int i=0; i<model.spinResult.Value.paylineHitDataList.Count; i++) {
				PaylineHitInfo paylineHitData = model.spinResult.Value.paylineHitDataList[i];
				paylines.Draw(paylineHitData.line, paylineHitData.length, false);
			}
		}

		/// <summary>
		/// Fills every cell with the same value and reuses the per-cell overload.
		/// </summary>
		protected virtual Dictionary<int, MultiplyDataGroup> ConvertMultiplyData(int multiply) {
			int totalMultipleCount = model.reelColumn * model.reelRow;
			long[] multiplyArray = new long[totalMultipleCount];
			for (int i = 0; i < totalMultipleCount; i++) {
				multiplyArray[i] = multiply;
			}

			return ConvertMultiplyData(multiplyArray);
		}

		/// <summary>
		/// Groups multiply coins by reel, with one entry per multiply symbol. Only payline hits
		/// whose multiply is above 0 count, and only positions holding a multiply symbol. Reels
		/// whose group totals 0 coins are removed, so callers see only reels that add coins.
		/// </summary>
		protected virtual Dictionary<int, MultiplyDataGroup> ConvertMultiplyData(long[] multiplyIndexArray) {
			Dictionary<int, MultiplyDataGroup> datas = new Dictionary<int, MultiplyDataGroup>();
			SpinResult spinResult = model.spinResult.Value;

			for (int i = 0; i < spinResult.paylineHitDataList.Count; i++) {
				PaylineHitInfo paylineData = spinResult.paylineHitDataList[i];
				if (paylineData.multiply > 0) {
					bool isOverlap = true;
					for (int j = 0; j < reelController.GetCount(); j++) {
						Reel reel = reelController.GetReel(j);

						if (!datas.ContainsKey(j)) {
							MultiplyDataGroup dataGroup = new MultiplyDataGroup();
							dataGroup.oriCoins = model.spinResult.Value.totalOriWinCoin;
							dataGroup.coins = 0;
							dataGroup.datas = new List<MultiplyData>(); 
							datas.Add(j, dataGroup);
						}

						MultiplyDataGroup currentDataGroup = datas[j];

						for (int k = 0; k < paylineData.reelPositionList[j].Count; k++) {
							int heightIndex = paylineData.reelPositionList[j][k];
							Symbol reelSymbol = reel.GetSymbol(heightIndex);
							if (reelSymbol.multiply) {
								int widthIndex = SlotUtil.ConvertPosIndex(heightIndex * reelController.GetCount() + j, model.reelColumn, model.reelRow);
								long multiplyValue = multiplyIndexArray[widthIndex];
								int data_index = -1;
								for (int x = 0; x < currentDataGroup.datas.Count; x++) { 
									if (currentDataGroup.datas[x].symbol == reelSymbol) {
										data_index = x;
										break;
									}
								}
							
								if(data_index == -1) {
									MultiplyData data = new MultiplyData();
									data.coins = 0;
									data.multiplyValue = (int)multiplyValue;
									data.symbol = reelSymbol;
									// New entries are inserted at the front of the list, so the
									// list runs from the symbol found last to the one found first.
									currentDataGroup.datas.Insert(0, data);
									data_index = 0;
								}

								// The first multiply symbol on a line adds oriPay*(v-1), and later
								// ones add oriPay*v. For example, oriPay 10 with x2 on reel 0 and
								// x3 on reel 2 adds 10 and 30, for 50 in total.
								ulong lineWinCoin = (ulong)(paylineData.oriPay *  (ulong)multiplyValue);
								if (isOverlap) {
									isOverlap = false;
									lineWinCoin -= paylineData.oriPay;
								}

								MultiplyData multiData = currentDataGroup.datas[data_index];
								multiData.coins += lineWinCoin;
								currentDataGroup.datas[data_index] = multiData;
								currentDataGroup.coins += lineWinCoin;

								datas[j] = currentDataGroup;
							}
						}

						if(datas[j].coins == 0) {
							datas.Remove(j);
						}
					}
				}
			}

			return datas;
		}

		protected virtual bool ContainsStickySymbols() {
			for (int i = 0; i < reelController.GetCount(); i++) {
				if (reelController.GetReel(i).ContainsStickySymbols()) {
					return true;
				}
			}
			return false;
		}

		protected virtual void RemoveAllStickySymbols() {
			for (int i = 0; i < reelController.GetCount(); i++) {
				reelController.GetReel(i).RemoveAllStickySymbols();
			}
		}

		protected virtual void SetRandomMysterySymbolsInReelstrips() {
			m_ReelStripsHelper.SetRandomMysterySymbols();
		}

		protected virtual void AddMysterySymbol(int currentID, int newID) {
			m_ReelStripsHelper.AddMysterySymbol(currentID, newID);
		}

		protected virtual void RemoveMysterySymbol(int id) {
			m_ReelStripsHelper.RemoveMysterySymbol(id);
		}

		/// <summary>
		/// Checks the symbols shown on the reels at the hit positions, not the ids in the result
		/// data.
		/// </summary>
		protected virtual bool ContainPaylineHitDataList(int symbolID) {
			if(!model.spinResult.HasValue) {
				return false;
			}

			SpinResult spinResult = model.spinResult.Value;
			for(int i=0; i<spinResult.paylineHitDataList.Count; i++) {
				PaylineHitInfo paylineHitData = spinResult.paylineHitDataList[i];
				if(paylineHitData.reelPositionList != null) {
					for(int j=0; j<paylineHitData.reelPositionList.Count; j++) {
						List<int> reeslPositionList = paylineHitData.reelPositionList[j];
						for(int k=0; k<reeslPositionList.Count; k++) {
							int heightIndex = reeslPositionList[k];
							Symbol symbol = m_ReelController.GetReel(j).GetSymbol(heightIndex, false);
							if(symbol.ID == symbolID) {
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		#region API
		public void RequestSlotEnter(System.Action<JsonData> callback) {
			slotHandler.RequestSlotEnter(model.kind, callback);
		}

		public void RequestSlotBet(ulong bet, System.Action<JsonData> callback) {
			// Sent as (chan, lob) = (betChansIndex, lineBetIndex), as every other request sends them.
			slotHandler.RequestSlotBet(model.kind, model.paylineCount, bet, model.betChansIndex.Value, model.lineBetIndex.Value, callback);
		}

		/// <summary>
		/// Sends no debug object and no user-defined array.
		/// </summary>
		public void RequestSlotSpin(System.Action<JsonData> callback) {
			int[] userDefinedArr = null;
			object debug = null;
			slotHandler.RequestSlotSpin(model.kind, model.betChansIndex.Value, model.lineBet.Value, model.paylineCount, model.activateAutoSpin.Value, model.lineBetIndex.Value,  debug, userDefinedArr, callback);
		}

		public void RequestSlotNext(System.Action<JsonData> callback) {
			int[] userDefinedArr = null;
			object debug = null;
			slotHandler.RequestSlotNext(model.kind, model.betChansIndex.Value, model.lineBet.Value, model.paylineCount, model.respin, model.nRespinCnt, model.freeSpinCount.Value, model.activateAutoSpin.Value, model.lineBetIndex.Value, debug, userDefinedArr, callback);
		}

		public void RequestSlotChoice(int choice, System.Action<JsonData> callback) {
			int[] userDefinedArr = null;
			object debug = null;
			slotHandler.RequestSlotChoice(choice, model.kind, model.betChansIndex.Value, model.lineBet.Value, model.paylineCount, model.activateAutoSpin.Value, model.lineBetIndex.Value, debug, userDefinedArr, callback);
		}

		public void RequestSlotLeave() {
			slotHandler.RequestSlotLeave();
		}

		public void RequestSlotGiveUp() {
			slotHandler.RequestSlotGiveUp(model.kind, model.betChansIndex.Value, model.lineBet.Value, model.lineBetIndex.Value);
		}

		public bool CheckCoin() {
			return slotHandler.CheckCoin(model.totalBet.Value);
		}

		public bool PayCoin() {
			return slotHandler.PayCoin(model.totalBet.Value);
		}

		public void EarnCoin(ulong coin) {
			slotHandler.EarnCoin(coin);
		}

		public void MoreCoin() {
			slotHandler.MoreCoin();
		}

		public bool IsBigWin(ulong winCoin) {
			return slotHandler.IsBigWin(winCoin, model.totalBet.Value);
		}

		public void Share(string value) {
			slotHandler.Share(value);
		}
		#endregion

		#region Handler
		public void OnStateChange(SlotState state) {
			slotHandler.OnStateChange(state);
		}

		public void OnExit() {
			slotHandler.OnExit();
		}

		/// <summary>
		/// These forwarders do nothing while slotUiHandler is null, as it is after InitUI for slots
		/// that include their own UI.
		/// </summary>
		public void OnFreespinDisplayActive(bool value) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnFreespinActive(value);
		}

		public void OnFreespinProgress(int current, int total) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnFreespinProgress(current, total);
		}

		public void OnBetActive(bool value) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnBetActive(value);
		}

		public void OnTopUiActive(bool value, float duration) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnTopUiActive(value, duration);
		}

		public void OnBottomUiActive(bool value, float duration) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnBottomUiActive(value, duration);
		}

		public void OnWinSpin(ulong value) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnWinSpin(value);
		}

		public void OnWinSpin(ulong value, float duration) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnWinSpin(value, duration);
		}

		public virtual void OnBetChange(ulong value) {
			if(slotUiHandler == null) {
				return;
			}
			slotUiHandler.OnBetChange(value);
		}
		#endregion

		#region Common Popup
		public void OpenCommonBigwinPopup(ulong winCoin, System.Action onCloseCallback) {
			slotHandler.OpenCommonBigwinPopup(winCoin, model.lineBet.Value, model.paylineCount, onCloseCallback);
		}

		public void OpenCommonFreespinResultPopup(ulong winCoin, System.Action onCloseCallback) {
			slotHandler.OpenCommonFreespinResultPopup(winCoin, onCloseCallback);
		}

		public void OpenCommonEpicwinPopup(ulong winCoin, System.Action onCloseCallback) {
			slotHandler.OpenCommonEpicwinPopup(winCoin, model.lineBet.Value, model.paylineCount, onCloseCallback);
		}

		public void OpenCommonJackPotPopup(ulong winCoin, System.Action onCloseCallback) {
			slotHandler.OpenCommonJackpotPopup(winCoin, model.lineBet.Value, model.paylineCount, onCloseCallback);
		}

		public void OpenCommonCoinUpPopup(ulong winCoin, bool sound, SFXAudioClipInfo bgmAudio, SFXAudioClipInfo winCountAudio, System.Action onCloseCallback) {
			slotHandler.OpenCommonCoinUpPopup(winCoin, model.lineBet.Value, sound, bgmAudio, winCountAudio, onCloseCallback);
		}

		/// <summary>
		/// By default this only sends broadcast feedback and waits one frame. Subclasses override
		/// these popup coroutines to show real popups.
		/// </summary>
		public virtual IEnumerator OpenBigwinPopup(ulong coins) {
			slotHandler.RequestBroadFeedback(true);
			yield return null;
		}

		public virtual IEnumerator OpenFreespinsResultPopup(ulong coins) {
			yield return StartCoroutine(FreeSpinsResultPopupCoroutine(coins));
		}

		public virtual IEnumerator OpenFreespinsResultPopup() {
			yield return StartCoroutine(FreeSpinsResultPopupCoroutine());
		}

		public virtual IEnumerator OpenExtraPopup() {
			yield return null;
		}

		public virtual IEnumerator OpenFreeGamePopup() {
			yield return null;
		}
		
		public virtual IEnumerator OpenRespinPopup() {
			yield return null;
		}

		public virtual IEnumerator OpenBucksPopup(int bucks) {
			yield return null;
		}

		private void OpenSlotWinPopup(ulong winCoins, System.Action onCloseCallback = null) {
			OpenCommonBigwinPopup(winCoins, () => {
				if(onCloseCallback != null) {
					onCloseCallback();
				}
			});
		}

		private void OpenFreeSpinsResultPopup(ulong winCoins, System.Action onCloseCallback = null) {
			OpenCommonFreespinResultPopup(winCoins, () => { 
				if(onCloseCallback != null) {
					onCloseCallback();
				}
			});
		}

		/// <summary>
		/// Waits frame by frame until the popup's close callback sets the flag.
		/// </summary>
		public virtual IEnumerator WinPopupCoroutine(ulong winCoins) {
			bool isDone = false;
			OpenSlotWinPopup(winCoins, () => {
				isDone = true;
			});

			while(!isDone) {
				yield return null;
			} 
		}

		public virtual IEnumerator FreeSpinsResultPopupCoroutine(ulong winCoins) {
			bool isDone = false;
			OpenFreeSpinsResultPopup(winCoins, () => {
				isDone = true;
			});

			while(!isDone) {
				yield return null;
			}
		}

		/// <summary>
		/// Uses the whole free-spin total as the amount.
		/// </summary>
		public virtual IEnumerator FreeSpinsResultPopupCoroutine() {
			yield return StartCoroutine(FreeSpinsResultPopupCoroutine(model.totalFreespinWinCoin.Value));
		}
		#endregion

		#region Reels
		/// <summary>
		/// Fires for each reel as it finishes slowing down, so the stop sound plays once per reel.
		/// </summary>
		protected virtual void OnReelSlowdownEndHandler(int reelIndex, Reel reel) {
			PlayStopSFX();
		}

		protected virtual void OnReelSlowdownStartHandler(int reelIndex, Reel reel) {

		}

		protected virtual void OnReelEndHandler(int reelIndex, Reel reel) {

		}

		protected virtual void OnReelReadyHandler(int reelIndex, Reel reel) {

		}

		protected virtual void OnReelIdleHandler(int reelIndex, Reel reel) {

		}

		protected virtual void OnReelSpinHandler(int reelIndex, Reel reel) {

		}

		protected virtual void OnReelSlowdownReachedStopLine(Reel reel) {
		}
		#endregion

		#region Freespins and Respin
		/// <summary>
		/// Only CONTINUE restores the free-spin mode, the HUD progress and the running win total.
		/// </summary>
		protected virtual void HandlingReentryFreespins() {
			if(prevFreespinsHandleType == ReentryFreespinsType.CONTINUE) {
				SetMode(freespinMode, true);
				OnFreespinDisplayActive(true);
				OnFreespinProgress(model.freeSpinCount.Value, model.freeSpins.Value);
				OnWinSpin(model.totalFreespinWinCoin.Value);
			}
		}

		protected virtual void HandlingReentryRespin() {
			if(prevRespinHandleType == ReentryRespinType.STICKY_SYMBOLS) {
				if(model.isFreeSpin.Value) {
					SetMode(freespinRespinMode, true);
				} else {
					SetMode(normalRespinMode, true);
				}
				StartCoroutine(ShowStickySymbolsForRespin(model.enterExtras, 0, true));
			}
		}
		#endregion

		#region Hit result
		/// <summary>
		/// Loops through the hit lines until the coroutine is stopped or the result is cleared or
		/// empty. Symbols are reset before each line.
		/// </summary>
		protected virtual IEnumerator HitSymbolsAndDrawPaylinesSequence(float delay, bool ignoreNotExistLines = true, bool showHighlightPanel = true) {
			if(paylines != null) {
				paylines.Clear();
			}

			while(true) {
				if(model.spinResult == null || model.spinResult.Value.paylineHitDataList == null || model.spinResult.Value.paylineHitDataList.Count == 0) {
					yield break;
				}

				for (int i = 0; i < model.spinResult.Value.paylineHitDataList.Count; i++) {
					ResetSymbols(false);

					PaylineHitInfo paylineData = model.spinResult.Value.paylineHitDataList[i];

					// The skipped line still yields one frame. Without it, a result where every
					// line is skipped would loop forever inside a single frame.
					if (ignoreNotExistLines && paylineData.line < 0) {
						yield return null;
					} else {
						if(paylines != null) {
							paylines.Draw(paylineData.line, paylineData.length);
						}

						if(loopHitSymbolsAndPaylines == ResultHitSymbolsLoopType.PAYLINES) {
							HitSymbols(paylineData.reelPositionList, showHighlightPanel);
							yield return new WaitForSeconds(delay);
						} else {
							if(showHighlightPanel) {
								ShowHighlightPanel();
							}
							// In SYMBOL mode the highlights build up along the line, because
							// symbols are not reset between the positions of the same line.
							for(int j=0; j< paylineData.reelPositionList.Count; j++) {
								List<int> posList = paylineData.reelPositionList[j];
								for(int k=0; k< posList.Count; k++) {
									reelController.GetReel(j).GetSymbol(posList[k], false).SetState(SymbolState.HIT);
									yield return new WaitForSeconds(delay);
								}
							}
						}
					}

					if(model.spinResult == null || model.spinResult.Value.paylineHitDataList == null || model.spinResult.Value.paylineHitDataList.Count == 0) {
						yield break;
					}
				}
			}
		}
		#endregion

		#region Sound
		protected virtual void PlayNormalBGM() {
			SoundManager.Instance.PlayBGM(normalBGM);
		}

		protected virtual void PlayFreespinBGM() {
			SoundManager.Instance.PlayBGM(freespinBGM);
		}

		#region Play SFX
		protected virtual void PlayIntroSFX() {
			SoundManager.Instance.PlayFX(introSFX.id, introSFX.audioClip);
		}

		protected virtual void PlaySpinSFX() {
			SoundManager.Instance.PlayFX(spinSFX.id, spinSFX.audioClip);
		}

		protected virtual void PlayStopSFX() {
			SoundManager.Instance.PlayFX(stopSFX.id, stopSFX.audioClip);
		}

		protected virtual void PlayWinSFX() {
			SoundManager.Instance.PlayFX(winSFX.id, winSFX.audioClip, 1.0f, -1);
		}

		protected virtual void PlayWinStopSFX() {
			SoundManager.Instance.PlayFX(winStopSFX.id, winStopSFX.audioClip);
		}

		protected virtual void PlayMultiplySFX() {
			SoundManager.Instance.PlayFX(multiplySFX.id, multiplySFX.audioClip);
		}

		protected virtual void PlayScatterHitSFX() {
			SoundManager.Instance.PlayFX(scatterHitSFX.id, scatterHitSFX.audioClip);
		}

		protected virtual void PlayExtraSFX() {
			SoundManager.Instance.PlayFX(extraSFX.id, extraSFX.audioClip);
		}

		protected virtual void PlayStickySFX() {
			SoundManager.Instance.PlayFX(stickySFX.id, stickySFX.audioClip);
		}

		protected virtual void PlayRespinSFX() {
			SoundManager.Instance.PlayFX(respinSFX.id, respinSFX.audioClip);
		}

		protected virtual void PlayBucksSFX() {
			SoundManager.Instance.PlayFX(bucksSFX.id, bucksSFX.audioClip);
		}
		#endregion

		#region Stop SFX
		protected virtual void StopIntroSFX() {
			SoundManager.Instance.StopFX(introSFX.id);
		}

		protected virtual void StopSpinSFX() {
			SoundManager.Instance.StopFX(spinSFX.id);
		}

		protected virtual void StopStopSFX() {
			SoundManager.Instance.StopFX(stopSFX.id);
		}

		protected virtual void StopWinSFX() {
			SoundManager.Instance.StopFX(winSFX.id);
		}

		protected virtual void StopWinStopSFX() {
			SoundManager.Instance.StopFX(winStopSFX.id);
		}

		protected virtual void StopMultiplySFX() {
			SoundManager.Instance.StopFX(multiplySFX.id);
		}

		protected virtual void StopScatterSFX() {
			SoundManager.Instance.StopFX(scatterHitSFX.id);
		}

		protected virtual void StopExtraSFX() {
			SoundManager.Instance.StopFX(extraSFX.id);
		}

		protected virtual void StopStickySFX() {
			SoundManager.Instance.StopFX(stickySFX.id);
		}

		protected virtual void StopRespinSFX() {
			SoundManager.Instance.StopFX(respinSFX.id);
		}

		protected virtual void StopBucksSFX() {
			SoundManager.Instance.StopFX(bucksSFX.id);
		}
		#endregion
		#endregion

		#region Highlight Panel
		protected virtual void ShowHighlightPanel() {
			if(!HasHightlightPanel()) {
				return;
			}

			if(m_HighlightPanelArray == null) {
				return;
			}

			for(int i=0; i<m_HighlightPanelArray.Length; i++) {
				m_HighlightPanelArray[i].Show();
			}
		}

		protected virtual void HideHighlightPanel() {
			if(!HasHightlightPanel()) {
				return;
			}

			if(m_HighlightPanelArray == null) {
				return;
			}

			for(int i=0; i<m_HighlightPanelArray.Length; i++) {
				m_HighlightPanelArray[i].Hide();
			}
		}

		protected bool HasHightlightPanel() {
			return m_HighlightPanelArray != null;
		}
		#endregion

		#region Freespin HUD and Winc UI
		protected virtual void SetFreespins(bool active, int cnt = 0, int totalCnt = 0) {
			OnFreespinDisplayActive(active);
			OnFreespinProgress(cnt, totalCnt);
		}
		#endregion

		#region Instant Win Coin
		/// <summary>
		/// A coin amount of 0 also hides the text, but the 0 is still passed on to every HUD.
		/// </summary>
		protected void ShowInstantWinCoins(ulong coins) {
			if(coins == 0) {
				HideInstantWinCoinsText();
			}

			for(int i=0; i< m_InstantWinCoinHUDList.Count; i++) {
				m_InstantWinCoinHUDList[i].ShowInstantWinCoins(coins);
			}
		}

		protected void ShowInstantWinCoins(ulong coins, float duration) {
			if(coins == 0) {
				HideInstantWinCoinsText();
			}

			for(int i=0; i< m_InstantWinCoinHUDList.Count; i++) {
				m_InstantWinCoinHUDList[i].ShowInstantWinCoins(coins, duration);
			}
		}

		protected void HideInstantWinCoinsText() {
			for(int i=0; i< m_InstantWinCoinHUDList.Count; i++) {
				m_InstantWinCoinHUDList[i].HideInstantWinCoinsText();
			}
		}

		public bool ConstainsInstantWinCoin(IInstantWinCoinHUD instantWinCoin) {
			return m_InstantWinCoinHUDList.Contains(instantWinCoin);
		}

		/// <summary>
		/// Returns false and adds nothing when the HUD is already in the list, so each HUD appears
		/// only once.
		/// </summary>
		public bool AddInstantWinCoin(IInstantWinCoinHUD instantWinCoin) {
			if(ConstainsInstantWinCoin(instantWinCoin)) {
				return false;
			}

			m_InstantWinCoinHUDList.Add(instantWinCoin);
			return true;
		}

		/// <summary>
		/// Returns false when the HUD is not in the list.
		/// </summary>
		public bool RemoveInstantWinCoin(IInstantWinCoinHUD instantWinCoin) {
			if(!ConstainsInstantWinCoin(instantWinCoin)) {
				return false;
			}

			m_InstantWinCoinHUDList.Remove(instantWinCoin);
			return true;
		}
		#endregion
	}
}

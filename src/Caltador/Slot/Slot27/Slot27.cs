/*
 * Runs one slot machine that swaps between four reel boards: the base board, a big board used
 * during free spins, and coin and big-coin boards used by a coin bonus. EnterState shows the intro
 * popup first. Each spin then goes through SpinState, SpinHandler (which builds reel strips from
 * the parsed server result), the slowdown handlers (scatter anticipation effects and coin sounds)
 * and ResultState (wins, the coin feature, free-spin transitions and respins). The boards share
 * m_ReelController, which is reassigned at each swap; OriReelController and backupReelController
 * remember the board to return to. During the coin bonus, StopCoinReelSymbolList holds each coin
 * reel's stop symbol from spin to spin, and CopySymbols writes it back onto the board being
 * restored.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using DG.Tweening;
using Caltador.Popup;
using LitJson;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Caltador.Slot.Slot27
{
	/// <summary>
	/// Overrides the base slot-machine state coroutines and reel callbacks, and adds the free-spin
	/// board swap and the coin bonus with its jackpots.
	/// </summary>
	public class Slot27 : CALTADORSlotMachine
	{
		[Header("* Slot27")]
		[SerializeField] private GameObject jackpotHUD;
		/// <summary>
		/// Shown when free spins start or resume after reentry, and hidden again once the free-spin
		/// result popup closes.
		/// </summary>
		[SerializeField] private GameObject freeSpinInfo;
		/// <summary>
		/// Shown by ShowBonusIntro and hidden by DoCoinFeature once the coin reels have been set
		/// up.
		/// </summary>
		[SerializeField] private GameObject CoinBonusIntro;
		/// <summary>
		/// Top banner; UpdateInfoText hides all of its parts and then shows one group, such as the
		/// title, the bonus counter or the total won.
		/// </summary>
		[SerializeField] private Slot27_TopInfoUI TopInfoUI = null;
		[SerializeField] private Slot27_JackpotHUD JackpotHUD = null;
		[SerializeField] private Slot27_FreeSpinLCD freespinLCD = null;
		/// <summary>
		/// Replaces the base board as m_ReelController for the length of free spins; it is the only
		/// extra board that gets the full set of spin event handlers.
		/// </summary>
		[SerializeField] private ReelController BigReelController = null;
		/// <summary>
		/// Coin bonus board used outside free spins; its reel i shows spin-result column i / 3, row
		/// i % 3.
		/// </summary>
		[SerializeField] private ReelController CoinReelController = null;
		/// <summary>
		/// Coin bonus board used during free spins; its first four reels map like the normal coin
		/// board and reels 4 and up read spin-result column 2.
		/// </summary>
		[SerializeField] private ReelController BigCoinReelController = null;
		/// <summary>
		/// One anticipation effect per reel index, turned on in OnReelSlowdownStartHandler;
		/// ResultState turns the first five off.
		/// </summary>
		[SerializeField] private SkeletonAnimation[] ReelAccBgEff;
		/// <summary>
		/// Scaled on entry: 2x on IS_PHONE_X devices, 1.5x otherwise.
		/// </summary>
		[SerializeField] private GameObject[] BG;

		[Header("- Jackpot")]
		public ParticleSystem PopCoinPS = null;

		[Header("- Sound")]
		public SFXAudioClipInfo FreegameStep1 = null;
		public SFXAudioClipInfo FreegameStep2 = null;
		public SFXAudioClipInfo ReelAcc = null;
		public SFXAudioClipInfo TotalPopupSFX = null;
		public SFXAudioClipInfo JakcpotPopupSFX = null;
		public SFXAudioClipInfo ReelStopSFX = null;
		public SFXAudioClipInfo BonusBgmSFX = null;
		public SFXAudioClipInfo BonusJackpotPopupSFX = null;
		public SFXAudioClipInfo CoinPayLineSFX = null;
		public SFXAudioClipInfo CoinCountSFX = null;
		public SFXAudioClipInfo FreespinRemainSFX = null;
		public SFXAudioClipInfo GrandJackpotBGM = null;
		public SFXAudioClipInfo CoinSymbolSFX = null;
		public SFXAudioClipInfo MorePopupSFX = null;
		public SFXAudioClipInfo High_1_SymbolSFX = null;
		public SFXAudioClipInfo High_2_SymbolSFX = null;
		public SFXAudioClipInfo High_3_SymbolSFX = null;
		public SFXAudioClipInfo High_4_SymbolSFX = null;


		/// <summary>
		/// Each popup ID serves both as the cache key and as the asset file name in the model's
		/// bundle.
		/// </summary>
		private readonly string SLOT_FREESPINS_POPUP_ID = "Slot27_FreespinsPopup";
		private readonly string SLOT_FREESPINSRESULT_POPUP_ID = "Slot27_FreespinsResultPopup";
		private readonly string SLOT_JACKPOT_POPUP_ID = "Slot27_JackpotPopup";
		private readonly string SLOT_INTRO_POPUP_ID = "Slot27_IntroPopup";
		private readonly string SLOT_PAYTABLE_ID = "Slot27_PayTable";
		private const int SCATTER_SYMBOL_INDEX = 1024;
		/// <summary>
		/// Placeholder ID that gets replaced by 1 &lt;&lt; Random.Range(0, 8), one of 1, 2, 4 up to
		/// 128, because the int overload excludes the upper bound.
		/// </summary>
		private const int RANDOM_SYMBOL_INDEX = 1;
		private const float SLOT_EXTRA_POPUP_AUTOCLOSE_TIME = 3f;
		/// <summary>
		/// Seconds used both as the banner counter tween length and as the longest wait per jackpot
		/// coin in ShowCollectCoin.
		/// </summary>
		private const float JACKPOT_SOUNT_PLAY_TIME = 13f;

		/// <summary>
		/// One entry per coin reel, holding the symbol that reel stops on. When the list is empty,
		/// the next setup step fills it from the spin result; after that, entries of 4000 and up
		/// stay fixed and the others are rolled again each spin.
		/// </summary>
		private List<int> StopCoinReelSymbolList = new List<int>();
		/// <summary>
		/// Scratch list, cleared and reused for each reel's one-symbol strip in SetCoinReelStrips.
		/// </summary>
		private List<int> SymbolIdList = new List<int>();
		/// <summary>
		/// Bit positions decoded from an appear value by FindSpinPos, compared against extras slots
		/// when the stop symbols are built.
		/// </summary>
		private List<int> AppearReelIndex = new List<int>();

		/// <summary>
		/// Sum of the pays on hit entries whose line is -1; added on top of the totals used for the
		/// big-win check and the win display.
		/// </summary>
		private ulong scatterWinPay = 0;
		/// <summary>
		/// Counts reels in the current spin that stopped with a scatter while the anticipation rule
		/// still held; SpinState sets it back to 0.
		/// </summary>
		private int _scatterSymbolCount = 0;
		/// <summary>
		/// The base board, recorded on entry so that free-spin popups can switch back to it.
		/// </summary>
		private ReelController OriReelController;

		/// <summary>
		/// Per coin reel: -1 means the reel is locked on a coin and does not spin, any other value
		/// is the reel's own index to spin.
		/// </summary>
		private int[] coinSpinActiveReel = new int[15];
		/// <summary>
		/// Same scheme as coinSpinActiveReel, for the seven-entry big-coin board.
		/// </summary>
		private int[] bigCoinSpinActiveReel = new int[7];

		/// <summary>
		/// Makes sure the coin landing sound plays only once per spin after a step skip.
		/// </summary>
		private bool isPlayCoinSFX = false;
		/// <summary>
		/// Ends the bonus intro wait; set by the start button or by a five-second DelayCall.
		/// </summary>
		private bool isClick;
		/// <summary>
		/// Board to return to after the coin bonus or jackpot; DoCoinFeature sets it to whichever
		/// board was active.
		/// </summary>
		private ReelController backupReelController;

		/// <summary>
		/// Running coin bonus total built in ShowCollectCoin and shown in the bonus result popup.
		/// </summary>
		private ulong bonusTotalCoin = 0;

		//--------------------------------------------------------------------------------
		#region Slot27

		/// <summary>
		/// SlotMachine가 진입했을때 초기화 하는 부분.
		/// </summary>
		protected override void OnSlotMachineEnter()
		{
			// Scales every background before the base setup runs.
			for(int i = 0; i < BG.Length; ++i)
			{
				if(Constants.IS_PHONE_X)
				{
					BG[i].transform.localScale = new Vector2(2f, 2f);
				}
				else
				{
					BG[i].transform.localScale = new Vector2(1.5f, 1.5f);
				}
			}

			// Popups must be cached before any state coroutine tries to open them by ID.
			AddPopups();

			// Records the base board before the other boards are set up, so later swaps have a
			// board to return to.
			OriReelController = m_ReelController;
			InitReelControllers();

			// The base enter runs after InitReelControllers, so the extra boards already have
			// their strips and handlers.
			base.OnSlotMachineEnter();

			freespinLCD.Init();

			// Pushes the current bet to every reel's Slot27_VerticalSpin before the first
			// placeholder symbols are replaced.
			UpdateBet();
			SetFirstReelRandomSymbol();
		}
		/// <summary>
		/// SlotMachine가 퇴장할때 처리를 위한 부분.
		/// </summary>
		protected override void OnSlotMachineExit()
		{
			// Closes any open popups before their cache entries are removed.
			base.OnSlotMachineExit();
			RemovePopups();
		}

		/// <summary>
		/// 팝업을 캐시 해 놓는 용도로 사용.
		/// </summary>
		private void AddPopups()
		{
			PopupManager.Instance.AddPopupCache<Slot27_FreespinsPopup>(SLOT_FREESPINS_POPUP_ID, PopupOptions.New(model.assetBundleName, fileName: SLOT_FREESPINS_POPUP_ID));
			PopupManager.Instance.AddPopupCache<Slot27_FreeSpinsResultPopup>(SLOT_FREESPINSRESULT_POPUP_ID, PopupOptions.New(model.assetBundleName, fileName: SLOT_FREESPINSRESULT_POPUP_ID));
			PopupManager.Instance.AddPopupCache<Slot27_JackpotPopup>(SLOT_JACKPOT_POPUP_ID, PopupOptions.New(model.assetBundleName, fileName: SLOT_JACKPOT_POPUP_ID));
			PopupManager.Instance.AddPopupCache<Slot27_IntroPopup>(SLOT_INTRO_POPUP_ID, PopupOptions.New(model.assetBundleName, fileName: SLOT_INTRO_POPUP_ID));
			PopupManager.Instance.AddPopupCache<PayTable>(SLOT_PAYTABLE_ID, PopupOptions.New(model.assetBundleName, fileName: SLOT_PAYTABLE_ID));
		}

		/// <summary>
		/// 팝업을 캐시 해제 하는 용도로 사용.
		/// </summary>
		private void RemovePopups()
		{
			PopupManager.Instance.CloseAll(true, true);
			PopupManager.Instance.RemovePopupCache(SLOT_FREESPINS_POPUP_ID);
			PopupManager.Instance.RemovePopupCache(SLOT_FREESPINSRESULT_POPUP_ID);
			PopupManager.Instance.RemovePopupCache(SLOT_JACKPOT_POPUP_ID);
			PopupManager.Instance.RemovePopupCache(SLOT_INTRO_POPUP_ID);
			PopupManager.Instance.RemovePopupCache(SLOT_PAYTABLE_ID);
		}

		/// <summary>
		/// Replaces every placeholder symbol on the visible board, extra symbols included, so that
		/// no placeholder shows before the first spin.
		/// </summary>
		private void SetFirstReelRandomSymbol()
		{
			for(int i = 0; i < reelController.GetCount(); i++)
			{
				Reel reel = reelController.GetReel(i);

				for(int j = 0; j < reel.symbolCount; j++)
				{
					var symbol = reel.GetSymbolIncludeExtraSymbols(j);
					if(symbol.ID == RANDOM_SYMBOL_INDEX)
					{
						// For example, Range returning 3 gives 1 << 3 = 8.
						var random = 1 << UnityEngine.Random.Range(0, 8);
						reel.SetSymbolIncludeExtraSymbols(j, random);
					}
				}
			}

			for(int i = 0; i < reelController.GetCount(); i++)
			{
				Reel reel = reelController.GetReel(i);
				ReelStrips rs = reel.GetReelStrips();
				ReelStrips newRS = new ReelStrips(rs.reelIndex, rs.stopSymbolIndex, rs.reelStripsSymbolInfoList);

				for(int j = 0; j < newRS.length; j++)
				{
					var data = newRS.GetInfo(j);

					if(data.id == RANDOM_SYMBOL_INDEX)
					{
						var random = 1 << UnityEngine.Random.Range(0, 8);
						data.id = random;
						newRS.SetInfo(j, data);
					}
				}
			}
		}

		/// <summary>
		/// When the game is reentered during free spins, the big board is switched in before the
		/// base handler runs, so the base logic acts on the free-spin board.
		/// </summary>
		protected override void HandlingReentryFreespins()
		{
			OriReelController = m_ReelController;
			m_ReelController = BigReelController;
			BigReelController.gameObject.SetActive(true);
			OriReelController.gameObject.SetActive(false);

			UpdateInfoText();
			// Keeps the base board as the return target for a coin bonus that starts before the
			// board is switched back.
			backupReelController = OriReelController;

			// The free-spin display and info are turned on only when the reentry resumes the free
			// spins.
			if(prevFreespinsHandleType == SlotMachine.ReentryFreespinsType.CONTINUE)
			{
				OnFreespinDisplayActive(true);

				if(freeSpinInfo.activeSelf == false)
				{
					freeSpinInfo.SetActive(true);
				}
			}

			base.HandlingReentryFreespins();
		}

		/// <summary>
		/// Each extra board is activated while its strips, rows and handlers are set up, then
		/// deactivated at the end, so none of them shows until a feature swaps it in.
		/// </summary>
		private void InitReelControllers()
		{
			BigReelController.gameObject.SetActive(true);
			BigCoinReelController.gameObject.SetActive(true);
			CoinReelController.gameObject.SetActive(true);

			// One helper serves all three boards; its mode selects the strip set, and
			// SetRandomMysterySymbols is called again after each mode change.
			var stripsHelper = new ReelStripsHelper(model.reelStripList, model.mysterySymbolsList);
			stripsHelper.mode = "freespin";
			stripsHelper.SetRandomMysterySymbols();

			// BigReelController
			for(int i = 0; i < BigReelController.GetCount(); ++i)
			{
				ReelStrips rs = stripsHelper.CreateReelStrips(i);
				// Jumps each strip to a random offset so that the reels do not all start at the
				// same position.
				rs.Jump(UnityEngine.Random.Range(0, rs.length));
				BigReelController.GetReel(i).SetReelStrips(rs);
			}

			BigReelController.Init();

			// activeRows is read by reel index, so it needs one entry for each reel of the big
			// board.
			if(model.activeRows != null && model.activeRows.Count > 0)
			{
				for(int i = 0; i < BigReelController.GetCount(); ++i)
				{
					Reel reel = BigReelController.GetReel(i);

					if(reel.spin != null)
					{
						var activeRowInfo = model.activeRows[i];

						for(int j = 0; j < activeRowInfo.list.Count; ++j)
						{
							reel.spin.SetActiveRow(j, activeRowInfo.list[j]);
						}
					}
				}
			}

			// The big board gets the same slowdown, end, idle and spin handlers as a main board,
			// because it stands in as m_ReelController during free spins.
			BigReelController.onSlowdownEnd += OnReelSlowdownEndHandler;
			BigReelController.onSlowdownStart += OnReelSlowdownStartHandler;
			BigReelController.onEnd += OnReelEndHandler;
			BigReelController.onIdle += OnReelIdleHandler;
			BigReelController.onSpin += OnReelSpinHandler;

			for(int i = 0; i < BigReelController.GetCount(); i++)
			{
				Reel reel = BigReelController.GetReel(i);

				if(reel.spin != null)
				{
					// reel is declared inside the loop body, so each closure keeps its own reel.
					reel.spin.onSlowdownReachedStopLine.AddListener(() => OnReelSlowdownReachedStopLine(reel));
				}
			}

			// BigCoinReelController
			stripsHelper.mode = "bigcoin";
			stripsHelper.SetRandomMysterySymbols();
			for(int i = 0; i < BigCoinReelController.GetCount(); ++i)
			{
				ReelStrips rs = stripsHelper.CreateReelStrips(i);
				rs.Jump(UnityEngine.Random.Range(0, rs.length));
				BigCoinReelController.GetReel(i).SetReelStrips(rs);
			}

			BigCoinReelController.Init();
			// The coin boards need only a slowdown-end handler, for their landing and stop sounds.
			BigCoinReelController.onSlowdownEnd += OnCoinReelSlowdownEndHandler;

			// CoinReelController
			stripsHelper.mode = "coin";
			stripsHelper.SetRandomMysterySymbols();
			for(int i = 0; i < CoinReelController.GetCount(); ++i)
			{
				ReelStrips rs = stripsHelper.CreateReelStrips(i);
				rs.Jump(UnityEngine.Random.Range(0, rs.length));
				CoinReelController.GetReel(i).SetReelStrips(rs);
			}

			CoinReelController.Init();
			CoinReelController.onSlowdownEnd += OnCoinReelSlowdownEndHandler;

			BigReelController.gameObject.SetActive(false);
			BigCoinReelController.gameObject.SetActive(false);
			CoinReelController.gameObject.SetActive(false);
		}

		/// <summary>
		/// Plays the coin landing sound once per reel if any active symbol ID is 4000 or more, then
		/// always plays the stop sound.
		/// </summary>
		protected void OnCoinReelSlowdownEndHandler(int reelIndex, Reel reel)
		{
			bool coinSymbolSFXCheck = false;

			for(int i = 0; i < reel.activeSymbolCount; i++)
			{
				var symbol = reel.GetSymbol(i, false);
				var ID = symbol.ID;

				if(ID >= 4000)
				{
					coinSymbolSFXCheck = true;
				}
			}

			if(coinSymbolSFXCheck == true)
			{
				SoundManager.Instance.PlayFX(CoinSymbolSFX.id, CoinSymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
			}

			PlayStopSFX();
		}

		protected override void PlayStopSFX()
		{
			// Stop sound at half volume, for the main and coin boards alike.
			SoundManager.Instance.PlayFX(this.stopSFX.id, this.stopSFX.audioClip, 0.5f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
		}

		/// <summary>
		/// The value passed in is ignored; UpdateBet reads model.totalBet instead.
		/// </summary>
		public override void OnBetChange(ulong value)
		{
			UpdateBet();
		}

		/// <summary>
		/// Opens the cached intro popup and yields each frame until the popup's Init callback sets
		/// isDone.
		/// </summary>
		private IEnumerator IntroAnimation()
		{
			bool isDone = false;

			PopupManager.Instance.OpenCachedPopup<Slot27_IntroPopup>(SLOT_INTRO_POPUP_ID, (Slot27_IntroPopup a) =>
			{
				a.Init(() =>
				{
					isDone = true;
				});
			}, null);

			while(!isDone)
			{
				yield return null;
			}
		}

		protected override void OnClickPayTable()
		{
			PopupManager.Instance.OpenCachedPopup<PayTable>(SLOT_PAYTABLE_ID, (PayTable a) =>
			{
				a.Init();
			});
		}

		protected override IEnumerator EnterState()
		{
			// The intro has to finish before the machine goes to idle and takes spins.
			yield return StartCoroutine(IntroAnimation());
			m_State = SlotState.IdleState;
		}

		protected override IEnumerator SpinState()
		{
			// Resets the counters used per spin before the base spin starts.
			_scatterSymbolCount = 0;
			isPlayCoinSFX = false;
			m_IsStepSkip = false;
			yield return StartCoroutine(base.SpinState());
		}

		/// <summary>
		/// Shows or hides the LCD only when its state changes, then displays the remaining count
		/// totalCnt - cnt; for example, 10 total with 3 played shows 7, and the defaults show 0.
		/// </summary>
		protected override void SetFreespins(bool active, int cnt = 0, int totalCnt = 0)
		{
			UpdateInfoText();

			if(active)
			{
				if(freespinLCD.IsShow == false)
				{
					freespinLCD.Show(active, true);
				}
			}
			else
			{
				if(freespinLCD.IsShow == true)
				{
					freespinLCD.Show(active, true);
				}
			}

			freespinLCD.SetFreeSpinCount(totalCnt - cnt, false);
		}

		protected override void SpinHandler(JsonData jsonData, Action<bool> onCompleteCallback)
		{
			// The completion callback gets the parse result even if it fails, in which case no
			// strips are set.
			bool suc = model.ParseSpinData(jsonData);
			ReelStripsHelper stripsHelper = new ReelStripsHelper(model.reelStripList, model.mysterySymbolsList);

			if(suc)
			{
				// During free spins other than the triggering spin, the result columns for reels 1
				// and 2 are rewritten before strips are built.
				if(model.isFreeSpin.Value && !model.isFreeSpinStart.Value)
				{
					stripsHelper.mode = "freespin";
					// Column 4 is taken before the loop; reel 2 later copies it item by item, so
					// it needs at least as many items as column 2.
					var sc = model.spinResult.Value.symbols[4];
					for(int i = 0; i < reelController.GetCount(); ++i)
					{
						var symbols = model.spinResult.Value.symbols[i];

						// Reel 1 IDs shift up by one, except ID 1, which becomes 10; for example,
						// [1, 5, 9] becomes [10, 6, 10].
						if(i == 1)
						{
							for(int j = 0; j < symbols.Count; ++j)
							{
								if(symbols[j] == 1)
								{
									symbols[j] = 10;
								}
								else
								{
									symbols[j]++;
								}
							}
						}
						else if(i == 2)
						{
							for(int j = 0; j < symbols.Count; ++j)
							{
								symbols[j] = sc[j];

							}
						}

						ReelStrips rs = stripsHelper.CreateReelStrips(i, symbols);
						rs = OnSpinHandler(i, rs);

						var control = reelController.GetReel(i);
						control.SetReelStrips(rs);
					}
				}
				else
				{
					// Outside regular free spins, each reel's strip is built straight from its
					// result column.
					for(int i = 0; i < reelController.GetCount(); ++i)
					{
						ReelStrips rs		= stripsHelper.CreateReelStrips(i, model.spinResult.Value.symbols[i]);
						rs					= OnSpinHandler(i, rs);
						var control			= reelController.GetReel(i);
						control.SetReelStrips(rs);
					}
				}
			}

			if(onCompleteCallback != null)
			{
				onCompleteCallback(suc);
			}
		}

		protected override ReelStrips OnSpinHandler(int reelIndex, ReelStrips reelStrips)
		{
			// Turns the free-spin display on for each regular free spin, but not on a triggering
			// or retriggering spin.
			if(model.isFreeSpin.Value && !model.isFreeSpinStart.Value && !model.isExtraFreeSpinStart.Value)
			{
				OnFreespinDisplayActive(true);
			}

			var reel = reelController.GetReel(reelIndex);
			ReelStrips newRS = new ReelStrips(reelStrips.reelIndex, reelStrips.stopSymbolIndex, reelStrips.reelStripsSymbolInfoList);

			for(int i = 3; i < newRS.length; i++)
			{
				var data = newRS.GetInfo(i);

				if(data.id == RANDOM_SYMBOL_INDEX)
				{
					var random = 1 << UnityEngine.Random.Range(0, 8);
					data.id = random;
					newRS.SetInfo(i, data);
				}
			}

			return base.OnSpinHandler(reelIndex, reelStrips);
		}

		/// <summary>
		/// Starts the anticipation effect on a reel whose result column holds a scatter, if
		/// reelIndex - _scatterSymbolCount &lt; 3; for example, reel 3 after two scatter reels
		/// gives 1 and shows it, while reel 3 after none gives 3 and does not.
		/// </summary>
		protected override void OnReelSlowdownStartHandler(int reelIndex, Reel reel)
		{
			SpinResult spinData = model.spinResult.Value;

			for(int i = 0; i < spinData.symbols[reelIndex].Count; ++i)
			{
				if(spinData.symbols[reelIndex][i] == SCATTER_SYMBOL_INDEX)
				{
					if(reelIndex - _scatterSymbolCount < 3)
					{
						this.ReelAccBgEff[reelIndex].Initialize(true);
						this.ReelAccBgEff[reelIndex].AnimationState.SetAnimation(0, "acc", true);
						this.ReelAccBgEff[reelIndex].gameObject.SetActive(true);
					}

					// Only the first scatter in the column matters.
					break;
				}
			}
		}

		/// <summary>
		/// When a reel stops, scatters that still meet the anticipation rule get state ETC_1 and
		/// count the reel once. A scatter that misses the rule hides the first five effects. IDs of
		/// 4000 or more trigger the coin sound.
		/// </summary>
		protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
		{
			bool tempAccSoundCheck = false;
			bool sameReelCheck = false;

			for(int i = 0; i < reel.activeSymbolCount; i++)
			{
				var symbol = reel.GetSymbol(i, false);
				var ID = symbol.ID;

				if(ID == SCATTER_SYMBOL_INDEX)
				{
					if(reelIndex - _scatterSymbolCount < 3)
					{
						symbol.SetState(SymbolState.ETC_1);
						// Several scatters on one reel still add only 1 to _scatterSymbolCount.
						sameReelCheck = true;
					}
					else
					{
						for(int j = 0; j < 5; ++j)
						{
							this.ReelAccBgEff[j].gameObject.SetActive(false);
						}

						symbol.SetState(SymbolState.NORMAL);
					}
				}
				else if(ID >= 4000)
				{
					tempAccSoundCheck = true;
				}
			}

			if(sameReelCheck == true)
			{
				_scatterSymbolCount++;
			}

			if(tempAccSoundCheck == true)
			{
				// After a step skip the reels stop together, so the coin sound plays only once per
				// spin; otherwise each reel restarts it.
				if(m_IsStepSkip == true && isPlayCoinSFX == false)
				{
					isPlayCoinSFX = true;
					SoundManager.Instance.StopFX(CoinSymbolSFX.id);
					SoundManager.Instance.PlayFX(CoinSymbolSFX.id, CoinSymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
				}
				else if(m_IsStepSkip == false)
				{
					SoundManager.Instance.StopFX(CoinSymbolSFX.id);
					SoundManager.Instance.PlayFX(CoinSymbolSFX.id, CoinSymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
				}
			}

			base.OnReelSlowdownEndHandler(reelIndex, reel);
		}

		protected override IEnumerator ResultState()
		{
			//### Skeleton Off
			for(int i = 0; i < 5; ++i)
			{
				this.ReelAccBgEff[i].gameObject.SetActive(false);
			}
			//### Sound Off
			SoundManager.Instance.StopFX(this.ReelAcc.id);

			m_CurrentSpinResult = model.spinResult.Value;
			SpinResult spinData = model.spinResult.Value;

			if(removeAllStickySymbolsNoRespin && ContainsStickySymbols() && !model.isRespinTrigger)
			{
				RemoveAllStickySymbols();
			}

			if(resetSymbolsOnResultState)
			{
				ResetSymbols(true);
			}

			bool isCoinFeature = false;
			scatterWinPay = 0;

			// A hit entry with line -3 starts the coin feature; entries with line -1 add their pay
			// to scatterWinPay.
			for(int i = 0; i < spinData.paylineHitDataList.Count; ++i)
			{
				if(spinData.paylineHitDataList[i].line == -3)
				{
					isCoinFeature = true;
				}

				if(spinData.paylineHitDataList[i].line == -1)
				{
					scatterWinPay += spinData.paylineHitDataList[i].pay;
				}
			}

			// The big-win check includes the scatter pays; for example, a total of 900 plus a
			// scatter pay of 100 is checked as 1000.
			ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
			totalWinCoin += scatterWinPay;

			_isBigwin = IsBigWin(totalWinCoin);
			// Reset here; if it is non-null after the three result coroutines, the paylines loop
			// while it is awaited.
			bigWinCoroutine = null;

			yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
			yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
			yield return StartCoroutine(BucksCoroutine(spinData));

			if(bigWinCoroutine != null)
			{
				StartLoopHitSymbolsAndDrawPaylines();
				yield return bigWinCoroutine;
			}

			// The coin feature also runs when the result carries a nonzero jackpot and no line -3
			// hit.
			if(isCoinFeature || spinData.jackpot != 0)
			{
				yield return StartCoroutine(DoCoinFeature());
			}

			if(model.isFreeSpinStart.Value)
			{
				SoundManager.Instance.PlayFX(FreegameStep1.id, FreegameStep1.audioClip, 1.0f, 1, 0.0f, 0.0f, 2f, false, 0.3f);
			}

			ClearPaylines();

			// In free spins the winnings are handled by FreespinCoroutine; outside them, the
			// spin's total earn is credited at once.
			if(model.isFreeSpin.Value)
			{
				yield return StartCoroutine(FreespinCoroutine(spinData));

				if(model.isFreeSpinEnd.Value)
				{
					FadeInSymbol();
				}
			}
			else
			{
				EarnCoin(model.spinResult.Value.totalEarnCoin);
			}

			if(model.isRespinTrigger)
			{
				yield return StartCoroutine(RespinCoroutine(spinData));
			}
			else
			{
				if(model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
				{
					SetMode(freespinMode);
				}
				else
				{
					SetMode(normalMode);
				}

				// Looping payline display resumes only outside free spins, or at their end when
				// symbols were not saved, and never after a coin feature.
				if(!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
				{
					if(!isCoinFeature)
					{
						StartLoopHitSymbolsAndDrawPaylines();
					}
				}
			}

			// Every path leads back to idle.
			m_State = SlotState.IdleState;
		}

		/// <summary>
		/// Handles the three free-spin events: a trigger (scatters, intro popup, counter, mode),
		/// the end (result popup, credit, saved symbols restored) and a retrigger (scatter or extra
		/// symbols, then the extra popup).
		/// </summary>
		protected override IEnumerator FreespinCoroutine(SpinResult spinData)
		{
			if(model.isFreeSpinStart.Value)
			{
				if(saveBeforeFreespinSymbols)
				{
					SaveSymbols();
				}

				yield return StartCoroutine(ShowScatterSymbols());
				yield return StartCoroutine(OpenFreeGamePopup());
				SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value);
				SetMode(freespinMode);

				yield return new WaitForSeconds(0.5f);
			}
			else if(model.isFreeSpinEnd.Value)
			{
				SetFreespins(false);
				yield return StartCoroutine(OpenFreespinsResultPopup());
				SetMode(normalMode);
				EarnCoin(model.totalFreespinWinCoin.Value);

				if(saveBeforeFreespinSymbols)
				{
					LoadSymbols();
					HideHighlightPanel();
				}
			}
			else if(model.isExtraFreeSpinStart.Value)
			{
				ResetSymbols(true);

				if(extraSymbolType == ResultExtraSymbolAnimationType.SCATTER)
				{
					yield return StartCoroutine(ShowScatterSymbols());
					SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value);
				}
				else
				{
					yield return StartCoroutine(ShowExtraSymbols());
				}

				yield return StartCoroutine(OpenExtraPopup());
			}
		}

		protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
		{
			if(hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
			{
				yield break;
			}

			// PAYLINES mode uses the hit rows without the lines that do not exist.
			List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

			if(data != null)
			{
				HitSymbols(data);
				DrawPaylinesAll();

				PlayWinAndStopSFXSequence();

				// Finds the highest winning ID in 32–257 among the rows listed for reel 0. Where
				// reel 0 holds 512 or 513, it walks right through the reels until another ID turns
				// up. For example, a row reading 512, 64 gives 64 and plays High_2.
				var HJCheck = -1;
				var _data = data[0];
				var fr = 0;

				for(int i = 0; i < _data.Count; ++i)
				{
					var symbolID = reelController.GetReel(0).GetSymbol(_data[i]).ID;
					fr = 1;

					while((symbolID == 512 || symbolID == 513) && fr < reelController.GetCount())
					{
						symbolID = reelController.GetReel(fr++).GetSymbol(_data[i]).ID;
					}

					if(symbolID >= 32 && symbolID <= 257)
					{
						HJCheck = (HJCheck < symbolID) ? symbolID : HJCheck;
					}
				}

				// Each sound covers an ID pair; a highest ID outside these pairs plays no sound.
				switch(HJCheck)
				{
					case 32:
					case 33:
						SoundManager.Instance.PlayFX(High_1_SymbolSFX.id, High_1_SymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
						break;
					case 64:
					case 65:
						SoundManager.Instance.PlayFX(High_2_SymbolSFX.id, High_2_SymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
						break;
					case 128:
					case 129:
						SoundManager.Instance.PlayFX(High_3_SymbolSFX.id, High_3_SymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
						break;
					case 256:
					case 257:
						SoundManager.Instance.PlayFX(High_4_SymbolSFX.id, High_4_SymbolSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
						break;
				}
			}
			else if(scatterWinPay > 0)
			{
				HitSymbols(data);
				DrawPaylinesAll();

				PlayWinAndStopSFXSequence();
			}

			ulong winCoins = 0;
			ulong oriWinCoins = 0;

			// Without a multiply animation, in free spins the display is the running free-spin
			// total less this spin's earn outside winCoins; for example, 500 - (120 - 100) = 480.
			if(multiplyType == ResultMultiplyAnimationType.NONE)
			{
				winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalEarnCoin : spinData.totalWinCoinExceptNotExistLine;
				oriWinCoins = winCoins;

				if(model.isFreeSpin.Value)
				{
					winCoins = model.totalFreespinWinCoin.Value - (spinData.totalEarnCoin - winCoins);
				}
				else if(keepWinCoinWhileRespin && model.isRespin)
				{
					winCoins = model.totalRespinWinCoin.Value - (spinData.totalEarnCoin - winCoins);
				}
			}
			else
			{
				// With a multiply animation, the pre-multiply win replaces this spin's total in
				// the running total; for example, 500 - 150 + 100 = 450.
				winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
				oriWinCoins = winCoins;

				if(model.isFreeSpin.Value)
				{
					ulong totalWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
					winCoins = model.totalFreespinWinCoin.Value - totalWinCoins + winCoins;
				}
				else if(keepWinCoinWhileRespin && model.isRespin)
				{
					ulong totalWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
					winCoins = model.totalRespinWinCoin.Value - totalWinCoins + winCoins;
				}
			}

			// Scatter pays are added to both the running and the per-spin amounts.
			winCoins += scatterWinPay;
			oriWinCoins += scatterWinPay;

			if(winCoins > 0)
			{
				// In free spins the counter updates only when this spin paid something itself; a
				// big win leaves the display to the big-win sequence.
				if(!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0))
				{
					if(!_isBigwin)
					{
						// The assignment inside the call also stores the amount in m_EarnCoin.
						OnWinSpin(m_EarnCoin = winCoins);
					}
				}
			}

			if(oriWinCoins > 0)
			{
				if(!_isBigwin)
				{
					ShowInstantWinCoins(m_SpinWinCoin = oriWinCoins);
				}
			}


			// Holds the result for winDurationTime + winDelayTime, ending early on a result skip,
			// or on a step skip when win skipping is enabled.
			if(data != null || scatterWinPay > 0)
			{
				float targetT = winDurationTime + winDelayTime;
				float currentT = 0f;

				while(currentT < targetT && m_IsResultSkip == false && (m_bUseWinSkip == false || m_IsStepSkip == false))
				{
					currentT += Time.deltaTime;
					yield return null;
				}
			}
		}

		public override void HitSymbols(List<List<int>> hitIndexList, bool showHighlightSymbols = true, int stateIndex = 0, int otherIndex = 0, bool ignoreStickySymbols = false)
		{
			// During regular free spins, reel 2's hit rows are replaced with reel 4's, as
			// SpinHandler copies column 4 into reel 2.
			if(model.isFreeSpin.Value && !model.isFreeSpinStart.Value)
			{
				if(hitIndexList != null && hitIndexList[2] != null && hitIndexList[4] != null)
				{
					hitIndexList[2] = hitIndexList[4];
				}
			}

			base.HitSymbols(hitIndexList, showHighlightSymbols, stateIndex, otherIndex, ignoreStickySymbols);

			// After the base highlight, rows 0 and 2 of big-board reel 1 are set back to NORMAL.
			if(model.isFreeSpin.Value && !model.isFreeSpinStart.Value)
			{
				var temp = BigReelController.GetReel(1).GetSymbolIncludeExtraSymbols(0);
				temp.SetState(SymbolState.NORMAL);
				temp = BigReelController.GetReel(1).GetSymbolIncludeExtraSymbols(2);
				temp.SetState(SymbolState.NORMAL);
			}
		}

		/// <summary>
		/// Restarts the anticipation sound instead of stacking it.
		/// </summary>
		public void OnStartReelAccHandler()
		{
			SoundManager.Instance.StopFX(this.ReelAcc.id);
			SoundManager.Instance.PlayFX(this.ReelAcc.id, this.ReelAcc.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
		}

		/// <summary>
		/// Every reel of the current board needs a Slot27_VerticalSpin; each one gets the bet and
		/// refreshes its bet symbols.
		/// </summary>
		private void UpdateBet()
		{
			for(int i = 0; i < reelController.GetCount(); i++)
			{
				Reel reel = reelController.GetReel(i);
				reel.GetComponent<Slot27_VerticalSpin>().betCoin = model.totalBet.Value;
				reel.GetComponent<Slot27_VerticalSpin>().UpdateBetSymbols();
			}
		}

		/// <summary>
		/// Sets the bet only and does not refresh the symbols; used on boards that are about to
		/// spin.
		/// </summary>
		private void SetBetCoinController(ReelController _reelController)
		{
			for(int i = 0; i < _reelController.GetCount(); i++)
			{
				Reel reel = _reelController.GetReel(i);
				reel.GetComponent<Slot27_VerticalSpin>().betCoin = model.totalBet.Value;
			}
		}

		/// <summary>
		/// Hides the whole banner, then shows one group: total won when totalCoin &gt; 0, else the
		/// bonus counter when bonusCount &gt; -1, else the normal title. For example, (0, 500, 13)
		/// tweens 500 over 13 seconds.
		/// </summary>
		private void UpdateInfoText(int bonusCount = -1, ulong totalCoin = 0, float delay = 0.5f)
		{
			TopInfoUI.SetActiveAll(false);

			if(totalCoin > 0) // coin jackpot
			{
				TopInfoUI.totalWon.SetActive(true);
				TopInfoUI.totalCoin.gameObject.SetActive(true);
				TopInfoUI.totalCoin.duration = delay;
				TopInfoUI.totalCoin.SetNumber((long)totalCoin, true);
			}
			else if(bonusCount > -1) // CoinBonus
			{
				TopInfoUI.bonusCountText.gameObject.SetActive(true);
				TopInfoUI.bonusTitle.SetActive(true);
				TopInfoUI.bonusCountText.text = bonusCount.ToString();

				// A counter of 3 also plays the bonus effect, as happens at the start of each coin
				// spin round.
				if(bonusCount == 3)
				{
					TopInfoUI.bonusEffect.Initialize(true);
					TopInfoUI.bonusEffect.gameObject.SetActive(true);
				}
			}
			else if(model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
			{
				TopInfoUI.normalTitle.SetActive(true);
			}
			else
			{
				TopInfoUI.normalTitle.SetActive(true);
			}
		}

		protected override void DrawPaylinesAll()
		{
			if(paylines == null || model.spinResult == null)
			{
				return;
			}

			// Forces line drawing for every hit entry, special line numbers included, then puts
			// the earlier payline type back.
			Paylines payLines = (Paylines)this.paylines;
			Paylines.PaylinesType paylinesType = payLines.GetPaylinesType();
			payLines.SetPaylinesType(Paylines.PaylinesType.Line);

			for(int i = 0; i < model.spinResult.Value.paylineHitDataList.Count; ++i)
			{
				PaylineHitInfo info = model.spinResult.Value.paylineHitDataList[i];
				paylines.Draw(info.line, info.length, false);
			}

			payLines.SetPaylinesType(paylinesType);
		}

		/// <summary>
		/// Shows the free-spin info and the remaining count, freeSpins - freeSpinCount - 1 (for
		/// example, 10 and 0 shows 9), waits for the intro popup, then swaps in the big board.
		/// </summary>
		public override IEnumerator OpenFreeGamePopup()
		{
			bool isDone = false;

			SoundManager.Instance.PlayFX(FreegameStep2.id, FreegameStep2.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

			OnFreespinDisplayActive(true);
			freeSpinInfo.SetActive(true);

			reelController.SetSymbolsStateOnAllReels(SymbolState.NORMAL);

			TopInfoUI.normalTitle.SetActive(false);
			TopInfoUI.freespinCountText.gameObject.SetActive(true);
			TopInfoUI.freeTitle.SetActive(true);
			TopInfoUI.freespinCountText.text = (model.freeSpins.Value - model.freeSpinCount.Value - 1).ToString();

			PopupManager.Instance.OpenCachedPopup<Slot27_FreespinsPopup>(SLOT_FREESPINS_POPUP_ID, (Slot27_FreespinsPopup a) =>
			{
				a.Init(6, FreePopupType.INTRO, Constants.SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (popup_close) =>
				{
					isDone = true;
				});
			}, null);

			while(!isDone)
			{
				yield return null;
			}

			// The swap waits until the popup closes, so the base board stays visible behind it.
			OriReelController.gameObject.SetActive(false);
			BigReelController.gameObject.SetActive(true);
			m_ReelController = BigReelController;
			SetBetCoinController(BigReelController);
		}

		/// <summary>
		/// Plays the retrigger sound and waits for the retrigger popup, which closes on its own
		/// after SLOT_EXTRA_POPUP_AUTOCLOSE_TIME.
		/// </summary>
		public override IEnumerator OpenExtraPopup()
		{
			bool isDone = false;

			SoundManager.Instance.PlayFX(MorePopupSFX.id, MorePopupSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

			PopupManager.Instance.OpenCachedPopup<Slot27_FreespinsPopup>(SLOT_FREESPINS_POPUP_ID, (Slot27_FreespinsPopup a) =>
			{
				a.Init(6, FreePopupType.RETRIGGER, SLOT_EXTRA_POPUP_AUTOCLOSE_TIME, (popup_close) =>
				{
					isDone = true;
				});
			}, null);

			while(!isDone)
			{
				yield return null;
			}
		}

		public override IEnumerator OpenFreespinsResultPopup()
		{
			bool isDone = false;

			// Stops the background music for the free-spin total popup.
			SoundManager.Instance.PlayFX(this.TotalPopupSFX.id, this.TotalPopupSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
			SoundManager.Instance.StopBGM();

			PopupManager.Instance.OpenCachedPopup<Slot27_FreespinsPopup>(SLOT_FREESPINS_POPUP_ID, (Slot27_FreespinsPopup a) =>
			{
				// Passes ADD when the free spins won anything and LAST when they won nothing.
				a.Init(model.totalFreespinWinCoin.Value, (model.totalFreespinWinCoin.Value > 0) ? FreePopupType.ADD : FreePopupType.LAST, 3f, (popup_close) =>
				{
					isDone = true;
				});
			});

			while(!isDone)
			{
				yield return null;
			}

			TopInfoUI.normalTitle.SetActive(true);

			OnFreespinDisplayActive(false);

			freeSpinInfo.SetActive(false);

			// Swaps back to the base board once the popup is closed.
			OriReelController.gameObject.SetActive(true);
			BigReelController.gameObject.SetActive(false);
			m_ReelController = OriReelController;
		}

		public IEnumerator OpenJackpotPopup(ulong winCoins, int jackpotState)
		{
			bool isDone = false;

			SoundManager.Instance.PlayFX(BonusJackpotPopupSFX.id, BonusJackpotPopupSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
			SoundManager.Instance.PlayFX(this.JakcpotPopupSFX.id, this.JakcpotPopupSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

			PopupManager.Instance.OpenCachedPopup<Slot27_JackpotPopup>(SLOT_JACKPOT_POPUP_ID, (Slot27_JackpotPopup p) =>
			{
				// The jackpot state is set before Init, so the popup can use it while it starts.
				p.JACKPOT_STATE = jackpotState;
				p.Init(winCoins, Constants.SLOT_WIN_POPUP_AUTOCLOSE_TIME, (popup_close) =>
				{
					isDone = true;
				});
			});

			while(!isDone)
			{
				yield return null;
			}
		}

		public IEnumerator OpenCoinBonusResultPopup(ulong winCoin)
		{
			bool isDone = false;

			SoundManager.Instance.PlayFX(this.TotalPopupSFX.id, this.TotalPopupSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
			SoundManager.Instance.StopBGM();

			// Also used for the coin bonus total, together with the current bet.
			PopupManager.Instance.OpenCachedPopup<Slot27_FreeSpinsResultPopup>(SLOT_FREESPINSRESULT_POPUP_ID, (Slot27_FreeSpinsResultPopup p) =>
			{
				p.Init(winCoin, model.totalBet.Value, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME, (popup_close) =>
				{
					isDone = true;
				});
			});

			while(!isDone)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Fades the current board's symbols in over one second: sprites and skeletons with tweens,
		/// and the value text of IDs 4000 and up with ChangeColor.
		/// </summary>
		private void FadeInSymbol()
		{
			for(int i = 0; i < m_ReelController.GetCount(); ++i)
			{
				Reel reel = m_ReelController.GetReel(i);

				for(int j = 0; j < reel.activeSymbolCount; ++j)
				{
					Symbol symbol = reel.GetSymbol(j);
					SpriteRenderer spriteRenderer = symbol.transform.GetComponentInChildren<SpriteRenderer>();

					if(spriteRenderer != null && spriteRenderer.gameObject.activeSelf)
					{
						// Alpha is set to 0 first so that each fade starts from fully transparent.
						spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
						spriteRenderer.DOFade(new Color(1f, 1f, 1f, 1f), 1f);
					}

					SkeletonAnimation skeletonAnimaiton = symbol.transform.GetComponentInChildren<SkeletonAnimation>();

					if(skeletonAnimaiton != null && skeletonAnimaiton.gameObject.activeSelf)
					{
						skeletonAnimaiton.skeleton.A = 0f;
						skeletonAnimaiton.skeleton.DOColor(new Color(1f, 1f, 1f, 1f), 1f);
					}

					if(symbol.ID >= 4000)
					{
						TextMesh textMesh = symbol.transform.GetComponentInChildren<TextMesh>();

						if(textMesh != null && textMesh.gameObject.activeSelf)
						{
							StartCoroutine(ChangeColor(textMesh));
						}
					}
				}
			}
		}

		/// <summary>
		/// Ramps colour and alpha together at about 1 per second, then snaps to opaque white, since
		/// the last frame rarely lands on exactly 1.
		/// </summary>
		private IEnumerator ChangeColor(TextMesh text)
		{
			text.color = new Color(1, 1, 1, 0f);
			float _a = 0;

			while(_a < 1)
			{
				text.color = new Color(_a, _a, _a, _a);

				_a += Time.deltaTime;

				yield return null;
			}

			text.color = new Color(1, 1, 1, 1);
		}

		private IEnumerator DoCoinFeature()
		{
			SpinResult spinData = model.spinResult.Value;
			List<long> extras = spinData.extras;

			// Unlike ShowGrandJackpot and CoinSpin, this check also counts the last free spin as
			// big-coin.
			bool isBigCoin = (model.isFreeSpin.Value && !model.isFreeSpinStart.Value) || model.isFreeSpinEnd.Value;

			// Empties the stop list and active arrays before the coin board is filled.
			ClearCoinFeatureSetup();

			//코인설정
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.PlayFX(this.CoinPayLineSFX.id, this.CoinPayLineSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

			// Highlights the landed coin symbols for one second before the board swap.
			SetCoinSymbolState(SymbolState.HIT);
			yield return new WaitForSeconds(1f);

			//코인설정
			if(!model.isFreeSpin.Value)
			{
				OnWinSpin(0, 0f);
			}

			m_ReelController.SetSymbolsStateOnAllReels(SymbolState.NORMAL);

			//코인
			backupReelController = m_ReelController;
			backupReelController.gameObject.SetActive(false);

			// The current board is hidden and the matching coin board becomes m_ReelController.
			m_ReelController = isBigCoin ? BigCoinReelController : CoinReelController;

			//Jackpot 상황
			if(spinData.progs[0] <= spinData.totalWinCoin && extras == null)
			{
				yield return StartCoroutine(ShowGrandJackpot(true));
				yield break;
			}

			//보너스 팝업 인트로
			yield return StartCoroutine(ShowBonusIntro());

			//코인
			SoundManager.Instance.PlayBGM(BonusBgmSFX.audioClip, 1f);
			m_ReelController.gameObject.SetActive(true);
			SetBetCoinController(m_ReelController);

			// 활성화 시킬 릴 세팅
			if(isBigCoin)
			{
				SetCoinActiveReelArray(bigCoinSpinActiveReel, true);
			}
			else
			{
				SetCoinActiveReelArray(coinSpinActiveReel, false);
			}

			CoinBonusIntro.SetActive(false);

			//코인스핀
			yield return StartCoroutine(CoinSpin());

			//Grand Jackpot
			if(spinData.progs[0] <= spinData.totalWinCoin)
			{
				yield return StartCoroutine(ShowGrandJackpot(false));
				yield break;
			}

			SetCoinSymbolState(SymbolState.NORMAL);

			// Collection comes before the replay so that bonusTotalCoin is complete for the result
			// popup.
			yield return StartCoroutine(ShowCollectCoin());

			//코인
			SoundManager.Instance.PlayFX(this.CoinPayLineSFX.id, this.CoinPayLineSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

			//승리 스핀 효과
			yield return StartCoroutine(ShowHitAndNormal());

			yield return StartCoroutine(OpenCoinBonusResultPopup(bonusTotalCoin));

			//원래 보드로 돌아옴
			CopySymbols(backupReelController);

			backupReelController.gameObject.SetActive(true);
			m_ReelController.gameObject.SetActive(false);

			yield return new WaitForSeconds(1f);
			// m_ReelController moves back only after the one-second pause; the coin state below is
			// then applied to the restored board.
			m_ReelController = backupReelController;

			UpdateInfoText();

			SetCoinSymbolState(SymbolState.ETC_1);
			SoundManager.Instance.StopFX(this.BonusBgmSFX.id);
			if(model.isFreeSpin.Value)
			{
				PlayFreespinBGM();
			}
			else
			{
				PlayNormalBGM();
			}
		}

		protected override void PlayNormalBGM()
		{
			SoundManager.Instance.PlayBGM(normalBGM, 0.3f);
		}

		private IEnumerator ShowHitAndNormal()
		{
			// Highlights the symbol in row 0 of each coin reel whose ID is 4000 or more, one after
			// another, with a longer gap on the big-coin board. Each symbol goes back to NORMAL
			// one second later.
			bool isBigCoin = model.isFreeSpin.Value && !model.isFreeSpinStart.Value;

			for(int i = 0; i < m_ReelController.GetCount(); i++)
			{
				Reel reel = m_ReelController.GetReel(i);
				Symbol symbol = reel.GetSymbol(0);

				if(symbol.ID >= 4000)
				{
					symbol.SetState(SymbolState.HIT);

					DelayCall(1f, () =>
					{
						symbol.SetState(SymbolState.NORMAL);
					});

					if(isBigCoin)
					{
						yield return new WaitForSeconds(0.6f);
					}
					else
					{
						yield return new WaitForSeconds(0.15f);
					}
				}
			}

			yield return new WaitForSeconds(0.8f);
		}

		/// <summary>
		/// Shows the bonus intro until the start button, a five-second timeout or a step skip ends
		/// it.
		/// </summary>
		private IEnumerator ShowBonusIntro()
		{
			CoinBonusIntro.SetActive(true);
			isClick = false;
			// The step-skip flag is cleared first, so a skip made earlier does not end the intro
			// at once.
			m_IsStepSkip = false;

			DelayCall(5f, () =>
			{
				isClick = true;
			});

			while(!isClick)
			{
				if(m_IsStepSkip)
				{
					yield break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Runs the grand jackpot on the coin board: counter and music, every coin reel set to a
		/// jackpot coin one by one, the jackpot popup, then the saved board restored with its
		/// music.
		/// </summary>
		private IEnumerator ShowGrandJackpot(bool isDirect)
		{
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.PlayBGM(this.GrandJackpotBGM.audioClip, 1f);

			SpinResult spinData = model.spinResult.Value;
			bool isBigCoin = model.isFreeSpin.Value && !model.isFreeSpinStart.Value;

			// Direct means the coin board has not been shown yet, so it is swapped in here.
			if(isDirect)
			{
				m_ReelController.gameObject.SetActive(true);
				backupReelController.gameObject.SetActive(false);
			}

			int jackpotState = spinData.jackpot;
			ulong jackpotCoin = spinData.progs[0];
			// progs[0] is both the amount shown and the amount credited, tweened over 13 seconds.
			UpdateInfoText(0, jackpotCoin, JACKPOT_SOUNT_PLAY_TIME);

			OnWinSpin(jackpotCoin, JACKPOT_SOUNT_PLAY_TIME);

			PopCoinPS.Stop();
			PopCoinPS.gameObject.SetActive(true);
			PopCoinPS.Play();

			if(isDirect)
			{
				for(int i = 0; i < m_ReelController.GetCount(); ++i)
				{
					Reel CoinReel = m_ReelController.GetReel(i);
					int symbol;

					if(isBigCoin)
					{
						// Big-coin mapping: reels 0–3 read column i / 3, row i % 3 (reel 3 is
						// column 1, row 0), and reels 4 and up read column 2, row i - 4.
						if(i <= 3)
						{
							symbol = spinData.symbols[i / 3][i % 3];
						}
						else
						{
							symbol = spinData.symbols[2][i - 4];
						}
					}
					else
					{
						symbol = spinData.symbols[i / 3][i % 3];
					}

					Symbol coinSymbol = CoinReel.SetSymbol(0, symbol);
					SetCoinSymbolText(coinSymbol);
				}
			}

			for(int i = 0; i < m_ReelController.GetCount(); ++i)
			{
				Reel jackpotCoinReel = m_ReelController.GetReel(i);

				// Big-coin reel 3 gets 4001 and every other reel 4000; in the direct case the list
				// was emptied by DoCoinFeature, so entries are appended, otherwise the existing
				// ones are overwritten.
				if(isBigCoin && i == 3)
				{
					jackpotCoinReel.SetSymbol(0, 4001);

					if(isDirect)
					{
						StopCoinReelSymbolList.Add(4001);
					}
					else
					{
						StopCoinReelSymbolList[i] = 4001;
					}
				}
				else
				{
					jackpotCoinReel.SetSymbol(0, 4000);

					if(isDirect)
					{
						StopCoinReelSymbolList.Add(4000);
					}
					else
					{
						StopCoinReelSymbolList[i] = 4000;
					}
				}


				Symbol jackpotCoinSymbol = jackpotCoinReel.GetSymbol(0);
				jackpotCoinSymbol.SetState(SymbolState.HIT);

				DelayCall(1f, () =>
				{
					jackpotCoinSymbol.SetState(SymbolState.NORMAL);
				});

				if(isBigCoin)
				{
					yield return new WaitForSeconds(1.04f);
				}
				else
				{
					yield return new WaitForSeconds(0.55f);
				}
			}

			yield return StartCoroutine(ShowHitAndNormal());
			SoundManager.Instance.StopBGM();
			PopCoinPS.Stop();
			yield return StartCoroutine(OpenJackpotPopup(jackpotCoin, 0));
			PopCoinPS.gameObject.SetActive(false);

			// The jackpot coins are copied back before the saved board is shown.
			CopySymbols(backupReelController);
			backupReelController.gameObject.SetActive(true);
			m_ReelController.gameObject.SetActive(false);
			m_ReelController = backupReelController;

			UpdateInfoText();

			SetCoinSymbolState(SymbolState.ETC_1);

			if(isBigCoin)
			{
				SoundManager.Instance.PlayBGM(this.freespinBGM, 1f);
			}
			else
			{
				SoundManager.Instance.PlayBGM(this.normalBGM, 1f);
			}
		}

		/// <summary>
		/// Runs the coin respins. Entries from 15 on in extras are pairs of (spin count, appear
		/// value), so a count of 19 gives (19 - 15) / 2 = 2 pairs, at 15–16 and 17–18. Each pair
		/// resets the counter to 3, then spins that many times showing 2 - j. Only the last spin of
		/// a pair is marked done, and it places coins from the appear value.
		/// </summary>
		private IEnumerator CoinSpin()
		{
			SpinResult spinData = model.spinResult.Value;
			List<long> extras = spinData.extras;
			bool isBigCoin = model.isFreeSpin.Value && !model.isFreeSpinStart.Value;

			// The stop list is emptied again, so the first spin rebuilds it from the spin result.
			ClearCoinFeatureSetup();

			int extrasCount = 0;

			if(extras != null)
			{
				int loopCount = (extras.Count - 15) / 2;
				for(int i = 0; i < loopCount; ++i)
				{
					int CoinAppearSpinCount = (int)extras[15 + extrasCount];
					int AppearPos = (int)extras[16 + extrasCount];

					SoundManager.Instance.PlayFX(FreespinRemainSFX.id, FreespinRemainSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
					UpdateInfoText(3, 0);
					yield return new WaitForSeconds(0.3f);

					for(int j = 0; j < CoinAppearSpinCount; ++j)
					{
						UpdateInfoText(2 - j, 0);

						if(isBigCoin)
						{
							if(j == CoinAppearSpinCount - 1)
							{
								yield return StartCoroutine(BigCoinFeatureSpin(true, AppearPos));
							}
							else
							{
								yield return StartCoroutine(BigCoinFeatureSpin(false));
							}
						}
						else
						{
							if(j == CoinAppearSpinCount - 1)
							{
								yield return StartCoroutine(CoinFeatureSpin(true, AppearPos));
							}
							else
							{
								yield return StartCoroutine(CoinFeatureSpin(false));
							}
						}
					}

					extrasCount += 2;
				}
			}

			// Without a grand jackpot, three closing spins follow that never place coins, counting
			// down 2, 1, 0.
			if(spinData.progs[0] > spinData.totalWinCoin)
			{
				UpdateInfoText(3, 0);
				SoundManager.Instance.PlayFX(FreespinRemainSFX.id, FreespinRemainSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
				yield return new WaitForSeconds(0.3f);

				for(int i = 0; i < 3; ++i)
				{
					UpdateInfoText(2 - i, 0);

					if(isBigCoin)
					{
						yield return StartCoroutine(BigCoinFeatureSpin(false));
					}
					else
					{
						yield return StartCoroutine(CoinFeatureSpin(false));
					}
				}
			}
		}

		/// <summary>
		/// An empty stop list tells the next setup step to read the spin result; zeroed arrays make
		/// every reel a candidate, since only -1 counts as locked.
		/// </summary>
		private void ClearCoinFeatureSetup()
		{
			StopCoinReelSymbolList.Clear();

			// clear
			for(int i = 0; i < coinSpinActiveReel.Length; ++i)
			{
				coinSpinActiveReel[i] = 0;
			}

			for(int i = 0; i < bigCoinSpinActiveReel.Length; ++i)
			{
				bigCoinSpinActiveReel[i] = 0;
			}
		}

		/// <summary>
		/// The order matters: clear the appear slots, lock reels using the previous stops, decode
		/// the appear value, build the new stops, build the strips, then spin only the unlocked
		/// reels.
		/// </summary>
		private IEnumerator CoinFeatureSpin(bool isDone, int AppearPos = 0)
		{
			ReelStripsHelper helper = new ReelStripsHelper(model.reelStripList, model.mysterySymbolsList);
			helper.mode = "coin";

			AppearReelIndex.Clear();
			SetCoinActiveReelArray(coinSpinActiveReel);
			FindSpinPos(isDone, AppearPos);
			CreateStopReelStrips(isDone);
			SetCoinReelStrips(helper);
			yield return StartCoroutine(StartAndStopSpin(coinSpinActiveReel));
		}

		private IEnumerator BigCoinFeatureSpin(bool isDone, int AppearPos = 0)
		{
			SpinResult spinData = model.spinResult.Value;
			ReelStripsHelper helper = new ReelStripsHelper(model.reelStripList, model.mysterySymbolsList);
			helper.mode = "bigcoin";

			AppearReelIndex.Clear();
			SetCoinActiveReelArray(bigCoinSpinActiveReel, true);
			FindSpinPos(isDone, AppearPos);
			CreateBigStopReelStrips(isDone);
			SetCoinReelStrips(helper);
			yield return StartCoroutine(StartAndStopSpin(bigCoinSpinActiveReel));
		}

		/// <summary>
		/// Sets the given state on every active symbol of the current board whose ID is 4000 or
		/// more.
		/// </summary>
		private void SetCoinSymbolState(SymbolState state)
		{
			for(int i = 0; i < m_ReelController.GetCount(); i++)
			{
				Reel reel = m_ReelController.GetReel(i);

				for(int j = 0; j < reel.activeSymbolCount; j++)
				{
					Symbol s = reel.GetSymbol(j);

					if(s.ID >= 4000)
					{
						s.SetState(state);
					}
				}
			}
		}

		/// <summary>
		/// Skips reels already locked at -1 and takes each remaining reel's symbol from the spin
		/// result (empty stop list) or from the stop list. IDs of 4000 and up are placed with their
		/// value text, undimmed, set to ETC_1 and locked. Any other ID dims the reel and marks it
		/// to spin.
		/// </summary>
		private void SetCoinActiveReelArray(int[] _coinSpinActiveReel, bool isBigReel = false)
		{
			int symbol;
			bool isThatCoinReel = StopCoinReelSymbolList.Count > 0 ? false : true;

			for(int i = 0; i < m_ReelController.GetCount(); ++i)
			{
				if(_coinSpinActiveReel[i] == -1)
				{
					continue;
				}

				Reel CoinReel = m_ReelController.GetReel(i);

				if(isThatCoinReel)
				{
					if(isBigReel)
					{
						if(i <= 3)
						{
							// For example, reel 7 on the 15-reel board reads symbols[2][1].
							symbol = model.spinResult.Value.symbols[i / 3][i % 3];
						}
						else
						{
							symbol = model.spinResult.Value.symbols[2][i - 4];
						}
					}
					else
					{
						symbol = model.spinResult.Value.symbols[i / 3][i % 3];
					}
				}
				else
				{
					symbol = StopCoinReelSymbolList[i];
				}

				if(symbol >= 4000)
				{
					Symbol coinSymobl = CoinReel.SetSymbol(0, symbol);
					SetCoinSymbolText(coinSymobl);
					CoinReel.GetComponent<Slot27_VerticalSpin>().isDim = false;
					coinSymobl.SetState(SymbolState.ETC_1);
					_coinSpinActiveReel[i] = -1;
				}
				else
				{
					// Only the first pass puts non-coin symbols on the reel; later passes leave
					// the reel's current symbol in place.
					if(isThatCoinReel)
					{
						Symbol coinSymobl = CoinReel.SetSymbol(0, symbol);
					}

					CoinReel.GetComponent<Slot27_VerticalSpin>().isDim = true;
					_coinSpinActiveReel[i] = i;
				}
			}
		}

		/// <summary>
		/// Splits AppearPos into its set bits, highest first, by doubling a power of two until it
		/// passes the remainder. For example, 5 adds index 2 (8 &gt; 5, so 4 is subtracted) and
		/// then index 0, giving [2, 0]. Nothing is added unless isDone is true and AppearPos &gt;
		/// 0.
		/// </summary>
		private void FindSpinPos(bool isDone, int AppearPos = 0)
		{
			if(isDone)
			{
				int _AppearPos = AppearPos;
				int loop = 1;
				int i = 0;

				while(_AppearPos > 0)
				{
					if(loop > _AppearPos)
					{
						AppearReelIndex.Add(i - 1);

						_AppearPos -= loop / 2;
						loop = 1;
						i = 0;
					}
					else if(loop == _AppearPos)
					{
						AppearReelIndex.Add(i);
						_AppearPos = 0;
					}
					else
					{
						loop *= 2;
						i++;
					}
				}
			}
		}

		private void CreateStopReelStrips(bool isDone)
		{
			int symbol;
			bool isThatCoinReel = StopCoinReelSymbolList.Count > 0 ? false : true;

			for(int i = 0; i < m_ReelController.GetCount(); ++i)
			{
				// Maps coin reel i to its extras slot; for example, i = 7 gives 1 * 5 + 2 = 7 and
				// i = 5 gives 2 * 5 + 1 = 11.
				int _extrasPos = (i % 3) * 5 + (i / 3);
				// A new placeholder between 1 and 128 is rolled for each reel, whether or not it
				// ends up used.
				int RandomNum = 1 << UnityEngine.Random.Range(0, 8);

				// The first pass appends one entry per reel; coin IDs of 4000 and up are kept from
				// the spin result.
				if(isThatCoinReel)
				{
					symbol = model.spinResult.Value.symbols[i / 3][i % 3];

					if(symbol >= 4000)
					{
						StopCoinReelSymbolList.Add(symbol);
					}
					else
					{
						if(isDone)
						{
							// On the done spin, a reel stops on its extras value only if the slot
							// is nonzero and among the decoded appear positions; otherwise it gets
							// the random placeholder.
							if(model.spinResult.Value.extras[_extrasPos] == 0)
							{
								StopCoinReelSymbolList.Add(RandomNum);
							}
							else
							{
								bool isStopHere = false;

								for(int j = 0; j < AppearReelIndex.Count; ++j)
								{
									if(AppearReelIndex[j] == _extrasPos)
									{
										isStopHere = true;
									}
								}

								if(isStopHere)
								{
									StopCoinReelSymbolList.Add((int)model.spinResult.Value.extras[_extrasPos]);
								}
								else
								{
									StopCoinReelSymbolList.Add(RandomNum);
								}
							}
						}
						else
						{
							StopCoinReelSymbolList.Add(RandomNum);
						}
					}
				}
				else
				{
					// Later passes keep the locked coin entries and roll the others again under
					// the same rule.
					symbol = StopCoinReelSymbolList[i];

					if(symbol >= 4000)
					{
						continue;
					}

					if(isDone)
					{
						if(model.spinResult.Value.extras[_extrasPos] == 0)
						{
							StopCoinReelSymbolList[i] = RandomNum;
						}
						else
						{
							bool isStopHere = false;

							for(int j = 0; j < AppearReelIndex.Count; ++j)
							{
								if(AppearReelIndex[j] == _extrasPos)
								{
									isStopHere = true;
								}
							}

							if(isStopHere)
							{
								StopCoinReelSymbolList[i] = (int)model.spinResult.Value.extras[_extrasPos];
							}
							else
							{
								StopCoinReelSymbolList[i] = RandomNum;
							}
						}
					}
					else
					{
						StopCoinReelSymbolList[i] = RandomNum;
					}
				}
			}
		}

		private void CreateBigStopReelStrips(bool isDone)
		{
			SpinResult spinData = model.spinResult.Value;
			int symbol;
			bool isThatCoinReel = StopCoinReelSymbolList.Count > 0 ? false : true;

			for(int i = 0; i < m_ReelController.GetCount(); ++i)
			{
				int _extrasPos = (i % 3) * 5 + (i / 3);
				// Reels 4 and up use slot (i % 4) * 5 + 4, so reels 4, 5 and 6 map to slots 4, 9
				// and 14, while reels 0–2 map to 0, 5 and 10.
				int _extrasFourPos = (i % 4) * 5 + 4;
				int extrasPos = (i <= 3 ? _extrasPos : _extrasFourPos);

				// Reel 3 takes spin-result column 1, row 0 on the first pass and is never rolled
				// again after that.
				if(i == 3)
				{
					if(isThatCoinReel)
					{
						symbol = spinData.symbols[1][0];
						StopCoinReelSymbolList.Add(symbol);
					}

					continue;
				}

				int RandomNum = 1 << UnityEngine.Random.Range(0, 8);

				if(isThatCoinReel)
				{
					if(i < 3)
					{
						symbol = spinData.symbols[i / 3][i % 3];
					}
					else
					{
						symbol = spinData.symbols[2][i - 4];
					}

					if(symbol >= 4000)
					{
						StopCoinReelSymbolList.Add(symbol);
					}
					else
					{
						if(isDone)
						{
							if(spinData.extras[extrasPos] == 0)
							{
								StopCoinReelSymbolList.Add(RandomNum);
							}
							else
							{
								bool isStopHere = false;

								for(int j = 0; j < AppearReelIndex.Count; ++j)
								{
									if(AppearReelIndex[j] == extrasPos)
									{
										isStopHere = true;
									}
								}

								if(isStopHere)
								{
									StopCoinReelSymbolList.Add((int)spinData.extras[extrasPos]);
								}
								else
								{
									StopCoinReelSymbolList.Add(RandomNum);
								}
							}
						}
						else
						{
							StopCoinReelSymbolList.Add(RandomNum);
						}
					}
				}
				else
				{
					symbol = StopCoinReelSymbolList[i];

					if(symbol >= 4000)
					{
						continue;
					}

					if(isDone)
					{
						if(spinData.extras[extrasPos] == 0)
						{
							StopCoinReelSymbolList[i] = RandomNum;
						}
						else
						{
							bool isStopHere = false;

							for(int j = 0; j < AppearReelIndex.Count; ++j)
							{
								if(AppearReelIndex[j] == extrasPos)
								{
									isStopHere = true;
								}
							}

							if(isStopHere)
							{
								StopCoinReelSymbolList[i] = (int)spinData.extras[extrasPos];
							}
							else
							{
								StopCoinReelSymbolList[i] = RandomNum;
							}
						}
					}
					else
					{
						StopCoinReelSymbolList[i] = RandomNum;
					}
				}
			}
		}

		/// <summary>
		/// Gives each coin reel a one-symbol strip made from its stop list entry; the shared
		/// scratch list is cleared first for each reel.
		/// </summary>
		private void SetCoinReelStrips(ReelStripsHelper reelStripsHelper)
		{
			for(int i = 0; i < m_ReelController.GetCount(); i++)
			{
				SymbolIdList.Clear();
				SymbolIdList.Add(StopCoinReelSymbolList[i]);

				ReelStrips rs = reelStripsHelper.CreateReelStrips(i, SymbolIdList);
				rs = OnSpinHandler(i, rs);
				Reel control = m_ReelController.GetReel(i);
				control.SetReelStrips(rs);
			}
		}

		/// <summary>
		/// Starts the reels listed in the active array, stops them after two seconds, then yields
		/// until no reel is still spinning.
		/// </summary>
		private IEnumerator StartAndStopSpin(int[] _coinSpinActiveReel)
		{
			m_ReelController.StartSpin(_coinSpinActiveReel);
			yield return new WaitForSeconds(2f);
			m_ReelController.StopSpin();

			while(m_ReelController.IsSpin())
			{
				yield return null;
			}
		}

		/// <summary>
		/// Collects the coin board from left to right, adding each coin's value to bonusTotalCoin
		/// and to the win counter, which starts from the same base as ResultState.
		/// </summary>
		private IEnumerator ShowCollectCoin()
		{
			SpinResult spinData = model.spinResult.Value;

			ulong winCoins = 0;
			winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalEarnCoin : spinData.totalWinCoinExceptNotExistLine;

			if(model.isFreeSpin.Value)
			{
				winCoins = model.totalFreespinWinCoin.Value - (spinData.totalEarnCoin - winCoins);
			}

			Vector3 pos = TopInfoUI.bonusEffect.transform.localPosition;
			// Moves the bonus effect for the collection; it is set to a fixed position again at
			// the end.
			TopInfoUI.bonusEffect.transform.localPosition = new Vector3(0f, 2.36f, -10.0f);

			bonusTotalCoin = 0;
			ulong tempCoin = 0;

			for(int i = 0; i < m_ReelController.GetCount(); ++i)
			{
				Reel reel = m_ReelController.GetReel(i);
				Symbol symbol = reel.GetSymbol(0);

				// The count sound plays for every reel, including reels without a coin.
				SoundManager.Instance.PlayFX(CoinCountSFX.id, CoinCountSFX.audioClip, 0.7f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

				// IDs 4000–16385 take the jackpot path: the amount comes from progs at the index
				// from the switch (3, 2 or 1), followed by a wait of up to 13 seconds that a step
				// skip can end, and the jackpot popup.
				if(symbol.ID >= 4000 && symbol.ID <= 16385)
				{
					TopInfoUI.bonusEffect.Initialize(true);
					TopInfoUI.bonusEffect.AnimationState.SetAnimation(0, "win", false);
					TopInfoUI.bonusEffect.gameObject.SetActive(true);

					symbol.SetState(SymbolState.HIT);

					int jackpotState = -1;

					switch(symbol.ID)
					{
						case 4096:
						case 4097:
							jackpotState = 3;
							break;
						case 8192:
						case 8193:
							jackpotState = 2;
							break;
						case 16384:
						case 16385:
							jackpotState = 1;
							break;
					}

					ulong jackpotCoin = spinData.progs[jackpotState];
					bonusTotalCoin += jackpotCoin;

					UpdateInfoText(0, bonusTotalCoin, JACKPOT_SOUNT_PLAY_TIME);

					OnWinSpin(winCoins + bonusTotalCoin, JACKPOT_SOUNT_PLAY_TIME);

					SoundManager.Instance.PlayBGM(this.GrandJackpotBGM.audioClip, 1f);
					PopCoinPS.Stop();
					PopCoinPS.gameObject.SetActive(true);
					PopCoinPS.Play();

					m_IsStepSkip = false;
					float currentT = 0f;

					while(currentT < JACKPOT_SOUNT_PLAY_TIME)
					{
						currentT += Time.deltaTime;

						if(m_IsStepSkip)
						{
							break;
						}

						yield return null;
					}

					PopCoinPS.Stop();
					// Snaps the counters to the final amount after a skipped or completed tween.
					UpdateInfoText(0, bonusTotalCoin, 0.1f);
					OnWinSpin(winCoins + bonusTotalCoin, 0.1f);
					symbol.SetState(SymbolState.NORMAL);

					SoundManager.Instance.StopFX(this.GrandJackpotBGM.id);

					SoundManager.Instance.PlayBGM(this.BonusBgmSFX.audioClip, 1f);

					yield return StartCoroutine(OpenJackpotPopup(jackpotCoin, jackpotState));
					PopCoinPS.gameObject.SetActive(false);
				}
				else
				{
					// Any other ID pays the total bet times the factor from the switch; for
					// example, a bet of 500 with ID 262144 pays 2000, and an unlisted ID pays 0
					// and is skipped.
					tempCoin = model.totalBet.Value;

					switch(symbol.ID)
					{
						case 32768:
						case 32769:
							// 1 × base: the coin stays as it is.
							break;
						case 65536:
						case 65537:
							tempCoin *= 2;//1*m2
							break;
						case 131072:
						case 131073:
							tempCoin *= 3;//1*m3
							break;
						case 262144:
						case 262145:
							tempCoin *= 4;//1*m4
							break;
						case 524288:
						case 524289:
							tempCoin *= 5;//1*m5
							break;
						case 1048576:
						case 1048577:
							tempCoin *= 6;//1*m6
							break;
						case 2097152:
						case 2097153:
							tempCoin *= 7;//1*m7
							break;
						case 4194304:
						case 4194305:
							tempCoin *= 8;//1*m8
							break;
						case 8388608:
						case 8388609:
							tempCoin *= 13;//1*m13
							break;
						case 16777216:
						case 16777217:
							tempCoin *= 15;//1*m15
							break;
						case 33554432:
						case 33554433:
							tempCoin *= 20;//1*m20
							break;
						case 67108864:
						case 67108865:
							tempCoin *= 25;//1*m25
							break;
						default:
							tempCoin = 0;
							break;
					}

					if(tempCoin != 0)
					{
						TopInfoUI.bonusEffect.Initialize(true);
						TopInfoUI.bonusEffect.AnimationState.SetAnimation(0, "win", false);
						TopInfoUI.bonusEffect.gameObject.SetActive(true);

						symbol.SetState(SymbolState.HIT);

						bonusTotalCoin += tempCoin;

						OnWinSpin(winCoins + bonusTotalCoin);

						UpdateInfoText(0, bonusTotalCoin, 1f);
						PlayWinSFX();
						// Each paying coin holds for one second with the win sound.
						yield return new WaitForSeconds(1f);
						StopWinSFX();
						PlayWinStopSFX();

						symbol.SetState(SymbolState.NORMAL);
					}
				}
			}

			TopInfoUI.bonusEffect.transform.localPosition = new Vector3(-1.0f, 2.49f, -10.0f);
		}

		/// <summary>
		/// Writes the stop list back onto the given board, three entries per reel, with the first
		/// entry of each group going to position 2 and the last to position 0. In big mode reel 1
		/// takes a single entry at position 0, so reels 0, 1 and 2 use entries 0–2, 3 and 4–6.
		/// Dimming is cleared on every reel, and IDs of 4000 and up get their value text.
		/// </summary>
		private void CopySymbols(ReelController controller)
		{
			bool isBigReel = model.isFreeSpin.Value && !model.isFreeSpinStart.Value;
			int CoinIndex = 0;

			for(int i = 0; i < controller.GetCount(); ++i)
			{
				Reel reel = controller.GetReel(i);
				reel.GetComponent<Slot27_VerticalSpin>().isDim = false;
				Symbol tempSymbol;

				if(isBigReel)
				{
					if(i != 1)
					{
						tempSymbol = reel.SetSymbol(2, StopCoinReelSymbolList[CoinIndex++]);
						if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }

						tempSymbol = reel.SetSymbol(1, StopCoinReelSymbolList[CoinIndex++]);
						if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }

						tempSymbol = reel.SetSymbol(0, StopCoinReelSymbolList[CoinIndex++]);
						if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }
					}
					else if(i == 1)
					{
						tempSymbol = reel.SetSymbol(0, StopCoinReelSymbolList[CoinIndex++]);
						if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }
					}
				}
				else
				{
					tempSymbol = reel.SetSymbol(2, StopCoinReelSymbolList[CoinIndex++]);
					if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }

					tempSymbol = reel.SetSymbol(1, StopCoinReelSymbolList[CoinIndex++]);
					if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }

					tempSymbol = reel.SetSymbol(0, StopCoinReelSymbolList[CoinIndex++]);
					if(tempSymbol.ID >= 4000) { SetCoinSymbolText(tempSymbol); }
				}
			}
		}

		/// <summary>
		/// For IDs of 32768 and up, except 268435456, writes bet × factor, shortened with K, M or B
		/// by integer division, to the first grandchild TextMesh under each child of the symbol.
		/// For example, a bet of 2500 with ID 262144 gives 10000 and the text "10K"; 1,500,000
		/// gives "1M".
		/// </summary>
		private void SetCoinSymbolText(Symbol symbol)
		{
			int symbolID = symbol.ID;

			for(int i = 0; i < symbol.transform.childCount; ++i)
			{
				if(symbolID >= 32768 && symbolID != 268435456)
				{
					ulong currentCoin = model.totalBet.Value;

					switch(symbolID)
					{
						case 32768:
						case 32769:
							// 1 × base: the coin stays as it is.
							break;
						case 65536:
						case 65537:
							currentCoin *= 2;//1*m2
							break;
						case 131072:
						case 131073:
							currentCoin *= 3;//1*m3
							break;
						case 262144:
						case 262145:
							currentCoin *= 4;//1*m4
							break;
						case 524288:
						case 524289:
							currentCoin *= 5;//1*m5
							break;
						case 1048576:
						case 1048577:
							currentCoin *= 6;//1*m6
							break;
						case 2097152:
						case 2097153:
							currentCoin *= 7;//1*m7
							break;
						case 4194304:
						case 4194305:
							currentCoin *= 8;//1*m8
							break;
						case 8388608:
						case 8388609:
							currentCoin *= 13;//1*m13
							break;
						case 16777216:
						case 16777217:
							currentCoin *= 15;//1*m15
							break;
						case 33554432:
						case 33554433:
							currentCoin *= 20;//1*m20
							break;
						case 67108864:
						case 67108865:
							currentCoin *= 25;//1*m25
							break;
					}

					string tempText = "";

					// Values below 1000 keep their digits, and values of 10^12 or more get no
					// suffix.
					if(currentCoin >= 1000 && currentCoin < 1000000)
					{
						tempText = "K";
						currentCoin = currentCoin / 1000;
					}
					else if(currentCoin >= 1000000 && currentCoin < 1000000000)
					{
						tempText = "M";
						currentCoin = currentCoin / 1000000;
					}
					else if(currentCoin >= 1000000000 && currentCoin < 1000000000000)
					{
						tempText = "B";
						currentCoin = currentCoin / 1000000000;
					}

					var type2 = symbol.transform.GetChild(i).GetChild(0).GetComponent<TextMesh>();
					type2.text = currentCoin.ToString() + tempText;
				}
			}
		}
		#endregion
		//--------------------------------------------------------------------------------
		#region Callback

		public void OnCoinReelStopSound()
		{
			// Stop sound for the coin reels, separate from PlayStopSFX.
			SoundManager.Instance.PlayFX(this.ReelStopSFX.id, this.ReelStopSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
		}

		/// <summary>
		/// Ends the ShowBonusIntro wait before its five-second timeout.
		/// </summary>
		public void OnCoinBonusStartButton()
		{
			isClick = true;
		}

		#endregion
	}
}

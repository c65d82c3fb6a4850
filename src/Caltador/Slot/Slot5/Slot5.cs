/*
 * Runs one slot machine's game flow as a set of Unity coroutine states built on SlotMachine. An
 * animated intro leads to an idle loop that starts free or auto spins, then the spin, then a
 * result phase that runs a bonus wheel, win lines, big-win popups and free-spin changes in a fixed
 * order. As each reel stops, its callback sets scatter and bonus flags in a chain from the
 * leftmost reel, and ResultState reads those flags to decide whether the bonus wheel runs. The
 * bonus fills bonusMultiply and symbolObj, which the win display and popups read afterwards.
 * SpinState clears these lists and the flags before each new spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using JALNEDOR.UI;
using DG.Tweening;
using Caltador.Scene;

namespace Caltador.Slot.Slot5
{
    /// <summary>
    /// Overrides the base machine's state coroutines and hooks. EnterState, IdleState and
    /// ResultState pass control on by assigning m_State.
    /// </summary>
    public class Slot5 : SlotMachine
    {
        [Separator("Slot5")]
        private Coroutine m_HitSymbolsSeq = null;

        /// <summary>
        /// Its lcd_Controller animator gets the Loop, Free, Retrigger, Bonus, BonusWin and Win
        /// triggers, and its reelDia animator gets Spinning, Win and Exit.
        /// </summary>
        public Slot5_UI slot05_UI;
        /// <summary>
        /// Extra reel object for free spins: it is turned on when free spins start or are resumed
        /// on reentry, and turned off when they end.
        /// </summary>
        public GameObject free_Reel;
        /// <summary>
        /// Both counters always get the same values: zero when a spin starts from a result LCD
        /// state and when the bonus begins, then the running multiplier sum during the wheel.
        /// </summary>
        public AnimatedNumberCount m_bonustxt1;
        public AnimatedNumberCount m_bonustxt2;

        /// <summary>
        /// Set true only when BonusGameCoroutine starts the wheel. It makes a big win show the
        /// BonusWin LCD trigger instead of Win, and SpinState clears it only when the LCD is in a
        /// result state.
        /// </summary>
        private bool isBonusGame = false;
        /// <summary>
        /// Read only by the reel-stop handler, where true makes every reel after the first return
        /// before any sound plays or any flag is set.
        /// </summary>
        private bool isForceStop = false;

        /// <summary>
        /// Set in the reel-stop handler only as an unbroken chain from reel 0: each flag needs all
        /// earlier bonus flags plus symbol ID 1024 on its own reel. ResultState starts the bonus
        /// when the first three are true.
        /// </summary>
        private bool bonusReel1 = false;
        private bool bonusReel2 = false;
        private bool bonusReel3 = false;
        private bool bonusReel4 = false;

        /// <summary>
        /// Scatter chain for ID 512 on reels 0 and 2. Reel 4 checks both flags before its scatter
        /// action and keeps no flag of its own.
        /// </summary>
        private bool Scatter1 = false;
        private bool Scatter2 = false;

        [Space]
        public SFXAudioClipInfo BonusBGMSFX;
        public SFXAudioClipInfo BonusWheelSpinSFX;
        public SFXAudioClipInfo BonusWheelSpinStopSFX;
        public SFXAudioClipInfo BonusEndSFX;
        /// <summary>
        /// Indexed 0, 1 and 2 for the scatter stops on reels 0, 2 and 4, so it needs at least three
        /// entries.
        /// </summary>
        public SFXAudioClipInfo[] ScatterStopSFX;
        public SFXAudioClipInfo BonusStopSFX;
        /// <summary>
        /// PlaySpinSFX picks only index 0 or 1 from this array.
        /// </summary>
        public SFXAudioClipInfo[] spinSFXs;
        /// <summary>
        /// Played once, when the free-spin counter panel first appears.
        /// </summary>
        public SFXAudioClipInfo freeCountUp;

        public GameObject game_Title;
        public GameObject lcd_Title;
        [SerializeField]
        private FreeSpinLCD m_FreeInfo;

        [SerializeField]
        private SymbolPosition_Setting symbolPositionSetting;

        /// <summary>
        /// Set in the Inspector, and also forced true on enter for an exact 4:3 screen. It makes
        /// the intro show padObj instead of game_Title.
        /// </summary>
        [SerializeField]
        private bool isPad;
        [SerializeField]
        private GameObject padObj;

        [SerializeField]
        private Transform t_machineUI;
        [SerializeField]
        private Transform t_reelController;

        /// <summary>
        /// Symbols with ID 1024, gathered reel by reel from the left, bottom row first within each
        /// reel. Entry i is paired with bonusMultiply[i] in the wheel animation.
        /// </summary>
        private List<Symbol> symbolObj = new List<Symbol>();
        /// <summary>
        /// One entry for each position of every hit payline whose multiply is nonzero. A count of
        /// 15 or more adds 2500 line bets to the win and turns the big-win popup into JACKPOT.
        /// </summary>
        private List<int> bonusMultiply = new List<int>();

        protected override void PlayNormalBGM()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(normalBGM, 0.6f);
        }

        /// <summary>
        /// Both titles and the LCD first collapse to zero scale at once. The game title then pops
        /// in, holds for two seconds and shrinks, and only after the shrink does the LCD grow back
        /// and the scene get OnCompletedIntro. The coroutine returns right after the shrink starts,
        /// so its caller resumes about 0.5 seconds before that message arrives.
        /// </summary>
        private IEnumerator IntroAction(GameScene scene)
        {
            game_Title.transform.DOScale(0.0f, 0.0f);
            slot05_UI.lcd_Controller.transform.DOScale(0.0f, 0.0f);
            lcd_Title.transform.DOScale(0.0f, 0.0f);

            if (!isPad)
                game_Title.gameObject.SetActive(true);
            else
                padObj.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            lcd_Title.gameObject.SetActive(true);
            game_Title.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

            yield return new WaitForSeconds(2.0f);
            // OnComplete holds back the LCD reveal and the scene message until the 0.5 second
            // InBack shrink has finished.
            game_Title.transform.DOScale(0.0f, 0.5f).SetEase(Ease.InBack).OnComplete(()=>
            {
                lcd_Title.transform.DOScale(1.0f, 0.5f);
                slot05_UI.lcd_Controller.transform.DOScale(1.0f, 0.5f);

                slot05_UI.lcd_Controller.gameObject.SetActive(true);
                // DontRequireReceiver keeps the call silent if no component on the scene handles
                // OnCompletedIntro.
                scene.SendMessage("OnCompletedIntro", SendMessageOptions.DontRequireReceiver);
            });
        }

        protected override void OnSlotMachineEnter()
        {
            int height = 0;

            // Integer division: 2048 x 1536 gives 512, and 512 * 3 = 1536, so the pad layout
            // applies. 1920 x 1080 gives 480 * 3 = 1440, so the default layout stays. Only an
            // exact 4:3 match passes.
            height = Screen.currentResolution.width / 4;

            if (height * 3 == Screen.currentResolution.height || isPad == true)
            {
                // The pad layout shrinks the machine UI and the reels to 90% and moves both down
                // by 0.8 local units.
                t_machineUI.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                t_reelController.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                t_machineUI.transform.localPosition = new Vector3(0, -0.8f);
                t_reelController.transform.localPosition = new Vector3(0, -0.8f);
                isPad = true;
            }

            // Runs after the layout change, so base setup already sees the adjusted transforms.
            base.OnSlotMachineEnter();

            m_FreeInfo.Init();

            // Registers both popups by name under this machine's asset bundle. OpenCachedPopup
            // below uses the same names, and OnSlotMachineExit removes them.
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot5_BonusPopup>(
                "BonusGamePopup",
                PopupOptions.New(model.assetBundleName, "BonusGamePopup", string.Empty)
            );
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot5_PayTable>(
               "Slot5_PayTable",
               PopupOptions.New(model.assetBundleName, "Slot5_PayTable", string.Empty)
           );
            
            symbolPositionSetting.SetSymbolPositionSetting();
        }

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();

            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("BonusGamePopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot5_PayTable");
        }

        protected override void HandlingReentryFreespins()
        {
            base.HandlingReentryFreespins();

            free_Reel.SetActive(true);
        }

        protected override IEnumerator EnterState()
        {
            // The music is muted for the intro, spin is disabled until the scene receives
            // OnCompletedIntro, and the music setting's volume comes back after the intro coroutine ends.
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = 0.0f;
            // The running scene must be a GameScene: with "as", any other type gives null and the
            // next call throws.
            GameScene gScene = Caltador.Scene.Scene.runningScene as GameScene;
            gScene.SetReadySpin(false);
            
            yield return StartCoroutine(IntroAction(gScene));

            // Sets full volume or silence from the music setting, since the intro left the volume
            // at zero.
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = Settings.music ? 1 : 0;
            m_State = SlotState.IdleState;
        }

        /// <summary>
        /// Polls once per frame. During unfinished free spins it refreshes the counter and calls
        /// Spin. Otherwise auto-spin calls Spin while CheckCoin passes, or opens MoreCoin and turns
        /// auto-spin off. The state moves to SpinState only once the reel controller reports
        /// spinning, so Spin can be called on several frames before that.
        /// </summary>
        protected override IEnumerator IdleState()
        {
            while (m_State == SlotState.IdleState) 
            {
                if (model.isFreeSpin.Value && model.isFreeSpinEnd.Value == false)
                {
                    // If the model still holds the result last shown here, the stored count is
                    // used as it is; otherwise one is added. With 10 free spins and a count of 3,
                    // the panel shows 7 or 6 remaining.
                    if ((m_CurrentSpinResult != null && m_CurrentSpinResult == model.spinResult.Value))
                    {
                        StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value, true));
                    }
                    else
                    {
                        StartCoroutine(SetFreespins(true, model.freeSpinCount.Value + 1, model.freeSpins.Value, true));
                    }

                    Spin();
                }
                else if (model.activateAutoSpin.Value)
                {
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
        }

        protected override IEnumerator SpinState()
        {
            OnWinSpin(0);
            Scatter1 = false;
            Scatter2 = false;
            bonusReel1 = false;
            bonusReel2 = false;
            bonusReel3 = false;
            bonusReel4 = false;

            // symbolObj is cleared only together with bonusMultiply, and only when that list has
            // entries.
            if(bonusMultiply.Count > 0)
            {
                bonusMultiply.Clear();
                symbolObj.Clear();
            }

            // If the LCD is still in any result animation, it goes back to Loop, both bonus
            // counters are zeroed and isFirst is set on its LCDTitleController. isBonusGame is
            // reset only here.
            if (slot05_UI.lcd_Controller.GetCurrentAnimatorStateInfo(0).IsName("Win") ||
                slot05_UI.lcd_Controller.GetCurrentAnimatorStateInfo(0).IsName("Free") ||
                slot05_UI.lcd_Controller.GetCurrentAnimatorStateInfo(0).IsName("Retrigger") ||
                slot05_UI.lcd_Controller.GetCurrentAnimatorStateInfo(0).IsName("BonusWin") ||
                slot05_UI.lcd_Controller.GetCurrentAnimatorStateInfo(0).IsName("CountShow"))
            {
                m_bonustxt1.SetNumber(0, false);
                m_bonustxt2.SetNumber(0, false);
                slot05_UI.lcd_Controller.gameObject.GetComponent<LCDTitleController>().isFirst = true;
                slot05_UI.lcd_Controller.SetTrigger("Loop");
                
                isBonusGame = false;
            }

            slot05_UI.reelDia.SetTrigger("Spinning");

            // SpinState has no yield, so the resets above run at once when it is called, and the
            // caller then iterates the base coroutine returned here.
            return base.SpinState();
        }

        protected override void PlaySpinSFX()
        {
            // Unity's integer Range leaves out the upper bound, so this gives 0 or 1.
            int randomIndex = UnityEngine.Random.Range(0, 2);

            spinSFX = spinSFXs[randomIndex];
            GameObjectSingleton<SoundManager>.Instance.PlayFX(spinSFX.id, spinSFX.audioClip);
        }

        protected override IEnumerator EndSpinState()
        {
            return base.EndSpinState();
        }

        /// <summary>
        /// The order matters. The bonus wheel runs first, so bonusMultiply is filled before the win
        /// display reads its count for the 2500 line-bet award and the jackpot popup. Then coins
        /// are earned, free-spin changes run, the mode is set and the idle loop of hit lines may
        /// start.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            SpinResult spinData = model.spinResult.Value;

            // Only the first three chained flags are needed here; bonusReel4 does not gate the
            // bonus.
            if (bonusReel1 == true && bonusReel2 == true && bonusReel3 == true)
            {
                yield return StartCoroutine(BonusGameCoroutine(spinData));
            }

            // winCoinsType picks between all lines and existing lines only. This value only
            // decides whether the earn step and the wait below run; EarnCoin is given the model's
            // full totalWinCoin.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            ClearPaylines();

            // The payline display depends on the unmultiplied total; with zero original coins the
            // reel frame plays Exit instead.
            if (model.spinResult.Value.totalOriWinCoin > 0)
            {
                slot05_UI.reelDia.SetTrigger("Win");
                yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
            }
            else
            {
                slot05_UI.reelDia.SetTrigger("Exit");
            }

            if (totalWinCoin > 0)
            {
                EarnCoin(model.spinResult.Value.totalWinCoin);
                yield return new WaitForSeconds(1.0f);
            }

            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine());
            }

            // Uses freespinMode while free spins go on, and normalMode once they end or in the
            // base game.
            if (model.isFreeSpin.Value && model.isFreeSpinEnd.Value == false)
                SetMode(freespinMode);
            else
                SetMode(normalMode);
            
            // The hit-line loop starts after a base-game spin, or after a finished free spin when
            // saveBeforeFreespinSymbols is false, and never during auto-spin.
            if (!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && saveBeforeFreespinSymbols == false))
            {
                if (!model.activateAutoSpin.Value)
                {
                    StartLoopHitSymbolsAndDrawPaylines();
                }
            }

            m_State = SlotState.IdleState;
        }

        /// <summary>
        /// The LCD trigger depends on the mode: Free from normal mode, Retrigger while free spins
        /// run. Scatter positions are found from each symbol's scatter flag, and indexList keeps
        /// one list per reel, even an empty one, so its reel indices stay aligned.
        /// </summary>
        protected override IEnumerator ShowScatterSymbols()
        {
            if (string.Equals(GetMode(), normalMode))
            {
                slot05_UI.lcd_Controller.SetTrigger("Free");
                slot05_UI.reelDia.SetTrigger("Win");
            }
            else if (model.isFreeSpin.Value)
            {
                slot05_UI.lcd_Controller.SetTrigger("Retrigger");
                slot05_UI.reelDia.SetTrigger("Win");
            }

            GameObjectSingleton<SoundManager>.Instance.PlayFX(scatterHitSFX.id, scatterHitSFX.audioClip, 0.6f);

            ResetSymbols(false);

            List<List<int>> indexList = new List<List<int>>();

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                List<int> symList = new List<int>();
                indexList.Add(symList);

                Reel reel = reelController.GetReel(i);

                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    if (reel.GetSymbol(j, true).scatter)
                    {
                        symList.Add(j);
                    }
                }
            }

            ShowHighlightPanel();
            // The listed rows get HIT and NO_HIT is passed for the rest. The wait lets the hit
            // animation play for symbolAnimationTime.
            reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT, SymbolState.NO_HIT);
            yield return new WaitForSeconds(symbolAnimationTime);
        }

        /// <summary>
        /// Handles one of three cases per result, checked in this order: free spins starting,
        /// ending or extended. On start it shows the scatters, stops their sound, shows the
        /// counter, then switches to freespinMode with the free reel if still in normal mode. On
        /// end it waits for the result popup, then hides the counter without waiting. On extension
        /// it shows the scatters again and refreshes the count without waiting.
        /// </summary>
        protected IEnumerator FreespinCoroutine()
        {
            if (model.isFreeSpinStart.Value)
            {
                yield return StartCoroutine(ShowScatterSymbols());
                yield return new WaitForSeconds(1.0f);

                GameObjectSingleton<SoundManager>.Instance.StopFX(scatterHitSFX.id);

                yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value, true));

                yield return new WaitForSeconds(1.5f);
                
                if (string.Equals(GetMode(), normalMode))
                {
                    SetMode(freespinMode);
                    free_Reel.SetActive(true);
                }
            }
            else if (model.isFreeSpinEnd.Value)
            {
                yield return StartCoroutine(OpenFreespinsResultPopup());

                StartCoroutine(SetFreespins(false, 0, 0, false));

                SetMode(normalMode);
                free_Reel.SetActive(false);
            }
            else if (model.isExtraFreeSpinStart.Value)
            {
                ResetSymbols(true);
                yield return StartCoroutine(ShowScatterSymbols());

                StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value, true));
            }
        }

        /// <summary>
        /// Hides the free-spin panel, pauses the music and waits frame by frame until the popup's
        /// close callback sets isDone. Any close type ends the wait.
        /// </summary>
        public override IEnumerator FreeSpinsResultPopupCoroutine()
        {
            
            // 팝업이 종료되면 true가 된다.(인터럽트위함)
            bool isDone = false;

            m_FreeInfo.Show (false, true);
            // 사운드 정지
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();
            // 팝업 오픈
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<FreeResultPopup>(DEF.CACHED_FREERESULT_POPUP_ID,
                (a) => { 
                    a.Init(model.totalFreespinWinCoin.Value
                        , FreePopupType.CONGRATULATION
                        , Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME
                        , (AutoClosePopup.CloseType closeType) =>
                        {
                            // 팝업 정상 종료 처리
                            // ex) 팝업 버튼이나 화면을 눌러서 팝업이 종료됨
                            isDone = true;
                        }); 
                },
                null
                ); 
            while(!isDone)
            {
                yield return null;
            }
                        
        }

        /// <summary>
        /// The panel gets a 0.5 second pause and the count-up sound only when it first opens; if it
        /// is already visible, only the number changes. The display gets totalCnt - cnt, so a call
        /// with (false, 0, 0) hides the panel and writes 0.
        /// </summary>
        private IEnumerator SetFreespins(bool isOn, int cnt = 0, int totalCnt = 0, bool bAnim = false)
        {
            if (isOn)
            {
                if (!m_FreeInfo.IsShow)
                {
                    m_FreeInfo.Show(true, bAnim);
                    yield return new WaitForSeconds(0.5f);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(freeCountUp.id, freeCountUp.audioClip, 1.0f);
                }
            }
            else
            {
                m_FreeInfo.Show(isOn, bAnim);
            }
            
            m_FreeInfo.SetFreeSpinCount(totalCnt - cnt);
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// The wheel needs at least three ID 1024 symbols and at least three multiplier entries.
        /// The reel scan stops at the first reel without the symbol, so only a run from reel 0
        /// counts: with the symbol on reels 0, 1 and 3, only reels 0 and 1 are used.
        /// </summary>
        private IEnumerator BonusGameCoroutine(SpinResult Data)
        {
            for (int i = 0; i < Data.paylineHitDataList.Count; i++)
            {
                PaylineHitInfo hitPayline = Data.paylineHitDataList[i];
                for (int j = 0; j < hitPayline.reelPositionList.Count; j++)
                {
                    List<int> row = hitPayline.reelPositionList[j];
                    // The multiplier is added once for each element of each inner position list,
                    // so a payline covering five positions with multiply 3 adds five entries of 3.
                    for (int q = 0; q < row.Count; q++)
                    {

                        if (hitPayline.multiply != 0)
                        {
                            bonusMultiply.Add(hitPayline.multiply);
                        }

                    }
                }
            }

            for (int rIndex = 0; rIndex < reelController.GetCount(); rIndex++)
            {
                if (reelController.GetReel(rIndex).ContainSymbol(1024, false) == false)
                {
                    break;
                }
                else
                {
                    // Walks rows from the last active index down to 0, which fixes the order in
                    // which symbols are paired with multipliers.
                    for (int sIndex = reelController.GetReel(rIndex).activeSymbolCount - 1; sIndex >= 0; sIndex--)
                    {
                        if (reelController.GetReel(rIndex).GetSymbol(sIndex).ID == 1024)
                        {
                            symbolObj.Add(reelController.GetReel(rIndex).GetSymbol(sIndex));
                        }
                    }
                }
            }

            if(symbolObj.Count >= 3)
            {
                if (bonusMultiply.Count >= 3)
                {
                    isBonusGame = true;
                    yield return StartCoroutine(BonusSymbolAct(symbolObj, bonusMultiply));
                }
            }
        }

        /// <summary>
        /// Switches to the bonus music, zeroes the counters and shows the Bonus LCD state. Each
        /// symbol is put in ETC_1 and given the skin of its paired multiplier before the wheels
        /// spin.
        /// </summary>
        private IEnumerator BonusSymbolAct(List<Symbol> obj, List<int> multi)
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(BonusBGMSFX.audioClip, 1.0f);

            m_bonustxt1.SetNumber(0, false);
            m_bonustxt2.SetNumber(0, false);
            slot05_UI.lcd_Controller.SetTrigger("Bonus");
            for (int i = 0; i < obj.Count; i++)
            {
                obj[i].SetState(SymbolState.ETC_1);
                obj[i].SendMessage("SetSkin", multi[i], SendMessageOptions.DontRequireReceiver);
            }
            yield return StartCoroutine(BonusRotate(obj, multi));
        }

        /// <summary>
        /// Each symbol takes 2.2 seconds: a wait, the spin sound and animation, another wait, a z
        /// step of -1 while it holds, then z restored, the stop sound and the running sum shown.
        /// Multipliers 2, 5 and 3 show 2, then 7, then 10, and 10 goes to the popup with the entry
        /// count.
        /// </summary>
        private IEnumerator BonusRotate(List<Symbol> obj, List<int> multi)
        {
            int sum = 0;
            for (int i = 0; i < obj.Count; i++)
            {
                yield return new WaitForSeconds(0.6f);
                GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_wheel_spin_sfx", BonusWheelSpinSFX.audioClip, 1.0f);
                obj[i].SendMessage("PlayWheelSpin", SendMessageOptions.DontRequireReceiver);
                
                yield return new WaitForSeconds(0.6f);
                obj[i].gameObject.transform.position = new Vector3(obj[i].gameObject.transform.position.x, obj[i].gameObject.transform.position.y, obj[i].gameObject.transform.position.z - 1f);
                
                sum = sum + multi[i];

                yield return new WaitForSeconds(1.0f);
                obj[i].gameObject.transform.position = new Vector3(obj[i].gameObject.transform.position.x, obj[i].gameObject.transform.position.y, obj[i].gameObject.transform.position.z + 1f);

                GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_wheel_stop_01", BonusWheelSpinStopSFX.audioClip, 1.0f);
                obj[i].SendMessage("StopWheelSpin", SendMessageOptions.DontRequireReceiver);
                m_bonustxt1.SetNumber(sum, true);
                m_bonustxt2.SetNumber(sum, true);
            }
            yield return new WaitForSeconds(1.0f);
            yield return StartCoroutine(BonusGamePopupCoroutine(multi.Count, sum));
            yield return new WaitForSeconds(1.5f);
            // With 15 or more entries, the counters jump without animation to the sum plus 2500,
            // matching the 2500 line bets added in the win display.
            if(bonusMultiply.Count >= 15)
            {
                m_bonustxt1.SetNumber(sum + 2500, false);
                m_bonustxt2.SetNumber(sum + 2500, false);
            }
            yield return StartCoroutine(EndBonusGameCoroutine(obj));
            yield return null;
        }

        /// <summary>
        /// After BonusWin, each symbol plays its reset animation, then after one second its normal
        /// one. OnChangeMode with the current mode applies that mode again.
        /// </summary>
        private IEnumerator EndBonusGameCoroutine(List<Symbol> obj)
        {
            slot05_UI.lcd_Controller.SetTrigger("BonusWin");
            for (int i = 0; i < obj.Count; i++)
            {
                obj[i].SendMessage("PlayReset", SendMessageOptions.DontRequireReceiver);
            }
            yield return new WaitForSeconds(1.0f);
            for (int i = 0; i < obj.Count; i++)
            {
                obj[i].SendMessage("PlayNormal", SendMessageOptions.DontRequireReceiver);
            }
            OnChangeMode(GetMode());
            yield return null;
        }

        /// <summary>
        /// Stops the bonus music, plays the end sound and opens the popup after half a second. It
        /// waits one frame only, not for the popup to close, so BonusRotate's next 1.5 second wait
        /// is the only pause after it.
        /// </summary>
        private IEnumerator BonusGamePopupCoroutine(int bonusCnt, int sum)
        {
            GameObjectSingleton<SoundManager>.Instance.StopBGM(BonusBGMSFX.audioClip);
            GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_end_sfx", BonusEndSFX.audioClip, 1.0f);
            yield return new WaitForSeconds(0.5f);
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot5_BonusPopup>("BonusGamePopup",
                (popup) => { popup.Init(bonusCnt, sum); },
                null
            );
            yield return null;
        }

        /// <summary>
        /// Called for each stopped reel, which plays one stop sound chosen by checks on earlier
        /// reels' flags. A reel counts as scatter or bonus only if every earlier reel in its chain
        /// did.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            if (isForceStop && reelIndex > 0)
            {
                return;
            }

            switch (reelIndex)
            {
                case 0:
                    // Checked before the bonus symbol, so a reel 0 holding both only starts the
                    // scatter chain.
                    if (reelController.GetReel(reelIndex).ContainSymbol(512, false))
                    {
                        ActionScatter(reelIndex);
                        Scatter1 = true;
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("Scatter_Stop_01", ScatterStopSFX[0].audioClip, 1.0f);
                    }
                    else if (reelController.GetReel(reelIndex).ContainSymbol(1024, false))
                    {
                        bonusReel1 = true;
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_stop_sfx", BonusStopSFX.audioClip, 1.0f);
                    }
                    else
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("stop_sfx", stopSFX.audioClip, 0.3f);
                    }
                    break;
                case 1:
                    if (bonusReel1 == true && reelController.GetReel(reelIndex).ContainSymbol(1024, false))
                    {
                        bonusReel2 = true;
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_stop_sfx", BonusStopSFX.audioClip, 1.0f);
                    }
                    else
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("stop_sfx", stopSFX.audioClip, 0.3f);
                    }
                    break;
                case 2:
                    if (Scatter1 == true && reelController.GetReel(reelIndex).ContainSymbol(512, false))
                    {
                        ActionScatter(reelIndex);
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("Scatter_Stop_02", ScatterStopSFX[1].audioClip, 1.0f);
                        Scatter2 = true;
                    }
                    else if (bonusReel1 == true && bonusReel2 == true && reelController.GetReel(reelIndex).ContainSymbol(1024, false))
                    {
                        bonusReel3 = true;
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_stop_sfx", BonusStopSFX.audioClip, 1.0f);
                    }
                    else
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("stop_sfx", stopSFX.audioClip, 0.3f);
                    }
                    break;
                case 3:
                    if (bonusReel1 == true && bonusReel2 == true && bonusReel3 == true && reelController.GetReel(reelIndex).ContainSymbol(1024, false))
                    {
                        bonusReel4 = true;
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_stop_sfx", BonusStopSFX.audioClip, 1.0f);
                    }
                    else
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("stop_sfx", stopSFX.audioClip, 0.3f);
                    }
                    break;
                // Reel 4 runs two separate checks, so its scatter action and sound can play
                // together with either the bonus sound or the plain stop sound.
                case 4:
                    if (Scatter1 == true && Scatter2 == true && reelController.GetReel(reelIndex).ContainSymbol(512, false))
                    {
                        ActionScatter(reelIndex);
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("Scatter_Stop_03", ScatterStopSFX[2].audioClip, 1.0f);
                    }
                    if (bonusReel1 == true && bonusReel2 == true && bonusReel3 == true && bonusReel4 == true && reelController.GetReel(reelIndex).ContainSymbol(1024, false))
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("bonus_stop_sfx", BonusStopSFX.audioClip, 1.0f);
                    }
                    else
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX("stop_sfx", stopSFX.audioClip, 0.3f);
                    }
                    break;
                // Reel indices past 4 only play the plain stop sound.
                default:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX("stop_sfx", stopSFX.audioClip, 0.3f);
                    break;
            }

        }

        /// <summary>
        /// Shows the hit symbols and all paylines, then works out display totals from winCoinsType
        /// and multiplyType. With 15 or more bonus entries, 2500 line bets are added to
        /// spinData.totalOriWinCoin, which then decides the big-win popup and its amount; during
        /// free spins they are also added to the model's free-spin total.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            // PAYLINES uses only hit positions on existing lines; the other types use all hit
            // positions.
            List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            HitSymbols(data, true);
            DrawPaylinesAll();
            

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                
                if (model.isFreeSpin.Value)
                {
                    if(bonusMultiply.Count >= 15)
                    {
                        // Adds straight into the model, so the free-spin result popup, which reads
                        // this total, includes the award.
                        model.totalFreespinWinCoin.Value += model.lineBet.Value * 2500;
                        winCoins = model.totalFreespinWinCoin.Value;
                    }
                    else
                    {
                        // Example: a free-spin total of 500, a spin total of 100 and an
                        // existing-line win of 80 give 500 - 20 = 480.
                        winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                    }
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
                    ulong multipliedWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    winCoins = (model.totalFreespinWinCoin.Value - multipliedWinCoins) + winCoins;
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    ulong multipliedWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = (model.totalRespinWinCoin.Value - multipliedWinCoins) + winCoins;
                }
            }

            if(bonusMultiply.Count >= 15)
            {
                if(!model.isFreeSpin.Value)
                {
                    winCoins = winCoins + model.lineBet.Value * 2500;
                }
                spinData.totalOriWinCoin = spinData.totalOriWinCoin + (model.lineBet.Value * 2500);
                
                
            }

            // The LCD shows BonusWin instead of Win when the bonus wheel ran this spin, and the
            // coroutine waits for the popup to close.
            if (IsBigWin(spinData.totalOriWinCoin))
            {
                if (isBonusGame)
                {
                    slot05_UI.lcd_Controller.SetTrigger("BonusWin");
                }
                else
                {
                    slot05_UI.lcd_Controller.SetTrigger("Win");
                }
                slot05_UI.reelDia.SetTrigger("Win");
                
                yield return StartCoroutine(OpenBigwinPopup(spinData.totalOriWinCoin));
            }

            // Only the original, unmultiplied amount goes to OnWinSpin; the reel frame exits after
            // 1.3 seconds.
            OnWinSpin(oriWinCoins);
            PlayWinAndStopSFXSequence();
            yield return new WaitForSeconds(1.3f);
            slot05_UI.reelDia.SetTrigger("Exit");
        }

        /// <summary>
        /// Marks only the ID 512 symbols of the given reel with ETC_1, walking rows from last to
        /// first.
        /// </summary>
        private void ActionScatter(int reelIndex)
        {
            for (int cols = reelController.GetReel(reelIndex).activeSymbolCount - 1; cols >= 0; cols--)
            {
                if (reelController.GetReel(reelIndex).GetSymbol(cols).ID == 512)
                {
                    reelController.GetReel(reelIndex).GetSymbol(cols).SetState(SymbolState.ETC_1);
                }
            }
        }

        /// <summary>
        /// Runs the base popup first, then opens its own. At least 100 times the total bet gives
        /// EPIKWIN, at least 30 times gives MEGAWIN and anything lower gives BIGWIN, while 15 or
        /// more bonus entries turn any of these into JACKPOT. With a total bet of 50, 2000 coins is
        /// 40 times and gives MEGAWIN. The music stays paused until the popup's callback fires.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            WinType winType = WinType.BIGWIN;

            if (coins >= model.totalBet.Value * 100)
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= model.totalBet.Value * 30 && coins < model.totalBet.Value * 100)
            {
                winType = WinType.MEGAWIN;
            }

            if(bonusMultiply.Count >= 15)
            {
                winType = WinType.JACKPOT;
            }

            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            bool isDone = false; 

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID,
               (a) => {
                   a.Init(coins, winType, () => { isDone = true; });
               },
               null);
            while (!isDone)
            {
                yield return null;
            }
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }

        /// <summary>
        /// Opens the pay table registered on enter and calls its Init.
        /// </summary>
        protected override void OnClickPayTable()
        {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot5_PayTable>(
                "Slot5_PayTable",
                (popup) => { popup.Init();},
                null
                );
        }
    }

}

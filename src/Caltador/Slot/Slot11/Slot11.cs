/*
 * Drives a slot machine whose cabinet effects follow the spin cycle: a disc animator, reel lights,
 * an LCD, three reel backgrounds and cabinet particles. Start turns spin readiness off and plays a
 * title intro that messages the GameScene when done, SpinState switches the cabinet to its
 * spinning look, and reel slowdown and end callbacks change the disc speed and calm the particles.
 * ResultState picks win or exit animations, then runs the big-win popup, symbol highlight and coin
 * reporting, multiplier, bucks, payout or free spins, and respin steps. Spin sounds are drawn from
 * two clips and remembered so the same id is stopped, and big wins escalate to a jackpot alert at
 * 2,000 line bets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using DG.Tweening;


namespace Caltador.Slot.Slot11
{
    /// <summary>
    /// Slot11 메인 로직
    /// </summary>
    /// <seealso cref="CF.Slot.SlotMachine" />
    /// 기본 스크립트 수정/ 릴, 컨트롤러(Start~Spin Excit Anim.Stop), 이펙터 Anim 추가,
    public class Slot11 : JALNEDOR.Slot.SlotMachine
    {
        /// <summary>
        /// Used as the popup cache key in OnSlotMachineEnter, OpenPayTable and OnSlotMachineExit;
        /// its value equals the asset name given to PopupOptions.New.
        /// </summary>
        public static readonly string CACHED_PAYTABLE_11 = "Slot11_PayTable";

        [Separator("Slot11")]

        /// <summary>돌아가는 원판</summary>
        public Animator reelDia;
        /// <summary>릴 상단 조명장치</summary>
        public Animator[] reelLight;
        /// <summary>
        /// 스핀중 LCD Ani 
        /// </summary>
        public Animator reelLCD;
        /// <summary>
        /// The three reel backgrounds get alpha 1 in SpinState and 1/1.25 = 0.8 in ResultState
        /// after a win; a spin without a win leaves them as SpinState set them.
        /// </summary>
        public SpriteRenderer reelBG1;
        public SpriteRenderer reelBG2;
        public SpriteRenderer reelBG3;
        /// <summary>
        /// game_Title and lcd_Title are only touched by IntroAction, which fades the game title in
        /// and out and leaves the LCD title faded in.
        /// </summary>
        public SpriteRenderer game_Title;
        public SpriteRenderer lcd_Title;
        /// <summary>
        /// 스핀 없을때(stop, BigWin) LCD Ani
        /// </summary>
        public LcdMsgAni lcdmsgAni;

        /// <summary>
        /// particleAction switches every system in this array between a spinning and an idle look.
        /// </summary>
        public ParticleSystem[] reelCabinetPT;

        /// <summary>
        /// When true, OnReelSlowdownEndHandler plays a stop sound for reel 0 only and returns early
        /// for every later reel.
        /// </summary>
        private bool isForceStop;

        /// <summary>
        /// PlaySpinSFX picks index 0 or 1, so at least two entries are needed.
        /// </summary>
        public JALNEDOR.SFXAudioClipInfo[] spinSFXs;
        /// <summary>
        /// Played instead of the normal stop sound when SearchWild finds symbol ID 64 on the
        /// stopped reel.
        /// </summary>
        public JALNEDOR.SFXAudioClipInfo wildStopSFX;
        public JALNEDOR.SFXAudioClipInfo alertJackpotSFX;

        [SerializeField]
        private SymbolPosition_Setting m_SymbolPositionSetting;  //해상도별 심볼 위치 세팅 상속 클래스



        /// <summary>
        /// Replaces the base music start without calling it; IntroDelay starts normalBGM 1.7
        /// seconds later.
        /// </summary>
        protected override void PlayNormalBGM()
        {
            StartCoroutine(IntroDelay());
        }


        IEnumerator IntroDelay()
        {
            yield return new WaitForSeconds(1.7f);
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayBGM(normalBGM, 0.6f, 0f, 0f, 0f, false, 0.3f);
        }

        /// <summary>
        /// DOTween calls return at once, so each group below starts together and only the
        /// WaitForSeconds separates them: the title fades and scales in with OutBack over 0.5 s,
        /// holds until 1.5 s, then fades and shrinks with InBack over 0.5 s while the LCD title
        /// fades in over 1 s and the LCD animator is shown and triggered.
        /// </summary>
        IEnumerator IntroAction(Caltador.Scene.GameScene scene)
        {
            // Zero scale and zero alpha are set before the objects are activated, so nothing
            // appears at full size for a frame.
            game_Title.transform.localScale = Vector3.zero;
            reelLCD.transform.localScale = Vector3.zero;

            lcd_Title.color = new Color(1, 1, 1, 0);

            game_Title.gameObject.SetActive(true);
            lcd_Title.gameObject.SetActive(true);

            game_Title.DOFade(1, 0.5f);
            game_Title.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

            yield return new WaitForSeconds(1.5f);

            game_Title.DOFade(0, 0.5f);

            game_Title.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack);

            lcd_Title.DOFade(1, 1f);
            // A zero-duration DOScale snaps the LCD back to full size before it is activated.
            reelLCD.transform.DOScale(1f, 0f);
            reelLCD.gameObject.SetActive(true);
            // After the LCD starts, the scene is sent OnCompletedIntro; DontRequireReceiver keeps
            // the call from raising an error when no component handles it.
            reelLCD.SetTrigger("Start");

            //S11 인트로 끝날시 잭팟 상시 표시 및 캔버스 애니 시작
            scene.SendMessage("OnCompletedIntro", SendMessageOptions.DontRequireReceiver);
        }


        /// <summary>
        /// Needs a GameScene on this object or a parent; it turns spin readiness off and starts
        /// IntroAction, which messages the same scene when the intro ends.
        /// </summary>
        void Start()
        {
            var scene = this.gameObject.GetComponentInParent<Caltador.Scene.GameScene>();
            scene.SetReadySpin(false);
            //스타트 버튼 비활성
            StartCoroutine(IntroAction(scene));
        }




        protected override void OnSlotMachineEnter()
        {
            //원판 Scaling, Option 텔레포트로 인한 scale 일시 정지 속도 변화
            reelDia.SetTrigger("Start");
            // Starts the disc at double animator speed; the slowdown handler, OnStartReelAcc and
            // ResultState later set 0.8, 4 and 2.
            reelDia.speed = 2.0f;
            foreach (var item in reelLight)
            {
                item.SetTrigger("Exit");
            }

            // Cached before base entry, so the pay table can be opened for as long as the machine
            // is entered; OnSlotMachineExit removes the same key.
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.AddPopupCache<Slot11_PayTable>(CACHED_PAYTABLE_11, JALNEDOR.Popup.PopupOptions.New(model.assetBundleName, "Slot11_PayTable", string.Empty));

            base.OnSlotMachineEnter();

            m_SymbolPositionSetting.SetSymbolPositionSetting();  // symbolPositionSetting 클래스를 상속받아 8:5, 4:3, 16:9 상황에 따른 심볼 위치 변경

            
        }
        //이펙터 속도 및 색상
        private void particleAction(bool spinning)
        {
            // Particle module structs write straight through to their system, so setting
            // main.simulationSpeed and colorOverLifetime.color changes each system without
            // reassigning the module. Spinning runs at 3x speed with peak alpha 0.6, idle at 1x
            // with 0.5; in both, alpha rises from 0 to the peak by 10% of lifetime, holds to 70%
            // and falls to 0 at the end while the colour stays white.
            foreach (var item in reelCabinetPT)
            {
                var main = item.main;
                main.simulationSpeed = spinning ? 3 : 1;

                //이펙트 색상 변경
                var gradient = new Gradient();
                gradient.SetKeys(
                    new GradientColorKey[]
                    {
                        new GradientColorKey(Color.white, 0.0f),
                        new GradientColorKey(Color.white, 1.0f)
                    },
                    new GradientAlphaKey[]
                    {
                        new GradientAlphaKey(0.0f, 0f),
                        new GradientAlphaKey(spinning ? 0.6f : 0.5f, 0.1f),
                        new GradientAlphaKey(spinning ? 0.6f : 0.5f, 0.7f),
                        new GradientAlphaKey(0.0f, 1.0f)
                    }
                );
                var col = item.colorOverLifetime;
                col.color = gradient;
            }

        }

        /// <summary>
        /// Called when [slot machine exit].
        /// </summary>
        protected override void OnSlotMachineExit()
        {
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.RemovePopupCache(CACHED_PAYTABLE_11);

            base.OnSlotMachineExit();
        }

        /// <summary>
        /// Init runs in the open callback, so the table is re-initialised each time it opens.
        /// </summary>
        public void OpenPayTable()
        {
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.OpenCachedPopup<Slot11_PayTable>(CACHED_PAYTABLE_11, x => {
                x.Init();
            });
        }

        /// <summary>
        /// The pay-table button opens the cached popup through OpenPayTable; base.OnClickPayTable
        /// is not called.
        /// </summary>
        protected override void OnClickPayTable()
        {
            OpenPayTable();
        }

        protected override IEnumerator IdleState()
        {
            return base.IdleState();
        }

        /// <summary>
        /// SpinState contains no yield, so it is not an iterator: every cabinet change below runs
        /// as soon as the method is called, and the enumerator it returns is the base SpinState.
        /// </summary>
        protected override IEnumerator SpinState()
        {

            //원판 및 릴 Anim추가
            if (reelLCD.GetCurrentAnimatorStateInfo(0).IsName("TitleCong"))
            {
                // Only when the LCD is still in its TitleCong state is its TitleAnimationCon
                // flagged isFirst and the LCD restarted with the Start trigger; in any other state
                // it is left alone.
                reelLCD.gameObject.GetComponent<TitleAnimationCon>().isFirst = true;
                reelLCD.SetTrigger("Start");
            }

            // Particles speed up for the spin; OnReelEndHandler returns them to idle when reel 2
            // ends.
            particleAction(spinning: true);

            //원판 Spinning
            reelDia.SetTrigger("Spinning");

            //릴 프로젝터 dim처리를 위한 알파값 변경
            reelBG1.color = new Color(255f, 255f, 255f, 1f);
            reelBG2.color = new Color(255f, 255f, 255f, 1f);
            reelBG3.color = new Color(255f, 255f, 255f, 1f);

            //릴 조명 Spinning
            foreach (var item in reelLight)
            {
                item.SetTrigger("Spinning");
            }

            reelDia.SetTrigger("Spinning");


            return base.SpinState();
        }

        /// <summary>
        /// Unlike SpinState this is an iterator, so the win or exit animations run on its first
        /// step. The branch tests totalOriWinCoin, the pre-multiplier win, while the payout steps
        /// below use the winCoinsType-selected totalWinCoin.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            // 원판, 릴 조명 Anim WIN유무에 따라 구분
            if (model.spinResult.Value.totalOriWinCoin > 0)
            {
                reelDia.speed = 2.0f;
                reelDia.SetTrigger("Win");
                // Alpha 1/1.25 = 0.8 dims the reel backgrounds while a win is shown; SpinState
                // restores alpha 1 on the next spin.
                reelBG1.color = new Color(255f, 255f, 255f, 1f / 1.25f);
                reelBG2.color = new Color(255f, 255f, 255f, 1f / 1.25f);
                reelBG3.color = new Color(255f, 255f, 255f, 1f / 1.25f);

                foreach (var item in reelLight)
                {
                    item.SetTrigger("Win");
                }
            }
            else
            {
                reelDia.SetTrigger("Exit");
                reelDia.speed = 2.0f;
                foreach (var item in reelLight)
                {
                    item.SetTrigger("Exit");
                }
            }

            m_CurrentSpinResult = model.spinResult.Value;

            JALNEDOR.Slot.SpinResult spinData = model.spinResult.Value;

            if (removeAllStickySymbolsNoRespin && ContainsStickySymbols() && !model.isRespinTrigger)
            {
                RemoveAllStickySymbols();
            }

            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            // The big-win popup, with its LCD, light and jackpot effects, runs and closes before
            // any symbol is highlighted.
            if (IsBigWin(totalWinCoin))
            {
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));

            yield return StartCoroutine(BucksCoroutine(spinData));

            ClearPaylines();

            // Free spins hand the win to FreespinCoroutine; only outside free spins does EarnCoin
            // credit totalEarnCoin, followed by a one-second pause.
            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }
            else
            {
                if (totalWinCoin > 0)
                {
                    EarnCoin(model.spinResult.Value.totalEarnCoin);
                    yield return new WaitForSeconds(1f);
                }
            }

            if (model.isRespinTrigger)
            {
                yield return StartCoroutine(RespinCoroutine(spinData));
            }
            else
            {
                if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                    SetMode(freespinMode);
                else
                    SetMode(normalMode);

                // The looping highlight is started outside free spins, or after the last free spin
                // when saveBeforeFreespinSymbols is false, and never while auto spin is active.
                if (!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
                {
                    if (!model.activateAutoSpin.Value)
                        StartLoopHitSymbolsAndDrawPaylines();
                }
            }

            // Reached only after every awaited step, so the machine returns to idle once the full
            // result sequence is done.
            m_State = JALNEDOR.Slot.SlotState.IdleState;
        }

        /// <summary>
        /// Computes the same two amounts as Slot10 but calls HitSymbols with two arguments:
        /// winCoins goes to OnWinSpin and becomes a running total during free spins or kept
        /// respins, and oriWinCoins is this spin's own win shown by ShowInstantWinCoins.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            List<List<int>> insResultData = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (insResultData != null)
            {
                HitSymbols(insResultData, true);
                DrawPaylinesAll();
                PlayWinAndStopSFXSequence();
            }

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
                    // Respin example with winCoinsType ALL: the bracket is zero, so winCoins is
                    // simply totalRespinWinCoin, e.g. 1,200, while oriWinCoins stays this spin's
                    // 300.
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                }
            }
            else
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value)
                {
                    ulong restWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    winCoins = (model.totalFreespinWinCoin.Value - restWinCoin) + winCoins;
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    ulong restWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    // Multiplier mode swaps this spin's multiplied win for its pre-multiplier
                    // value in the respin total: total 1,200, multiplied win 400 and
                    // pre-multiplier 100 give 800 + 100 = 900.
                    winCoins = (model.totalRespinWinCoin.Value - restWinCoin) + winCoins;
                }
            }

            // Jackpot coins go into both figures, so a jackpot-only result still calls OnWinSpin
            // and ShowInstantWinCoins.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            if (winCoins > 0)
            {
                // A free spin that won nothing itself does not report the running total again.
                if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0))
                {
                    OnWinSpin(winCoins);
                }
            }

            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(oriWinCoins);
            }

            if (insResultData != null)
            {
                yield return new WaitForSeconds(1.3f);
            }
        }

        /// <summary>
        /// Each reel that starts slowing sets the disc to 0.8 speed;
        /// base.OnReelSlowdownStartHandler is not called.
        /// </summary>
        protected override void OnReelSlowdownStartHandler(int reelIndex, Reel reel)
        {
            //원판 Scaling, Option 텔레포트로 인한 scale 일시 정지 속도 변화
            reelDia.speed = 0.8f;
        }

        /// <summary>
        /// Called when [reel end handler].
        /// </summary>
        /// <param name="reelIndex">Index of the reel.</param>
        /// <param name="reel">The reel.</param>
        protected override void OnReelEndHandler(int reelIndex, Reel reel)
        {
            // Only the end of reel 2 returns the particles to their idle look; other reels do
            // nothing here, and base.OnReelEndHandler is not called.
            if (reelIndex == 2)
            {
                // reel End 후  particle 비활성
                particleAction(spinning: false);
            }

        }

        /// <summary>
        /// 릴 감속 시작 시 원판 Anim 스피드 변경(돌아가는 속도 빨라짐)
        /// </summary>
        /// <param name="reelIndex"></param>
        public void OnStartReelAcc(int reelIndex)
        {
            //원판 Scaling, Option 텔레포트로 인한 scale 일시 정지 속도 변화
            reelDia.speed = 4f;
        }

        /// <summary>
        /// Bigwin는 모드가 Slot11모드로 진입하지 않고 Slot5기준 모드로 Bigwin이 지속 제작됨에 따라 
        /// S11 Bigwin 반영(LCD, LED)
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            // The base big-win popup finishes first; the LCD Cong trigger, light Win triggers,
            // tier choice, jackpot alert and win popup follow.
            yield return StartCoroutine(base.OpenBigwinPopup(coins));
            lcdmsgAni.BigWin();	//LCD 및 LED Bigwin 배너 애니 실행
            reelLCD.SetTrigger("Cong");
            //릴 조명 장치 win Anim 추가
            foreach (var item in reelLight)
            {
                item.SetTrigger("Win");
            }

            // Tier example with totalBet 20: below 600 coins stays BIGWIN, 600 to 1,999 is
            // MEGAWIN, and 2,000 or more is EPIKWIN.
            WinType winType = WinType.BIGWIN;
            if (coins >= model.totalBet.Value * 100)
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= model.totalBet.Value * 30 && coins < model.totalBet.Value * 100)
            {
                winType = WinType.MEGAWIN;
            }

            // The jackpot uses 2,000 line bets and overrides any tier: with lineBet 1, a
            // 2,000-coin win becomes JACKPOT even though it also meets the EPIKWIN test.
            if (coins >= model.lineBet.Value * 2000)
            {
                winType = WinType.JACKPOT;
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PauseBGM();
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(alertJackpotSFX.id
                                                                , alertJackpotSFX.audioClip
                                                                , 1f
                                                                , 1
                                                                , 0f
                                                                , 0f
                                                                , 0f
                                                                , false
                                                                , 0.3f);
                // AlertJackpot is awaited and holds its highlights for 3 seconds before
                // ResetSymbols and ClearPaylines remove them; with highlighting set to NONE it
                // returns at once and no pause occurs.
                yield return StartCoroutine(AlertJackpot(model.spinResult.Value));
                ResetSymbols(true);
                ClearPaylines();
            }

            // Music is paused for every tier, then resumed only after the popup's callback and one
            // further second.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PauseBGM();
            bool isDone = false;
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, x =>
            {
                x.Init(coins, winType, () =>
                {
                    isDone = true;
                });
            });

            // Polls each frame until the popup's Init callback sets isDone; ResultState stays
            // blocked until then.
            while (isDone == false)
                yield return null;

            yield return new WaitForSeconds(1);

            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.ResumeBGM();

            lcdmsgAni.bBigwin = false;
        }

        /// <summary>
        /// Plays the spin SFX.
        /// </summary>
        protected override void PlaySpinSFX()
        {
            //Spin SFX 입력

            int rnd = UnityEngine.Random.Range(0, 2);
            // Random.Range(0, 2) yields 0 or 1; the chosen clip is stored in the inherited spinSFX
            // so StopSpinSFX stops the same id.
            spinSFX = spinSFXs[rnd];
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(        spinSFX.id
                                                                            , spinSFX.audioClip
                                                                            , 1f
                                                                            , 1
                                                                            , 0f
                                                                            , 0f
                                                                            , 0f
                                                                            , false
                                                                            , 0.3f);
        }


        /// <summary>
        /// Stops the spin SFX.
        /// </summary>
        protected override void StopSpinSFX()
        {
            // Stops whichever clip PlaySpinSFX last stored in spinSFX.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.StopFX(spinSFX.id, false, 0.3f);
        }


        /// <summary>
        /// Called when [reel slowdown end handler].
        /// </summary>
        /// <param name="reelIndex">Index of the reel.</param>
        /// <param name="reel">The reel.</param>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            // With isForceStop set, only reel 0 plays a stop sound and later reels return before
            // any sound; this handler does not call base.OnReelSlowdownEndHandler.
            if (isForceStop)
                if (reelIndex > 0)
                    return;
            //정지 SFX,  정지 시  effecter의 심볼의 id를 받아 보너스는 슬롯스크립트와 별도로 출력되는 캔버스의 sfx_1일 경우 출력되지 않도록 출력 변경

            switch (reelIndex)
            {
                // Cases 0 to 2 play wildStopSFX when SearchWild finds symbol ID 64, otherwise the
                // shared stop_sfx id with the inherited stopSFX clip; any other reel index always
                // gets the plain stop sound.
                case 0:
                    if (SearchWild(reelIndex))
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(wildStopSFX.id
                                                                        , wildStopSFX.audioClip
                                                                        , 1f
                                                                        , 1
                                                                        , 0f
                                                                        , 0f
                                                                        , 0f
                                                                        , false
                                                                        , 0.3f);
                    }
                    else
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("stop_sfx"
                                                                        , stopSFX.audioClip
                                                                        , 0.5f
                                                                        , 1
                                                                        , 0f
                                                                        , 0f
                                                                        , 0f
                                                                        , false
                                                                        , 0.3f);
                    }
                    break;
                case 1:
                    if (SearchWild(reelIndex))
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(wildStopSFX.id
                                                                         , wildStopSFX.audioClip
                                                                         , 1f
                                                                         , 1
                                                                         , 0f
                                                                         , 0f
                                                                         , 0f
                                                                         , false
                                                                         , 0.3f);
                    }
                    else
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("stop_sfx"
                                                                        , stopSFX.audioClip
                                                                        , 0.5f
                                                                        , 1
                                                                        , 0f
                                                                        , 0f
                                                                        , 0f
                                                                        , false
                                                                        , 0.3f);
                    }
                    break;
                case 2:
                    if (SearchWild(reelIndex))
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(wildStopSFX.id
                                                                        , wildStopSFX.audioClip
                                                                        , 1f
                                                                        , 1
                                                                        , 0f
                                                                        , 0f
                                                                        , 0f
                                                                        , false
                                                                        , 0.3f);
                    }
                    else
                    {
                        GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("stop_sfx"
                                                                        , stopSFX.audioClip
                                                                        , 0.5f
                                                                        , 1
                                                                        , 0f
                                                                        , 0f
                                                                        , 0f
                                                                        , false
                                                                        , 0.3f);
                    }
                    break;
                default:
                    GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("stop_sfx"
                                                                        , stopSFX.audioClip
                                                                        , 0.5f
                                                                        , 1
                                                                        , 0f
                                                                        , 0f
                                                                        , 0f
                                                                        , false
                                                                        , 0.3f);
                    break;
            }
        }

        /// <summary>
        /// Searches the wild.
        /// </summary>
        /// <returns>bool</returns>
        private bool SearchWild(int reelIndex)
        {


            // Checks positions 1, 2 and 3 of the reel and returns true at the first symbol with ID
            // 64; position 0 is not examined.
            for (int i = 1; i < 4; i++)
            {
                if (reelController.GetReel(reelIndex).GetSymbol(i, false).ID == 64)
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Alerts the jackpot.
        /// </summary>
        /// <param name="spinData">The spin data.</param>
        /// <returns></returns>
        private IEnumerator AlertJackpot(SpinResult spinData)
        {
            // With highlighting set to NONE, the alert returns at once and skips its 3-second
            // hold.
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            List<List<int>> insResultData = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (insResultData != null)
            {
                HitSymbols(insResultData, true);
                DrawPaylinesAll();
            }

            // The 3-second hold keeps the jackpot highlights on screen before OpenBigwinPopup
            // clears them.
            yield return new WaitForSeconds(3f);
        }
    }
}

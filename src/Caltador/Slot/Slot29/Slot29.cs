/*
 * Runs one slot machine's game flow on top of SlotMachine: scatter highlighting, gold-symbol
 * counting with pig conversion, multiplier wild reveals, and the free spin, extra spin, big win
 * and result popups. As reels slow down, OnReelSlowdownEndHandler adds to nScatterCnt and sets
 * bExistsGold. ResultState then runs GoldSymbolsCoroutine, which raises one of four counters per
 * gold kind and reveals each symbol through startWildAnimation1. A counter that reaches 4 becomes
 * -1, so ChangeToPigsCalling swaps that kind's visible symbols to ID 1024. Its normal ID also goes
 * into nPopGoldSymbols, which replaceGoldenSymbolInReelstrip strips from later free-spin reel
 * strips. SpinState clears the per-spin flags before each spin, and InitMidGoldCnt plus hideFreeUI
 * reset the counters and panels when free spins stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Slot;
using Spine.Unity;
using Caltador.Slot.Slot29;
using JALNEDOR.Popup;
using UnityEngine;
using JALNEDOR.UI;
using DG.Tweening;
using Random = UnityEngine.Random;
using UnityEngine.UI;

namespace Caltador.Slot.Slot29
{
    /// <summary>
    /// Overrides SlotMachine hooks and state coroutines. Every piece of free-spin gold state lives
    /// in this instance's fields, and the coroutines below read and write those fields in a fixed
    /// order.
    /// </summary>
    public class Slot29 : SlotMachine
    {
        /// <summary>
        /// The title and free-spin sprites are swapped by showFreeUI, hideFreeUI, OpenFreeGamePopup
        /// and OpenFreespinsResultPopup.
        /// </summary>
        [SerializeField] protected SpriteRenderer titleUI;
        [SerializeField] protected SpriteRenderer freeUI;
        /// <summary>
        /// One face per gold kind. b1 pairs with gold ID 66048 and nGoldMid1Cnt, b2 with 65792 and
        /// nGoldMid2Cnt, b3 with 65664 and nGoldMid3Cnt, and b4 with 65600 and nGoldMid4Cnt.
        /// </summary>
        [SerializeField] protected SkeletonAnimation b1_face;
        [SerializeField] protected SkeletonAnimation b2_face;
        [SerializeField] protected SkeletonAnimation b3_face;
        [SerializeField] protected SkeletonAnimation b4_face;
        /// <summary>
        /// Four pips per kind. The pip whose suffix matches the counter value is lit as each gold
        /// symbol is counted. For example, the third 66048 counted lights b1_03. On resume,
        /// setFreeSpinPannel lights the first N pips.
        /// </summary>
        [SerializeField] protected SkeletonAnimation b1_01;
        [SerializeField] protected SkeletonAnimation b1_02;
        [SerializeField] protected SkeletonAnimation b1_03;
        [SerializeField] protected SkeletonAnimation b1_04;
        [SerializeField] protected SkeletonAnimation b2_01;
        [SerializeField] protected SkeletonAnimation b2_02;
        [SerializeField] protected SkeletonAnimation b2_03;
        [SerializeField] protected SkeletonAnimation b2_04;
        [SerializeField] protected SkeletonAnimation b3_01;
        [SerializeField] protected SkeletonAnimation b3_02;
        [SerializeField] protected SkeletonAnimation b3_03;
        [SerializeField] protected SkeletonAnimation b3_04;
        [SerializeField] protected SkeletonAnimation b4_01;
        [SerializeField] protected SkeletonAnimation b4_02;
        [SerializeField] protected SkeletonAnimation b4_03;
        [SerializeField] protected SkeletonAnimation b4_04;

        [Header("- Additional SFX")]
        public SFXAudioClipInfo sndBonusIntro;
        public SFXAudioClipInfo sndSpinSpinBGM;
        /// <summary>
        /// SpinState cycles through these three start clips in order, using nSpinSFX.
        /// </summary>
        public SFXAudioClipInfo sndSpinStart1;
        public SFXAudioClipInfo sndSpinStart2;
        public SFXAudioClipInfo sndSpinStart3;
        public SFXAudioClipInfo sndExtraFreeSpin;
        public SFXAudioClipInfo sndFreeGamePopup;
        public SFXAudioClipInfo sndGoldChange;
        public SFXAudioClipInfo sndGoldSymbol;
        public SFXAudioClipInfo sndLightOn;
        public SFXAudioClipInfo sndPigTransForm;
        public SFXAudioClipInfo sndScatterSymbol;
        public SFXAudioClipInfo sndTotalPopup;
        public SFXAudioClipInfo sndMultiWild;
        public SFXAudioClipInfo sndMultiWild2x;
        public SFXAudioClipInfo sndMultiWild3x;
        public SFXAudioClipInfo sndHighOnPayline;

        bool bExistsWild = false;
        /// <summary>
        /// Set by OnReelSlowdownEndHandler when any stopped reel's result holds an ID of 65600 or
        /// more. It is cleared only in SpinState. ResultState reads it to decide whether gold
        /// reveals run.
        /// </summary>
        bool bExistsGold = false;
        /// <summary>
        /// Scatter (ID 4096) count, accumulated across reels as each one slows down during a spin.
        /// The scatter-lighting rules and OnReelEndHandler compare against this running total. It
        /// is zeroed in SpinState and at the end of ResultState.
        /// </summary>
        Int32 nScatterCnt = 0;

        /// <summary>
        /// Copies of the five comma-separated strip strings in reelStripList[1], taken on enter.
        /// OpenExtraPopup writes them back into the model.
        /// </summary>
        private string sOrgReelStrip1 = string.Empty;
        private string sOrgReelStrip2 = string.Empty;
        private string sOrgReelStrip3 = string.Empty;
        private string sOrgReelStrip4 = string.Empty;
        private string sOrgReelStrip5 = string.Empty;
        
        /// <summary>
        /// Each pig counter runs through these states: 0..4 is the number of gold pigs counted so
        /// far. -1 means the counter is full and its pigs are waiting to be turned in
        /// ChangeToPigsCalling; further pigs of that kind in the same spin leave it at -1. -2 means
        /// the pigs have already been turned; a later gold pig of that kind moves it to -1, so that
        /// pig is turned too. InitMidGoldCnt resets all four counters to 0 when free spins end.
        /// </summary>
        private int nGoldMid1Cnt = 0;
        private int nGoldMid2Cnt = 0;
        private int nGoldMid3Cnt = 0;
        private int nGoldMid4Cnt = 0;

        /// <summary>
        /// Normal IDs of gold kinds whose counter reached 4: 512 for counter 1, 256 for 2, 128 for
        /// 3, 64 for 4. Each is its gold ID minus 65536 (66048 - 65536 = 512).
        /// replaceGoldenSymbolInReelstrip swaps these IDs out of free-spin strips.
        /// OpenFreespinsResultPopup replaces the list with an empty one.
        /// </summary>
        List<int> nPopGoldSymbols = new List<int>();
        /// <summary>
        /// Pool of replacement IDs for removed gold kinds.
        /// </summary>
        List<int> nLowSymbols = new List<int>() { 1, 2, 4, 8, 16, 32 };
        /// <summary>
        /// Index of the next spin start clip. It cycles 0, 1, 2, 0, and so on.
        /// </summary>
        int nSpinSFX = 0;
        Int32 m_lastFreeSpinCnt = 0;
        /// <summary>
        /// True while the big win popup coroutine runs. It lets StartLoopHitSymbolsAndDrawPaylines
        /// start its loop even during free spins.
        /// </summary>
        Boolean m_bigWinTime = false;
        /// <summary>
        /// True when the machine is entered already in free spins. showFreesUIAni then shows the
        /// faces frozen, and OnSpinHandler reads enterExtras. hideFreeUI clears it.
        /// </summary>
        Boolean bExistsLastFreeSpin = false;

        /// <summary>
        /// Auto-close time passed to the free spin, extra spin and result popups.
        /// </summary>
        private Single nAutoCloseTimeForPopup = 30f;
        /// <summary>
        /// Hides the title, shows the free-spin panel and starts the face animation coroutine. The
        /// pip state comes from setFreeSpinPannel or the gold reveals, not from here.
        /// </summary>
        public void showFreeUI()
        {
            titleUI.gameObject.SetActive(false);
            freeUI.gameObject.SetActive(true);
            StartCoroutine(showFreesUIAni());
        }

        /// <summary>
        /// Returns the screen to base-game visuals. It hides all four faces and all sixteen pips,
        /// and clears the resume flag so later free spins animate their faces normally. ResultState
        /// calls InitMidGoldCnt just before this, so counters and pips are reset together.
        /// </summary>
        void hideFreeUI()
        {
            titleUI.gameObject.SetActive(true);
            bExistsLastFreeSpin = false;
            freeUI.gameObject.SetActive(false);
            b1_face.gameObject.SetActive(false);
            b2_face.gameObject.SetActive(false);
            b3_face.gameObject.SetActive(false);
            b4_face.gameObject.SetActive(false);

            b1_01.gameObject.SetActive(false);
            b1_02.gameObject.SetActive(false);
            b1_03.gameObject.SetActive(false);
            b1_04.gameObject.SetActive(false);
            b2_01.gameObject.SetActive(false);
            b2_02.gameObject.SetActive(false);
            b2_03.gameObject.SetActive(false);
            b2_04.gameObject.SetActive(false);
            b3_01.gameObject.SetActive(false);
            b3_02.gameObject.SetActive(false);
            b3_03.gameObject.SetActive(false);
            b3_04.gameObject.SetActive(false);
            b4_01.gameObject.SetActive(false);
            b4_02.gameObject.SetActive(false);
            b4_03.gameObject.SetActive(false);
            b4_04.gameObject.SetActive(false);
        }

        /// <summary>
        /// On resume, each face is shown with TimeScale 0, so it holds the pose it loads with.
        /// Otherwise the faces appear 0.01 s apart, and "win_gold" plays at TimeScale 100, so it
        /// runs to its end almost at once. A 1 s wait then follows.
        /// </summary>
        IEnumerator showFreesUIAni()
        {
            if (bExistsLastFreeSpin == true)
            {
                b1_face.gameObject.SetActive(true);
                b1_face.AnimationState.TimeScale = 0f;

                b2_face.gameObject.SetActive(true);
                b2_face.AnimationState.TimeScale = 0f;

                b3_face.gameObject.SetActive(true);
                b3_face.AnimationState.TimeScale = 0f;

                b4_face.gameObject.SetActive(true);
                b4_face.AnimationState.TimeScale = 0f;
            }
            else
            {
                yield return new WaitForSeconds(0.01f);
                b1_face.gameObject.SetActive(true);
                b1_face.AnimationState.TimeScale = 100f;
                b1_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(0.01f);
                b2_face.gameObject.SetActive(true);
                b2_face.AnimationState.TimeScale = 100f;
                b2_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(0.01f);
                b3_face.gameObject.SetActive(true);
                b3_face.AnimationState.TimeScale = 100f;
                b3_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(0.01f);
                b4_face.gameObject.SetActive(true);
                b4_face.AnimationState.TimeScale = 100f;
                b4_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(1f);
            }
            yield return null;
        }

        /// <summary>
        /// After the base load, every scatter on the visible rows of each reel is put into HIT
        /// state.
        /// </summary>
        protected override void LoadSymbols()
        {
            base.LoadSymbols();

            for (Int32 i = 0; i < reelController.GetCount(); i++)
            {
                Reel pReel = reelController.GetReel(i);
                for (Int32 j = 0; j < pReel.activeSymbolCount; j++)
                {
                    Symbol symbol = pReel.GetSymbol(j);
                    if (symbol.scatter == true)
                    {
                        symbol.SetState(SymbolState.HIT);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the four popups this machine opens by cache key. The same keys are used in the
        /// Open methods below, so a key must change in both places.
        /// </summary>
        protected override void OnSlotMachineEnter()
        {
            base.OnSlotMachineEnter();
            this.activeFreespinHudAfterPopup = true;
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot29_FreespinsPopup>("FreespinsPopup", PopupOptions.New(model.assetBundleName, fileName: "FreespinsPopup"));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot29_ExtraFreespinsPopup>("ExtraFreespinsPopup", PopupOptions.New(model.assetBundleName, fileName: "ExtraFreespinsPopup"));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot29_FreespinsResultPopup>("FreespinsResultPopup", PopupOptions.New(model.assetBundleName, fileName: "FreespinsResultPopup"));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot29_SlotWinPopup>("Slot29_SlotWinPopup", PopupOptions.New(model.assetBundleName, fileName: "Slot29_SlotWinPopup"));

            bExistsLastFreeSpin = false;
             

            // Saves the strings before any spin can run. replaceGoldenSymbolInReelstrip reads this
            // same reelStripList[1] entry.
            sOrgReelStrip1 = model.reelStripList[1].symbolIdList[0];
            sOrgReelStrip2 = model.reelStripList[1].symbolIdList[1];
            sOrgReelStrip3 = model.reelStripList[1].symbolIdList[2];
            sOrgReelStrip4 = model.reelStripList[1].symbolIdList[3];
            sOrgReelStrip5 = model.reelStripList[1].symbolIdList[4];

            // A session resumed inside free spins restores the four counters from enterExtras and
            // redraws their pips. Example: enterExtras {2, 0, 4, 1} lights b1_01 and b1_02, all
            // four b3 pips plus the b3 face "complit", and b4_01.
            if (model.isFreeSpin.Value)
            {
                bExistsLastFreeSpin = true;
                showFreeUI();
                // The code indexes enterExtras up to [3], so a non-empty list must hold at least
                // four entries. An enter answer without extras leaves it null.
                if (model.enterExtras != null && model.enterExtras.Count > 0)
                {
                    nGoldMid1Cnt = (int)model.enterExtras[0];
                    nGoldMid2Cnt = (int)model.enterExtras[1];
                    nGoldMid3Cnt = (int)model.enterExtras[2];
                    nGoldMid4Cnt = (int)model.enterExtras[3];

                    // Zero or negative restored counts leave their panel dark.
                    if (nGoldMid1Cnt > 0)
                    {
                        setFreeSpinPannel(nGoldMid1Cnt, b1_face, b1_01, b1_02, b1_03, b1_04);
                    }
                    if (nGoldMid2Cnt > 0)
                    {
                        setFreeSpinPannel(nGoldMid2Cnt, b2_face, b2_01, b2_02, b2_03, b2_04);
                    }
                    if (nGoldMid3Cnt > 0)
                    {
                        setFreeSpinPannel(nGoldMid3Cnt, b3_face, b3_01, b3_02, b3_03, b3_04);
                    }
                    if (nGoldMid4Cnt > 0)
                    {
                        setFreeSpinPannel(nGoldMid4Cnt, b4_face, b4_01, b4_02, b4_03, b4_04);
                    }
                }
            }
          
             
        }

        /// <summary>
        /// Called once per reel with that reel's strips. It first fills nPopGoldSymbols from any
        /// counter equal to 4, in the resume extras and in the current spin result's extras. In
        /// free spins it then strips those IDs from the reel's strip before the base handler uses
        /// it. The Contains checks keep each ID listed once, because this handler runs for every
        /// reel. Example: extras[2] == 4 adds 128 once, even across five calls.
        /// </summary>
        protected override ReelStrips OnSpinHandler(Int32 reelIndex, ReelStrips reelStrips)
        {

            // enterExtras is read only for a resumed session. The extras array is indexed 0..3
            // without a length check, so it must hold at least four entries whenever it is
            // non-null.
            if( bExistsLastFreeSpin && model.enterExtras != null)
            {
                if ((int)model.enterExtras[0] == 4 && !nPopGoldSymbols.Contains(512))
                {
                    nPopGoldSymbols.Add(512);
                }
                if ((int)model.enterExtras[1] == 4 && !nPopGoldSymbols.Contains(256))
                {
                    nPopGoldSymbols.Add(256);
                }
                if ((int)model.enterExtras[2] == 4 && !nPopGoldSymbols.Contains(128))
                {
                    nPopGoldSymbols.Add(128);
                }
                if ((int)model.enterExtras[3] == 4 && !nPopGoldSymbols.Contains(64))
                {
                    nPopGoldSymbols.Add(64);
                }
         }
  // Uses the same index-to-ID mapping as the resume block: extras[0] to 512 down to extras[3] to
  // 64. A non-null extras array needs at least four entries.
  if(model.spinResult.Value.extras != null)
            {
                if ((int)model.spinResult.Value.extras[0] == 4 && !nPopGoldSymbols.Contains(512))
                {
                    nPopGoldSymbols.Add(512);
                }
                if ((int)model.spinResult.Value.extras[1] == 4 && !nPopGoldSymbols.Contains(256))
                {
                    nPopGoldSymbols.Add(256);
                }
                if ((int)model.spinResult.Value.extras[2] == 4 && !nPopGoldSymbols.Contains(128))
                {
                    nPopGoldSymbols.Add(128);
                }
                if ((int)model.spinResult.Value.extras[3] == 4 && !nPopGoldSymbols.Contains(64))
                {
                    nPopGoldSymbols.Add(64);
                }
           }

            // Base-game strips pass through untouched.
            if (model.isFreeSpin.Value)
            {
                reelStrips = replaceGoldenSymbolInReelstrip(reelIndex, reelStrips);
            }

            return base.OnSpinHandler(reelIndex, reelStrips);
        }

        /// <summary>
        /// Lights the first nItemCnt of the four pips. Counts outside 1..4 change nothing. At 4 the
        /// face also plays "complit" at TimeScale 100, so it lands on its finished pose almost at
        /// once.
        /// </summary>
        void setFreeSpinPannel(int nItemCnt, SkeletonAnimation sk1, SkeletonAnimation b1, SkeletonAnimation b2, SkeletonAnimation b3, SkeletonAnimation b4)
        { 
            if (nItemCnt == 1)
            {
                b1.gameObject.SetActive(true);
            }
            else if (nItemCnt == 2)
            {
                b1.gameObject.SetActive(true);
                b2.gameObject.SetActive(true);
            }
            else if (nItemCnt == 3)
            {
                b1.gameObject.SetActive(true);
                b2.gameObject.SetActive(true);
                b3.gameObject.SetActive(true);
            }
            else if (nItemCnt == 4)
            {
                b1.gameObject.SetActive(true);
                b2.gameObject.SetActive(true);
                b3.gameObject.SetActive(true);
                b4.gameObject.SetActive(true);
                sk1.gameObject.SetActive(true);
                sk1.AnimationState.TimeScale = 100f;
                sk1.AnimationState.SetAnimation(0, "complit", false);
            }
        }

        /// <summary>
        /// Drops cached popups before the base exit runs.
        /// </summary>
        protected override void OnSlotMachineExit()
        {
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("FreespinsPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("ExtraFreespinsPopup");
            base.OnSlotMachineExit();
        }

        protected override void PlayNormalBGM()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(normalBGM, 0.6f);

        }

        /// <summary>
        /// Runs as each reel slows down, so the totals grow reel by reel during one spin. Scatters
        /// are read from the displayed reel, and wild and gold presence from the spin result's list
        /// for this reel.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(Int32 reelIndex, Reel reel)
        {
            base.OnReelSlowdownEndHandler(reelIndex, reel);

            List<int> reel_result = model.spinResult.Value.symbols[reelIndex];

            bExistsWild = false;
            


            //FOR SCATTER
            for (Int32 i = 0; i < reel.activeSymbolCount; i++)
            {
                if (reel.GetSymbol(i, false).ID.Equals(4096))
                {
                    nScatterCnt++;
                    if (model.isFreeSpin.Value)
                    {
                        if (reelIndex < 4 || ((nScatterCnt > 0 && reelIndex < 4) || (nScatterCnt > 1 && reelIndex == 4)))
                        {
                            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndScatterSymbol.id, sndScatterSymbol.audioClip);
                            reelController.GetReel(reelIndex).GetSymbol(i, false).SetState(SymbolState.ETC_5);
                        }
                    }
                    else
                    {
                        //base
                        if (reelIndex < 3 || ((nScatterCnt > 1 && reelIndex < 4) || (nScatterCnt > 2 && reelIndex == 4)))
                        {
                            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndScatterSymbol.id, sndScatterSymbol.audioClip);
                            reelController.GetReel(reelIndex).GetSymbol(i, false).SetState(SymbolState.ETC_5);
                        }
                    }
                }
            }

            // IDs 16384, 32768, 8092 and 2048 mark a wild, and any ID of 65600 or more marks gold.
            // bExistsGold is only ever set true here, so one gold symbol on any reel keeps it set
            // for the whole spin.
            for (int i = 0; i < reel_result.Count; i++)
            {
                if (reel_result[i] == 16384 || reel_result[i] == 32768 || reel_result[i] == 8092 || reel_result[i] == 2048)
                {
                    bExistsWild = true;
                }
                else if (reel_result[i] >= 65600)
                {
                    bExistsGold = true;
                }
            }
        }


        /// <summary>
        /// After reel 4 stops, a scatter count below the threshold resets every symbol to NORMAL,
        /// which drops the scatter highlights. The threshold is 3 in the base game and 2 in free
        /// spins. Example: two scatters in the base game are cleared here. Three stay lit until
        /// offScatterSymbol runs in OpenFreeGamePopup.
        /// </summary>
        protected override void OnReelEndHandler(Int32 reelIndex, Reel reel)
        {
            base.OnReelEndHandler(reelIndex, reel);

            if (reelIndex == 4 && ((nScatterCnt < 3 && !model.isFreeSpin.Value) || (nScatterCnt < 2 && model.isFreeSpin.Value)))
            {
                reelController.SetSymbolsStateOnAllReels(SymbolState.NORMAL);
            }
        }
                
        /// <summary>
        /// For each counter at -1, starts ChangeToPigs on every visible symbol of that kind,
        /// whether gold or normal. These are started without waiting, so they run side by side.
        /// Timing: each swaps its cell at 1.5 s and ends at 2.0 s. This coroutine plays the
        /// transform sound at 1 s and ends at 2 s, so ResultState resumes after the swaps are done.
        /// </summary>
        IEnumerator ChangeToPigsCalling()
        {
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                for (int j = reel.activeSymbolCount - 1; j >= 0; j--)
                {
                    if (reel.GetSymbol(j, false).ID == 65600 ||  reel.GetSymbol(j, false).ID == 64) //1
                    {
                        if (nGoldMid4Cnt == -1)
                        {
                            object[] param = new object[3] { reel.GetSymbol(j, false), i, j };
                            // StartCoroutine with a string finds the method by name, so renaming
                            // ChangeToPigs silently stops these calls.
                            StartCoroutine("ChangeToPigs", param);
                        }
                    }
                    if (reel.GetSymbol(j, false).ID == 65664 || reel.GetSymbol(j, false).ID == 128) //2
                    {
                        if (nGoldMid3Cnt == -1)
                        {
                            object[] param = new object[3] { reel.GetSymbol(j, false), i, j };
                            StartCoroutine("ChangeToPigs", param);
                        }
                    }
                    if (reel.GetSymbol(j, false).ID == 65792 || reel.GetSymbol(j, false).ID == 256) //3
                    {
                        if (nGoldMid2Cnt == -1)
                        {
                            object[] param = new object[3] { reel.GetSymbol(j, false), i, j };
                            StartCoroutine("ChangeToPigs", param);
                        }
                    }
                    if (reel.GetSymbol(j, false).ID == 66048 || reel.GetSymbol(j, false).ID == 512) //4
                    {
                        if (nGoldMid1Cnt == -1)
                        {
                            object[] param = new object[3] { reel.GetSymbol(j, false), i, j };
                            StartCoroutine("ChangeToPigs", param);
                        }
                    }
                }
            }
            // Counters are moved to -2 only after every matching symbol has been scheduled. That
            // way the scan above still sees -1 for all of them.
            if (nGoldMid1Cnt == -1)
            {
                nGoldMid1Cnt = -2;
            }
            if (nGoldMid2Cnt == -1)
            {
                nGoldMid2Cnt = -2;
            }
            if (nGoldMid3Cnt == -1)
            {
                nGoldMid3Cnt = -2;
            }
            if (nGoldMid4Cnt == -1)
            {
                nGoldMid4Cnt = -2;
            }

            yield return new WaitForSeconds(1);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndPigTransForm.id, sndPigTransForm.audioClip);
            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// params hold the symbol, reel index and row, in that order. The ETC_1 state plays for 1.5
        /// s, then the cell is replaced by ID 1024. HitSymbols treats 1024 as the high symbol on a
        /// hit line.
        /// </summary>
        IEnumerator ChangeToPigs(object[] parms)
        {
            Symbol symbol = parms[0] as Symbol;
            int reelidx = (int)parms[1];
            int symbolPos = (int)parms[2];
            Reel reel = reelController.GetReel(reelidx);
            symbol.SetState(SymbolState.ETC_1);
            yield return new WaitForSeconds(1.5f);
            reel.SetSymbol(symbolPos, 1024);
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Reveals one gold symbol. It plays ETC_2, and after 1 s it replaces the cell with its
        /// normal ID: ID minus 65536, so 65792 becomes 256. It then lights the face for the
        /// symbol's kind, and after 0.5 s lights the pip matching the counter GoldSymbolsCoroutine
        /// has just raised. Example: the second 65792 counted gives nGoldMid2Cnt 2 and lights
        /// b2_02. A counter of 4 also plays "complit" and the change sound, and sets -1 so
        /// ChangeToPigsCalling fires.
        /// </summary>
        IEnumerator startWildAnimation1(object[] parms)
        {
            Symbol symbol = parms[0] as Symbol;
            int reelidx = (int)parms[1];
            int symbolPos = (int)parms[2];
            Reel reel = reelController.GetReel(reelidx);

            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndGoldSymbol.id, sndGoldSymbol.audioClip);
            symbol.SetState(SymbolState.ETC_2);
            yield return new WaitForSeconds(1);
            reel.SetSymbol(symbolPos, reel.GetSymbol(symbolPos, false).ID - 65536);
            // Delay between the face starting "win_gold" and its pip lighting.
            float nWaitingTime = 0.5f;

            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndLightOn.id, sndLightOn.audioClip);
            if (symbol.ID == 66048)
            {
                b1_face.gameObject.SetActive(true);
                b1_face.AnimationState.TimeScale = 1f;
                b1_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(nWaitingTime);
                if (nGoldMid1Cnt == 1)
                {
                    setGoldSymbolCountingAni(b1_01, nGoldMid1Cnt);
                }
                else if (nGoldMid1Cnt == 2)
                {
                    setGoldSymbolCountingAni(b1_02, nGoldMid1Cnt);
                }
                else if (nGoldMid1Cnt == 3)
                {
                    setGoldSymbolCountingAni(b1_03, nGoldMid1Cnt);
                }
                else if (nGoldMid1Cnt == 4)
                {
                    setGoldSymbolCountingAni(b1_04, nGoldMid1Cnt);
                    b1_face.AnimationState.SetAnimation(0, "complit", false);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(sndGoldChange.id, sndGoldChange.audioClip);
                    nGoldMid1Cnt = -1;
                }
            }
            else if (symbol.ID == 65792)
            {
                b2_face.gameObject.SetActive(true);
                b2_face.AnimationState.TimeScale = 1f;
                b2_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(nWaitingTime);
                if (nGoldMid2Cnt == 1)
                {
                    setGoldSymbolCountingAni(b2_01, nGoldMid2Cnt);
                }
                else if (nGoldMid2Cnt == 2)
                {
                    setGoldSymbolCountingAni(b2_02, nGoldMid2Cnt);
                }
                else if (nGoldMid2Cnt == 3)
                {
                    setGoldSymbolCountingAni(b2_03, nGoldMid2Cnt);
                }
                else if (nGoldMid2Cnt == 4)
                {
                    setGoldSymbolCountingAni(b2_04, nGoldMid2Cnt);
                    b2_face.AnimationState.SetAnimation(0, "complit", false);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(sndGoldChange.id, sndGoldChange.audioClip);
                    nGoldMid2Cnt = -1;
                }
            }
            else if (symbol.ID == 65664)
            {
                b3_face.gameObject.SetActive(true);
                b3_face.AnimationState.TimeScale = 1f;
                b3_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(nWaitingTime);
                if (nGoldMid3Cnt == 1)
                {
                    setGoldSymbolCountingAni(b3_01, nGoldMid3Cnt);
                }
                else if (nGoldMid3Cnt == 2)
                {
                    setGoldSymbolCountingAni(b3_02, nGoldMid3Cnt);
                }
                else if (nGoldMid3Cnt == 3)
                {
                    setGoldSymbolCountingAni(b3_03, nGoldMid3Cnt);
                }
                else if (nGoldMid3Cnt == 4)
                {
                    setGoldSymbolCountingAni(b3_04, nGoldMid3Cnt);
                    b3_face.AnimationState.SetAnimation(0, "complit", false);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(sndGoldChange.id, sndGoldChange.audioClip);
                    nGoldMid3Cnt = -1;
                }
            }
            else if (symbol.ID == 65600)
            {
                b4_face.gameObject.SetActive(true);
                b4_face.AnimationState.TimeScale = 1f;
                b4_face.AnimationState.SetAnimation(0, "win_gold", false);
                yield return new WaitForSeconds(nWaitingTime);
                // A counter at -1 or above 4 matches no branch, so only the face animates.
                if (nGoldMid4Cnt == 1)
                {
                    setGoldSymbolCountingAni(b4_01, nGoldMid4Cnt);
                }
                else if (nGoldMid4Cnt == 2)
                {
                    setGoldSymbolCountingAni(b4_02, nGoldMid4Cnt);
                }
                else if (nGoldMid4Cnt == 3)
                {
                    setGoldSymbolCountingAni(b4_03, nGoldMid4Cnt);
                }
                else if (nGoldMid4Cnt == 4)
                {
                    setGoldSymbolCountingAni(b4_04, nGoldMid4Cnt);
                    b4_face.AnimationState.SetAnimation(0, "complit", false);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(sndGoldChange.id, sndGoldChange.audioClip);
                    nGoldMid4Cnt = -1;
                }
            }
        }


        /// <summary>
        /// Rebuilds one reel's free-spin strip from the stored string in reelStripList[1], not from
        /// the strips passed in. The model string is not written, so every call starts from the
        /// same source and draws new random picks. Each ID listed in nPopGoldSymbols becomes a
        /// random low symbol. A strip entry that is not an integer makes int.Parse throw.
        /// </summary>
        private ReelStrips replaceGoldenSymbolInReelstrip(int reelIndex, ReelStrips reelStrips)
        {
            Boolean bChange = false;
            string[] sReelstripArray = model.reelStripList[1].symbolIdList[reelIndex].Split(',');
            for (int k = 0; k < sReelstripArray.Length; k++)
            {
                if (nPopGoldSymbols.Contains(int.Parse(sReelstripArray[k])))
                {
                    bChange = true;
                    // Random.Range with int arguments excludes its upper bound, so picks come only
                    // from indexes 0 to 4 of nLowSymbols. Example: with 64 removed, "512,64,2"
                    // becomes "512,x,2", where x is one of 1, 2, 4, 8 or 16.
                    sReelstripArray[k] = nLowSymbols[UnityEngine.Random.Range(0, 5)].ToString();
                }
            }

            if (bChange)
            {
                string reelString = string.Empty;
                // Keeps the first four entries and replaces the rest with the edited strip, one
                // entry per ID. The list must already hold at least four entries, or RemoveRange
                // throws on the negative count. With no replacements, the strips come back
                // unchanged.
                reelStrips.reelStripsSymbolInfoList.RemoveRange(4, reelStrips.reelStripsSymbolInfoList.Count - 4);
                for (int n = 0; n < sReelstripArray.Length; n++)
                {
                    reelString += sReelstripArray[n] + ",";
                    ReelStripsSymbolInfo info = new ReelStripsSymbolInfo();
                    info.id = int.Parse(sReelstripArray[n]);

                    reelStrips.reelStripsSymbolInfoList.Add(info);
                }
            }
      
            return reelStrips;

        }

        /// <summary>
        /// Shows one pip and plays its "animation" once. Any exception is caught and dropped, so
        /// the calling reveal coroutine continues.
        /// </summary>
        private void setGoldSymbolCountingAni(SkeletonAnimation sa, int nCnt)
        {
            try
            {
                sa.gameObject.SetActive(true);
                sa.AnimationState.SetAnimation(0, "animation", false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SpinState contains no yield, so it is not an iterator. These resets therefore run the
        /// moment it is called, before the base coroutine is handed back. The start clip rotates:
        /// with nSpinSFX at 2, clip 3 plays and the index wraps to 0.
        /// </summary>
        protected override IEnumerator SpinState()
        {
            m_bigWinTime = false;

            m_lastFreeSpinCnt = model.freeSpins.Value;
            nScatterCnt = 0;
            bExistsGold = false;
            bExistsWild = false;

            spinSFX = sndSpinStart1;
            switch (nSpinSFX)
            {
                case 0: spinSFX = sndSpinStart1; break;
                case 1: spinSFX = sndSpinStart2; break;
                case 2: spinSFX = sndSpinStart3; break;
            }

            int nRnd = Random.Range(0, 3);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(spinSFX.id, spinSFX.audioClip);
            nSpinSFX++;
            if (nSpinSFX > 2) nSpinSFX = 0;

            return base.SpinState();

        }

        protected override void OnReelSpinHandler(Int32 reelIndex, Reel reel)
        {
            base.OnReelSpinHandler(reelIndex, reel);
        }

        /// <summary>
        /// After the extra-spins popup closes, the five strip strings saved on enter are written
        /// back into reelStripList[1].
        /// </summary>
        public override IEnumerator OpenExtraPopup()
        {
            bool isDone = false;

            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndExtraFreeSpin.id, sndExtraFreeSpin.audioClip);
            yield return new WaitForSeconds(1.0f);
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot29_ExtraFreespinsPopup>("ExtraFreespinsPopup", (Slot29_ExtraFreespinsPopup p) =>
            {
                p.Reset(model.extraFreeSpins.Value, nAutoCloseTimeForPopup, (AutoClosePopup.CloseType closeType) =>
                {
                    isDone = true;
                });
            });

            while (isDone == false)
            {
                yield return null;
            }



            model.reelStripList[1].symbolIdList[0] = sOrgReelStrip1;
            model.reelStripList[1].symbolIdList[1] = sOrgReelStrip2;
            model.reelStripList[1].symbolIdList[2] = sOrgReelStrip3;
            model.reelStripList[1].symbolIdList[3] = sOrgReelStrip4;
            model.reelStripList[1].symbolIdList[4] = sOrgReelStrip5;            
            yield return null;
        }

        /// <summary>
        /// Resets scatter symbols on reels 0 to 4 to NORMAL. The fixed bound assumes five reels.
        /// </summary>
        void offScatterSymbol()
        {
            for (Int32 i = 0; i < 5; i++)
            {
                Reel reel = reelController.GetReel(i);
                for (Int32 j = reel.activeSymbolCount - 1; j >= 0; j--)
                {
                    if (reel.GetSymbol(j, false).scatter == true)
                    {
                        reel.GetSymbol(j, false).SetState(SymbolState.NORMAL);
                    }
                }
            }
        }
        /// <summary>
        /// The 1.5 s wait lets the scatter highlights stay on screen. After that, scatter sound and
        /// highlights are stopped before the popup opens. Once the popup reports closed, the title
        /// is hidden and the free-spin BGM starts.
        /// </summary>
        public override IEnumerator OpenFreeGamePopup()
        {
    

            yield return new WaitForSeconds(1.5f);


            StopScatterSFX();

            offScatterSymbol();

            
            GameObjectSingleton<SoundManager>.Instance.StopFX(scatterHitSFX.id);
            bool isDone = false;
         
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot29_FreespinsPopup>("FreespinsPopup", (Slot29_FreespinsPopup a) =>
            {
                a.Init(this, model.freeSpins.Value, nAutoCloseTimeForPopup, (AutoClosePopup.CloseType closeType) =>
                {
                    isDone = true;

                });
            });

            while (isDone == false)
            {
                yield return null;
            }
            titleUI.gameObject.SetActive(false);
            
            GameObjectSingleton<SoundManager>.Instance.StopBGM();
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(freespinBGM, 1.0f);
        }

        void onHitHigh()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(sndHighOnPayline.id, sndHighOnPayline.audioClip);
        }

        /// <summary>
        /// Walks every reel, increments the pig counter of each gold symbol (a full counter, -1,
        /// stays) and waits for its reveal to finish before moving to the next one. Reveals
        /// therefore run one at a time, and the counter value read inside startWildAnimation1 is
        /// the one just incremented.
        /// </summary>
        IEnumerator GoldSymbolsCoroutine()
        {
            int nGoldSymbolCnt = 0;

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                for (int j = reel.activeSymbolCount - 1; j >= 0; j--)
                {
                    // Every ID of 65600 or more gets a reveal. Only the four listed gold IDs raise
                    // a counter, and a counter already at -1 stays there.
                    if (reel.GetSymbol(j, false).ID >= 65600)
                    {
                        if (reel.GetSymbol(j, false).ID == 66048)
                        {
                            if (nGoldMid1Cnt != -1) nGoldMid1Cnt++;
                        }
                        else if (reel.GetSymbol(j, false).ID == 65792)
                        {
                            if (nGoldMid2Cnt != -1) nGoldMid2Cnt++;
                        }
                        else if (reel.GetSymbol(j, false).ID == 65664)
                        {
                            if (nGoldMid3Cnt != -1) nGoldMid3Cnt++;
                        }
                        else if (reel.GetSymbol(j, false).ID == 65600)
                        {
                            if (nGoldMid4Cnt != -1) nGoldMid4Cnt++;
                        }

                        Symbol symbol = reel.GetSymbol(j, false);
                        object[] param = new object[3] { symbol, i, j };
                        // Waiting on each reveal means the next symbol is not counted until the
                        // previous one has finished.
                        yield return StartCoroutine("startWildAnimation1", param);
                        nGoldSymbolCnt++;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Returns while reels still spin or with no hit list. The list is indexed 0 to 4, so it
        /// needs five reel entries. The high-hit sound plays at most once per call, when the first
        /// hit row on any reel holds ID 1024.
        /// </summary>
        public override void HitSymbols(List<List<Int32>> hitIndexList,
            Boolean showHighlightSymbols = true, Int32 stateIndex = 0, Int32 otherIndex = 0, Boolean ignoreStickySymbols = false)

        {

            if (reelController.IsSpin() || hitIndexList == null)
            {
                return;
            }

            bool bHigh = false;
            for (Int32 i = 0; i < 5; i++)
            {
                if (hitIndexList[i].Count > 0 && reelController.GetReel(i).GetSymbol(hitIndexList[i][0], false).ID == 1024)
                {
                    bHigh = true;
                }
            }
            if (bHigh)
            {
                onHitHigh();
            }

            reelController.SetSymbolsStateOnAllReels(hitIndexList, SymbolState.HIT, SymbolState.NO_HIT, ignoreStickySymbols, stateIndex, otherIndex);

            if (showHighlightSymbols == true)
            {
                ShowHighlightPanel();
            }
        }

        /// <summary>
        /// Order matters. Gold reveals finish first, so multiplier wilds and paylines see the
        /// revealed normal IDs. Pig conversion runs after paylines are cleared, so wins are shown
        /// on the unconverted symbols. Then free spin handling or coin payout runs, and finally the
        /// mode is chosen for the next spin.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;
            SpinResult spinData = model.spinResult.Value;
            Coroutine multiCoroutine = null;
            Coroutine bigWinCoroutine = null;

            if (removeAllStickySymbolsNoRespin == true && ContainsStickySymbols() == true && model.isRespinTrigger == false)
            {
                RemoveAllStickySymbols();
            }

            // This value drives only the big win check and the popup. EarnCoin below pays
            // spinData.totalWinCoin in either case.
            UInt64 totalWinCoin = winCoinsType == SlotMachine.ResultWincoinsType.ALL
                ? spinData.totalWinCoin
                : spinData.totalWinCoinExceptNotExistLine;

            if (bExistsGold == true)
            {

                yield return (StartCoroutine(GoldSymbolsCoroutine()));
            }

            multiCoroutine = StartCoroutine(MultiplySymbolsCoroutine(spinData));
            if (IsBigWin(totalWinCoin) == true)
            {
                if (multiCoroutine != null)
                {
                    yield return multiCoroutine;
                }

                m_bigWinTime = true;
                bigWinCoroutine = StartCoroutine(OpenBigwinPopup(totalWinCoin));
            }

            else if (multiCoroutine != null)
            {
                yield return multiCoroutine;
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
            // During a big win, paylines are redrawn in a loop while the popup is open.
            // m_bigWinTime lets that loop start even in free spins. The loop stops once the popup
            // finishes.
            if (bigWinCoroutine != null)
            {
                ClearPaylines();
                StartLoopHitSymbolsAndDrawPaylines();
                yield return bigWinCoroutine;
                m_bigWinTime = false;
                StopLoopHitSymbolsAndDrawPaylines();
            }

            m_bigWinTime = false;
            ClearPaylines();


            // A counter at -1 means it reached 4 during this spin's gold reveals.
            if (nGoldMid1Cnt == -1 || nGoldMid2Cnt == -1 || nGoldMid3Cnt == -1 || nGoldMid4Cnt == -1)
            {
                yield return (StartCoroutine(ChangeToPigsCalling()));
            }

            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }
            else
            {
                EarnCoin(model.spinResult.Value.totalWinCoin);
            }

            if (model.isRespinTrigger)
            {
                yield return StartCoroutine(RespinCoroutine(spinData));
            }
            else
            {
                if (model.isFreeSpin.Value == true && model.isFreeSpinEnd.Value == false)
                {
                    SetMode(freespinMode);
                }
                else
                {
                    InitMidGoldCnt();
                    hideFreeUI();
                    SetMode(normalMode);
                }

                // Looping paylines restart after base-game spins, or at the end of free spins when
                // saveBeforeFreespinSymbols is false.
                if (model.isFreeSpin.Value == false || (model.isFreeSpinEnd.Value == true && saveBeforeFreespinSymbols == false))
                {
                    StartLoopHitSymbolsAndDrawPaylines();
                }
            }

            m_State = SlotState.IdleState;
            nScatterCnt = 0;

        }

        /// <summary>
        /// The base big win popup runs first, then this machine's own popup, with BGM paused. Tiers
        /// by multiple of total bet: 100x or more is EPIKWIN, 30x or more is MEGAWIN, and anything
        /// else is BIGWIN. Example, bet 1000: 29999 gives BIGWIN, 30000 gives MEGAWIN and 100000
        /// gives EPIKWIN.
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

            GameObjectSingleton<SoundManager>.Instance.PauseBGM();
            bool isDone = false;
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot29_SlotWinPopup>("Slot29_SlotWinPopup", (Slot29_SlotWinPopup a) =>
            {
                a.Init(coins, winType, () =>
                {
                    isDone = true;
                });
            });

            while (isDone == false)
            {
                yield return null;
            }
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||. The loop therefore starts when there is no respin
        /// trigger and the hit list exists, in two cases: a base-game spin that is not starting
        /// free spins, or a free spin that ends the round. It also starts whenever m_bigWinTime is
        /// set, regardless of the rest. Skip-clear or a null result returns first.
        /// </summary>
        protected override void StartLoopHitSymbolsAndDrawPaylines()
        {
            if (m_IsResultSkip == true && resultSkipType == ResultSkipType.CLEAR)
            {
                return;
            }

            if (model.spinResult == null)
            {
                return;
            }

            if (loopHitSymbolsAndPaylines != ResultHitSymbolsLoopType.NONE)
            {
                if ((model.isRespinTrigger == false && (model.spinResult.Value.hitReelIndexList != null &&
                                                        (model.isFreeSpinStart.Value == false &&
                                                         model.isFreeSpin.Value == false || (model.isFreeSpinEnd.Value == true && model.isFreeSpin.Value == true)))) || m_bigWinTime == true)

                        {
                    StopLoopHitSymbolsAndDrawPaylines();
                    m_HitSymbolsAndDrawPaylinesSeq = StartCoroutine(HitSymbolsAndDrawPaylinesSequence(symbolAnimationTime,
                        hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES));
                }
            }
        }
        /// <summary>
        /// Runs only in free spins, and only when the paid total differs from totalOriWinCoin. Each
        /// visible symbol with ID 2048, or in 8192..32768, gets ETC_1 with ETC_5 mapped to NORMAL,
        /// a sound chosen by ID, and a 2 s wait. Reveals are therefore sequential: two multiplier
        /// wilds take 4 s. IDs in the range other than 8192 and 16384, such as 32768, play no
        /// sound.
        /// </summary>
        protected override IEnumerator MultiplySymbolsCoroutine(SpinResult spinData)
        {
            if (spinData.totalWinCoin != spinData.totalOriWinCoin && model.isFreeSpin.Value)
            {
                for (Int32 i = 0; i < reelController.GetCount(); i++)
                {
                    Reel reel = reelController.GetReel(i);
                    for (Int32 j = reel.activeSymbolCount - 1; j >= 0; j--)
                    {
                        if ((reel.GetSymbol(j, false).ID >= 8192 && reel.GetSymbol(j, false).ID <= 32768)
                            || reel.GetSymbol(j, false).ID == 2048)
                        {
                            reel.GetSymbol(j, false).SetState(SymbolState.ETC_1);
                            reel.GetSymbol(j, false).AddOverwriteState(SymbolState.ETC_5, SymbolState.NORMAL);

                            if (reel.GetSymbol(j, false).ID == 2048)
                            {
                                GameObjectSingleton<SoundManager>.Instance.PlayFX(sndMultiWild.id, sndMultiWild.audioClip);
                            }

                            else if (reel.GetSymbol(j, false).ID == 8192)
                            {
                                GameObjectSingleton<SoundManager>.Instance.PlayFX(sndMultiWild2x.id, sndMultiWild2x.audioClip);

                            }

                            else if (reel.GetSymbol(j, false).ID == 16384)
                            {
                                GameObjectSingleton<SoundManager>.Instance.PlayFX(sndMultiWild3x.id, sndMultiWild3x.audioClip);
                            }

                            yield return new WaitForSeconds(2.0f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets all four counters to 0, which also clears the -1 and -2 states.
        /// </summary>
        private void InitMidGoldCnt()
        {
            nGoldMid1Cnt = 0;
            nGoldMid2Cnt = 0;
            nGoldMid3Cnt = 0;
            nGoldMid4Cnt = 0;
        }

        /// <summary>
        /// The sound plays only for a positive free-spin total. BGM switches back as soon as the
        /// popup opens, not when it closes. After the close, nPopGoldSymbols is emptied so the next
        /// free-spin round removes no gold kinds.
        /// </summary>
        public override IEnumerator OpenFreespinsResultPopup()
        {
            bool isDone = false;
            if (model.totalFreespinWinCoin.Value > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(sndTotalPopup.id, sndTotalPopup.audioClip);
            }
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot29_FreespinsResultPopup>("FreespinsResultPopup", (Slot29_FreespinsResultPopup p) =>
            {
                p.Init((long)model.totalFreespinWinCoin.Value, GetResultPopupType(), nAutoCloseTimeForPopup, (AutoClosePopup.CloseType closeType) =>
                {
                    isDone = true;
                });
            });

            GameObjectSingleton<SoundManager>.Instance.StopBGM();
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(normalBGM, 1.0f);
            while (isDone == false)
            {
                yield return null;
            }

            titleUI.gameObject.SetActive(true);
            nPopGoldSymbols = new List<int>();
            freeUI.gameObject.SetActive(false);
        }

        /// <summary>
        /// Popup type from the free-spin total against the total bet. Type 1 means total ≥ bet for
        /// a non-guest. Type 2 means 0 &lt; total &lt; bet, or total ≥ bet for a guest. Type 3
        /// means total 0. Example, bet 500: 800 gives 1 (2 for a guest), 300 gives 2, and 0 gives
        /// 3.
        /// </summary>
        int GetResultPopupType()
        {
            int type = 0;
            if (model.totalFreespinWinCoin.Value >= model.totalBet.Value && !Singleton<User>.Instance.isGuest)
            {
                type = 1;
            }
            else if ((model.totalFreespinWinCoin.Value < model.totalBet.Value && model.totalFreespinWinCoin.Value > 0) || (model.totalFreespinWinCoin.Value >= model.totalBet.Value && Singleton<User>.Instance.isGuest))
            {
                type = 2;
            }
            else if (model.totalFreespinWinCoin.Value == 0)
            {
                type = 3;
            }


            return type;
        }
    }
}

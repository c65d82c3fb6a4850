/*
 * Holds the client-side state of one slot game. Pass-through properties read the static slot
 * definition given to Init. Reactive properties carry bet, free-spin, respin, gauge, mode and
 * auto-spin values for observers. Init must run first: it stores the slot info, starting coins and
 * default bet level, derives the asset bundle name from kind, and creates the reactive properties.
 * Init leaves paylines, betchans and enterExtras unassigned. Subclasses fill the model from server
 * JSON through the three abstract parse methods.
 */
using System;
using System.Collections.Generic;
using UniRx;
using LitJson;

namespace JALNEDOR.Slot
{
    public abstract class BaseSlotModel
    {
        /// <summary>
        /// spinResult stays null until a spin result is assigned.
        /// </summary>
        public Nullable<SpinResult> spinResult = null;

        protected SlotDataInfo m_SlotInfo;
        protected int m_PrevFreeSpins;
        /// <summary>
        /// Holds the paylines marked for win pay. The include and exclude methods keep it free of
        /// duplicates.
        /// </summary>
        protected List<int> m_IncludePaylineList;
        protected int m_DefaultBetLevel;

        /// <summary>
        /// The properties that read m_SlotInfo throw NullReferenceException if they are read before
        /// Init.
        /// </summary>
        public List<SlotDataSymbolInfo> symbolInfoList { get { return m_SlotInfo.symbolList; } }
        public List<SlotDataReelStrips> reelStripList { get { return m_SlotInfo.reelStripList; } }
        public List<SlotDataReelAccelerationEffectInfo> reelAccEffectInfoList { get { return m_SlotInfo.reelAccEffectList; } }
        public List<SlotDataMysterySymbols> mysterySymbolsList { get { return m_SlotInfo.mysterySymbolList; } }
        public List<SlotDataCheatkey> cheatkeyList { get { return m_SlotInfo.cheatkeyList; } }
        public bool includeSlotUI { get { return m_SlotInfo.general.includeSlotUI; } }
        public List<SlotDataGeneralActiveRowInfo> activeRows { get { return m_SlotInfo.general.activeRows; } }

        public string properties { get { return m_SlotInfo.general.properties; } }

        public SlotOrientationType orientationType { get { return m_SlotInfo.general.orientation; } }

        public int kind { get { return m_SlotInfo.general.kind; } }

        public string assetBundleName { get; protected set; }

        public int reelColumn { get { return m_SlotInfo.general.reelColumnCount; } }
        public int reelRow { get { return m_SlotInfo.general.reelRowCount; } }

        /// <summary>
        /// Init assigns neither paylines nor paylineCount, so they stay null and 0 until a subclass
        /// sets them.
        /// </summary>
        public List<List<int>> paylines { get; protected set; }
        public int paylineCount { get; protected set; }

        public ReactiveProperty<List<ulong>> progs { get; protected set; }

        public ReactiveProperty<int> freeGame { get; protected set; }
        public ReactiveProperty<bool> isFreeSpin { get; protected set; }
        public ReactiveProperty<bool> isFreeSpinStart { get; protected set; }
        public ReactiveProperty<bool> isFreeSpinEnd { get; protected set; }
        public ReactiveProperty<bool> isExtraFreeSpinStart { get; protected set; }
        public ReactiveProperty<int> extraFreeSpins { get; protected set; }
        public ReactiveProperty<int> freekind { get; protected set; }
        public ReactiveProperty<int> freeSpins { get; protected set; }
        public ReactiveProperty<int> freeSpinCount { get; protected set; }

        /// <summary>
        /// Example: freeSpins 10 and freeSpinCount 3 give 7. The result goes negative if the count
        /// passes the total.
        /// </summary>
        public int remainFreeSpins
        {
            get { return freeSpins.Value - freeSpinCount.Value; }
        }

        public ReactiveProperty<ulong> totalFreespinWinCoin { get; protected set; }

        public ReactiveProperty<ulong> totalRespinWinCoin { get; protected set; }

        public ReactiveProperty<bool> activateAutoSpin { get; protected set; }

        public ReactiveProperty<int> gauge { get; protected set; }

        public ReactiveProperty<string> mode { get; protected set; }

        public List<List<ulong>> betchans { get; protected set; }
        public ReactiveProperty<int> lineBetIndex { get; protected set; }
        public ReactiveProperty<int> betChansIndex { get; protected set; }
        public ReactiveProperty<int> lineBetMaxIndex { get; protected set; }
        public ReactiveProperty<int> betChansMaxIndex { get; protected set; }
        public ReactiveProperty<ulong> lineBet { get; protected set; }
        public ReactiveProperty<ulong> totalBet { get; protected set; }

        public int respin { get; protected set; }
        public int respinMain { get; protected set; }
        public int respinFreegame { get; protected set; }
        /// <summary>
        /// 리스핀 남은 회수
        /// </summary>
        public int nRespinCnt { get; set; }

        /// <summary>
        /// is respin combining
        /// </summary>
        public bool isRespin
        {
            // Unlike isRespinTrigger, this also includes isRespinEnd. On the final respin, when no
            // counter is above zero but isRespinEnd is set, isRespin is true while isRespinTrigger
            // is false.
            get { return respin > 0 || isRespinMain || isRespinFreegame || isRespinEnd; }
        }

        /// <summary>
        /// is respin checking
        /// </summary>
        public bool isRespinTrigger
        {
            get { return respin > 0 || isRespinMain || isRespinFreegame; }
        }

        public bool isRespinStart { get; protected set; }
        public bool isRespinEnd { get; protected set; }
        public bool isRespinContinue { get; protected set; }
        /// <summary>
        /// respinMain and respinFreegame count respins started from the main game and from free
        /// games. Each flag is true while its count is above zero.
        /// </summary>
        public bool isRespinMain
        {
            get { return respinMain > 0; }
        }
        public bool isRespinFreegame
        {
            get { return respinFreegame > 0; }
        }

        public List<long> enterExtras { get; protected set; }

        public int betCount { get; protected set; }

        public ulong startUserCoin { get; protected set; }

        /// <summary>
        /// defaultBetLevel is only stored here and defaults to 100.
        /// </summary>
        public virtual void Init(SlotDataInfo slotInfo, ulong userCoin, int defaultBetLevel = 100)
        {
            m_SlotInfo = slotInfo;
            startUserCoin = userCoin;
            m_DefaultBetLevel = defaultBetLevel;

            assetBundleName = SlotUtil.GetAssetBundleName(m_SlotInfo.general.kind);
            m_IncludePaylineList = new List<int>();
            // Each ReactiveProperty starts at default(T): 0, false or null. So mode and progs are
            // null until they are assigned.
            betChansIndex = new ReactiveProperty<int>();
            betChansMaxIndex = new ReactiveProperty<int>();
            lineBetIndex = new ReactiveProperty<int>();
            lineBetMaxIndex = new ReactiveProperty<int>();
            lineBet = new ReactiveProperty<ulong>();
            totalBet = new ReactiveProperty<ulong>();
            freeGame = new ReactiveProperty<int>();
            isFreeSpin = new ReactiveProperty<bool>();
            isFreeSpinStart = new ReactiveProperty<bool>();
            isFreeSpinEnd = new ReactiveProperty<bool>();
            freekind = new ReactiveProperty<int>();
            freeSpins = new ReactiveProperty<int>();
            freeSpinCount = new ReactiveProperty<int>();
            totalFreespinWinCoin = new ReactiveProperty<ulong>();
            totalRespinWinCoin = new ReactiveProperty<ulong>();
            isExtraFreeSpinStart = new ReactiveProperty<bool>();
            extraFreeSpins = new ReactiveProperty<int>();
            gauge = new ReactiveProperty<int>();
            mode = new ReactiveProperty<string>();
            progs = new ReactiveProperty<List<ulong>>();
            activateAutoSpin = new ReactiveProperty<bool>();
        }

        /// <summary>
        /// Adding a payline that is already in the list does nothing.
        /// </summary>
        public void IncludePaylineForWinPay(int payline)
        {
            if (m_IncludePaylineList.Contains(payline))
                return;

            m_IncludePaylineList.Add(payline);
        }

        /// <summary>
        /// Removing a payline that is not in the list does nothing.
        /// </summary>
        public void excludePaylineForWinPay(int payline)
        {
            if (!m_IncludePaylineList.Contains(payline))
                return;

            m_IncludePaylineList.Remove(payline);
        }

        /// <summary>
        /// Each parse method receives one JSON payload and returns a bool result.
        /// </summary>
        public abstract bool ParseEnterData(JsonData enterData);

        public abstract bool ParseBetData(JsonData betData);

        public abstract bool ParseSpinData(JsonData json);
    }
}

using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot14
{
    /// <summary>
    /// Hit symbols play the effect of the spin's win tier, reels that stop on the same symbols as
    /// the reel before them (cloned reels) slow down longer, and a big win opens the slot's own
    /// win popup, which drives the scene's big-win effect.
    /// </summary>
    public class Slot14 : SlotMachine
    {
        /// <summary>
        /// The reels of this spin that repeat the reel on their left.
        /// </summary>
        public class ReelCloneInfo
        {
            private readonly List<int> m_ReelIndexList = new List<int>();

            public void Set(List<List<int>> symbols)
            {
                m_ReelIndexList.Clear();
                for (int i = 1; i < symbols.Count; i++)
                {
                    bool same = symbols[i].Count == symbols[i - 1].Count;
                    for (int j = 0; same && j < symbols[i].Count; j++)
                    {
                        same = symbols[i][j] == symbols[i - 1][j];
                    }
                    if (same)
                    {
                        m_ReelIndexList.Add(i);
                    }
                }
            }

            public bool ContainsIndex(int reelIndex)
            {
                return m_ReelIndexList.Contains(reelIndex);
            }
        }

        private const string POPUP_SLOTWIN = "Slot14_SlotWinPopup";

        [Separator("Slot14")]
        [SerializeField] private Animator m_BigWinEffect;

        public ReelCloneInfo reelCloneInfo { get; private set; } = new ReelCloneInfo();

        /// <summary>
        /// The hit effect of this spin: 0 without a win, then 1 for a win, 2 big, 3 mega, 4 epic.
        /// </summary>
        public int hitEffectNum { get; private set; }

        protected override void OnSlotMachineEnter()
        {
            PopupManager.Instance.AddPopupCache<Slot14_SlotWinPopup>(POPUP_SLOTWIN, PopupOptions.New(model.assetBundleName, POPUP_SLOTWIN, string.Empty, 0.75f));
            base.OnSlotMachineEnter();
        }

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();
            PopupManager.Instance.RemovePopupCache(POPUP_SLOTWIN);
        }

        protected override void OnStopHandler()
        {
            base.OnStopHandler();
            SpinResult spinData = model.spinResult.Value;
            // Set before the reels slow down, which is when they read the clone info.
            reelCloneInfo.Set(spinData.symbols);
            hitEffectNum = spinData.totalWinCoin > 0 ? (int)GetWinType(spinData.totalWinCoin) + 1 : 0;
        }

        private WinType GetWinType(ulong coins)
        {
            if (!IsBigWin(coins))
            {
                return WinType.NONE;
            }
            if (coins >= model.totalBet.Value * 100)
            {
                return WinType.EPIKWIN;
            }
            return coins >= model.totalBet.Value * 30 ? WinType.MEGAWIN : WinType.BIGWIN;
        }

        public void OnBigWinEffect(string trigger)
        {
            m_BigWinEffect.SetTrigger(trigger);
        }

        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            WinType winType = GetWinType(coins);
            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<Slot14_SlotWinPopup>(POPUP_SLOTWIN, a =>
            {
                a.Init(coins, winType, () => { isDone = true; });
            });

            while (!isDone)
            {
                yield return null;
            }
        }
    }
}

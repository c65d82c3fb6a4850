using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot17
{
    /// <summary>
    /// Neighbouring reels that stop on the same symbols with a block of equal symbols as tall as
    /// they are wide show that block as one enlarged symbol. In free spins every wild stays and
    /// moves one reel to the left each spin until it leaves the reels. The background plays its
    /// start, idle, win and big-win animations.
    /// </summary>
    public class Slot17 : SlotMachine
    {
        private const string POPUP_PAYTABLE = "Slot17_PayTable";

        [Separator("Slot17")]
        [SerializeField] private Slot17_BgAnimController m_BgAnimController;
        [SerializeField] private Slot17_FreeSpinLCD m_FreeSpinLCD;

        public bool isFreeSpin { get; private set; }

        /// <summary>Rows per reel where a moved wild lands this spin; null when none.</summary>
        private List<List<int>> m_WildShiftPosList;

        protected override void OnSlotMachineEnter()
        {
            PopupManager.Instance.AddPopupCache<Slot17_PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, POPUP_PAYTABLE, string.Empty, 0.75f));
            // The wilds stay on the reels from one free spin to the next.
            removeAllStickySymbolsNoRespin = false;
            m_FreeSpinLCD.Init();
            base.OnSlotMachineEnter();
            m_BgAnimController.AnimStart();
        }

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();
            PopupManager.Instance.RemovePopupCache(POPUP_PAYTABLE);
        }

        protected override void OnClickPayTable()
        {
            PopupManager.Instance.OpenCachedPopup<Slot17_PayTable>(POPUP_PAYTABLE, a => a.Init());
        }

        protected override void OnChangeMode(string mode)
        {
            base.OnChangeMode(mode);
            isFreeSpin = mode == freespinMode;
            m_FreeSpinLCD.Show(isFreeSpin, true);
            if (!isFreeSpin)
            {
                RemoveAllStickySymbols();
                m_WildShiftPosList = null;
            }
        }

        protected override IEnumerator IdleState()
        {
            m_BgAnimController.AnimIdle();
            if (isFreeSpin)
            {
                m_FreeSpinLCD.SetFreeSpinCount(model.freeSpins.Value - model.freeSpinCount.Value);
            }
            yield return StartCoroutine(base.IdleState());
        }

        public bool CheckWildShiftPos(int reelIndex, int row)
        {
            return m_WildShiftPosList != null && m_WildShiftPosList[reelIndex].Contains(row);
        }

        protected override void OnStopHandler()
        {
            base.OnStopHandler();
            SpinResult spinData = model.spinResult.Value;

            // Read by the reels while they slow down.
            int swapCol, swapScale;
            FindExpansion(spinData.symbols, out swapCol, out swapScale);
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                reelController.GetReel(i).GetComponent<Slot17_SymbolExpDisplay>().SetExpandInfo(swapCol, swapScale, spinData);
            }

            m_WildShiftPosList = null;
            if (isFreeSpin)
            {
                m_WildShiftPosList = new List<List<int>>();
                for (int i = 0; i < reelController.GetCount(); i++)
                {
                    List<int> rows = new List<int>();
                    Reel right = i + 1 < reelController.GetCount() ? reelController.GetReel(i + 1) : null;
                    for (int j = 0; right != null && j < right.activeSymbolCount; j++)
                    {
                        if (right.IsStickySymbol(j))
                        {
                            rows.Add(j);
                        }
                    }
                    m_WildShiftPosList.Add(rows);
                }
            }
        }

        /// <summary>
        /// The first run of scale reels (3, then 2) that stop on the same symbols, with scale equal
        /// symbols in a row; swapCol is -1 when there is none.
        /// </summary>
        private void FindExpansion(List<List<int>> symbols, out int swapCol, out int swapScale)
        {
            for (swapScale = 3; swapScale >= 2; swapScale--)
            {
                for (swapCol = 0; swapCol + swapScale <= symbols.Count; swapCol++)
                {
                    List<int> column = symbols[swapCol];
                    bool same = true;
                    for (int i = 1; same && i < swapScale; i++)
                    {
                        same = string.Join(",", symbols[swapCol + i]) == string.Join(",", column);
                    }

                    int run = 1;
                    for (int j = 1; same && run < swapScale && j < column.Count; j++)
                    {
                        run = column[j] == column[j - 1] ? run + 1 : 1;
                    }

                    if (same && run >= swapScale)
                    {
                        return;
                    }
                }
            }
            swapCol = -1;
            swapScale = 0;
        }

        protected override IEnumerator ResultState()
        {
            if (isFreeSpin)
            {
                yield return StartCoroutine(ShiftWildsCoroutine());
            }
            yield return StartCoroutine(base.ResultState());
        }

        /// <summary>
        /// Every sticky wild moves one reel to the left (those on the first reel leave), then the
        /// wilds this spin brought become sticky.
        /// </summary>
        private IEnumerator ShiftWildsCoroutine()
        {
            bool moved = false;
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    if (!reel.IsStickySymbol(j))
                    {
                        continue;
                    }

                    int id = reel.GetSymbol(j, true).ID;
                    reel.RemoveStickySymbol(j);
                    if (i > 0)
                    {
                        reelController.GetReel(i - 1).AddStickySymbol(j, id).SetState(SymbolState.STICKY, 1);
                    }
                    moved = true;
                }
            }

            if (moved)
            {
                PlayStickySFX();
                yield return new WaitForSeconds(1f);
            }

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    if (!reel.IsStickySymbol(j) && reel.GetSymbol(j).wild)
                    {
                        reel.AddStickySymbol(j, reel.GetSymbol(j).ID);
                    }
                }
            }
        }

        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (spinData.totalWinCoin > 0)
            {
                m_BgAnimController.AnimNormalWin();
            }
            yield return StartCoroutine(base.HitSymbolsAndDrawPaylinesCoroutine(spinData));
        }

        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            m_BgAnimController.AnimBigWin();
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, a =>
            {
                a.Init(coins, (model as CaltadorSlotModel).winType, () => { isDone = true; });
            });

            while (!isDone)
            {
                yield return null;
            }
        }
    }
}

/*
 * Decides reel by reel when to play the acceleration effect, which lengthens a still-spinning
 * reel's spin and shows an effect object and a sound over it. The model's acceleration infos are
 * mirrored by index into effect objects, running totals and candidate counts, and these are
 * cleared on each rising edge of the controller's spin state. OnSpin can start the effect once per
 * spin. After each reel stops, OnSlowdownEnd counts matches with CalcCount and moves the effect to
 * the next spinning reel once a total comes within one of the start count.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Slot;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ReelController))]
    public class Slot12_ReelAccEffect : MonoBehaviour
    {
        /// <summary>
        /// GENERAL counts symbols against each info's start count. ALWAYS moves the effect to each
        /// next spinning reel without counting. NONE matches neither branch, so no effect is shown.
        /// </summary>
        public enum ReelAccType
        {
            GENERAL,
            ALWAYS,
            NONE
        }

        [Serializable]
        public class ReelAccEffectDelegate : UnityEngine.Events.UnityEvent<int>
        {
        }

        /// <summary>
        /// Runtime state for one info: its instantiated effect object, which is null when the model
        /// gives none, and the best count reached this spin.
        /// </summary>
        private class ReelAccEffectInfo
        {
            public GameObject reelEffectObject;
            public int totalCount = 0;
        }

        /// <summary>
        /// Marks a broken sequence. Adding symbol counts to -99999999 cannot reach a start count
        /// within a spin, and OnSlowdownEnd's maximum starts at 0, so such entries read as 0.
        /// </summary>
        private readonly int MIN_COUNT = -99999999;

        /// <summary>
        /// One candidate sequence. paylineIndex is -1 when paylines are ignored and otherwise names
        /// the payline being followed; count sums the item or wild counts matched along it.
        /// </summary>
        public struct AccInfo
        {
            public int paylineIndex;
            public int count;
        }

        public ReelAccType accType = ReelAccType.GENERAL;

        /// <summary>
        /// Passed to each GetSymbol call here. In GENERAL mode it also makes OnSpin pre-count
        /// sticky symbols.
        /// </summary>
        public bool includeStickySymbols = false;

        public ReelAccEffectDelegate onStartReelAcc;
        public ReelAccEffectDelegate onEndReelAcc;
        public SFXAudioClipInfo reelAccelSFX;

        private BaseSlotModel m_SlotModel;
        private ReelController m_ReelController;

        /// <summary>
        /// Like the model's reelAccEffectInfoList, these lists are indexed by info index.
        /// </summary>
        private List<ReelAccEffectInfo> m_EffectInfoList;
        private List<List<AccInfo>> m_AccInfoList;
        /// <summary>
        /// Only the most recently shown effect is remembered, so HideEffect turns off that object
        /// whatever reel index it gets.
        /// </summary>
        private GameObject m_LatestEffectObject;
        private bool m_IsStart = false;
        /// <summary>
        /// Created in OnReelControllerInit, so AddBlockInfoIndex and RemoveBlockInfoIndex need that
        /// method to have run first.
        /// </summary>
        private List<int> m_BlockInfoIndexList;

        private void OnReelControllerInit()
        {
            BaseSlotMachine slotMachine = GetComponentInParent<BaseSlotMachine>();
            if (slotMachine != null)
            {
                m_ReelController = GetComponent<ReelController>();
                BaseSlotModel model = m_SlotModel = slotMachine.model;
                m_BlockInfoIndexList = new List<int>();

                m_AccInfoList = new List<List<AccInfo>>();
                m_EffectInfoList = new List<ReelAccEffectInfo>();
                // Builds one effect object, one ReelAccEffectInfo and one AccInfo list per model
                // info, keeping the three lists index-aligned.
                for (int i = 0; i < model.reelAccEffectInfoList.Count; i++)
                {
                    GameObject effectObject = null;
                    if (model.reelAccEffectInfoList[i].effectObject != null)
                    {
                        effectObject = Instantiate(model.reelAccEffectInfoList[i].effectObject);
                        effectObject.transform.SetParent(transform, false);
                        effectObject.SetActive(false);
                    }

                    ReelAccEffectInfo info = new ReelAccEffectInfo();
                    info.reelEffectObject = effectObject;
                    info.totalCount = 0;
                    m_EffectInfoList.Add(info);
                    m_AccInfoList.Add(new List<AccInfo>());
                }

                // IsSpin is sampled every frame, but DistinctUntilChanged plus Where passes only
                // the false-to-true change. Counts therefore reset once at each spin start, and
                // AddTo ends the subscription with this GameObject.
                this.UpdateAsObservable()
                    .Select(_ => m_ReelController.IsSpin())
                    .DistinctUntilChanged()
                    .Where(a => a)
                    .Subscribe(_ =>
                    {
                        m_IsStart = false;
                        for (int i = 0; i < m_EffectInfoList.Count; i++)
                        {
                            ReelAccEffectInfo info = m_EffectInfoList[i];
                            info.totalCount = 0;
                            m_AccInfoList[i].Clear();
                        }
                    })
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// Adds the symbols on the just-stopped targetColumn to one info's candidates. firstColumn
        /// is the lowest enabled column: payline sequences start there, and later enabled columns
        /// only extend them.
        /// </summary>
        private void CalcCount(BaseSlotModel model, SlotDataReelAccelerationEffectInfo info, List<AccInfo> accInfoList, int targetColumn)
        {
            if (!info.enabledColumns[targetColumn]) return;

            int firstColumn = 0;
            for (int i = 0; i < info.enabledColumns.Count; i++)
            {
                if (info.enabledColumns[i])
                {
                    firstColumn = i;
                    break;
                }
            }

            Reel reel = m_ReelController.GetReel(targetColumn);

            if (info.ignorePaylines)
            {
                if (accInfoList.Count == 0)
                {
                    AccInfo acc = new AccInfo();
                    acc.paylineIndex = -1;
                    accInfoList.Add(acc);
                }

                bool accept = false;
                // Example: with item {id 5, count 1} and enabled rows 0 and 2 both showing id 5,
                // the count rises by 2, or by 1 when ignoreMultipleSymbols stops after the first
                // match. A wild adds wildCount when includeWild is set.
                for (int r = 0; r < reel.activeSymbolCount; r++)
                {
                    if (info.enabledRows[r])
                    {
                        Symbol symbol = reel.GetSymbol(r, includeStickySymbols);

                        bool isWild = symbol.wild && info.includeWild;

                        for (int i = 0; i < info.itemList.Count; i++)
                        {
                            SlotDataReelAccSymbolItem item = info.itemList[i];
                            if (symbol.ID == item.id || isWild)
                            {
                                int addCount = isWild ? info.wildCount : item.count;
                                AccInfo acc = accInfoList[0];
                                acc.count += addCount;
                                accInfoList[0] = acc;
                                accept = true;
                                break;
                            }
                        }

                        if (accept && info.ignoreMultipleSymbols)
                        {
                            break;
                        }
                    }
                }

                // 미사용시, 아이템 없고 sequence false면 초기화
                if (!accept && !info.ignoreSequence && accInfoList.Count > 0)
                {
                    // A reel without a match breaks the sequence unless ignoreSequence is set; for
                    // example, a count of 2 becomes -99999999.
                    AccInfo latestInfo = accInfoList[0];
                    latestInfo.count = MIN_COUNT;
                    accInfoList[0] = latestInfo;
                }
            }
            else if (targetColumn == firstColumn)
            {
                // Each payline whose cell here shows a match gets its own entry. Cells are
                // row-major, so with reelColumn 5, index 7 is row 1, column 2, and paylines whose
                // cell lies in another column are skipped.
                for (int i = 0; i < model.paylines.Count; i++)
                {
                    List<int> payline = model.paylines[i];
                    int index = payline[targetColumn];
                    int column = index % model.reelColumn;
                    if (column == targetColumn)
                    {
                        int row = index / model.reelColumn;
                        Symbol symbol = reel.GetSymbol(row, includeStickySymbols);

                        bool isWild = symbol.wild && info.includeWild;

                        for (int j = 0; j < info.itemList.Count; j++)
                        {
                            SlotDataReelAccSymbolItem item = info.itemList[j];
                            if (symbol.ID == item.id || isWild)
                            {
                                AccInfo acc = new AccInfo();
                                acc.paylineIndex = i;
                                acc.count = isWild ? info.wildCount : item.count;
                                accInfoList.Add(acc);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Each existing entry is extended along its own payline. No entry is removed here;
                // on a miss it is only set to MIN_COUNT.
                for (int i = 0; i < accInfoList.Count; i++)
                {
                    AccInfo accInfo = accInfoList[i];
                    List<int> payline = model.paylines[accInfo.paylineIndex];
                    int index = payline[targetColumn];
                    int column = index % model.reelColumn;
                    if (column == targetColumn)
                    {
                        int row = index / model.reelColumn;
                        Symbol symbol = reel.GetSymbol(row, includeStickySymbols);

                        bool isWild = symbol.wild && info.includeWild;

                        bool accept = false;
                        for (int j = 0; j < info.itemList.Count; j++)
                        {
                            SlotDataReelAccSymbolItem item = info.itemList[j];
                            if (symbol.ID == item.id || isWild)
                            {
                                accInfo.count += isWild ? info.wildCount : item.count;
                                accInfoList[i] = accInfo;
                                accept = true;
                                break;
                            }
                        }

                        // 미사용시, 아이템 없고 sequence false면 초기화
                        if (!accept && !info.ignoreSequence)
                        {
                            accInfo.count = MIN_COUNT;
                            accInfoList[i] = accInfo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the start decision, later calls in the same spin only hide the effect for a
        /// force-stopped reel.
        /// </summary>
        private void OnSpin(int reelIndex)
        {
            if (m_IsStart)
            {
                if (m_ReelController.GetReel(reelIndex).spin.isForceStop)
                {
                    HideEffect(reelIndex);
                }

                return;
            }

            // The first info enabled for this reel adds its delayTime and shows its effect. If no
            // info enables this reel, m_IsStart stays false and the next call tries again.
            if (accType == ReelAccType.ALWAYS)
            {
                for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
                    bool enabled = info.enabledColumns[reelIndex];
                    if (enabled)
                    {
                        m_IsStart = true;
                        m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, info.delayTime);
                        ShowEffect(reelIndex, i);
                        break;
                    }
                }
            }
            else if (accType == ReelAccType.GENERAL)
            {
                if (!m_IsStart)
                {
                    m_IsStart = true;

                    // 스티키 심볼고려해서 카운트
                    if (includeStickySymbols)
                    {
                        // Sticky symbols on enabled cells count before any reel stops. Only items
                        // with a positive count add, and wilds are not counted here.
                        for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                        {
                            if (m_BlockInfoIndexList.Contains(i)) continue;

                            SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
                            for (int c = 0; c < m_ReelController.GetCount(); c++)
                            {
                                Reel reel = m_ReelController.GetReel(c);
                                bool enabled = info.enabledColumns[c];
                                if (enabled)
                                {
                                    for (int r = 0; r < reel.activeSymbolCount; r++)
                                    {
                                        if (info.enabledRows[r] && reel.IsStickySymbol(r))
                                        {
                                            Symbol symbol = reel.GetSymbol(r, true);
                                            for (int j = 0; j < info.itemList.Count; j++)
                                            {
                                                SlotDataReelAccSymbolItem item = info.itemList[j];
                                                if (item.id == symbol.ID)
                                                {
                                                    int count = item.count;
                                                    if (count > 0)
                                                    {
                                                        ReelAccEffectInfo effectInfo = m_EffectInfoList[i];
                                                        effectInfo.totalCount += count;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The first unblocked info whose total is within one of accStartCount starts
                    // the effect; for example, an accStartCount of 3 needs a total of 2.
                    for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                    {
                        if (m_BlockInfoIndexList.Contains(i)) continue;

                        SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
                        ReelAccEffectInfo effectInfo = m_EffectInfoList[i];

                        if (effectInfo.totalCount + 1 >= info.accStartCount)
                        {
                            m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, info.delayTime);
                            ShowEffect(reelIndex, i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the current effect. Unless the reel was force-stopped, it then decides whether the
        /// effect moves to the next reel on the right that still spins.
        /// </summary>
        private void OnSlowdownEnd(int reelIndex)
        {
            HideEffect(reelIndex);

            if (m_ReelController.GetReel(reelIndex).spin.isForceStop)
            {
                return;
            }

            // Stopped reels are skipped: if reel 1 stops, reel 2 has stopped and reel 3 spins,
            // then reel 3 is next. With no spinning reel to the right, the method ends.
            int nextReelIndex = reelIndex + 1;
            while (nextReelIndex < m_ReelController.GetCount() && !m_ReelController.GetReel(nextReelIndex).isSpin)
            {
                nextReelIndex++;
            }
            if (nextReelIndex >= m_ReelController.GetCount()) return;

            // ALWAYS ignores enabledColumns here and uses the first info's delay and effect
            // object.
            if (accType == ReelAccType.ALWAYS)
            {
                m_ReelController.SetAdditionalDurationTimeOnce(nextReelIndex, m_SlotModel.reelAccEffectInfoList[0].delayTime);
                ShowEffect(nextReelIndex);
            }
            else if (accType == ReelAccType.GENERAL)
            {
                for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    if (m_BlockInfoIndexList.Contains(i)) continue;

                    SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
                    ReelAccEffectInfo effectInfo = m_EffectInfoList[i];

                    CalcCount(m_SlotModel, info, m_AccInfoList[i], reelIndex);

                    // The total is the best candidate count, floored at 0; for example, counts {2,
                    // -99999999, 3} give 3.
                    int maxTotalCount = 0;
                    List<AccInfo> accInfoList = m_AccInfoList[i];
                    for (int j = 0; j < accInfoList.Count; j++)
                    {
                        int totalCount = accInfoList[j].count;
                        if (totalCount > maxTotalCount)
                        {
                            maxTotalCount = totalCount;
                        }
                    }

                    if (effectInfo.totalCount != maxTotalCount)
                    {
                        effectInfo.totalCount = maxTotalCount;
                    }

                    // The next reel must be enabled for this info. The break also stops later
                    // infos from counting this stopped reel.
                    bool enabledNext = info.enabledColumns[nextReelIndex];
                    if (enabledNext)
                    {
                        if (effectInfo.totalCount + 1 >= info.accStartCount)
                        {
                            m_ReelController.SetAdditionalDurationTimeOnce(nextReelIndex, info.delayTime);
                            ShowEffect(nextReelIndex, i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the effect at the reel's x and y while keeping its own z. Toggling it off and on
        /// enables it afresh, and the sound plays even without an effect object.
        /// </summary>
        private void ShowEffect(int reelIndex, int infoIndex = 0)
        {
            if (onStartReelAcc != null) onStartReelAcc.Invoke(reelIndex);

            GameObject effectObject = m_EffectInfoList[infoIndex].reelEffectObject;
            if (effectObject != null)
            {
                Vector3 wp = m_ReelController.GetReel(reelIndex).transform.position;
                effectObject.transform.position = new Vector3(wp.x, wp.y, effectObject.transform.position.z);
                effectObject.SetActive(false);
                effectObject.SetActive(true);
            }

            m_LatestEffectObject = effectObject;
            SoundManager.Instance.PlayFX(reelAccelSFX.id, reelAccelSFX.audioClip, 1);
        }

        private void HideEffect(int reelIndex)
        {
            if (onEndReelAcc != null) onEndReelAcc.Invoke(reelIndex);

            if (m_LatestEffectObject != null)
            {
                m_LatestEffectObject.SetActive(false);
            }
            SoundManager.Instance.StopFX(reelAccelSFX.id);
        }

        /// <summary>
        /// Adding an index twice is ignored. A blocked info keeps its current total but stops
        /// counting and triggering until it is removed.
        /// </summary>
        public void AddBlockInfoIndex(int index)
        {
            if (m_BlockInfoIndexList.Contains(index)) return;
            m_BlockInfoIndexList.Add(index);
        }

        public void RemoveBlockInfoIndex(int index)
        {
            if (m_BlockInfoIndexList.Contains(index)) m_BlockInfoIndexList.Remove(index);
        }

        private bool ContainsSymbol(Reel reel, int symbolID, List<bool> enabledRows, bool includeSticky = false)
        {
            for (int r = 0; r < reel.activeSymbolCount; r++)
            {
                if (enabledRows[r] && reel.GetSymbol(r, includeSticky).ID == symbolID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

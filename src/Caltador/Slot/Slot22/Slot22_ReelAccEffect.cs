/*
 * Decides, reel by reel, whether to lengthen a spinning reel's run and show an acceleration effect
 * on it, using a list of effect settings held by the slot model. Setup instantiates one effect
 * object per setting and keeps runtime state in lists that share the settings' indexes; a UniRx
 * stream clears that state each time the reel controller goes from not spinning to spinning.
 * OnSpin can start the effect on a reel as it spins, and OnSlowdownEnd counts matching symbols on
 * each reel that stops and may start the effect on the next reel still spinning.
 */
using JALNEDOR.Slot;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;

namespace Caltador.Slot.Slot22
{
    [RequireComponent(typeof(ReelController))]
    [DisallowMultipleComponent]
    public class Slot22_ReelAccEffect : MonoBehaviour
    {
        /// <summary>
        /// Event raised with the reel index when the effect starts or ends; being serializable lets
        /// listeners be set in the Inspector.
        /// </summary>
        [System.Serializable]
        public class ReelAccEffectDelegate : UnityEvent<int> { }

        public enum ReelAccType
        {
            GENERAL,
            ALWAYS,
            NONE
        }

        /// <summary>
        /// Runtime state for one setting: its instantiated effect object, which may be null, and
        /// the symbol total checked against the start threshold.
        /// </summary>
        private class ReelAccEffectInfo
        {
            public GameObject reelEffectObject;
            public int totalCount;
        }

        /// <summary>
        /// Running count for one payline, or for the whole set of enabled rows when paylines are
        /// ignored, in which case paylineIndex is -1. Because it is a struct, the code copies an
        /// entry out of the list, edits it and writes it back.
        /// </summary>
        public struct AccInfo
        {
            public int paylineIndex;
            public int count;
        }

        /// <summary>
        /// 릴 가감속 효과 타입
        /// ALWAYS - 스핀 시작 시 무조건 ON
        /// GENERAL - 세팅된 조건에 따라 ON
        /// NONE - 사용 안 함
        /// </summary>
        public ReelAccType accType;

        /// <summary>
        /// When true, symbol reads pass the sticky flag to GetSymbol, and in GENERAL mode OnSpin
        /// also adds sticky symbols already on the reels to the totals.
        /// </summary>
        public bool includeStickySymbols;

        public ReelAccEffectDelegate onStartReelAcc;
        public ReelAccEffectDelegate onEndReelAcc;

        private BaseSlotModel m_SlotModel;
        private ReelController m_ReelController;
        private List<ReelAccEffectInfo> m_EffectInfoList;
        /// <summary>
        /// One list of payline counts per setting, at the same index as the model's settings and
        /// m_EffectInfoList.
        /// </summary>
        private List<List<AccInfo>> m_AccInfoList;

        private GameObject m_LatestEffectObject;

        /// <summary>
        /// Marks a broken symbol sequence; it is so far below zero that later additions keep the
        /// entry under the 0 floor OnSlowdownEnd uses when taking the maximum.
        /// </summary>
        private readonly int MIN_COUNT = -99999999;
        private GameObject m_reelAccObject;

        /// <summary>
        /// Whether OnSpin has already made the opening decision for this spin round; while it is
        /// set, OnSpin only checks for forced stops.
        /// </summary>
        private bool m_IsStart = false;
        /// <summary>
        /// Setting indexes that GENERAL mode skips; ALWAYS mode does not read this list.
        /// </summary>
        private List<int> m_BlockInfoIndexList;

        //생존여부
        public GameObject GetObject() {
            // Returns the effect object of the last setting in the model's list, or null if that
            // setting has none or setup has not run.
            return m_reelAccObject;
        }
        private void OnReelControllerInit()
        {
            var parent = GetComponentInParent<BaseSlotMachine>();
            if (parent != null)
            {
                m_ReelController = GetComponent<ReelController>();

                var model = m_SlotModel = parent.model;

                m_BlockInfoIndexList = new List<int>();
                m_AccInfoList = new List<List<AccInfo>>();
                m_EffectInfoList = new List<ReelAccEffectInfo>();

                for (int i = 0; i < model.reelAccEffectInfoList.Count; i++)
                {
                    var effectObject = default(GameObject);

                    if (model.reelAccEffectInfoList[i].effectObject != null)
                    {
                        // Each setting gets its own inactive copy of its prefab under this object;
                        // a setting without a prefab keeps a null entry so indexes stay aligned.
                        effectObject = Instantiate(model.reelAccEffectInfoList[i].effectObject);
                        effectObject.transform.SetParent(transform, false);
                        effectObject.SetActive(false);
                    }

                    ReelAccEffectInfo info = new ReelAccEffectInfo();
                    info.reelEffectObject = effectObject;
                    info.totalCount = 0;

                    m_EffectInfoList.Add(info);
                    m_AccInfoList.Add(new List<AccInfo>());

                    // Overwritten on each pass, so after the loop it holds the last setting's
                    // object.
                    m_reelAccObject = effectObject;
                }

                // DistinctUntilChanged plus Where(a => a) fires once on the frame IsSpin turns
                // true, so counts and the opening flag reset at the start of each spin round
                // rather than on every frame of it.
                this
                    .UpdateAsObservable()
                    .Select(_ => m_ReelController.IsSpin())
                    .DistinctUntilChanged()
                    .Where(a => a)
                    .Subscribe(_ =>
                    {
                        m_IsStart = false;

                        for (int i = 0; i < m_EffectInfoList.Count; i++)
                        {
                            var effectInfo = m_EffectInfoList[i];
                            effectInfo.totalCount = 0;

                            m_AccInfoList[i].Clear();
                        }
                    })
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// Adds the symbols that reel targetColumn shows to one setting's running counts. Disabled
        /// columns leave counts untouched, so they neither add to nor break a sequence. In payline
        /// mode entries are created only when targetColumn is the first enabled column, so that
        /// column must be counted before later ones, or the list stays empty and later columns add
        /// nothing.
        /// </summary>
        private void CalcCount(BaseSlotModel model, SlotDataReelAccelerationEffectInfo info, List<AccInfo> accInfoList, int targetColumn)
        {
            // 적용 릴이 아니면 카운트 계산하지 않음.
            if (!info.enabledColumns[targetColumn])
            {
                return;
            }
            // 적용 릴이 아닌 곳으로 시작 했을 경우 가장 처음 적용 릴로 설정
            var startColumn = 0;
            // startColumn would stay 0 if no column were enabled, but that case cannot reach here
            // because targetColumn passed the check above.
            for (int i = 0; i < info.enabledColumns.Count; i++)
            {
                if (info.enabledColumns[i])
                {
                    startColumn = i;
                    break;
                }
            }

            // 현재 인덱스 릴
            var reel = m_ReelController.GetReel(targetColumn);

            // Paylines ignored: all enabled rows of the column feed a single entry at index 0.
            if (info.ignorePaylines)
            {
                if (accInfoList.Count == 0)
                {
                    AccInfo temp = new AccInfo();
                    temp.paylineIndex = -1;
                    accInfoList.Add(temp);
                }

                var symbolFlag = false;

                for (int i = 0; i < reel.activeSymbolCount; i++)
                {
                    // 적용 행이 아니면 다음으로 넘김
                    if (info.enabledRows[i])
                    {
                        var symbol = reel.GetSymbol(i, includeStickySymbols);
                        // A wild counts only if the setting includes wilds; it then matches the
                        // first item and adds wildCount instead of that item's count, and with an
                        // empty item list nothing is added.
                        var wildFlag = symbol.wild && info.includeWild;

                        for (int j = 0; j < info.itemList.Count; j++)
                        {
                            var item = info.itemList[j];

                            // wild가 가감속 적용이 아닌 경우 || 적용 대상과 심볼이 다른 경우 다음으로 넘김
                            if (symbol.ID == item.id || wildFlag)
                            {
                                // 와일드 카운트 or 심볼 카운트 증가
                                var targetCount = wildFlag ? info.wildCount : item.count;

                                var temp = accInfoList[0];
                                temp.count += targetCount;
                                accInfoList[0] = temp;

                                symbolFlag = true;
                                break;
                            }
                        }

                        // 심볼이 존재 하고 한 행씩만 확인 하는 경우
                        if (symbolFlag && info.ignoreMultipleSymbols)
                        {
                            // symbolFlag stays true once set, so with ignoreMultipleSymbols the
                            // row loop ends after the first matching row, adding at most one
                            // symbol per column.
                            break;
                        }
                    }
                }

                // 카운팅된 심볼이 하나도 없으면서 심볼 순서를 따지는 경우
                if (!symbolFlag && !info.ignoreSequence)
                {
                    // When order matters and no row matched, the entry is ruined: a count of 2
                    // followed by a miss becomes MIN_COUNT, and a later hit of 1 leaves it far
                    // below zero.
                    if (accInfoList.Count != 0)
                    {
                        var temp = accInfoList[0];
                        temp.count = MIN_COUNT;
                        accInfoList[0] = temp;
                    }
                }

                return;
            }

            if (targetColumn == startColumn)
            {

                // 페이라인에 따른 심볼카운팅
                for (int i = 0; i < model.paylines.Count; i++)
                {
                    var payline = model.paylines[i];
                    var paylinePos = payline[targetColumn];
                    // A payline stores one flat position per column; position modulo reelColumn
                    // gives the column and the quotient gives the row, so with 5 columns position
                    // 7 is column 2, row 1.
                    var currColumn = (paylinePos % model.reelColumn);

                    if (currColumn == targetColumn)
                    {
                        var symbolRow = (paylinePos / model.reelColumn);
                        var symbol = reel.GetSymbol(symbolRow, includeStickySymbols);
                        var wildFlag = symbol.wild && info.includeWild;

                        for (int j = 0; j < info.itemList.Count; j++)
                        {
                            var item = info.itemList[j];

                            if (symbol.ID == item.id || wildFlag)
                            {

                                AccInfo temp;
                                temp = new AccInfo();
                                // One entry per payline that starts on a matching symbol; paylines
                                // starting on other symbols never get an entry.
                                temp.paylineIndex = i;
                                temp.count = wildFlag ? info.wildCount : item.count;
                                accInfoList.Add(temp);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < accInfoList.Count; i++)
                {
                    var temp = accInfoList[i];
                    var payline = model.paylines[temp.paylineIndex];
                    var paylinePos = payline[targetColumn];
                    var currColumn = (paylinePos % model.reelColumn);

                    if (currColumn == targetColumn)
                    {
                        var symbolRow = (paylinePos / model.reelColumn);
                        var symbol = reel.GetSymbol(symbolRow, includeStickySymbols);
                        var wildFlag = symbol.wild && info.includeWild;

                        var symbolFlag = false;

                        for (int j = 0; j < info.itemList.Count; j++)
                        {
                            var item = info.itemList[j];

                            if (symbol.ID == item.id || wildFlag)
                            {
                                temp.count += wildFlag ? info.wildCount : item.count;
                                accInfoList[i] = temp;
                                symbolFlag = true;
                                break;
                            }
                        }

                        // A miss on a payline while order matters sets that entry to MIN_COUNT,
                        // which keeps it out of the maximum taken later.
                        if (!symbolFlag && !info.ignoreSequence)
                        {
                            temp.count = MIN_COUNT;
                            accInfoList[i] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called with the index of a reel as it spins. Before the opening decision it may start
        /// the effect on this reel; afterwards it only hides the effect if this reel was force
        /// stopped.
        /// </summary>
        private void OnSpin(int reelIndex)
        {
            if (!m_IsStart)
            {
                // 조건 관계없이 무조건 출력
                if (accType == ReelAccType.ALWAYS)
                {
                    for (int idx = 0; idx < m_SlotModel.reelAccEffectInfoList.Count; idx++)
                    {
                        SlotDataReelAccelerationEffectInfo reelAccInfo = m_SlotModel.reelAccEffectInfoList[idx];

                        // ALWAYS mode ignores counts: the first setting enabled for this column
                        // shows its effect, and if none is, m_IsStart stays false so the next call
                        // tries again.
                        bool applyFlag = reelAccInfo.enabledColumns[reelIndex];

                        if (applyFlag)
                        {
                            m_IsStart = true;
                            m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, reelAccInfo.delayTime);
                            ShowEffect(reelIndex, idx);
                            return;
                        }
                    }
                }
                else if (accType == ReelAccType.GENERAL)
                {
                    // GENERAL mode decides on its first call only, whatever the outcome.
                    m_IsStart = true;

                    //스티키 심볼도 포함 될 때
                    if (includeStickySymbols)
                    {
                        for (int idx = 0; idx < m_SlotModel.reelAccEffectInfoList.Count; idx++)
                        {
                            if (m_BlockInfoIndexList.Contains(idx))
                            {
                                continue;
                            }
                            var reelAccInfo = m_SlotModel.reelAccEffectInfoList[idx];

                            for (int colm = 0; colm < m_ReelController.GetCount(); colm++)
                            {
                                var reel = m_ReelController.GetReel(colm);

                                var applyFlag = reelAccInfo.enabledColumns[colm];

                                if (applyFlag)
                                {
                                    for (int row = 0; row < reel.activeSymbolCount; row++)
                                    {
                                        if(reelAccInfo.enabledRows[row] && reel.IsStickySymbol(row))
                                        {
                                            var stickySymbol = reel.GetSymbol(row, true);

                                            for (int item = 0; item < reelAccInfo.itemList.Count; item++)
                                            {
                                                var accItem = reelAccInfo.itemList[item];

                                                if(accItem.id == stickySymbol.ID)
                                                {
                                                    // Only positive item counts are added, and a sticky
                                                    // symbol matching several items adds each of their
                                                    // counts.
                                                    var stickySymbolCount = accItem.count;
                                                    if(stickySymbolCount > 0)
                                                    {
                                                        var effectInfo = m_EffectInfoList[idx];
                                                        effectInfo.totalCount += stickySymbolCount;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    for (int idx = 0; idx < m_SlotModel.reelAccEffectInfoList.Count; idx++)
                    {
                        if (m_BlockInfoIndexList.Contains(idx))
                        {
                            continue;
                        }

                        var reelAccInfo = m_SlotModel.reelAccEffectInfoList[idx];
                        var effectInfo = m_EffectInfoList[idx];

                        // The effect starts when one more symbol would reach the threshold: with
                        // accStartCount 3, a total of 2 gives 3 >= 3. The first unblocked setting
                        // that passes wins, and the rest are skipped.
                        if (effectInfo.totalCount + 1>= reelAccInfo.accStartCount)
                        {
                            m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, reelAccInfo.delayTime);
                            //가감속 이펙트 온
                            ShowEffect(reelIndex, idx);
                            break;
                        }


                    }
                }
            }
            else
            {
                var reel = m_ReelController.GetReel(reelIndex);

                if (reel.spin.isForceStop)
                {
                    HideEffect(reelIndex);
                }
            }
        }

        /// <summary>
        /// Called as a reel finishes slowing down. It hides the current effect, then looks for the
        /// next reel after this one that is still spinning; a forced stop, or no such reel, ends
        /// the call before any counting, so the last reel's symbols are never counted.
        /// </summary>
        private void OnSlowdownEnd(int reelIndex)
        {

            HideEffect(reelIndex);

            var reel = m_ReelController.GetReel(reelIndex);

            if (reel.spin.isForceStop)
            {
                return;
            }

            var nextIndex = reelIndex + 1;

            while (true)
            {
                if (nextIndex < m_ReelController.GetCount())
                {
                    var nextReel = m_ReelController.GetReel(nextIndex);

                    if (nextReel.isSpin)
                    {
                        break;
                    }
                }
                else
                {
                    return;
                }

                nextIndex++;
            }

            if (accType == ReelAccType.ALWAYS)
            {
                // ALWAYS mode uses setting 0 for every later reel, without checking its enabled
                // columns or the block list.
                m_ReelController.SetAdditionalDurationTimeOnce(nextIndex, m_SlotModel.reelAccEffectInfoList[0].delayTime);
                ShowEffect(nextIndex, 0);
            }
            else if (accType == ReelAccType.GENERAL)
            {
                for (int idx = 0; idx < m_SlotModel.reelAccEffectInfoList.Count; idx++)
                {
                    if (m_BlockInfoIndexList.Contains(idx))
                    {
                        continue;
                    }

                    var reelAccInfo = m_SlotModel.reelAccEffectInfoList[idx];
                    var effectInfo = m_EffectInfoList[idx];

                    CalcCount(m_SlotModel, reelAccInfo, m_AccInfoList[idx], reelIndex);

                    // maxCount starts at 0, so an empty list or entries at MIN_COUNT give a total
                    // of 0; the total is then replaced by this maximum, including any sticky
                    // amount OnSpin added.
                    var maxCount = 0;
                    var accInfoList = m_AccInfoList[idx];

                    for (int i = 0; i < accInfoList.Count; i++)
                    {
                        var count = accInfoList[i].count;
                        if (count > maxCount)
                        {
                            maxCount = count;
                        }
                    }

                    if (effectInfo.totalCount != maxCount)
                    {
                        effectInfo.totalCount = maxCount;
                    }

                    var targetFlag = reelAccInfo.enabledColumns[nextIndex];

                    // Counts come from the reel that just stopped, but the column check and the
                    // added run time apply to the next spinning reel.
                    if (targetFlag && (effectInfo.totalCount + 1) >= reelAccInfo.accStartCount)
                    {
                        m_ReelController.SetAdditionalDurationTimeOnce(nextIndex, reelAccInfo.delayTime);
                        ShowEffect(nextIndex, idx);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Raises onStartReelAcc even when the setting has no effect object. The object is moved to
        /// the reel's x and y, keeping its own z, and is turned off then on so that it restarts if
        /// already showing.
        /// </summary>
        public void ShowEffect(int reelIndex, int infoIndex = 0)
        {
            onStartReelAcc?.Invoke(reelIndex);

            var effectObject = m_EffectInfoList[infoIndex].reelEffectObject;

            if (effectObject != null)
            {
                var reelPos = m_ReelController.GetReel(reelIndex).transform.position;
                effectObject.transform.position = new Vector3(reelPos.x, reelPos.y, effectObject.transform.position.z);
                effectObject.SetActive(false);
                effectObject.SetActive(true);
            }

            m_LatestEffectObject = effectObject;
        }

        /// <summary>
        /// Turns off only the object from the latest ShowEffect, whichever reel the index names;
        /// the index is only passed on to onEndReelAcc.
        /// </summary>
        public void HideEffect(int reelIndex)
        {
            onEndReelAcc?.Invoke(reelIndex);

            if (m_LatestEffectObject != null)
            {
                m_LatestEffectObject.SetActive(false);
            }
        }

        /// <summary>
        /// Blocks a setting from GENERAL mode and ignores duplicates. The list exists only after
        /// OnReelControllerInit has run.
        /// </summary>
        public void AddBlockInfoIndex(int index)
        {
            if (m_BlockInfoIndexList.Contains(index))
            {
                return;
            }
            m_BlockInfoIndexList.Add(index);
        }

        public void RemoveBlockInfoIndex(int index)
        {
            if (m_BlockInfoIndexList.Contains(index))
            {
                m_BlockInfoIndexList.Remove(index);
            }
        }

        private bool ContainsSymbol(Reel reel, int symbolID, List<bool> enabledRows, bool includeSticky = false)
        {
            for (int i = 0; i < reel.activeSymbolCount; i++)
            {
                if (enabledRows[i])
                {
                    var symbol = reel.GetSymbol(i, includeSticky);
                    if (symbol.ID == symbolID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

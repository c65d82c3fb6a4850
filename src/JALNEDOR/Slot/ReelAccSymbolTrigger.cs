/*
 * For one symbol ID, works out from each new spin result which reel columns may raise acceleration
 * symbol events, then forwards reel slowdown and stop notifications for those columns as
 * UnityEvents carrying the reel index and that symbol ID. OnReelControllerInit creates the
 * per-reel state and subscribes to spin results, and each distinct result rebuilds
 * m_ColumnIndexList with help from GetCount. OnSlowdownStart sets a column's entry in
 * m_ValidTriggers, and OnSlowdownEnd and OnEnd only fire when that entry is true, so slowdown
 * start has to run for a column before the other two can fire. Setting block suppresses all three.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;

namespace JALNEDOR.Slot
{
    [RequireComponent(typeof(ReelController))]
    public class ReelAccSymbolTrigger : MonoBehaviour
    {
        /// <summary>
        /// Event arguments are the reel index followed by m_SymbolID.
        /// </summary>
        [System.Serializable]
        public class ReelAccSymbolTriggerEvent : UnityEvent<int, int>
        {
        }

        //シンボルのID
        [SerializeField] private int m_SymbolID;

        /// <summary>
        /// When true, a reel that holds sticky symbols is only validated if the searched symbol
        /// sits at a non-sticky position.
        /// </summary>
        public bool preventStickySymbols = true;

        //スルー判定用フラグ
        public bool block = false;

        /// <summary>トリガー判定になりうるか </summary>
        private bool[] m_ValidTriggers;

        public ReelAccSymbolTriggerEvent onSlowdownStart;
        public ReelAccSymbolTriggerEvent onSlowdownEnd;
        public ReelAccSymbolTriggerEvent onStop;

        private ReelController m_ReelController;

        //列検索数EffectInfoリスト
        private List<int> m_ColumnIndexList;

        private BaseSlotModel m_Model;

        /// <summary>
        /// Null until OnReelControllerInit finds a BaseSlotMachine parent; ReelAccSymbolState reads
        /// reels through it.
        /// </summary>
        public ReelController reelController
        {
            get
            {
                return m_ReelController;
            }
        }

        private void OnReelControllerInit()
        {
            var controller = GetComponentInParent<BaseSlotMachine>();

            if (controller != null)
            {
                m_ReelController = GetComponent<ReelController>();

                // One flag per reel, all false at first; only OnSlowdownStart writes them, and a
                // new spin result does not reset them.
                m_ValidTriggers = new bool[m_ReelController.GetCount()];

                m_ColumnIndexList = new List<int>();

                m_Model = controller.model;

                // 引数では旧情報が取れてしまうため手動で新情報を渡す
                this.UpdateAsObservable().Select(_ => m_Model.spinResult)
                    .Where(a => a.HasValue).Select(_ => m_Model.spinResult.Value)
                    .DistinctUntilChanged(new SpinResultComparer())
                    .Subscribe(spinRes =>
                    {
                        // Each new spin result replaces the previous column selection.
                        m_ColumnIndexList.Clear();

                        SlotDataReelAccelerationEffectInfo accInfo = null;
                        SlotDataReelAccSymbolItem item = null;
                        // When several effect infos list m_SymbolID, the last match in list order
                        // wins, because accInfo and item keep being overwritten.
                        for (var i = 0; i < m_Model.reelAccEffectInfoList.Count; i++)
                        {
                            SlotDataReelAccelerationEffectInfo info = m_Model.reelAccEffectInfoList[i];
                            for (var j = 0; j < info.itemList.Count; j++)
                            {
                                var id = info.itemList[j].id;
                                if (m_SymbolID == id)
                                {
                                    accInfo = info;
                                    item = info.itemList[j];
                                }
                            }
                        }

                        //演出開始カウントの一番大きい数を取得
                        var maxCount = 0;
                        // maxCount is the largest per-item count in the chosen info, never below
                        // 0; items counting 1 and 2 give 2.
                        if (accInfo != null)
                        {
                            for (var j = 0; j < accInfo.itemList.Count; j++)
                            {
                                var itemData = accInfo.itemList[j];
                                if (itemData.count > maxCount)
                                {
                                    maxCount = itemData.count;
                                }
                            }
                        }

                        // 演出自体は左のリールから順番だが、出現するリールは右端も含むため演出数を事前に足しておき、外側をBreak可能にしたもの
                        var totalCount = 0;

                        if (accInfo != null)
                        {
                            for (var i = 0; i < accInfo.enabledColumns.Count; i++)
                            {
                                bool enableColumn = accInfo.enabledColumns[i];

                                if (enableColumn)
                                {
                                    // Adds this column's contribution as reported by GetCount,
                                    // which may come from a wild or from another listed symbol.
                                    int count = GetCount(m_Model, accInfo, i);
                                    totalCount += count;

                                    //演出最大カウントを計算
                                    int maxCountTotal = (accInfo.enabledColumns.Count - (i + 1)) * maxCount + totalCount;
                                    // Best case reachable from here: the count so far plus
                                    // maxCount for every list position to the right. With 5
                                    // entries, i = 1, totalCount 1 and maxCount 1, this is 3 × 1 +
                                    // 1 = 4, so an accStartCount of 5 stops the scan.
                                    if (maxCountTotal < accInfo.accStartCount)
                                    {
                                        break;
                                    }

                                    //0ならば判定をスルー、1以上ならば含まれるかどうかを確かめて演出起動判定へ
                                    if (count > 0)
                                    {
                                        // The column is only kept when its stopped symbols include
                                        // this trigger's own symbol, even if the count came from
                                        // something else.
                                        if (m_Model.spinResult.Value.symbols[i].Contains(item.id))
                                        {
                                            m_ColumnIndexList.Add(i);
                                        }
                                    }
                                    //順不同でかつ列存在しない判定でも次を許容
                                    else if (!accInfo.ignoreSequence)
                                    {
                                        // Without ignoreSequence, the first enabled column that
                                        // counts nothing ends the scan, so columns after it are
                                        // never kept.
                                        break;
                                    }
                                }
                            }
                        }
                    })
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// Returns 1 as soon as a wild shows in an enabled row of the live reel (when includeWild
        /// is set); otherwise returns the count of the first item, in itemList order, that appears
        /// in an enabled row of the spin result for that column; otherwise 0.
        /// </summary>
        private int GetCount(BaseSlotModel model, SlotDataReelAccelerationEffectInfo info, int column)
        {
            //ワイルドを含む場合
            if (info.includeWild)
            {
                //1つ以上ならワイルドシンボルを発見したと判定を行い処理を抜ける
                //同じリールでワイルドシンボルを二つ含むペイラインは無いので判定を許容
                Reel reel = m_ReelController.GetReel(column);
                for (var row = 0; row < reel.activeSymbolCount; row++)
                {
                    if (info.enabledRows[row] && reel.GetSymbol(row, false).wild)
                    {
                        return 1;
                    }
                }
            }
            
            for (var j = 0; j < info.itemList.Count; j++)
            {
                var itemData = info.itemList[j];
                //指定リールの停止シンボルからS列目を探し、その丸付きを代入
                for (var row = 0; row < model.spinResult.Value.symbols[column].Count; row++)
                {
                    //対象rowの場合
                    if (info.enabledRows[row])
                    {
                        //対象シンボルならそのシンボルの演出加算数を返却
                        //判定で大雑把に見て他のカウント演出と被らないように
                        if (model.spinResult.Value.symbols[column][row] == itemData.id)
                        {
                            // Item order decides, not row order: if items counting 2 and 1 are
                            // both in the column, whichever is listed first is returned.
                            return itemData.count;
                        }
                    }
                }
            }

            // Also reached when the count is 0 for a matching item, which the caller treats like
            // an empty column.
            return 0;
        }

        /// <summary>
        /// Fires onStop only for a kept column whose entry was validated in OnSlowdownStart for
        /// this reel.
        /// </summary>
        private void OnEnd(int reelIndex)
        {
            //(リール停止処理行動抑止判定)
            if (!block)
            {
                //ColumnIndexに含まれているならば
                if (m_ColumnIndexList.Contains(reelIndex))
                {
                    //リール加速演出のリール停止処理が登録ならば(ペイラインの判定用の決定通知処理を実行)
                    if (onStop != null && m_ValidTriggers[reelIndex])
                    {
                        onStop.Invoke(reelIndex, m_SymbolID);
                    }
                }
            }
        }

        private void OnSlowdownStart(int reelIndex)
        {
            //(リール停止処理行動抑止判定)
            if (!block)
            {
                //ColumnIndexに含まれているならば
                if (m_ColumnIndexList.Contains(reelIndex))
                {
                    //リール加速演出の減速通知処理が登録ならば
                    if (onSlowdownStart != null)
                    {
                        // The validity flag is only recomputed when someone listens to
                        // onSlowdownStart; otherwise it keeps its earlier value.
                        if (preventStickySymbols)
                        {
                            //スティッキーが停止中か判定
                            var reel = m_ReelController.GetReel(reelIndex);
                            // A reel with sticky symbols needs the searched symbol to stop at a
                            // non-sticky position to count as a real trigger.
                            if (reel.ContainsStickySymbols())
                            {
                                //スティッキー無し時の位置検索走査関数参考
                                var previewFlg = false;
                                //停止シンボルを変数にコピー
                                var reelResult = new List<int>(m_Model.spinResult.Value.symbols[reelIndex]);
                                //逆から調べていくので反転
                                reelResult.Reverse();
                                //検索シンボルのリールの結果部分を調べる
                                for (var j = 0; j < reelResult.Count; j++)
                                {
                                    //停止部分がスティッキーでない場合
                                    if (!reel.IsStickySymbol(j))
                                    {
                                        //検索シンボルだった場合
                                        if (reelResult[j] == m_SymbolID)
                                        {
                                            // One non-sticky position holding the symbol is enough
                                            // to validate the reel.
                                            previewFlg = true;
                                            break;
                                        }
                                    }
                                }

                                // Stored per reel so that OnSlowdownEnd and OnEnd follow the same
                                // decision for this stop.
                                m_ValidTriggers[reelIndex] = previewFlg;
                            }
                            else
                            {
                                // With no sticky symbols on the reel, any kept column counts as
                                // valid.
                                m_ValidTriggers[reelIndex] = true;
                            }
                        }
                        else
                        {
                            // When sticky checks are turned off, every kept column is valid.
                            m_ValidTriggers[reelIndex] = true;
                        }

                        if (m_ValidTriggers[reelIndex])
                        {
                            onSlowdownStart.Invoke(reelIndex, m_SymbolID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as OnEnd, using the validity decided at slowdown start.
        /// </summary>
        private void OnSlowdownEnd(int reelIndex)
        {
            //(リール停止処理行動抑止判定)
            if (!block)
            {
                //ColumnIndexに含まれているならば
                if (m_ColumnIndexList.Contains(reelIndex))
                {
                    //リール加速演出の減速終了通知処理が登録ならば
                    if (onSlowdownEnd != null && m_ValidTriggers[reelIndex])
                    {
                        onSlowdownEnd.Invoke(reelIndex, m_SymbolID);
                    }
                }
            }
        }
    }
}

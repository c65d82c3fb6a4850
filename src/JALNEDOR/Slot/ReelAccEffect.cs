using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;

namespace JALNEDOR.Slot
{
    [RequireComponent(typeof(ReelController))]
    [DisallowMultipleComponent]
    public class ReelAccEffect : MonoBehaviour
    {
        public enum ReelAccType
        {
            #if UNITY_EDITOR
            [ZergEnumDescription("わきなし")]
            #endif
            GENERAL,

            #if UNITY_EDITOR
            [ZergEnumDescription("常に発生")]
            #endif
            ALWAYS,

            #if UNITY_EDITOR
            [ZergEnumDescription("なし")]
            #endif
            NONE,
        }

        [System.Serializable]
        public class ReelAccEffectDelegate : UnityEvent<int>
        {
        }

        private class ReelAccEffectInfo
        {
            //演出オブジェクト
            public GameObject reelEffectObject;
            //演出再生回数
            public int totalCount;
        }

        private BaseSlotModel m_SlotModel;

        // リール
        private ReelController m_ReelController;

        //演出リスト
        private List<ReelAccEffectInfo> m_EffectInfoList;

        //演出情報リスト
        private List<List<AccInfo>> m_AccInfoList;

        private GameObject m_LatestEffectObject;

        //リール加速演出起動フラグ
        private bool m_IsStart;

        private List<int> m_BlockInfoIndexList;

        //固定義演出タイプ
        public ReelAccType accType = ReelAccType.GENERAL;

        public bool includeStickySymbols;

        public ReelAccEffectDelegate onStartReelAcc;
        public ReelAccEffectDelegate onEndReelAcc;

        private readonly int MIN_COUNT = -99999999;

        /// <summary>リールコントローラーの初期化完了処理 </summary>
        private void OnReelControllerInit()
        {
            var controller = GetComponentInParent<BaseSlotMachine>();
            // spinTypeの値に基づき動作
            if (controller != null)
            {
                m_ReelController = GetComponent<ReelController>();

                m_SlotModel = controller.model;

                m_BlockInfoIndexList = new List<int>();

                m_AccInfoList = new List<List<AccInfo>>();

                m_EffectInfoList = new List<ReelAccEffectInfo>();

                for (var i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    GameObject reelEffectObject = null;
                    if (m_SlotModel.reelAccEffectInfoList[i].effectObject != null)
                    {
                        reelEffectObject = Instantiate(m_SlotModel.reelAccEffectInfoList[i].effectObject);
                        reelEffectObject.transform.SetParent(transform, false);
                        reelEffectObject.SetActive(false);
                    }

                    var effectInfo = new ReelAccEffectInfo();
                    effectInfo.reelEffectObject = reelEffectObject;
                    effectInfo.totalCount = 0;
                    m_EffectInfoList.Add(effectInfo);
                    m_AccInfoList.Add(new List<AccInfo>());
                }

                //SpinStateが変化したらリール加速演出起動フラグの有効化
                this.UpdateAsObservable().Select(_ => m_ReelController.IsSpin()).DistinctUntilChanged().Where(a => a).Subscribe(_ =>
                {
                    m_IsStart = false;
                    for (int i = 0; i < m_EffectInfoList.Count; i++)
                    {
                        var effectInfo = m_EffectInfoList[i];
                        effectInfo.totalCount = 0;
                        m_AccInfoList[i].Clear();
                    }
                }).AddTo(gameObject);
            }
        }

        private void CalcCount(BaseSlotModel model, SlotDataReelAccelerationEffectInfo info,
            List<AccInfo> accInfoList, int targetColumn)
        {
            if (!info.enabledColumns[targetColumn])
            {
                return;
            }

            //有効なリール中で一番左側のリール番号
            var leftColumnIndex = 0;
            for (var i = 0; i < info.enabledColumns.Count; i++)
            {
                if (info.enabledColumns[i])
                {
                    leftColumnIndex = i;
                    break;
                }
            }

            var reel = m_ReelController.GetReel(targetColumn);

            //順不同有効時
            if (info.ignorePaylines)
            {
                if (accInfoList.Count == 0)
                {
                    var accInfo = new AccInfo();
                    accInfo.paylineIndex = -1;
                    accInfoList.Add(accInfo);
                }

                bool containsSymbol = false;
                for (var row = 0; row < reel.activeSymbolCount; row++)
                {
                    if (info.enabledRows[row])
                    {
                        var symbol = reel.GetSymbol(row, includeStickySymbols);
                        var wildFlg = symbol.wild && info.includeWild;
                        for (var j = 0; j < info.itemList.Count; j++)
                        {
                            var symbolId = info.itemList[j];
                            if (symbol.ID == symbolId.id || wildFlg)
                            {
                                var count = wildFlg ? info.wildCount : symbolId.count;
                                var accInfoh = accInfoList[0];
                                accInfoh.count += count;
                                accInfoList[0] = accInfoh;
                                containsSymbol = true;
                                break;
                            }
                        }

                        if (containsSymbol && info.ignoreMultipleSymbols)
                        {
                            break;
                        }
                    }
                }

                //順不同有効かつ、シンボルが存在しない場合、MIN_COUNTを設定
                if (!containsSymbol && !info.ignoreSequence)
                {
                    if (accInfoList.Count > 0)
                    {
                        var accInfoh = accInfoList[0];
                        accInfoh.count = MIN_COUNT;
                        accInfoList[0] = accInfoh;
                    }
                }
            }
            else
            {
                //一番左側のリールの場合は1つ目のシンボルならペイライン番号と
                if (targetColumn == leftColumnIndex)
                {
                    //全てのペイラインを検索
                    for (var i = 0; i < model.paylines.Count; i++)
                    {
                        var payline = model.paylines[i];
                        var paylineInfo = payline[targetColumn];
                        //ペイラインの中のリール番号を求める
                        var paylineColumnIndex = paylineInfo % model.reelColumn;
                        //ペイラインは対象のリール番号をを示しているか判定
                        if (paylineColumnIndex == targetColumn)
                        {
                            //ペイラインの行を求める
                            var paylineRow = paylineInfo / model.reelColumn;
                            var symbol = reel.GetSymbol(paylineRow, includeStickySymbols);
                            var wildFlg = symbol.wild && info.includeWild;
                            //対象となるシンボルの場合
                            for (var j = 0; j < info.itemList.Count; j++)
                            {
                                var symbolId = info.itemList[j];
                                if (symbol.ID == symbolId.id || wildFlg)
                                {
                                    var accInfo = new AccInfo();
                                    accInfo.paylineIndex = i;
                                    accInfo.count = wildFlg ? info.wildCount : symbolId.count;
                                    accInfoList.Add(accInfo);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (var i = 0; i < accInfoList.Count; i++)
                    {
                        //2つ目以上のリール番号の場合は一番左側のリールから順付け順に処理
                        var accInfo = accInfoList[i];
                        var payline = model.paylines[accInfo.paylineIndex];
                        var paylineInfo = payline[targetColumn];
                        //ペイラインの中のリール番号を求める
                        var paylineColumnIndex = paylineInfo % model.reelColumn;
                        //ペイラインは対象のリール番号をを示しているか判定
                        if (paylineColumnIndex == targetColumn)
                        {
                            //ペイラインの行を求める
                            var paylineRow = paylineInfo / model.reelColumn;
                            var symbol = reel.GetSymbol(paylineRow, includeStickySymbols);
                            var wildFlg = symbol.wild && info.includeWild;
                            var containsSymbol = false;
                            for (var j = 0; j < info.itemList.Count; j++)
                            {
                                var symbolId = info.itemList[j];

                                //対象となるシンボルの場合
                                if (symbol.ID == symbolId.id || wildFlg)
                                {
                                    //順に繋げることが条件なのでリール枚数分のシンボルが続く場合のみ演出を行う
                                    accInfo.count += wildFlg ? info.wildCount : symbolId.count;
                                    accInfoList[i] = accInfo;
                                    containsSymbol = true;
                                    break;
                                }
                            }

                            if (!containsSymbol && !info.ignoreSequence)
                            {
                                accInfo.count = MIN_COUNT;
                                accInfoList[i] = accInfo; 
                            }
                        }
                    }
                }
            }
        }

        public struct AccInfo
        {
            public int paylineIndex;
            public int count;
        }

        /// <summary>リールが回った時の処理 </summary>
        /// <param name="reelIndex">リールindex</param>
        private void OnSpin(int reelIndex)
        {
            //フラグが有効ならもう処理は行わない
            if (m_IsStart)
            {
                //強制スピンストップのリールの場合は演出を非表示に
                if (m_ReelController.GetReel(reelIndex).spin.isForceStop)
                {
                    HideEffect(reelIndex);
                }
                return;
            }

            // 常になら1リール目で常時演出をスタート
            if (accType == ReelAccType.ALWAYS)
            {
                for (var i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];

                    bool enableColumn = info.enabledColumns[reelIndex];

                    if (enableColumn)
                    {
                        m_IsStart = true;
                        m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, info.delayTime);
                        ShowEffect(reelIndex, i);
                        return;
                    }
                }
            }
            else if (accType == ReelAccType.GENERAL)
            {
                //1リール目のみで演出判定
                if (!m_IsStart)
                {
                    m_IsStart = true;
                    //固定化シンボルも入れ替えの候補に含める場合は先にリール加速演出のカウント対象になる固定シンボルの加速演出回数を取得しておく
                    if (includeStickySymbols)
                    {
                        for (var i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                        {
                            if (m_BlockInfoIndexList.Contains(i))
                            {
                                continue;
                            }

                            SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];

                            for (var j = 0; j < m_ReelController.GetCount(); j++)
                            {
                                Reel reel = m_ReelController.GetReel(j);

                                bool enableColumn = info.enabledColumns[j];

                                if (enableColumn)
                                {
                                    for (var row = 0; row < reel.activeSymbolCount; row++)
                                    {
                                        if (info.enabledRows[row] && reel.IsStickySymbol(row))
                                        {
                                            var symbol = reel.GetSymbol(row, true);
                                            for (var k = 0; k < info.itemList.Count; k++)
                                            {
                                                var symbolId = info.itemList[k];
                                                if (symbolId.id == symbol.ID)
                                                {
                                                    var count = symbolId.count;
                                                    if (count > 0)
                                                    {
                                                        var effectInfo = m_EffectInfoList[i];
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
                    
                    for (var i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                    {
                        if (m_BlockInfoIndexList.Contains(i))
                        {
                            continue;
                        }

                        SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
                        var effectInfo = m_EffectInfoList[i];
                        //演出開始条件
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

        private void OnSlowdownEnd(int reelIndex)
        {
            HideEffect(reelIndex);

            if (m_ReelController.GetReel(reelIndex).spin.isForceStop)
            {
                return;
            }

            var nextReelIndex = reelIndex + 1;


            while ((nextReelIndex) < m_ReelController.GetCount())
            {
                if (m_ReelController.GetReel(nextReelIndex).isSpin)
                {
                    break;
                }

                nextReelIndex++;
            }

            if (nextReelIndex >= m_ReelController.GetCount())
            {
                return;
            }

            if (accType == ReelAccType.ALWAYS)
            {
                m_ReelController.SetAdditionalDurationTimeOnce(nextReelIndex, m_SlotModel.reelAccEffectInfoList[0].delayTime);
                ShowEffect(nextReelIndex, 0);
            }
            else if (accType == ReelAccType.GENERAL)
            {
                //固定義演出タイプが常時発生時以外かつリールが停止したならば

                //演出情報リストから演出情報を取得して演出を行うか調べる
                for (var i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    if (m_BlockInfoIndexList.Contains(i))
                    {
                        continue;
                    }

                    SlotDataReelAccelerationEffectInfo info = m_SlotModel.reelAccEffectInfoList[i];
                    var effectInfo = m_EffectInfoList[i];
                    CalcCount(m_SlotModel, info, m_AccInfoList[i], reelIndex);
                    var maxCount = 0;
                    var paylineList = m_AccInfoList[i];
                    for (var j = 0; j < paylineList.Count; j++)
                    {
                        var count = paylineList[j].count;
                        if (count > maxCount)
                        {
                            maxCount = count;
                        }
                    }

                    if (effectInfo.totalCount != maxCount)
                    {
                        effectInfo.totalCount = maxCount;
                    }

                    bool enableColumn = info.enabledColumns[nextReelIndex];

                    //演出開始条件
                    if (enableColumn && effectInfo.totalCount + 1 >= info.accStartCount)
                    {
                        m_ReelController.SetAdditionalDurationTimeOnce(nextReelIndex, info.delayTime);
                        ShowEffect(nextReelIndex, i);
                        break;
                    }
                }
            }
        }

        private void ShowEffect(int reelIndex, int infoIndex = 0)
        {
            if (onStartReelAcc != null)
            {
                onStartReelAcc.Invoke(reelIndex);
            }

            var effectObject = m_EffectInfoList[infoIndex].reelEffectObject;

            if (effectObject != null)
            {
                var reelPos = m_ReelController.GetReel(reelIndex).transform.position;
                effectObject.transform.position =
                    new Vector3(reelPos.x, reelPos.y, effectObject.transform.position.z);
                effectObject.SetActive(false);
                effectObject.SetActive(true);
            }

            m_LatestEffectObject = effectObject;
        }

        private void HideEffect(int reelIndex)
        {
            if (onEndReelAcc != null)
            {
                onEndReelAcc.Invoke(reelIndex);
            }

            if (m_LatestEffectObject != null)
            {
                m_LatestEffectObject.SetActive(false);
            }
        }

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
            for (var row = 0; row < reel.activeSymbolCount; row++)
            {
                if (enabledRows[row] && reel.GetSymbol(row, includeSticky).ID == symbolID)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

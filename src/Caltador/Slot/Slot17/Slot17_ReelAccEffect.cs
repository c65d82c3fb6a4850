/*
 * Decides, reel by reel, whether a spinning reel should be held longer and shown with an
 * acceleration effect, based on the acceleration info entries in the slot model.
 * OnReelControllerInit creates one hidden effect object and one count per info entry, and resets
 * the counts whenever the reels start spinning. OnSpin and OnSlowdownEnd take a reel index and may
 * start an effect. ALWAYS starts one on any enabled column. GENERAL adds up symbol scores from
 * stopped reels through GetCount and starts an effect on the next spinning reel once a count is
 * one short of its target. Effects hide as slowdown starts, and a forced stop hides all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using UniRx.Triggers;
using DG.Tweening;
using UnityEngine.Events;

namespace Caltador.Slot.Slot17
{
    /// <summary>
    /// OnReelControllerInit gets the ReelController from this same object, which this attribute
    /// keeps present.
    /// </summary>
    [RequireComponent(typeof(ReelController))]
    public class Slot17_ReelAccEffect : MonoBehaviour
    {
        /// <summary>
        /// GENERAL starts effects from counted symbols. ALWAYS starts them on any column an info
        /// entry enables. NONE matches neither branch, so no effect ever starts.
        /// </summary>
        public enum ReelAccType
        {
            GENERAL,
            ALWAYS,
            NONE
        }

        [Serializable]
        public class ReelAccEffectDelegate : UnityEvent<int>
        {
        }

        public ReelAccType accType;
        /// <summary>
        /// When true, symbol checks also read sticky symbols, and OnSpin seeds the GENERAL counts
        /// from sticky symbols already on the reels.
        /// </summary>
        public bool includeStickySymbols = false;
        /// <summary>
        /// Raised with the reel index each time ShowEffect runs, before the effect object is
        /// placed.
        /// </summary>
        public ReelAccEffectDelegate onStartReelAcc = null;
        private BaseSlotModel m_SlotModel;
        private ReelController m_ReelController;
        private List<ReelAccEffectInfo> m_EffectInfoList;
        /// <summary>
        /// Holds the payline indexes that still carry the target symbol from column 0 onward. It is
        /// rebuilt at column 0, pruned on later columns and cleared when a spin starts.
        /// </summary>
        private List<int> m_PaylineIndexList;
        /// <summary>
        /// Holds info indexes that the GENERAL checks skip. It is managed through AddBlockInfoIndex
        /// and RemoveBlockInfoIndex.
        /// </summary>
        private List<int> m_BlockInfoIndexList;
        /// <summary>
        /// Indexed by reel number, so it needs an entry for each reel.
        /// </summary>
        public GameObject[] reelAccFx;
        private GameObject m_LatestEffectObject;
        /// <summary>
        /// Set once OnSpin has made its effect decision. While it is set, OnSpin only watches for
        /// forced stops.
        /// </summary>
        private bool m_IsStart = false;
        /// <summary>
        /// ShowEffect plays entry rnd and HideEffectAll stops entries 0 and 1, so at least two
        /// entries are needed.
        /// </summary>
        public JALNEDOR.SFXAudioClipInfo[] reelAccelSFX;

        /// <summary>
        /// Index into reelAccelSFX. It is reset to 0 when reel 0 spins and raised to at most 1 by
        /// ShowEffect, so the first effect in a spin plays entry 0 and later effects play entry 1.
        /// </summary>
        public int rnd;
        private class ReelAccEffectInfo
        {
            public GameObject reelEffectObject;
            public int count;
        }

        private void OnReelControllerInit()
        {
            // Without a BaseSlotMachine parent every list stays null, and the other methods depend
            // on this setup having run.
            BaseSlotMachine bsm = GetComponentInParent<BaseSlotMachine>();

            if (bsm != null)
            {
                m_ReelController = GetComponent<ReelController>();
                BaseSlotModel model = m_SlotModel = bsm.model;

                m_BlockInfoIndexList = new List<int>();

                // SlotDataReelAccelerationEffectInfo와 대응되는 객체를 생성합니다.
                m_EffectInfoList = new List<ReelAccEffectInfo>();

                // Builds one ReelAccEffectInfo per model entry, so index i here matches index i in
                // reelAccEffectInfoList. An entry without an effect prefab keeps a null object.
                for (int i = 0; i < model.reelAccEffectInfoList.Count; i++)
                {
                    GameObject reelEffectObject = null;

                    if (model.reelAccEffectInfoList[i].effectObject != null)
                    {
                        // 생성
                        reelEffectObject = Instantiate(model.reelAccEffectInfoList[i].effectObject);
                        // 부모 세팅
                        reelEffectObject.transform.SetParent(transform, false);
                        // 처음에는 숨김 처리를 합니다.
                        reelEffectObject.SetActive(false);
                    }

                    ReelAccEffectInfo reelAccEffectInfo = new ReelAccEffectInfo();
                    reelAccEffectInfo.reelEffectObject = reelEffectObject;
                    reelAccEffectInfo.count = 0;

                    m_EffectInfoList.Add(reelAccEffectInfo);
                }

                m_PaylineIndexList = new List<int>();

                // 릴 스핀이 시작되면,
                // 관련 시퀀스를 초기화합니다.
                this.UpdateAsObservable()
                    .Select(_ => m_ReelController.IsSpin())
                    .DistinctUntilChanged()
                    .Where(a => a)
                    .Subscribe(_ =>
                    {
                        // IsSpin is polled every frame. DistinctUntilChanged with the true filter
                        // fires only on the false-to-true edge, so this reset runs once per spin
                        // start. The subscription is disposed with the game object.
                        m_IsStart = false;
                        for (int i = 0; i < m_EffectInfoList.Count; i++)
                        {
                            m_EffectInfoList[i].count = 0;
                        }
                        m_PaylineIndexList.Clear();
                    })
                    .AddTo(gameObject);
            }
        }

        // 획득 가능한 지정 심볼 스코어를 계산합니다.
        private int GetCount(BaseSlotModel model, SlotDataReelAccelerationEffectInfo info, int column)
        {
            // Scores one stopped column for one info entry: each target item found on an enabled
            // row adds its count. With ignorePaylines any match counts. Otherwise the match must
            // lie on a payline that matched from column 0, tracked in m_PaylineIndexList.
            // ignoreMultipleSymbols ends the row scan for an item after its first score.
            int count = 0;

            for (int i = 0; i < info.itemList.Count; i++)
            {
                // 지정 심볼를 가져옵니다.
                SlotDataReelAccSymbolItem item = info.itemList[i];

                var reel = m_ReelController.GetReel(column);

                // enabledRows 해당 정보만 처리합니다.
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    // enabledRows needs at least activeSymbolCount entries.
                    if (info.enabledRows[j] && (reel.GetSymbol(j, includeStickySymbols).ID == item.id))
                    {
                        if (info.ignorePaylines)
                        {
                            // realWay 방식일 경우
                            count += item.count;

                            // 배수의 경우 1회만 처리합니다.
                            if (info.ignoreMultipleSymbols)
                            {
                                break;
                            }
                        }
                        else
                        {
                            bool matchPayline = false;

                            // On column 0, every payline whose column-0 cell holds the item is
                            // recorded as a candidate for later columns.
                            if (column == 0)
                            {
                                // 첫번째 릴에 있는 심볼의 경우만 카운팅한다.
                                for (int p = 0; p < model.paylines.Count; p++)
                                {
                                    var payline = model.paylines[p];

                                    // 페이라인에 있는 심볼을 하나씩 갸져옵니다.
                                    for (int k = 0; k < payline.Count; k++)
                                    {
                                        int nSymbol = payline[k];
                                        // Payline cells use row * reelColumn + column. For
                                        // example, with 5 columns cell 12 is column 2, row 2.
                                        int nColumn = nSymbol % model.reelColumn;

                                        if (nColumn == column)
                                        {
                                            int nRow = nSymbol / model.reelColumn;
                                            if (m_ReelController.GetReel(nColumn).GetSymbol(nRow, includeStickySymbols).ID == item.id)
                                            {
                                                m_PaylineIndexList.Add(p);
                                                matchPayline = true;
                                            }

                                            // 배수의 경우 1회만 처리합니다.
                                            if (info.ignoreMultipleSymbols)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // p advances only on a match. A payline whose cell in this column
                                // lacks the item is removed, so the same p then names the next
                                // entry. For example, with [0,3,5] where payline 3 misses, the
                                // list becomes [0,5].
                                for (int p = 0; p < m_PaylineIndexList.Count; )
                                {
                                    var payline = model.paylines[m_PaylineIndexList[p]];

                                    // 페이라인에 있는 심볼을 하나씩 갸져옵니다.
                                    for (int k = 0; k < payline.Count; k++)
                                    {
                                        int nSymbol = payline[k];
                                        int nColumn = nSymbol % model.reelColumn;

                                        if (nColumn == column)
                                        {
                                            int nRow = nSymbol / model.reelColumn;
                                            if (m_ReelController.GetReel(nColumn).GetSymbol(nRow, includeStickySymbols).ID == item.id)
                                            {
                                                p++;
                                                matchPayline = true;
                                            }
                                            else
                                            {
                                                m_PaylineIndexList.RemoveAt(p);
                                            }

                                            // 배수의 경우 1회만 처리합니다.
                                            if (info.ignoreMultipleSymbols)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // matchPayline is true when any tracked payline passes through a
                            // matching cell in this column. The item's count is then added once
                            // for this row.
                            if (matchPayline)
                            {
                                count += item.count;

                                // 배수의 경우 1회만 처리합니다.
                                if (info.ignoreMultipleSymbols)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // 지정 심볼이 없더라도 와일드 심볼이 존재할 경우 카운트를 증가시킵니다.
            if (count == 0 && info.includeWild)
            {
                // Wild fallback: only when nothing scored, the first wild symbol found on an
                // enabled row adds wildCount once.
                for (int i = 0; i < model.symbolInfoList.Count; i++)
                {
                    var symbolInfo = model.symbolInfoList[i];

                    if (symbolInfo.wild)
                    {
                        if (ContainsSymbol(m_ReelController.GetReel(column), symbolInfo.id, info.enabledRows))
                        {
                            count += info.wildCount;
                            break;
                        }
                    }
                }
            }

            return count;
        }

        private void OnSpin(int reelIndex)
        {
            if (reelIndex == 0) rnd = 0;
            // Each reel needs a Slot17_SymbolExpDisplay. An expanding reel gets no extra time or
            // effect, though the decision still sets m_IsStart.
            var isExpand = m_ReelController.GetReel(reelIndex).GetComponent<Slot17_SymbolExpDisplay>().m_Expanding;
            if (m_IsStart)
            {
                // After the decision is made, a forced stop seen on any spinning reel hides every
                // effect.
                if(m_ReelController.GetReel(reelIndex).spin.isForceStop)
                {
                    HideEffectAll();
                }
            }
            else if (accType == ReelAccType.ALWAYS)
            {
                // The first info entry that enables this column sets m_IsStart and, unless the
                // reel is expanding, adds its delay and shows its effect. Later entries are not
                // checked.
                for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    var accelInfo = m_SlotModel.reelAccEffectInfoList[i];

                    bool flag = accelInfo.enabledColumns[reelIndex];
                    if (flag)
                    {
                        m_IsStart = true;

                        if (!isExpand)
                        {
                            m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, accelInfo.delayTime);
                            ShowEffect(reelIndex, i);
                        }
                        break;
                    }
                }
            }
            else if(accType == ReelAccType.GENERAL)
            {
                // This runs only on the first OnSpin after a reset. It adds sticky-symbol scores,
                // then starts the effect at once if any unblocked entry is already one short of
                // its target.
                if (m_IsStart == false)
                {
                    m_IsStart = true;

                    if (includeStickySymbols)
                    {
                        // 일단 현재 보유중인 스티키 정보를 재갱신해준다.
                        for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                        {
                            if (m_BlockInfoIndexList.Contains(i)) continue;

                            var tmpAccelInfo = m_SlotModel.reelAccEffectInfoList[i];

                            for (int col = 0; col < m_ReelController.GetCount(); col++)
                            {
                                var reel = m_ReelController.GetReel(col);

                                bool flag = tmpAccelInfo.enabledColumns[col];

                                if (flag)
                                {
                                    // enabledRows 해당 정보만 처리합니다.
                                    for (int row = 0; row < reel.activeSymbolCount; row++)
                                    {
                                        if (tmpAccelInfo.enabledRows[row])
                                        {
                                            // Sticky cells are counted before any reel stops. Only
                                            // items with a positive count add to the entry.
                                            if (reel.IsStickySymbol(row))
                                            {
                                                var sc = reel.GetSymbol(row, true);

                                                // 지정 심볼 정보를 획득합니다.
                                                for (int j = 0; j < tmpAccelInfo.itemList.Count; j++)
                                                {
                                                    var item = tmpAccelInfo.itemList[j];

                                                    if (item.id == sc.ID)
                                                    {
                                                        int score = item.count;

                                                        if (score > 0)
                                                        {
                                                            var info = m_EffectInfoList[i];
                                                            info.count += score;
                                                        }
                                                    }

                                                }
                                            }
                                        }

                                    }
                                }

                            }
                        }

                    }

                    // 효과 채크
                    for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                    {
                        if (m_BlockInfoIndexList.Contains(i)) continue;

                        var accelInfo = m_SlotModel.reelAccEffectInfoList[i];
                        // The check passes one short of the target. With accStartCount 3, a count
                        // of 2 qualifies because 2 + 1 >= 3. The first qualifying entry wins.
                        var info = m_EffectInfoList[i];

                        // 목표 횟수 이상의 카운팅을 확인할 경우 이펙트를 표현합니다.
                        if (info.count + 1 >= accelInfo.accStartCount)
                        {
                            if (!isExpand)
                            {
                                m_ReelController.SetAdditionalDurationTimeOnce(reelIndex, accelInfo.delayTime);
                                ShowEffect(reelIndex, i);
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void OnSlowdownStart(int reelIndex)
        {
            HideEffect(reelIndex);
        }

        private void OnSlowdownEnd(int reelIndex)
        {
            // A forced stop hides all effects and skips scoring.
            if (m_ReelController.GetReel(reelIndex).spin.isForceStop)
            {
                HideEffectAll();
                return;
            }
            
            // Finds the next reel that is still spinning; if none remains, there is nothing to
            // accelerate. For example, if reel 1 ends, reel 2 has already stopped and reel 3 is
            // spinning, the effect goes to reel 3.
            int nextReelIndex = reelIndex + 1;
            while (nextReelIndex < m_ReelController.GetCount() && !m_ReelController.GetReel(nextReelIndex).isSpin)
            {
                nextReelIndex++;
            }
            if (nextReelIndex >= m_ReelController.GetCount())
                return;
            bool isNextExpanding = m_ReelController.GetReel(nextReelIndex).GetComponent<Slot17_SymbolExpDisplay>().m_Expanding;

            if (accType == ReelAccType.ALWAYS)
            {
                if (!isNextExpanding)
                {
                    // ALWAYS uses the first info entry's delay and effect object for every
                    // following reel, so reelAccEffectInfoList needs at least one entry.
                    m_ReelController.SetAdditionalDurationTimeOnce(nextReelIndex, m_SlotModel.reelAccEffectInfoList[0].delayTime);
                    ShowEffect(nextReelIndex);
                }
            }
            else if (accType == ReelAccType.GENERAL)
            {
                for (int i = 0; i < m_SlotModel.reelAccEffectInfoList.Count; i++)
                {
                    if (m_BlockInfoIndexList.Contains(i)) continue;

                    var tmpAccelInfo = m_SlotModel.reelAccEffectInfoList[i];
                    var info = m_EffectInfoList[i];

                    // 영향을 끼치는 릴이라면, 해당 정보를 처리합니다.
                    bool flag = tmpAccelInfo.enabledColumns[reelIndex];
                    if (flag)
                    {
                        // The score comes from the reel that just stopped, and only when that
                        // column is enabled for this entry.
                        int score = GetCount(m_SlotModel, tmpAccelInfo, reelIndex);

                        if (score > 0)
                        {
                            info.count += score;
                        }
                        // Scatter와 같이 순서를 포함해야 될 경우에 대한 처리.
                        else
                        {
                            // When order matters and an enabled column scores nothing, a large
                            // negative count keeps this entry from reaching its target for the
                            // rest of the spin. The spin-start reset sets it back to 0.
                            if (!tmpAccelInfo.ignoreSequence)
                            {
                                // 더이상 페이라인 정보를 처리할 필요가 없습니다.
                                info.count = -99999999;
                                continue;
                            }
                        }
                    }

                    // The effect check targets the next spinning reel's column. The first
                    // unblocked entry that qualifies wins through the break.
                    flag = tmpAccelInfo.enabledColumns[nextReelIndex];

                    if (flag)
                    {
                        // 목표 횟수 이상의 카운팅을 확인할 경우 이펙트를 표현합니다.
                        if (info.count + 1 >= tmpAccelInfo.accStartCount)
                        {
                            if (!isNextExpanding)
                            {
                                m_ReelController.SetAdditionalDurationTimeOnce(nextReelIndex, tmpAccelInfo.delayTime);
                                ShowEffect(nextReelIndex, i);
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void ShowEffect(int reelIndex, int infoIndex = 0)
        {
            if (onStartReelAcc != null)
                onStartReelAcc.Invoke(reelIndex);

            // The object is switched off and on so its enable logic runs again at the new reel.
            // Only x and y follow the reel, and z is kept.
            var effectObject = m_EffectInfoList[infoIndex].reelEffectObject;

            if (effectObject != null)
            {
                Vector3 pos = m_ReelController.GetReel(reelIndex).transform.position;

                effectObject.transform.position = new Vector3(pos.x, pos.y, effectObject.transform.position.z);
                effectObject.SetActive(false);
                effectObject.SetActive(true);
            }
            // Stored even when null, so HideEffect and HideEffectAll skip the shared object in
            // that case.
            m_LatestEffectObject = effectObject;
            reelAccFx[reelIndex].gameObject.SetActive(true);

            // rnd stops at 1, so every sound after the first in a spin uses entry 1.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(reelAccelSFX[rnd].id, reelAccelSFX[rnd].audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
            if (rnd < 1)
            {
                rnd++;
            }
        }

        private void HideEffect(int reelIndex)
        {
            if (m_LatestEffectObject != null)
            {
                m_LatestEffectObject.SetActive(false);
            }
            // The sequence serves as a delayed call. This reel's effect is switched off when it
            // completes, after the shared effect object has already been hidden.
            Sequence tmpCoSeqFx = DOTween.Sequence();
            tmpCoSeqFx.Append(0.2f).OnStart(() =>
            {
            }).OnComplete(delegate ()
            {
                reelAccFx[reelIndex].gameObject.SetActive(false);
            });
        }
        private void HideEffectAll()
        {
            if (m_LatestEffectObject != null)
            {
                m_LatestEffectObject.SetActive(false);
            }
            foreach(GameObject fx in reelAccFx)
            {
                fx.gameObject.SetActive(false);
            }
            // Stops both acceleration sounds, whichever one is playing.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.StopFX(reelAccelSFX[0].id, false, 0.3f);
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.StopFX(reelAccelSFX[1].id, false, 0.3f);
        }
        public void AddBlockInfoIndex(int index)
        {
            // Duplicates are ignored, so a single RemoveBlockInfoIndex call unblocks an entry.
            if (m_BlockInfoIndexList.Contains(index)) return;

            m_BlockInfoIndexList.Add(index);
        }

        public void RemoveBlockInfoIndex(int index)
        {
            if (m_BlockInfoIndexList.Contains(index))
            {
                m_BlockInfoIndexList.Remove(index);        
            }
        }

        /// <summary>
        /// Returns true when any enabled row of the reel shows symbolID. GetCount calls it with
        /// includeSticky left at false, unlike its main checks, which follow includeStickySymbols.
        /// </summary>
        private bool ContainsSymbol(Reel reel, int symbolID, List<bool> enabledRows, bool includeSticky = false)
        {
            for (int i = 0; i < reel.activeSymbolCount; i++)
            {
                if (enabledRows[i] &&
                    reel.GetSymbol(i, includeSticky).ID == symbolID)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

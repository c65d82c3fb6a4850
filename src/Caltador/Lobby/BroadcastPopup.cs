/*
 * Shows a rotating broadcast ticker. Init fades the body in and starts a single MoveCastItem
 * coroutine. That coroutine spawns item views from a list of broadcast entries one at a time and
 * waits for each view to report that it has finished. Renewal only stores a new list and raises a
 * flag. The coroutine merges that list at the top of its next pass, skipping ids already present,
 * and once ten or more entries are held each new one replaces the oldest.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Caltador.Lobby {
    public class BroadcastPopup : MonoBehaviour {
        [SerializeField]
        private CanvasGroup m_GoBody = null;

        /// <summary>
        /// Set by Renewal and cleared by the coroutine when it merges m_NextBroadItemInfoList.
        /// </summary>
        private bool m_IsRenewal = false;
        /// <summary>
        /// Index of the view in m_BroadcastItem that the next Spawn call uses.
        /// </summary>
        private int m_CurItemCount = 0;

        [SerializeField]
        private BroadItemMoveInfo m_BroadMoveInfo = null;

        [SerializeField]
        private List<BroadcastItem> m_BroadcastItem = new List<BroadcastItem>();
        private List<BroadcastItemInfo> m_BroadItemInfoList = new List<BroadcastItemInfo>();
        private List<BroadcastItemInfo> m_NextBroadItemInfoList = new List<BroadcastItemInfo>();

        public void Init(List<BroadcastItemInfo> broadItemInfoList) {
            // The list is kept by reference, so later merges add to or overwrite entries in the
            // caller's own list.
            m_BroadItemInfoList = broadItemInfoList;
            m_IsRenewal = false;

            // Stops any earlier coroutine and resets the views, so only one MoveCastItem loop runs
            // after this call.
            Release();
            m_GoBody.alpha = 0f;
            m_GoBody.gameObject.SetActive(true);
            m_GoBody.DOFade(1f, 0.5f);

            m_CurItemCount = 0;
            StartCoroutine(MoveCastItem());
        }

        public void Renewal(List<BroadcastItemInfo> broadItemInfoList) {
            m_NextBroadItemInfoList = broadItemInfoList;
            m_IsRenewal = true;
        }

        private bool IsContainBroadId(string broadId) {
            for (int i = 0; i < m_BroadItemInfoList.Count; i++) {
                if (m_BroadItemInfoList[i].broadcastInfo.broadId == broadId) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves entries left by shiftValue without shrinking the list, so the last shiftValue
        /// slots keep their old values; with a shift of 1, [a,b,c] becomes [b,c,c], and the caller
        /// then overwrites the tail.
        /// </summary>
        private void BroadItemInfoListShift(int shiftValue) {
            for (int i = shiftValue; i < m_BroadItemInfoList.Count; i++) {
                m_BroadItemInfoList[i - shiftValue] = m_BroadItemInfoList[i];
            }
        }

        IEnumerator MoveCastItem() {
            while (true) {
                if (m_IsRenewal) {
                    m_IsRenewal = false;

                    for (int i = 0; i < m_NextBroadItemInfoList.Count; i++) {
                        if (IsContainBroadId(m_NextBroadItemInfoList[i].broadcastInfo.broadId)) {
                            continue;
                        }

                        // At ten or more entries, the entry at index 0 is dropped and the new one
                        // is written to index 9.
                        if (m_BroadItemInfoList.Count >= 10) {
                            BroadItemInfoListShift(1);
                            m_BroadItemInfoList[9] = m_NextBroadItemInfoList[i];
                        }
                        else {
                            m_BroadItemInfoList.Add(m_NextBroadItemInfoList[i]);
                        }
                    }
                }

                int cnt = m_BroadItemInfoList.Count;

                // Only as many entries as there are item views are shown in one pass.
                if (cnt > m_BroadcastItem.Count) {
                    cnt = m_BroadcastItem.Count;
                }

                // Without this yield, an empty list would loop forever inside a single frame.
                if (cnt == 0) {
                    yield return null;
                }

                for (int i = 0; i < cnt; i++) {
                    // An entry whose id a moving view already shows is skipped for one frame
                    // rather than being spawned twice.
                    if (!IsMoveItem(m_BroadItemInfoList[i].broadcastInfo.broadId)) {
                        bool isDone = false;

                        // Item views are used round-robin through m_CurItemCount, which wraps at
                        // the number of entries in m_BroadcastItem.
                        m_BroadcastItem[m_CurItemCount].Spawn(m_BroadItemInfoList[i], m_BroadMoveInfo, 
                            () => {
                                isDone = true;
                            });

                        m_CurItemCount += 1;

                        if (m_CurItemCount >= m_BroadcastItem.Count) {
                            m_CurItemCount = 0;
                        }

                        // Spawns run one after another: the loop waits here until the view's
                        // callback sets isDone.
                        while (!isDone) {
                            yield return null;
                        }
                    }
                    else {
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// True when any view is moving and shows the given id.
        /// </summary>
        private bool IsMoveItem(string broadId) {
            for (int i = 0; i < m_BroadcastItem.Count; i++) {
                if (m_BroadcastItem[i].isMove && m_BroadcastItem[i].GetBroadId() == broadId) {
                    return true;
                }
            }

            return false;
        }

        public void Close() {
            m_GoBody.DOFade(0f, 0.5f).OnComplete(() => {
                m_GoBody.gameObject.SetActive(false);
            }); 
        }

        private void Release() {
            StopAllCoroutines();

            for (int i = 0; i < m_BroadcastItem.Count; i++) {
                m_BroadcastItem[i].Release();
            }
        }
    }
}

/*
 * Shows the premium slot tab and animates slots unlocked since the last visit. InitListView reads
 * the unlock snapshot stored in PlayerPrefs on the previous visit, keeps it only when progress has
 * moved on to a different slot, and stores the current model.unlockInfo in its place. It then
 * builds the items and sets each premium slot's lock state from the kept snapshot if there is one,
 * otherwise from the current state. OnEnter runs UnlockSequence, which plays UnlockAnimation for
 * each newly unlocked slot and moves the gauge to the current slot; OnFocus fades the background
 * and toggles the bottom UI.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class LobbyPremiumView : LobbyContainerView
    {
        public CanvasGroup bg;
        public float bgFadeInDuration = 0.6f;
        public float bgFadeOutDuration = 0.2f;

        /// <summary>
        /// Seconds for the scroll to an unlocking slot; UnlockAnimation also waits this long before
        /// filling the gauge.
        /// </summary>
        public float unlockMoveDuration = 0.3f;
        /// <summary>
        /// Gauge gain per frame in UnlockAnimation on a 0 to 1 scale; 0.01 fills an empty gauge in
        /// about 100 frames.
        /// </summary>
        public float unlockGaugePoint = 0.01f;

        /// <summary>
        /// PlayerPrefs key under which the last seen unlockInfo is kept as JSON.
        /// </summary>
        private readonly string UNLOCK_KEY = "premium_unlock";

        private Caltador.UI.TopUI m_TopUI;
        private LobbyBottomUI m_BottomUI;

        /// <summary>
        /// Non-null only from InitListView until UnlockSequence finishes, and only when the stored
        /// snapshot qualified for an animation.
        /// </summary>
        private UnlockInfo m_PrevUnlockInfo;
        private List<LobbyPremiumSlotItem> m_SlotItemList;

        protected override void InitListView()
        {
            if (model.unlockInfo != null)
            {
                if (PlayerPrefs.HasKey(UNLOCK_KEY) == true)
                {
                    string jsonStr = PlayerPrefs.GetString(UNLOCK_KEY);
                    m_PrevUnlockInfo = JsonUtility.FromJson<UnlockInfo>(jsonStr);

                    // Example: stored slot 3 and current slot 5, with 3 in the unlocked list,
                    // keeps the snapshot; stored slot 5 equal to the current one, or stored slot 3
                    // not yet unlocked, discards it.
                    if (m_PrevUnlockInfo.slotID == model.unlockInfo.slotID || !model.unlockInfo.unlockedList.Contains(m_PrevUnlockInfo.slotID))
                    {
                        m_PrevUnlockInfo = null;
                    }
                }

                // The current state is saved on every init, so the next visit compares against
                // what this one showed.
                string json_string = JsonUtility.ToJson(model.unlockInfo);
                PlayerPrefs.SetString(UNLOCK_KEY, json_string);
                PlayerPrefs.Save();
            }

            var lobbyScene = Scene.Scene.runningScene as Scene.LobbyScene;
            m_BottomUI = lobbyScene.bottomUI;
            m_TopUI = lobbyScene.topUI;

            for (int i = 0; i < model.premiumLobbyListInfo.itemList.Count; ++i)
            {
                List<LobbyItemInfo> itemList = model.premiumLobbyListInfo.itemList[i];
                CreateItems(itemList, true);
            }

            m_SlotItemList = new List<LobbyPremiumSlotItem>();
            // Using the older snapshot here makes the list first show the previous look, which
            // UnlockSequence then animates forward.
            UnlockInfo unlockInfo = m_PrevUnlockInfo == null ? model.unlockInfo : m_PrevUnlockInfo;
            // Walks every row, looks into those with a LobbyItemContainer and collects each
            // LobbyPremiumSlotItem in display order; UnlockSequence indexes into this list.
            for (int i = 0; i < listView.Count(); ++i)
            {
                LobbyItemContainer item = listView.GetItem(i).GetComponent<LobbyItemContainer>();

                if (item != null)
                {
                    for (int j = 0; j < item.Count; ++j)
                    {
                        LobbyPremiumSlotItem premiumSlotItem = item.GetItem(j).GetComponent<LobbyPremiumSlotItem>();

                        if (premiumSlotItem != null)
                        {
                            if (unlockInfo.slotID == premiumSlotItem.info.id)
                            {
                                premiumSlotItem.unlockElement.SetState(LobbyUnlockElement.UnlockState.PROGRESS);
                                // The gauge is a fraction of the maximum: gauge 30 with maxGauge
                                // 120 gives 0.25.
                                premiumSlotItem.unlockElement.SetGague((float)unlockInfo.gauge / (float)unlockInfo.maxGauge);
                            }
                            else if (unlockInfo.unlockedList.Contains(premiumSlotItem.info.id))
                            {
                                premiumSlotItem.unlockElement.SetState(LobbyUnlockElement.UnlockState.UNLOCK);
                            }
                            else
                            {
                                premiumSlotItem.unlockElement.SetState(LobbyUnlockElement.UnlockState.LOCK);
                            }

                            m_SlotItemList.Add(premiumSlotItem);
                        }
                    }
                }
            }

            listView.JumpToFirst();
        }

        /// <summary>
        /// Does nothing when the progress slot is unchanged. Otherwise it blocks input on the top
        /// UI and view controller, restores it at the end, and clears m_PrevUnlockInfo so the
        /// sequence does not repeat on the next OnEnter.
        /// </summary>
        private IEnumerator UnlockSequence(UnlockInfo prevUnlockInfo, UnlockInfo currentUnlockInfo)
        {
            if (prevUnlockInfo.slotID == currentUnlockInfo.slotID)
            {
                yield break;
            }

            m_TopUI.SetInteractable(false);
            lobbyViewController.SetInteractable(false);

            int loopCnt = m_SlotItemList.Count;
            int nextIndex = -1;
            int lastIndex = -1;

            for (int i = 0; i < m_SlotItemList.Count; ++i)
            {
                LobbyPremiumSlotItem slotItem = m_SlotItemList[i];

                if (slotItem.info.id == prevUnlockInfo.slotID)
                {
                    nextIndex = i;
                }

                if (slotItem.info.id == currentUnlockInfo.slotID)
                {
                    lastIndex = i;
                }
            }

            // Visits each collected item exactly once, starting at the previous progress slot and
            // wrapping to 0. Example: five items with the old slot at index 3 visits 3, 4, 0, 1,
            // 2.
            while (loopCnt > 0)
            {
                LobbyPremiumSlotItem slotItem = m_SlotItemList[nextIndex];
                // Only slots absent from the old unlocked list and present in the new one are
                // animated.
                if (prevUnlockInfo.unlockedList.Contains(slotItem.info.id) == false && currentUnlockInfo.unlockedList.Contains(slotItem.info.id) == true)
                {
                    // Yielding the started coroutine waits for each animation to finish before the
                    // next slot is checked.
                    yield return StartCoroutine(UnlockAnimation(nextIndex));
                }

                loopCnt--;
                nextIndex++;

                if (nextIndex >= m_SlotItemList.Count)
                {
                    nextIndex = 0;
                }
            }

            if (lastIndex >= 0)
            {
                LobbyPremiumSlotItem slotItem = m_SlotItemList[lastIndex];
                slotItem.unlockElement.SetState(LobbyUnlockElement.UnlockState.PROGRESS);
                slotItem.unlockElement.SetGague((float)currentUnlockInfo.gauge / (float)currentUnlockInfo.maxGauge);
            }

            m_TopUI.SetInteractable(true);
            lobbyViewController.SetInteractable(true);
            m_PrevUnlockInfo = null;
        }

        /// <summary>
        /// Scrolls to the slot, waits for the scroll, then fills the gauge frame by frame from its
        /// current value, clamped at 1, and marks the slot UNLOCK. Example: starting at 0.25 with
        /// unlockGaugePoint 0.01 takes roughly 75 frames.
        /// </summary>
        private IEnumerator UnlockAnimation(int listIndex)
        {
            LobbyPremiumSlotItem slotItem = m_SlotItemList[listIndex];

            listView.MoveTo(listIndex, unlockMoveDuration, JALNEDOR.UI.ListView.Pivot.DEFAULT);

            yield return new WaitForSeconds(unlockMoveDuration);

            slotItem.unlockElement.SetState(LobbyUnlockElement.UnlockState.PROGRESS);

            float currentGauge = slotItem.unlockElement.GetGauge();
            while (currentGauge < 1f)
            {
                currentGauge += unlockGaugePoint;

                if (currentGauge > 1f)
                {
                    currentGauge = 1f;
                }

                slotItem.unlockElement.SetGague(currentGauge);

                yield return null;
            }

            slotItem.unlockElement.SetState(LobbyUnlockElement.UnlockState.UNLOCK);
        }

        /// <summary>
        /// Gaining focus hides the bottom UI and fades the background in from fully transparent;
        /// losing focus shows the bottom UI and fades out from whatever alpha the background has at
        /// that moment.
        /// </summary>
        public override void OnFocus(bool value)
        {
            base.OnFocus(value);

            if (value == true)
            {
                m_BottomUI.Hide(0.3f, DG.Tweening.Ease.OutQuint);

                // 동적으로 페이즈 인을 할때
                bg.alpha = 0;
                DOTweenExtensions.DOFade(bg, 1f, bgFadeInDuration);
            }
            else
            {
                m_BottomUI.Show(0.3f, DG.Tweening.Ease.OutQuint);

                // 동적으로 페이드 아웃을 할때
                DOTweenExtensions.DOFade(bg, 0f, bgFadeOutDuration);
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The unlock animation runs only when InitListView kept a previous snapshot.
            if (m_PrevUnlockInfo != null)
            {
                StartCoroutine(UnlockSequence(m_PrevUnlockInfo, model.unlockInfo));
            }
        }
    }
}

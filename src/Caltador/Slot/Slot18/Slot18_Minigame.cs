/*
 * Runs the respin minigame on its own set of reels, each holding one symbol. Play fills each reel
 * from the server result or from the main reels, places sticky bonus symbols where extras has
 * positive values, shows the respin panel and starts an Idle/Spin state loop. Spin starts only the
 * reels without a sticky symbol. StopSpin waits for the model's spinResult, builds strips that end
 * on the result symbol and refreshes the labels and coin values of sticky symbols.
 * BonusSymbolsEffectCoroutine adds up the sticky coins and any grand jackpot pay, then counts each
 * coin into Slot18_JackpotHUD. m_StickyReelList is the shared record of which reel index carries
 * which coin.
 */
using JALNEDOR.Slot;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using JALNEDOR.Sound;
using LitJson;

namespace Caltador.Slot.Slot18
{
    public class Slot18_Minigame : MonoBehaviour
    {
        /// <summary>
        /// The state name is turned into a coroutine name by NextState, so each value needs a
        /// method called "&lt;value&gt;State".
        /// </summary>
        private enum MinigameState
        {
            Idle,
            Spin
        }

        /// <summary>
        /// Pairs a reel's index with the coin value shown on its sticky symbol.
        /// </summary>
        [Serializable]
        public class BonusReelInfo
        {
            public int reelIndex;
            public long bonusCoin;

            public BonusReelInfo(int reelIndex, long bonusCoin)
            {
                this.reelIndex = reelIndex;
                this.bonusCoin = bonusCoin;
            }

            public void SetBonusCoin(long bonusCoin)
            {
                this.bonusCoin = bonusCoin;
            }

            /// <summary>
            /// Despite its name, this returns whether the stored index equals the argument; it does
            /// not give an ordering.
            /// </summary>
            public bool CompareTo(int reelIndex)
            {
                if (this.reelIndex == reelIndex)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Symbol ID that is added as the sticky symbol on each qualifying reel.
        /// </summary>
        public int bonusSymbolID = 2048;

        [SerializeField]
        ReelController m_ReelController;
        [SerializeField]
        List<Reel> m_ReelList;
        [SerializeField]
        Slot18_JackpotHUD m_JackpotHUD;

        ReelStripsHelper m_ReelStripsHelper;

        MinigameState m_State;
        bool m_IsInit;

        public Transform bonusUI;
        public JALNEDOR.SFXAudioClipInfo[] thunderSFX;

        [SerializeField]
        Slot18 m_Slot;

        /// <summary>
        /// Created again on every Play, so it is null until Play runs; IncludeBonusSymbols and
        /// BonusSymbolsEffectCoroutine check for that.
        /// </summary>
        private List<BonusReelInfo> m_StickyReelList;

        public void Play(bool spawnStickySymbols = true)
        {
            // Reels are built only once; Release leaves m_IsInit set, so a later Play reuses the
            // same strips.
            if (m_IsInit == false)
            {
                m_IsInit = true;
                InitReels();
            }

            m_StickyReelList = new List<BonusReelInfo>();
            // With a spin result, the symbols and extras come from its JSON. Without one, the
            // symbols come from the main reels and the extras from model.enterExtras.
            if (m_Slot.model.spinResult != null)
            {
                JsonData symbols = m_Slot.model.spinResult.Value.json["syms"];
                List<long> extras = m_Slot.model.spinResult.Value.extras;
                InitSymbols(symbols);
                SpawnStickySymbols(symbols, extras);
            }
            else
            {
                InitSymbols();
                SpawnStickySymbols(m_Slot.model.enterExtras);
            }

            m_JackpotHUD.DisplayRespinInfo(true, m_Slot.isFreeSpin);

            m_State = MinigameState.Idle;
            NextState();
        }

        void InitReels()
        {
            // Builds one strip set with the id "normal" and one symbol per minigame reel, cycling
            // through the first five entries of the model's third strip. With 15 reels, entries 0
            // to 4 are repeated three times.
            List<SlotDataReelStrips> reelStripsList = new List<SlotDataReelStrips>();
            List<SlotDataMysterySymbols> mysterySymbolsList = new List<SlotDataMysterySymbols>();

            SlotDataReelStrips slotDataReelStrips = new SlotDataReelStrips();
            slotDataReelStrips.id = "normal";
            reelStripsList.Add(slotDataReelStrips);

            for (int i = 0; i < m_ReelController.GetCount(); ++i)
            {
                slotDataReelStrips.symbolIdList.Add(m_Slot.model.reelStripList[2].symbolIdList[i % 5]);
            }

            m_ReelStripsHelper = new ReelStripsHelper(reelStripsList, mysterySymbolsList, "normal");

            for (int i = 0; i < m_ReelController.GetCount(); ++i)
            {
                ReelStrips reelStrips = m_ReelStripsHelper.CreateReelStrips(i);
                // Each strip starts at position 0 before the controller is initialised.
                reelStrips.Jump(0);
                m_ReelList[i].SetReelStrips(reelStrips);
            }

            m_ReelController.Init();
        }

        /// <summary>
        /// "syms" is read by the minigame reel's list position. Any ID of 2048 or more is drawn as
        /// 32768, while smaller IDs are toggled and sorted by the reel's index.
        /// </summary>
        void InitSymbols(JsonData symbols)
        {
            for (int reelIndex = 0; reelIndex < m_ReelList.Count; ++reelIndex)
            {
                Reel reel = m_ReelList[reelIndex];
                int symbolID = (int)symbols[reelIndex];
                if (symbolID >= 2048)
                {
                    reel.SetSymbol(0, 32768);
                }
                else
                {
                    int sortingOrder = m_ReelList[reelIndex].index;
                    Symbol symbol = reel.SetSymbol(0, symbolID);
                    symbol.SendMessage("SetToggle", SendMessageOptions.DontRequireReceiver);
                    symbol.SendMessage("SetSortingOrder", sortingOrder, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        void InitSymbols()
        {
            // Reads the main reels row by row from row 2 up to row 0. With five main reels,
            // entries 0 to 4 are row 2, entries 5 to 9 are row 1 and entries 10 to 14 are row 0.
            // Minigame reel k then takes entry k.
            List<int> lastSymbols = new List<int>();

            for (int row = 2; row >= 0; --row)
            {
                for (int reelIndex = 0; reelIndex < m_Slot.reelController.GetCount(); ++reelIndex)
                {
                    Reel reel = m_Slot.reelController.GetReel(reelIndex);
                    lastSymbols.Add(reel.GetSymbol(row, false).ID);
                }
            }

            for (int reelIndex = 0; reelIndex < m_ReelList.Count; ++reelIndex)
            {
                Reel reel = m_ReelList[reelIndex];
                int symbolID = lastSymbols[reelIndex];
                if (symbolID >= 2048)
                {
                    reel.SetSymbol(0, 32768);
                }
                else
                {
                    int sortingOrder = m_ReelList[reelIndex].index;
                    Symbol symbol = reel.SetSymbol(0, symbolID);
                    symbol.SendMessage("SetToggle", SendMessageOptions.DontRequireReceiver);
                    symbol.SendMessage("SetSortingOrder", sortingOrder, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        void SpawnStickySymbols(JsonData symbols, List<long> extras)
        {
            if (extras == null)
                return;

            // The loop is fixed at 15, so extras, symbols and m_ReelList all need at least 15
            // entries.
            for (int reelIndex = 0; reelIndex < 15; reelIndex++)
            {
                if (extras[reelIndex] > 0)
                {
                    int symbolID = (int)symbols[reelIndex];
                    // Only IDs from 2048 to 16384 get a sticky symbol. An ID inside that range but
                    // not one of the four cases below still gets one, with no text or image.
                    if (symbolID < 2048 || symbolID > 16384)
                        continue;

                    Symbol symbol = m_ReelList[reelIndex].AddStickySymbol(0, bonusSymbolID, true);
                    int sortingOrder = m_ReelList[reelIndex].index;

                    switch (symbolID)
                    {
                        case 2048:
                            // 2048 shows the coin value from extras as text; 4096, 8192 and 16384
                            // pick images 2, 1 and 0.
                            symbol.SendMessage("OnBonusText", extras[reelIndex], SendMessageOptions.DontRequireReceiver);
                            break;
                        case 4096:
                            symbol.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
                            break;
                        case 8192:
                            symbol.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
                            break;
                        case 16384:
                            symbol.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
                            break;
                    }

                    symbol.SendMessage("SetSortingOrder", sortingOrder, SendMessageOptions.DontRequireReceiver);
                    // Moves the symbol to local z of -10 immediately, since the duration is 0.
                    symbol.transform.DOLocalMoveZ(-10, 0, true);
                    symbol.SetState(SymbolState.ETC_1);

                    // The record is keyed by the reel's index property, not by the loop position,
                    // because later lookups match on Reel.index.
                    m_StickyReelList.Add(new BonusReelInfo(m_ReelList[reelIndex].index, extras[reelIndex]));
                }
            }
        }

        void SpawnStickySymbols(List<long> extras)
        {
            if (extras == null)
                return;

            for (int reelIndex = 0; reelIndex < 15; reelIndex++)
            {
                if (extras[reelIndex] > 0)
                {
                    // In enterExtras, entries 0 to 14 hold coin values and entries 15 to 29 hold
                    // the symbol ID for the same reel, so the list needs 30 entries.
                    int symbolID = (int)extras[reelIndex + 15];
                    if (symbolID < 2048 || symbolID > 16384)
                        continue;

                    Symbol symbol = m_ReelList[reelIndex].AddStickySymbol(0, bonusSymbolID, true);
                    int sortingOrder = m_ReelList[reelIndex].index;

                    switch (symbolID)
                    {
                        case 2048:
                            symbol.SendMessage("OnBonusText", extras[reelIndex], SendMessageOptions.DontRequireReceiver);
                            break;
                        case 4096:
                            symbol.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
                            break;
                        case 8192:
                            symbol.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
                            break;
                        case 16384:
                            symbol.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
                            break;
                    }

                    symbol.SendMessage("SetSortingOrder", sortingOrder, SendMessageOptions.DontRequireReceiver);
                    symbol.transform.DOLocalMoveZ(-10, 0, true);
                    symbol.SetState(SymbolState.ETC_1);

                    m_StickyReelList.Add(new BonusReelInfo(m_ReelList[reelIndex].index, extras[reelIndex]));
                }
            }
        }

        void RemoveStickySymbols()
        {
            // This reads spinResult.Value, so a spin result must be present.
            List<long> extras = m_Slot.model.spinResult.Value.extras;
            if (extras == null)
            {
                // With no extras, every sticky symbol on the controller's reels is removed and the
                // record list is emptied.
                for (int reelIndex = 0; reelIndex < m_ReelController.GetCount(); ++reelIndex)
                {
                    Reel reel = m_ReelController.GetReel(reelIndex);
                    if (reel.ContainsStickySymbols())
                    {
                        reel.RemoveAllStickySymbols();
                    }
                }
                m_StickyReelList.Clear();
            }
            else
            {
                for (int reelIndex = 0; reelIndex < 15; reelIndex++)
                {
                    // Only reels whose extras value is now 0 but that still carry a sticky symbol
                    // are cleared.
                    if (extras[reelIndex] == 0 && m_ReelList[reelIndex].ContainsStickySymbols())
                    {
                        //index 값을 기준으로 bonusCoin 값 찾아옴
                        BonusReelInfo data = new BonusReelInfo(0, 0);
                        // If more than one record matches, the last one wins. If none matches, the
                        // placeholder stays and Remove leaves the list unchanged.
                        foreach (var v in m_StickyReelList)
                        {
                            if (v.CompareTo(m_ReelList[reelIndex].index))
                            {
                                data = v;
                            }
                        }

                        m_ReelList[reelIndex].RemoveAllStickySymbols();
                        m_StickyReelList.Remove(data);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false both before the first Play and after BonusSymbolsEffectCoroutine has
        /// emptied the list.
        /// </summary>
        public bool IncludeBonusSymbols()
        {
            if (m_StickyReelList != null && m_StickyReelList.Count > 0)
            {
                return true;
            }

            return false;
        }

        public IEnumerator BonusSymbolsEffectCoroutine()
        {
            if (m_StickyReelList == null)
                yield break;

            m_JackpotHUD.DisplayRespinInfo(false, m_Slot.isFreeSpin);
            // Showing the bonus panel resets the HUD's running total to 0 before the coins are
            // counted in.
            m_JackpotHUD.DisplayBonusInfo(true);

            for (int reelIndex = 0; reelIndex < m_ReelController.GetCount(); reelIndex++)
            {
                Reel reel = m_ReelController.GetReel(reelIndex);
                for (int i = 0; i < reel.SymbolListCount; i++)
                {
                    reel.GetSymbol(i, true).SendMessage("SpinStopEffect", SendMessageOptions.DontRequireReceiver);
                }
            }

            yield return new WaitForSeconds(0.5f);

            long sumCoin = 0;

            List<PaylineHitInfo> paylineHitInfos = m_Slot.model.spinResult.Value.paylineHitDataList;

            bool grandJackpot = false;
            long grandJackpotWinCoin = 0;

            // Entries with line -2 are treated as grand jackpot wins. Their pays are added to the
            // sum, but only the last one is kept for the later HUD animation.
            foreach (PaylineHitInfo info in paylineHitInfos)
            {
                if (info.line == -2)
                {
                    grandJackpot = true;
                    grandJackpotWinCoin = (long)info.pay;

                    sumCoin += grandJackpotWinCoin;
                }
            }

            // Adds each record's coin once for every controller reel whose index matches.
            for (int reelIndex = 0; reelIndex < m_ReelController.GetCount(); reelIndex++)
            {
                Reel reel = m_ReelController.GetReel(reelIndex);
                foreach (BonusReelInfo newStickyReel in m_StickyReelList)
                {
                    if (reel.index == newStickyReel.reelIndex)
                    {
                        sumCoin += newStickyReel.bonusCoin;
                    }
                }
            }

            // The background size follows the digit count of the final sum: below 6 digits (up to
            // 99,999) gives size 1, 6 to 9 digits (for example 1,000,000) gives size 2, and 10 or
            // more gives size 3.
            if (sumCoin.ToString().Length < 6)
            {
                m_JackpotHUD.ChangeTopBgSize(1);
            }
            else if (sumCoin.ToString().Length < 10)
            {
                m_JackpotHUD.ChangeTopBgSize(2);
            }
            else
            {
                m_JackpotHUD.ChangeTopBgSize(3);
            }

            for (int reelIndex = 0; reelIndex < m_ReelController.GetCount(); reelIndex++)
            {
                Reel reel = m_ReelController.GetReel(reelIndex);
                foreach (BonusReelInfo newStickyReel in m_StickyReelList)
                {
                    if (reel.index == newStickyReel.reelIndex)
                    {
                        // Range with int bounds excludes the upper bound, so one of the first
                        // three thunderSFX entries is chosen and the array needs at least three.
                        int rnd = UnityEngine.Random.Range(0, 3);
                        SoundManager.Instance.PlayFX(thunderSFX[rnd].id, thunderSFX[rnd].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                        reel.GetSymbol(0, true).SendMessage("BonusEffect", SendMessageOptions.DontRequireReceiver);
                        // Each sticky symbol takes 0.7 seconds: 0.2 before its coin is added to
                        // the HUD and 0.5 before its thunder sound stops.
                        yield return new WaitForSeconds(0.2f);
                        m_JackpotHUD.ShowLight();
                        m_JackpotHUD.AddBonusCoin(newStickyReel.bonusCoin);
                        yield return new WaitForSeconds(0.5f);
                        SoundManager.Instance.StopFX(thunderSFX[rnd].id, (bool)thunderSFX[rnd].audioClip, 0.3f);
                    }
                }
            }

            yield return new WaitForSeconds(1f);

            // Clearing the list makes IncludeBonusSymbols return false until new sticky symbols
            // are recorded.
            m_StickyReelList.Clear();

            if (grandJackpot)
            {
                // The grand coin starts counting into the HUD after 2 seconds and takes 2 seconds.
                // It runs alongside the popup, and this coroutine waits for the popup to finish.
                StartCoroutine(m_JackpotHUD.AddGrandBonusCoin(grandJackpotWinCoin, 2f, 2));
                yield return StartCoroutine(m_Slot.OpenGrandJackPotPopup());
            }
        }

        public void AddNewStickySymbol(int reelIndex, long bonusCoin)
        {
            // m_StickyReelList must exist, so Play has to run first.
            m_StickyReelList.Add(new BonusReelInfo(reelIndex, bonusCoin));
        }

        public void Spin()
        {
            List<int> reelListIndex = new List<int>();
            bool firstReel = false;
            for (int reelIndex = 0; reelIndex < m_ReelController.GetCount(); reelIndex++)
            {
                // Reels with a sticky symbol are left out of the spin. They stop with no delay and
                // replay their stop effects, the second one after a 1-second delay.
                if (m_ReelController.GetReel(reelIndex).ContainsStickySymbols())
                {
                    m_ReelController.GetReelInfo(reelIndex).stopDelay = 0f;
                    m_ReelController.GetReel(reelIndex).GetSymbol(0, true).SendMessage("SpinStopEffect", SendMessageOptions.DontRequireReceiver);
                    m_ReelController.GetReel(reelIndex).GetSymbol(0, true).SendMessage("SpinStopEffectDelay", 1f, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    // The first spinning reel stops after 1 second and the rest after 0.1 second
                    // each. For example, if reels 0 and 1 are sticky, reel 2 gets 1 second and
                    // reel 3 onward get 0.1 second.
                    if (!firstReel)
                    {
                        firstReel = true;
                        m_ReelController.GetReelInfo(reelIndex).stopDelay = 1f;
                    }
                    else
                    {
                        m_ReelController.GetReelInfo(reelIndex).stopDelay = 0.1f;
                    }

                    reelListIndex.Add(reelIndex);
                }
            }
            m_ReelController.StartSpin(reelListIndex.ToArray());
        }

        public bool IsSpin()
        {
            return m_ReelController.IsSpin();
        }

        public IEnumerator StopSpin()
        {
            // Polls once per frame until the model holds a spin result.
            while (m_Slot.model.spinResult == null)
            {
                yield return null;
            }

            JsonData symbols = m_Slot.model.spinResult.Value.json["syms"];

            for (int reelIndex = 0; reelIndex < m_ReelList.Count; ++reelIndex)
            {
                Reel reel = m_ReelList[reelIndex];
                // Each strip ends on the result symbol, with IDs of 2048 or more drawn as 32768,
                // the same rule InitSymbols uses.
                List<int> lastSymbols = new List<int> { (int)symbols[reelIndex] >= 2048 ? 32768 : (int)symbols[reelIndex] };
                ReelStrips reelStrips = m_ReelStripsHelper.CreateReelStrips(reelIndex, lastSymbols);
                reel.SetReelStrips(reelStrips);
            }

            m_ReelController.StopSpin();

            while (IsSpin())
            {
                yield return null;
            }

            for (int reelIndex = 0; reelIndex < m_ReelList.Count; ++reelIndex)
            {
                Reel reel = m_ReelList[reelIndex];
                // After the stop, each sticky symbol's label is refreshed from its result ID, and
                // the coin value of its record is updated from extras by matching Reel.index.
                if (reel.ContainsStickySymbols())
                {
                    int symbolID = (int)symbols[reelIndex];

                    Symbol symbol = reel.GetSymbol(0, true);
                    switch (symbolID)
                    {
                        case 2048:
                            symbol.SendMessage("OnBonusText", m_Slot.model.spinResult != null ? m_Slot.model.spinResult.Value.extras[reelIndex] : m_Slot.model.enterExtras[reelIndex], SendMessageOptions.DontRequireReceiver);
                            break;
                        case 4096:
                            symbol.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
                            break;
                        case 8192:
                            symbol.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
                            break;
                        case 16384:
                            symbol.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
                            break;
                    }

                    foreach (var v in m_StickyReelList)
                    {
                        if (v.CompareTo(reel.index))
                        {
                            v.SetBonusCoin(m_Slot.model.spinResult.Value.extras[reelIndex]);
                        }
                    }
                }
            }
        }

        void NextState()
        {
            // Starts the coroutine by its string name ("IdleState" or "SpinState"), so renaming an
            // enum value or one of those methods breaks the loop without any compile error.
            StartCoroutine(m_State.ToString() + "State");
        }

        IEnumerator IdleState()
        {
            // Polls each frame until the controller reports spinning, then hands off to SpinState.
            while (m_State == MinigameState.Idle)
            {
                if (IsSpin())
                {
                    m_State = MinigameState.Spin;
                }

                yield return null;
            }

            NextState();
        }

        /// <summary>
        /// Waits for the reels that StopSpin stops once the server's result is in.
        /// </summary>
        IEnumerator SpinState()
        {
            while (m_State == MinigameState.Spin)
            {
                // Switching back to Idle when the reels stop keeps the loop alternating for every
                // respin.
                if (m_ReelController.IsSpin() == false)
                {
                    m_State = MinigameState.Idle;
                }

                yield return null;
            }

            NextState();
        }

        public void Release()
        {
            for (int reelIndex = 0; reelIndex < m_ReelController.GetCount(); ++reelIndex)
            {
                Reel reel = m_ReelController.GetReel(reelIndex);
                if (reel.ContainsStickySymbols())
                {
                    reel.RemoveAllStickySymbols();
                }
            }

            // This also ends the Idle/Spin loop, which only restarts on the next Play.
            StopAllCoroutines();
        }

        /// <summary>
        /// Counts how often symbolID appears across all rows of the spin result. An ID that appears
        /// twice in one row and once in another gives 3.
        /// </summary>
        private int GetSymbolCount(int symbolID)
        {
            int count = 0;
            for (int i = 0; i < m_Slot.model.spinResult.Value.symbols.Count; i++)
            {
                List<int> symbols = m_Slot.model.spinResult.Value.symbols[i];
                for (int j = 0; j < symbols.Count; j++)
                {
                    int id = symbols[j];
                    if (id == symbolID)
                    {
                        count += 1;
                    }
                }
            }

            return count;
        }
    }
}

/*
 * Builds ReelStrips for each reel from strip data grouped by a mode id. Init parses every strip
 * set once into a dictionary keyed by its id, one int array per reel, and mode selects which set
 * later calls use. CreateReelStrips takes a reel's visible symbols, and AppendReelStrips finds
 * them as a run inside that reel's strip and appends the rest of the strip after them. When no run
 * matches, it starts at a random spot. A mystery map swaps an original id for another as each
 * symbol is made, while originID keeps the strip id for matching.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    public class ReelStripsHelper
    {
        private List<SlotDataReelStrips> m_ReelStripsList;
        private List<SlotDataMysterySymbols> m_MysterySymbolsList;
        private Dictionary<string, List<int[]>> m_ReelStripsDic;
        private Dictionary<int, int> m_MysteryDic;
        private string m_Mode;

        public ReelStripsHelper(List<SlotDataReelStrips> reelStripsList, List<SlotDataMysterySymbols> mysterySymbolsList, string defaultMode = "normal")
        {
            Init(reelStripsList, mysterySymbolsList, defaultMode);
        }

        /// <summary>
        /// Selects the strip set that AppendReelStrips reads; an id missing from the dictionary
        /// yields a null set.
        /// </summary>
        public string mode
        {
            set
            {
                m_Mode = value;
            }
            get
            {
                return m_Mode;
            }
        }

        void Init(List<SlotDataReelStrips> reelStripsList, List<SlotDataMysterySymbols> mysterySymbolsList, string defaultMode = "normal")
        {
            m_MysteryDic = new Dictionary<int, int>();

            m_ReelStripsList = reelStripsList;
            m_MysterySymbolsList = mysterySymbolsList;

            if (m_ReelStripsList != null)
            {
                m_ReelStripsDic = new Dictionary<string, List<int[]>>();

                foreach (var reelStrips in m_ReelStripsList)
                {
                    var temp = new List<int[]>();
                    for (int i = 0; i < reelStrips.symbolIdList.Count; ++i)
                    {
                        if (string.IsNullOrEmpty(reelStrips.symbolIdList[i]))
                        {
                            temp.Add(null);
                        }
                        else
                        {
                            // Each entry is a comma-separated list of ints, stored in reverse, so
                            // "3,7,1" becomes [1,7,3]. An empty entry becomes null, and int.Parse
                            // throws on any item that is not a number.
                            string[] symbolArr = reelStrips.symbolIdList[i].Split(new char[] { ',' });
                            int[] idArr = new int[symbolArr.Length];
                            int j = 0;
                            for (int k = symbolArr.Length - 1; k >= 0; --k)
                            {
                                idArr[j] = int.Parse(symbolArr[k]);
                                j++;
                            }
                            temp.Add(idArr);
                        }
                    }
                    // Add throws if two strip sets share the same id.
                    m_ReelStripsDic.Add(reelStrips.id, temp);
                }
            }

            mode = defaultMode;
        }

        /// <summary>
        /// Each mystery entry picks one of its ids uniformly (the int Random.Range excludes its
        /// upper bound) and overwrites any earlier pick for that id. Only symbols converted
        /// afterwards see the new mapping.
        /// </summary>
        public void SetRandomMysterySymbols()
        {
            for (int i = 0; i < m_MysterySymbolsList.Count; ++i)
            {
                var mysterySymbol = m_MysterySymbolsList[i];

                int symbolID = mysterySymbol.symbolIdList[Random.Range(0, mysterySymbol.symbolIdList.Count)];

                AddMysterySymbol(mysterySymbol.id, symbolID);
            }
        }

        /// <summary>
        /// Keeps a single mapping per id; a later call replaces the earlier one.
        /// </summary>
        public void AddMysterySymbol(int currentID, int newID)
        {
            if (m_MysteryDic.ContainsKey(currentID))
                m_MysteryDic[currentID] = newID;
            else
                m_MysteryDic.Add(currentID, newID);
        }

        public void RemoveMysterySymbol(int id)
        {
            if (m_MysteryDic.ContainsKey(id))
                m_MysteryDic.Remove(id);
        }

        public void RemoveAllMysterySymbols()
        {
            m_MysteryDic.Clear();
        }

        /// <summary>
        /// Starts from an empty list, so the match step is skipped and the whole strip is copied
        /// starting from a random position.
        /// </summary>
        public ReelStrips CreateReelStrips(int reelIndex)
        {
            var reelStrips = new ReelStrips(reelIndex, 0, new List<ReelStripsSymbolInfo>());
            reelStrips = AppendReelStrips(reelStrips);
            return reelStrips;
        }

        /// <summary>
        /// Each id is inserted at the front, so the list holds the ids in reverse: [a, b, c]
        /// becomes [c, b, a], the same reversal Init applies to parsed strips.
        /// </summary>
        public ReelStrips CreateReelStrips(int reelIndex, List<int> symbolIdList)
        {
            var reelStripsSymbolInfoList = new List<ReelStripsSymbolInfo>();

            var rowCount = symbolIdList.Count;
            for (int i = 0; i < symbolIdList.Count; ++i)
            {
                var reelStripsSymbolInfo = new ReelStripsSymbolInfo();

                var originId = symbolIdList[i];
                reelStripsSymbolInfo.originID = originId;
                reelStripsSymbolInfo.id = ConvertMysterySymbol(originId);

                reelStripsSymbolInfoList.Insert(0, reelStripsSymbolInfo);
            }

            var reelStrips = new ReelStrips(reelIndex, 0, reelStripsSymbolInfoList);
            reelStrips = AppendReelStrips(reelStrips);

            return reelStrips;
        }

        /// <summary>
        /// Fills reelStrips up to the length of its reel's strip in the current mode. With
        /// findAndMerge, the existing originIDs are searched as a contiguous run in the strip, and
        /// the symbols after that run are appended in strip order, wrapping at the end. For
        /// example, strip [5,2,8,4,1] and list [8,4] match at 2..3, so 1, 5 and 2 are appended,
        /// giving [8,4,1,5,2]. Without findAndMerge, the whole strip is appended from index 0.
        /// </summary>
        public ReelStrips AppendReelStrips(ReelStrips reelStrips, bool findAndMerge = true)
        {
            var reelStripIdList = GetReelStripIdListWithMode(mode);
            var currentReelStripArr = reelStripIdList[reelStrips.reelIndex];

            if (findAndMerge)
            {
                int targetSymbolEndIndex = -1;
                int reelStripsSymbolInfoListCount = reelStrips.reelStripsSymbolInfoList.Count;
                int tempPatternCnt = 0;
                if (reelStripsSymbolInfoListCount != 0)
                {
                    for (int i = 0, j = currentReelStripArr.Length; i < j; ++i)
                    {
                        // The strip holds unmapped ids, so it is compared against originID and a
                        // mystery swap does not stop a match.
                        if (currentReelStripArr[i] == reelStrips.reelStripsSymbolInfoList[tempPatternCnt].originID)
                        {
                            tempPatternCnt++;

                            if (tempPatternCnt == reelStripsSymbolInfoListCount)
                            {
                                // The end index is the strip position right after the run,
                                // wrapping to 0 when the run ends on the last element.
                                targetSymbolEndIndex = (i + 1);
                                if (targetSymbolEndIndex >= currentReelStripArr.Length)
                                {
                                    targetSymbolEndIndex = 0;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // A mismatch restarts the match one element after where it began.
                            i -= tempPatternCnt;
                            targetSymbolEndIndex = -1;
                            tempPatternCnt = 0;
                        }
                    }

                    // A partial match still open at the end of the strip may continue at its
                    // start. With strip [5,2,8,4,1], list [1,5] matches 1 at index 4 and then 5 at
                    // index 0, which gives end index 1 and appends 2, 8 and 4. Only as many
                    // leading elements as are still unmatched are checked, and the first mismatch
                    // ends the attempt.
                    if (tempPatternCnt > 0 && targetSymbolEndIndex == -1)
                    {
                        int patternLastIndexBeforeRandomIndex = reelStripsSymbolInfoListCount - tempPatternCnt;
                        for (int i = 0; i < patternLastIndexBeforeRandomIndex; ++i)
                        {
                            if (currentReelStripArr[i] == reelStrips.reelStripsSymbolInfoList[tempPatternCnt].originID)
                            {
                                tempPatternCnt++;

                                if (tempPatternCnt == reelStripsSymbolInfoListCount)
                                {
                                    targetSymbolEndIndex = (i + 1);
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

                if (targetSymbolEndIndex == -1)  // Random
                {
                    // With no run found, the list is kept as it is and the rest is read from a
                    // random position in the strip.
                    targetSymbolEndIndex = Random.Range(0, currentReelStripArr.Length);
                }

                // When the list is already as long as the strip, or longer, nothing is appended.
                var restCount = currentReelStripArr.Length - reelStripsSymbolInfoListCount;

                int index = targetSymbolEndIndex;

                for (; restCount > 0; --restCount)
                {
                    var reelStripsSymbolInfo = new ReelStripsSymbolInfo();

                    var originId = currentReelStripArr[index];
                    reelStripsSymbolInfo.originID = originId;
                    reelStripsSymbolInfo.id = ConvertMysterySymbol(originId);

                    reelStrips.reelStripsSymbolInfoList.Add(reelStripsSymbolInfo);

                    ++index;
                    if (index >= currentReelStripArr.Length)
                        index = 0;
                }
            }
            else
            {
                for (int i = 0; i < currentReelStripArr.Length; ++i)
                {
                    var reelStripsSymbolInfo = new ReelStripsSymbolInfo();

                    var originId = currentReelStripArr[i];
                    reelStripsSymbolInfo.originID = originId;
                    reelStripsSymbolInfo.id = ConvertMysterySymbol(originId);

                    reelStrips.reelStripsSymbolInfoList.Add(reelStripsSymbolInfo);
                }
            }

            return reelStrips;
        }

        /// <summary>
        /// Returns null when no strip data was given or when the mode id is unknown.
        /// </summary>
        private List<int[]> GetReelStripIdListWithMode(string mode)
        {
            if (m_ReelStripsList == null)
            {
                return null;
            }

            List<int[]> reelStripIdList = null;
            m_ReelStripsDic.TryGetValue(mode, out reelStripIdList);
            return reelStripIdList;
        }

        /// <summary>
        /// Applies one mapping step only; a mapped id is not looked up again.
        /// </summary>
        private int ConvertMysterySymbol(int symbolID)
        {
            if (m_MysteryDic.ContainsKey(symbolID))
                symbolID = m_MysteryDic[symbolID];

            return symbolID;
        }
    }
}

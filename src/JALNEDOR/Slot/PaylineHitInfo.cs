/*
 * Builds one winning-line record from a JSON object, using defaults for missing fields. When "pos"
 * is non-zero it is read as a bitmask of winning cells. Each set bit is converted by
 * SlotUtil.ConvertPosIndex, counted in length and grouped into per-reel lists of row indices. When
 * "pos" is zero, reelPositionList stays null and length stays 0.
 */
using System.Collections.Generic;
using UniRx;
using LitJson;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// 페이라인에 당첨되는 정보들
    /// </summary>
    public class PaylineHitInfo
    {
        public int line;
        public ulong pay;
        public ulong oriPay;
        public int multiply;
        public int bucks;
        public int freeGame;
        public bool skipPay;
        public int length;
        public ulong prog;
        public int jackpot;
        public List<List<int>> reelPositionList;

        public PaylineHitInfo(int reelCount, int rowCount, JsonData data)
        {
            this.line = JsonWrapper.GetInt(data, "line", 0);
            int pos = JsonWrapper.GetInt(data, "pos", 0);
            this.pay = JsonWrapper.GetULong(data, "pay", 0);
            // "ori" falls back to the pay just read, and "bucks" and "jackpot" default to -1.
            this.oriPay = JsonWrapper.GetULong(data, "ori", this.pay);
            this.freeGame = JsonWrapper.GetInt(data, "freegame", 0);
            this.multiply = JsonWrapper.GetInt(data, "mul", 0);
            this.bucks = JsonWrapper.GetInt(data, "bucks", -1);
            this.prog = JsonWrapper.GetULong(data, "prog", 0);
            this.jackpot = JsonWrapper.GetInt(data, "jackpot", -1);
            if (pos != 0)
            {
                this.reelPositionList = new List<List<int>>();
                List<int> list = new List<int>();
                long b = pos;
                // Bits at or beyond reelCount times rowCount are never read.
                int totalCount = reelCount * rowCount;

                for (int i = 0; i < totalCount; i++)
                {
                    // The mask is shifted before each test except the first, so pass i tests bit
                    // i. Example: pos 5 (binary 101) marks cells 0 and 2. The loop breaks at i 3
                    // once the mask is 0, leaving length 2.
                    if (i != 0)
                        b >>= 1;

                    if ((b & 1) == 1)
                    {
                        var index = SlotUtil.ConvertPosIndex(i, reelCount, rowCount);
                        list.Add(index);
                        ++length;
                    }

                    if (b == 0)
                        break;
                }

                for (int i = 0; i < reelCount; i++)
                {
                    this.reelPositionList.Add(new List<int>());
                }


                for (int i = 0; i < list.Count; i++)
                {
                    int num2 = list[i];

                    // Converted indices are split row by row. With 5 reels, index 12 goes to reel
                    // 2 as row 2.
                    var reelNum = num2 % reelCount;
                    var rowNum = num2 / reelCount;

                    reelPositionList[reelNum].Add(rowNum);
                }
            }
        }
    }
}

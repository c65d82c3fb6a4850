/*
 * Static helpers for shortening large numbers, shuffling collections, turning a bitmask of slot
 * cells into per-column row lists, reading the current scene and splitting seconds into days,
 * hours, minutes and seconds. There are also small device and store queries. The only shared state
 * is the suffixes list read by the two shortening routines.
 */
using Caltador.Lobby;
using Caltador.Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Caltador.Util
{
    public class Utils
    {
        /// <summary>
        /// The entry at index i is the unit for a divisor of 1000^i.
        /// </summary>
        private static List<string> suffixes = new List<string> { "", "K", "M", "B" };

        /// <summary>
        /// 큰 수를 축약해서 출력합니다.
        /// </summary>
        public static string GetShortenNumber(ulong number, bool crop = false)
        {
            for (int i = 0; i < suffixes.Count; i++)
            {
                // temp becomes zero at the first i where number is below 1000^(i+1). For example,
                // 2,500,000 gives 2500 at i=0 and 2 at i=1, then 0 at i=2, so the M unit is
                // chosen.
                int temp = (int)(number / (ulong)Mathf.Pow(1000f, i + 1));
                if (temp == 0)
                {
                    // Without crop, the float quotient keeps its fraction (2.5M). With crop, it is
                    // cast to ulong and truncated (2M).
                    return (crop == true ? ((ulong)((float)number / Mathf.Pow(1000f, i))).ToString() : ((float)number / Mathf.Pow(1000f, i)).ToString()) + suffixes[i];
                }
            }
            // Reached for numbers of 10^12 and above, which print unshortened.
            return number.ToString();
        }

        /// <summary>
        /// 큰 수를 축약해서 출력합니다.
        /// </summary>
        public static string GetShortenNumberEx(ulong number)
        {
            for (int i = 0; i < suffixes.Count; i++)
            {
                // A unit is used only once the number reaches ten of that unit. So 9,999 stays as
                // digits, while 25,000 passes at i=1 and becomes 25K.
                if (number >= (ulong)Mathf.Pow(1000f, i) && number < 10 * (ulong)Mathf.Pow(1000f, i + 1))
                {
                    return ((ulong)((float)number / Mathf.Pow(1000f, i))).ToString("#,#0") + suffixes[i];
                }
            }
            // Reached for 0, which fails every lower bound, and for numbers of 10^13 and above.
            return number.ToString("#,#0");
        }

        public static string GetShortenCoinNumber(ulong number, ulong maxNumber)
        {
            // The unit is chosen from maxNumber, not from number, so values shown together share
            // one unit. For example, with maxNumber 5,000,000, number 1,234,567 becomes 1,234K by
            // integer division.
            if (maxNumber >= 1000000 && maxNumber < 1000000000)
            {
                return (number / 1000).ToString("#,#0") + "K";
            }
            else if (maxNumber >= 1000000000 && maxNumber < 1000000000000)
            {
                return (number / 1000000).ToString("#,#0") + "M";
            }
            else if (maxNumber >= 1000000000000)
            {
                return (number / 1000000000).ToString("#,#0") + "B";
            }

            // When maxNumber is below a million, number prints in full.
            return number.ToString("#,#0");
        }

        /// <summary>
        /// 배열을 섞습니다.
        /// </summary>
        public static void ShuffleArray<T>(T[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                // Each pass swaps two independent random indices, possibly the same one, Length
                // times. Random.Range with int bounds excludes the upper bound, so both indices
                // stay in range, and an empty array skips the loop.
                int idx1 = UnityEngine.Random.Range(0, array.Length);
                int idx2 = UnityEngine.Random.Range(0, array.Length);

                T temp = array[idx1];
                array[idx1] = array[idx2];
                array[idx2] = temp;
            }
        }

        /// <summary>
        /// 리스트를 섞습니다.
        /// </summary>
        public static void ShuffleList<T>(List<T> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Same swap scheme as ShuffleArray, applied to the list in place.
                int idx1 = UnityEngine.Random.Range(0, list.Count);
                int idx2 = UnityEngine.Random.Range(0, list.Count);

                T temp = list[idx1];
                list[idx1] = list[idx2];
                list[idx2] = temp;
            }
        }


        public static List<List<int>> ConvertPosition(int pos, int srcColumn, int srcRow)
        {
            List<List<int>> linePosList = new List<List<int>>();

            int column = srcColumn;
            int row = srcRow;

            List<int> nums = new List<int>();

            // pos is read as a bitmask in which bit n set marks cell n as hit.
            long num = (long)pos;
            int max = column * row;
            for (int n = 0; n < max; n++)
            {
                // The shift runs only from n=1 on, so bit n is the one tested at step n.
                if (n != 0)
                {
                    num = num >> 1;
                }

                if ((num & 1) == 1)
                {
                    // Each set bit's position goes through SlotUtil.ConvertPosIndex, and the
                    // result is split below as a row-major cell index.
                    int idx = SlotUtil.ConvertPosIndex(n, column, row);
                    nums.Add(idx);
                }

                // Stops as soon as no set bits remain; bits beyond column*row are never read.
                if (num == 0)
                {
                    break;
                }
            }

            // One list per column, so a column with no hits comes back as an empty list.
            for (int i = 0; i < column; i++)
            {
                linePosList.Add(new List<int>());
            }

            for (int i = 0; i < nums.Count; i++)
            {
                int hit = nums[i];
                // For example, with 5 columns, index 7 lands in column 2, row 1.
                int col = hit % column;
                int r = hit / column;
                linePosList[col].Add(r);
            }

            return linePosList;
        }

        /// <summary>
        /// 앱 스토어 URL을 돌려줍니다.
        /// </summary>
        public static string GetAppStoreURL()
        {
            const string GOOGLE_PLAY_URL = @"http://play.google.com/store/apps/details?id={0}";
            const string APP_STORE_URL = @"itms://itunes.apple.com/us/app/apple-store/id{0}?mt=8";
            const string APP_STORE_ID = "YOUR_APP_STORE_ID";

            string res = string.Empty;
            // Builds only the Google Play link, putting Application.identifier in place of the {0}
            // placeholder.
            res = GOOGLE_PLAY_URL.Replace("{0}", Application.identifier);
            return res;
        }

        /// <summary>
        /// 자리수를 돌려줍니다.
        /// </summary>
        public static int GetNumberDigit(int number)
        {
            // Floor of log10 plus one. For example, 999 gives 2.9996+1, which truncates to 3, and
            // 1000 gives 4.
            return (int)(Mathf.Log10(number) + 1);
        }

        /// <summary>
        /// 현재 위치(로비 0, 게임이면 슬롯 종류)를 돌려줍니다.
        /// </summary>
        public static int GetCurPosition()
        {
            int r = 0;
            // Any exception here leaves r at 0, the lobby value.
            try
            {
                Caltador.Scene.Scene bs = Caltador.Scene.Scene.runningScene.GetComponent<Caltador.Scene.Scene>();
                // GetType equality matches only these exact classes, and any other scene type also
                // returns 0.
                if (bs.GetType() == typeof(LobbyScene))
                {
                    r = 0;
                }
                else if (bs.GetType() == typeof(GameScene))
                {
                    int k = (bs as GameScene).slotModel.kind;
                    r = k;
                }
            }
            catch (Exception)
            {
            }

            return r;
        }

        /// <summary>
        /// 초를 일단위로 계산해 출력합니다.
        /// </summary>
        public static void ConvertSecToDayTime(int sec, out int Day, out int Hour, out int Min, out int Sec)
        {
            // Zero and negative input give all zeros.
            if (sec < 1)
            {
                Day = 0;
                Hour = 0;
                Min = 0;
                Sec = 0;
            }
            else
            {
                // For example, 90061 seconds gives 1 day with 3661 left, then 1 hour with 61 left,
                // then 1 minute and 1 second.
                Day = sec / 86400;
                Hour = (sec - Day * 86400) / 3600;
                Min = (sec - Day * 86400 - Hour * 3600) / 60;
                Sec = sec - Day * 86400 - Hour * 3600 - Min * 60;
            }
        }

        public static long GetFreeSpace()
        {
            // Returns 0.
            long freeSpace = 0L;
            return freeSpace;
        }

        /// <summary>
        /// 사용 가능한 네트워크 방식을 돌려줍니다.
        /// </summary>
        public static string GetNetworkType()
        {
            string result = string.Empty;
            // NotReachable matches no case, so string.Empty is returned.
            switch (UnityEngine.Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    result = "Carrier";
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    result = "WIFI";
                    break;
            }
            return result;
        }

        public static string GetNetCarrier()
        {
            return "---";
        }

        /// <summary>
        /// 시스템 언어 이름을 돌려줍니다.
        /// </summary>
        public static string GetCountryCode()
        {
            // Returns the SystemLanguage enum name, such as Korean.
            return Application.systemLanguage.ToString();
        }

        public static void RequestStoreReview()
        {
        }
    }
}

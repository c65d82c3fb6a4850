// Stand-in for the game server: the state it keeps per user in memory (balance, level, bonuses, inbox, quests, piggy bank, membership, slots).
using System;
using System.Collections.Generic;

namespace GameServer
{
    sealed class InboxItem
    {
        public long id, pay, senderId;
        public string cat, sub, name, content, photo = "";
        public int resend;
        public long until;
    }

    // One slot's session for a user: the bet and the free spins in progress.
    sealed class SlotSession
    {
        public long lineBet;
        public int freeTotal, freeIndex, choiceMul = 1, freeKind;
        public bool choicePending;
        public long totWin;
        public int[] lastGrid;
        public int respinLeft;                                   // respins a slot's own rule has granted
        public Dictionary<string, long> state = new Dictionary<string, long>(); // a slot's own counters (gauges, pots...)
        public bool InFreeSpins { get { return freeTotal > 0 && freeIndex < freeTotal; } }
    }

    sealed class Broadcast
    {
        public string id, userId, nick, photo;
        public int kind, winType;
        public long winCoin, getCoin;
        public List<User> likers = new List<User>();
    }

    sealed class User
    {
        public string id, sess, fbId = "", name = "GUEST", photo = "";
        public bool guest = true, newUser = true;
        public long coin = 2000000, gem = 50, xp;
        public int level = 1;
        public long created, timeBonusAt, dailySpinAt, dailyBonusDay = -1, stampDay = -1, stampLast;
        public int stampDays;
        public readonly List<InboxItem> inbox = new List<InboxItem>();
        public readonly Dictionary<string, long> giftedDay = new Dictionary<string, long>();
        public long questDay = -1;
        public readonly Dictionary<string, long> questCount = new Dictionary<string, long>();
        public readonly HashSet<string> questDone = new HashSet<string>();
        public bool questMainPaid;
        public long piggy;
        public bool piggyBought, specialSpinBought, dealBought;
        public int memberPoint, memberPointMonth;
        public long memberMonth;
        public readonly HashSet<string> usedOrders = new HashSet<string>();
        public long surpriseFree, surpriseAt;
        public int surprise;
        public int unlockGauge;
        public readonly List<int> unlocked = new List<int>();
        public readonly Dictionary<int, SlotSession> slots = new Dictionary<int, SlotSession>();
        public readonly Dictionary<int, int> plays = new Dictionary<int, int>();
        public int current;
        public readonly List<string> log = new List<string>();
        public readonly Queue<int[]> forced = new Queue<int[]>();

        // Levels: the xp needed to reach a level, and the reward for reaching it.
        public static long XpFor(int lvl) { return 1000L * (lvl - 1) * lvl; }
        public static long RewardFor(int lvl) { return 5000L * lvl; }
        public static long GemFor(int lvl) { return lvl % 5 == 0 ? 5 : 1; }

        // Membership tiers 1..5 by points.
        public static readonly string[] Tiers = { "BRONZE", "SILVER", "GOLD", "PLATINUM", "DIAMOND" };
        public static readonly int[] TierStart = { 0, 100, 500, 2000, 10000 };
        public static readonly int[] TierBonus = { 0, 10, 20, 30, 50 };  // percent more coins in shop, free coins, level up
        public int Grade
        {
            get
            {
                int g = 1;
                for (int i = 0; i < TierStart.Length; i++) if (memberPoint >= TierStart[i]) g = i + 1;
                return g;
            }
        }
        public double FreeRate { get { return TierBonus[Grade - 1] / 100.0; } }

        public void AddPoints(int points)
        {
            long month = DateTime.UtcNow.Year * 12 + DateTime.UtcNow.Month;
            if (month != memberMonth) { memberMonth = month; memberPointMonth = 0; }
            memberPoint += points;
            memberPointMonth += points;
        }

        public long PiggyMax { get { return 5000000L + 500000L * level; } }

        // Daily quests, reset each day.
        public static readonly string[][] Quests =
        {
            new[] { "spin", "SPIN 50 TIMES", "Spin any slot 50 times", "50", "50000" },
            new[] { "win", "WIN 20 TIMES", "Win 20 spins in any slot", "20", "50000" },
            new[] { "bet", "BET 1,000,000 COINS", "Bet a total of 1,000,000 coins", "1000000", "100000" },
            new[] { "bigwin", "GET A BIG WIN", "Win 10 times your total bet in one spin", "1", "100000" },
            new[] { "levelup", "LEVEL UP", "Reach the next level", "1", "50000" },
        };
        public const int QuestGoal = 4;
        public const long QuestMainReward = 500000;

        public void QuestReset(long today)
        {
            if (questDay == today) return;
            questDay = today;
            questCount.Clear();
            questDone.Clear();
            questMainPaid = false;
        }
    }
}

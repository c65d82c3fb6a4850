// Stand-in for the game server: slot play (enter, bet, spin, next, choice, leave, giveup) on the reel strips of the slot data the client ships.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        sealed class SlotInfo
        {
            public int kind, rows, cols;
            public bool choice;
            public readonly Dictionary<string, int[][]> strips = new Dictionary<string, int[][]>();
            public readonly HashSet<int> scatter = new HashSet<int>(), wild = new HashSet<int>(), blank = new HashSet<int>();
            public readonly Dictionary<int, int> factor = new Dictionary<int, int>();
            public List<int[]> lines;   // the row of each reel

            // Server cells are numbered row by row, as in "syms".
            public int Cell(int reel, int row) { return row * cols + reel; }

            public int[][] Strip(string mode)
            {
                int[][] s;
                return strips.TryGetValue(mode, out s) || strips.TryGetValue("normal", out s) ? s : strips.Values.First();
            }
        }

        static readonly long[][] s_BetChans =
        {
            new long[] { 1, 2, 5, 10 }, new long[] { 20, 50, 100, 200 }, new long[] { 500, 1000, 2000, 5000 }, new long[] { 10000, 20000, 50000, 100000 },
        };
        static readonly long[] s_LinePay = { 0, 0, 0, 10, 40, 200, 500, 1000 };   // line bets paid for 3, 4, 5... alike from the left
        readonly Dictionary<int, SlotInfo> m_Slots = new Dictionary<int, SlotInfo>();
        long m_SlotsScanned;

        // The slot's SlotDataInfo from the client's Resources, read when first asked for.
        SlotInfo Slot(int kind)
        {
            SlotInfo s;
            if (m_Slots.TryGetValue(kind, out s)) return s;
            if (Environment.TickCount64 - m_SlotsScanned < 2000) return null;
            m_SlotsScanned = Environment.TickCount64;
            foreach (var f in DataAssets("SlotDataInfo"))
            {
                int k = (int)L(f["general"], "kind", -1);
                if (!m_Slots.ContainsKey(k) && (s = MakeSlot(k, f)) != null) m_Slots[k] = s;
            }
            return m_Slots.TryGetValue(kind, out s) ? s : null;
        }

        static bool B(JsonNode o, string key) { return o?[key] is JsonValue v && v.TryGetValue(out bool b) && b; }

        static SlotInfo MakeSlot(int kind, JsonObject f)
        {
            var g = f["general"];
            var s = new SlotInfo { kind = kind, rows = (int)L(g, "reelRowCount", 3), cols = (int)L(g, "reelColumnCount", 5), choice = S(g, "properties").Contains("choice") };
            foreach (var sym in (f["symbolList"] as JsonArray) ?? new JsonArray())
            {
                int id = (int)L(sym, "id");
                if (B(sym, "scatter")) s.scatter.Add(id);
                if (B(sym, "wild")) s.wild.Add(id);
                if (B(sym, "blank")) s.blank.Add(id);
            }
            foreach (var st in (f["reelStripList"] as JsonArray) ?? new JsonArray())
            {
                var reels = ((st["symbolIdList"] as JsonArray) ?? new JsonArray())
                    .Select(r => r.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim())).ToArray()).Where(a => a.Length > 0).ToArray();
                if (reels.Length > 0) s.strips[S(st, "id", "normal")] = reels;
            }
            if (s.strips.Count == 0 || s.rows < 1 || s.cols < 1) return null;
            // Rarer symbols pay more.
            var counts = s.Strip("normal").SelectMany(r => r).Where(id => !s.scatter.Contains(id) && !s.wild.Contains(id) && !s.blank.Contains(id))
                .GroupBy(id => id).ToDictionary(x => x.Key, x => x.Count());
            double avg = counts.Count == 0 ? 1 : counts.Values.Average();
            foreach (var kv in counts) s.factor[kv.Key] = Math.Clamp((int)Math.Round(avg / kv.Value), 1, 5);
            s.lines = MakeLines(s.rows, s.cols);
            return s;
        }

        // Paylines: the middle row, every row, diagonals, V shapes, zigzags and bumps (5 on three reels, 20 on more).
        static List<int[]> MakeLines(int rows, int cols)
        {
            var lines = new List<int[]>();
            Action<Func<int, int>> add = f =>
            {
                var r = Enumerable.Range(0, cols).Select(i => Math.Clamp(f(i), 0, rows - 1)).ToArray();
                if (!lines.Any(x => x.SequenceEqual(r))) lines.Add(r);
            };
            Func<int, double> t = i => cols == 1 ? 0 : (double)i / (cols - 1);
            int top = rows - 1;
            add(i => rows / 2);
            for (int r = 0; r < rows; r++) { int rr = r; add(i => rr); }
            add(i => (int)Math.Round(top * t(i)));
            add(i => (int)Math.Round(top * (1 - t(i))));
            add(i => (int)Math.Round(top * Math.Abs(1 - 2 * t(i))));
            add(i => top - (int)Math.Round(top * Math.Abs(1 - 2 * t(i))));
            for (int r = 0; r < top; r++) { int rr = r; add(i => rr + i % 2); add(i => rr + 1 - i % 2); }
            for (int r = 0; r < rows; r++)
                foreach (int d in new[] { -1, 1 })
                {
                    int rr = r, dd = d;
                    add(i => i == 0 || i == cols - 1 ? rr : rr + dd);
                    add(i => i == cols / 2 ? rr + dd : rr);
                }
            return lines.Take(rows == 1 ? 1 : cols <= 3 ? 5 : 20).ToList();
        }

        static JsonArray Progs(long totalBet) { return Arr(new[] { 5000L, 1000, 500, 200, 100 }.Select(m => m * totalBet)); }

        SlotSession Session(User u, int kind)
        {
            SlotSession ss;
            if (u.current != kind || !u.slots.TryGetValue(kind, out ss) || Slot(kind) == null) throw No("enter slot " + kind + " first");
            return ss;
        }

        static void StartChoice(SlotSession ss, int c)
        {
            ss.choicePending = false;
            ss.choiceMul = ss.freeKind = c;
            if (ss.freeTotal == 0) ss.freeTotal = 20 - 5 * c;   // unless the trigger's answer already told the total
            ss.freeIndex = 0;
            ss.totWin = 0;
        }

        JsonObject Enter(User u, JsonObject q)
        {
            int kind = (int)L(q, "kind");
            var s = Slot(kind);
            if (s == null) throw No("unknown slot " + kind);
            var listed = ShippedSlots().FirstOrDefault(x => x.kind == kind);
            if (listed != null && listed.premium && !u.unlocked.Contains(kind)) throw No("slot " + kind + " is locked");
            SlotSession ss;
            if (!u.slots.TryGetValue(kind, out ss))
            {
                long start = s_BetChans[0][0];
                foreach (long b in s_BetChans.SelectMany(r => r)) if (b * s.lines.Count <= u.coin / 100) start = Math.Max(start, b);
                u.slots[kind] = ss = new SlotSession { lineBet = start };
            }
            if (ss.choicePending) StartChoice(ss, 1);
            u.current = kind;
            var lines = new JsonArray();
            foreach (var l in s.lines) lines.Add(Arr(Enumerable.Range(0, s.cols).Select(r => s.Cell(r, l[r]))));
            bool free = ss.InFreeSpins;
            var res = new JsonObject
            {
                ["kind"] = kind, ["payline"] = s.lines.Count, ["paylines"] = lines, ["betchans"] = new JsonArray(s_BetChans.Select(r => (JsonNode)Arr(r)).ToArray()),
                ["bet"] = ss.lineBet, ["freegame"] = free ? 1 : 0, ["freekind"] = free ? ss.freeKind : 0, ["freespin"] = free ? ss.freeTotal : 0,
                ["freeindx"] = free ? ss.freeIndex : 0, ["respin"] = 0, ["respin_main"] = 0, ["respin_freegame"] = 0, ["totwin"] = free ? ss.totWin : 0,
                ["extras"] = new JsonArray(), ["progn"] = 5, ["progs"] = Progs(ss.lineBet * s.lines.Count),
            };
            SlotEnter enter;
            if (s_Enters != null && s_Enters.TryGetValue(kind, out enter)) enter(u, ss, res);
            return res;
        }

        JsonObject Bet(User u, JsonObject q)
        {
            int kind = (int)L(q, "kind");
            var ss = Session(u, kind);
            long bet = L(q, "bet");
            // A bet the table does not offer leaves the bet as it was, and so does a round in play (free spins or respins).
            if (s_BetChans.Any(r => r.Contains(bet)) && !ss.InFreeSpins && ss.respinLeft == 0) ss.lineBet = bet;
            return new JsonObject { ["kind"] = kind, ["bet"] = ss.lineBet, ["gauge"] = ss.state.GetValueOrDefault("gauge"), ["progn"] = 5, ["progs"] = Progs(ss.lineBet * Slot(kind).lines.Count) };
        }

        // For tests only: the next spins of this user deal these grids, row by row, in turn.
        public void Force(string userId, params int[][] grids)
        {
            lock (m_Lock) foreach (var g in grids) m_ById[userId].forced.Enqueue(g);
        }

        // For tests only: this user has the premium slot unlocked, as a full gacha gauge would.
        public void Unlock(string userId, int kind)
        {
            lock (m_Lock) m_ById[userId].unlocked.Add(kind);
        }

        // The grid, row by row: a grid a test forced, the client's debug_syms when given, else random stops on the mode's strips.
        int[] Grid(User u, SlotInfo s, string mode, JsonObject q)
        {
            if (u.forced.Count > 0) return u.forced.Dequeue();
            if (q["debug_syms"] is JsonArray dbg && dbg.Count == s.rows * s.cols) return dbg.Select(x => (int)N(x)).ToArray();
            var strip = s.Strip(mode);
            var g = new int[s.rows * s.cols];
            for (int reel = 0; reel < s.cols; reel++)
            {
                var st = strip[reel % strip.Length];
                int stop = m_Rand.Next(st.Length);
                for (int row = 0; row < s.rows; row++) g[row * s.cols + reel] = st[(stop + row) % st.Length];
            }
            return g;
        }

        static long Pay(JsonArray pays, int line, long pos, long ori, int mul, int free)
        {
            pays.Add(new JsonObject
            {
                ["line"] = line, ["pos"] = pos, ["pay"] = ori * mul, ["ori"] = ori, ["mul"] = mul > 1 ? mul : 0,
                ["freegame"] = free, ["bucks"] = -1, ["prog"] = 0, ["jackpot"] = -1,
            });
            return ori * mul;
        }

        // Line pays (3+ alike from the left, wilds standing in) and scatter pays (3+ anywhere, giving free spins).
        static long Eval(SlotInfo s, int[] g, long lineBet, long totalBet, int mul, JsonArray pays, out int free, out bool fiveKind)
        {
            long win = 0;
            free = 0;
            fiveKind = false;
            for (int li = 0; li < s.lines.Count; li++)
            {
                var line = s.lines[li];
                int target = -1, count = 0, factor;
                long pos = 0;
                for (int reel = 0; reel < s.cols; reel++)
                {
                    int sym = g[line[reel] * s.cols + reel];
                    if (s.scatter.Contains(sym) || s.blank.Contains(sym)) break;
                    if (!s.wild.Contains(sym))
                    {
                        if (target < 0) target = sym;
                        else if (sym != target) break;
                    }
                    count++;
                    pos |= 1L << s.Cell(reel, line[reel]);
                }
                if (count < 3) continue;
                if (target < 0 || !s.factor.TryGetValue(target, out factor)) factor = 5;
                fiveKind |= count >= 5;
                win += Pay(pays, li, pos, lineBet * s_LinePay[Math.Min(count, s_LinePay.Length - 1)] * factor, mul, 0);
            }
            var scat = Enumerable.Range(0, g.Length).Where(i => s.scatter.Contains(g[i])).ToList();
            if (scat.Count >= 3)
            {
                long pos = 0;
                foreach (int i in scat) pos |= 1L << s.Cell(i % s.cols, i / s.cols);
                free = scat.Count >= 5 ? 20 : scat.Count == 4 ? 15 : 10;
                win += Pay(pays, -1, pos, totalBet * (scat.Count >= 5 ? 50 : scat.Count == 4 ? 10 : 2), mul, free);
            }
            return win;
        }

        JsonObject Spin(User u, JsonObject q, bool next)
        {
            int kind = (int)L(q, "kind");
            var ss = Session(u, kind);
            var s = Slot(kind);
            if (ss.choicePending) throw No("pick a choice first");
            if (!next)
            {
                if (ss.InFreeSpins || ss.respinLeft > 0) throw No("free spins or respins in progress: send next");
                long bet = L(q, "bet");
                if (!s_BetChans.Any(r => r.Contains(bet))) throw No("bet " + bet + " is not offered");
                ss.lineBet = bet;
                ss.freeTotal = ss.freeIndex = ss.freeKind = 0;
                ss.choiceMul = 1;
                ss.totWin = 0;
            }
            else if (ss.respinLeft > 0) ss.respinLeft--;
            else
            {
                if (!ss.InFreeSpins) throw No("no free spins to play");
                ss.freeIndex++;
            }
            long total = ss.lineBet * s.lines.Count;
            if (!next && u.coin < total) throw No("not enough coins: " + u.coin + " < " + total);
            // Free spins play on the chosen bonus's own strips where the slot has them ("choiceN").
            var grid = ss.lastGrid = Grid(u, s, !next ? "normal" : s.strips.ContainsKey("choice" + ss.freeKind) ? "choice" + ss.freeKind : "freespin", q);
            var pays = new JsonArray();
            int free;
            bool five;
            long win = Eval(s, grid, ss.lineBet, total, next ? ss.choiceMul : 1, pays, out free, out five);
            int freegame = 0;
            if (free > 0)
            {
                if (next) ss.freeTotal += free;
                else if (s.choice) { ss.choicePending = true; freegame = 2; }
                else { ss.freeTotal = free; freegame = 1; }
            }
            var res = new JsonObject();
            var done = new List<string>();
            if (!next)
            {
                u.coin -= total;
                u.piggy = Math.Min(u.PiggyMax, u.piggy + total / 50);
                int n;
                u.plays[kind] = (u.plays.TryGetValue(kind, out n) ? n : 0) + 1;
                QuestAdd(u, "spin", 1, done);
                QuestAdd(u, "bet", total, done);
            }
            long before = u.coin, totBefore = ss.totWin;
            u.coin += win;
            long credited = u.coin;
            if (next) ss.totWin += win;
            int winType = win >= total * 50 ? 3 : win >= total * 25 ? 2 : win >= total * 10 ? 1 : 0;
            if (win > 0) QuestAdd(u, "win", 1, done);
            if (winType > 0)
            {
                QuestAdd(u, "bigwin", 1, done);
                res["broad_id"] = AddBroadcast(u, kind, winType, win);
            }
            if (!next && u.coin < total * 5 && Now - u.surpriseAt > 6 * 3600)
            {
                u.surprise = 1;
                u.surpriseAt = Now;
                u.surpriseFree = 100000 + 10000L * u.level;
            }
            AddXp(u, next ? 0 : Math.Max(1, total / 10), s, res, done);
            long rewards = u.coin - credited;   // quests completed by the win and the level-up bonus
            res["fivekind"] = five ? 1 : 0;
            res["win_type"] = winType;
            res = SpinReply(res, u, s, ss, grid, pays, freegame, win, done);
            SlotFeature feature;
            s_Spun = s;
            if (s_Features != null && s_Features.TryGetValue(kind, out feature)) feature(u, ss, grid, res, next);
            if (ss.freeTotal > 0 && !s_FreeWinsAtOnce.Contains(kind))
            {
                // The client credits a free-spin round's wins (the trigger's too: its pays) as one total when the round
                // ends, and on a resumed round the enter answer's totwin: the coins wait for the end the same way,
                // while the spin's quest rewards and level-up bonus are paid now.
                u.coin = before + rewards;
                ss.totWin = totBefore + res["pays"].AsArray().Where(p => L(p, "jackpot", -1) < 0).Sum(p => L(p, "pay"));
                if (next && ss.freeIndex >= ss.freeTotal && ss.respinLeft == 0) u.coin += ss.totWin;
                res["coin"] = u.coin; res["totwin"] = ss.totWin;
            }
            return res;
        }

        // Slots whose own client credits each free-spin win as it comes (their result handling), not the round's total.
        static readonly HashSet<int> s_FreeWinsAtOnce = new HashSet<int> { 1, 4, 5, 8, 12, 15, 16, 20, 23 };

        // A slot's own rule (Features/SlotN.cs) adds its fields to the spin answer: respins, extras, jackpots, gauges.
        // It may change the user's coins (then it sets res["coin"]) and ss.respinLeft (the next `next` plays a respin).
        delegate void SlotFeature(User u, SlotSession ss, int[] grid, JsonObject res, bool next);
        static Dictionary<int, SlotFeature> s_Features;
        static bool Feature(int kind, SlotFeature f) { (s_Features = s_Features ?? new Dictionary<int, SlotFeature>())[kind] = f; return true; }
        [ThreadStatic] static SlotInfo s_Spun;   // the slot whose answer a rule is filling (for re-scoring a changed grid)
        // A slot's own fields of the enter answer (re-entry into its feature): OnEnter(N, (u, ss, res) => ...).
        delegate void SlotEnter(User u, SlotSession ss, JsonObject res);
        static Dictionary<int, SlotEnter> s_Enters;
        static bool OnEnter(int kind, SlotEnter f) { (s_Enters = s_Enters ?? new Dictionary<int, SlotEnter>())[kind] = f; return true; }

        JsonObject SpinReply(JsonObject res, User u, SlotInfo s, SlotSession ss, int[] grid, JsonArray pays, int freegame, long win, List<string> done)
        {
            res["kind"] = s.kind; res["ts"] = NextTs(); res["syms"] = Arr(grid); res["bet"] = ss.lineBet; res["version"] = "";
            res["progn"] = 5; res["progs"] = Progs(ss.lineBet * s.lines.Count);
            res["freegame"] = freegame; res["freekind"] = ss.freeKind; res["freespin"] = ss.freeTotal; res["freeindx"] = ss.freeIndex;
            res["respin"] = 0; res["respin_main"] = 0; res["respin_freegame"] = 0; res["jackpot"] = 0; res["gauge"] = 0; res["betcount"] = -1;
            res["pays"] = pays; res["extras"] = new JsonArray(); res["earn"] = win.ToString(); res["win"] = win; res["coin"] = u.coin; res["totwin"] = ss.totWin;
            res["caltador_extras"] = ss.freeKind > 0 ? new JsonObject { ["choice"] = ss.freeKind } : new JsonObject();
            res["surprise_bonus"] = u.surprise;
            if (done.Count > 0) res["daily_quest"] = QuestsDone(u, done);
            if (res["level_info"] == null) res["level_info"] = LevelInfo(u, 0, 0);
            if (res["win_type"] == null) res["win_type"] = 0;
            if (res["fivekind"] == null) res["fivekind"] = 0;
            return res;
        }

        void AddXp(User u, long xp, SlotInfo s, JsonObject res, List<string> done)
        {
            u.xp += xp;
            int from = u.level;
            long was = 0, gems = 0, reward = 0;
            while (u.xp >= User.XpFor(u.level + 1))
            {
                u.level++;
                was += User.RewardFor(u.level);
                gems += User.GemFor(u.level);
            }
            if (u.level > from)
            {
                reward = (long)(was * (1 + u.FreeRate));
                u.coin += reward;
                u.gem += gems;
                QuestAdd(u, "levelup", u.level - from, done);
                res["levelup_bonus"] = new JsonObject
                {
                    ["level"] = u.level, ["was_coin"] = was, ["membership_grade"] = u.Grade, ["membership_ratio"] = User.TierBonus[u.Grade - 1],
                    ["total_coins"] = reward, ["balance"] = u.coin, ["max_total_bet"] = s_BetChans.Last().Last() * s.lines.Count,
                };
            }
            res["level_info"] = LevelInfo(u, reward, gems);
        }

        JsonObject Choice(User u, JsonObject q)
        {
            int kind = (int)L(q, "kind");
            var ss = Session(u, kind);
            var s = Slot(kind);
            if (!ss.choicePending) throw No("nothing to pick");
            int c = (int)L(q, "choice");
            if (c < 1 || c > 3) throw No("choice must be 1, 2 or 3");
            StartChoice(ss, c);
            // Where the chosen bonus has its own strips, the answer is the first free spin, played on them.
            if (s.strips.ContainsKey("choice" + c))
            {
                var first = Spin(u, q, true);
                first["freegame"] = 1;
                return first;
            }
            return SpinReply(new JsonObject(), u, s, ss, ss.lastGrid ?? Grid(u, s, "normal", q), new JsonArray(), 1, 0, new List<string>());
        }

        // leave keeps unfinished free spins for the next enter; giveup drops them.
        JsonObject Leave(User u, JsonObject q, bool giveup)
        {
            int kind = (int)L(q, giveup ? "kind" : "slotid", u.current);
            SlotSession ss;
            if (giveup && u.slots.TryGetValue(kind, out ss))
            {
                ss.freeTotal = ss.freeIndex = ss.freeKind = 0;
                ss.choicePending = false;
                ss.totWin = 0;
            }
            u.current = 0;
            return new JsonObject { ["state"] = "ok", ["kind"] = kind, ["coin"] = u.coin };
        }
    }
}

// Stand-in for the game server: login, the "api" command dispatcher, profile, bonuses, quests, inbox, gifts and broadcasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        readonly Dictionary<string, List<InboxItem>> m_PendingGifts = new Dictionary<string, List<InboxItem>>();
        readonly List<Broadcast> m_Broadcasts = new List<Broadcast>();
        long m_NextInboxId = 1, m_NextBroadId = 1;

        const long TimeBonusInterval = 900;

        JsonObject InitStub(JsonObject q)
        {
            return new JsonObject { ["state"] = "ok", ["server_ver"] = 1, ["platform"] = L(q, "platform"), ["ver"] = S(q, "ver"), ["maintenance"] = 0, ["update"] = 0, ["ts"] = Now };
        }

        JsonObject Login(JsonObject q)
        {
            string sess = S(q, "sessid");
            bool guest = L(q, "guest", 1) == 1;
            string fail = sess == "" ? "no device or account id" : (!guest && S(q, "accesstoken") == "") ? "no access token" : null;
            if (fail != null) return new JsonObject { ["state"] = "fail", ["msg"] = fail };
            User u;
            if (!m_BySess.TryGetValue(sess, out u))
            {
                User prev;
                // A Facebook login on a device whose last user was a guest takes that guest's account over.
                if (!guest && m_ById.TryGetValue(S(q, "fb_id"), out prev) && prev.guest)
                {
                    m_BySess.Remove(prev.sess);
                    u = prev;
                }
                else u = NewUser();
                u.sess = sess;
                m_BySess[sess] = u;
            }
            if (!guest)
            {
                u.guest = false;
                u.fbId = sess;
                u.photo = S(q, "fb_img_url");
                List<InboxItem> gifts;
                if (m_PendingGifts.TryGetValue(sess, out gifts)) { u.inbox.AddRange(gifts); m_PendingGifts.Remove(sess); }
            }
            string name = (S(q, "fname") + " " + S(q, "lname")).Trim();
            if (name != "") u.name = name;
            return new JsonObject { ["state"] = "ok", ["userid"] = u.id, ["name"] = u.name, ["new_user"] = u.newUser ? 1 : 0, ["popups"] = Popups(u) };
        }

        User NewUser()
        {
            var u = new User { id = (m_NextUserId++).ToString(), created = Now };
            u.timeBonusAt = u.created;
            u.dailySpinAt = u.created;
            u.inbox.Add(Inbox("FREECOIN", "FREECOIN", "WELCOME BONUS", "Welcome to the casino!", 100000, 0));
            u.inbox.Add(Inbox("FREECOIN", "FREECOIN", "FIRST DAY GIFT", "A gift for your first day.", 50000, 0));
            u.inbox.Add(Inbox("COUPON", "COUPON_20", "20% MORE COINS", "Use it in the coin shop.", 0, 0));
            m_ById[u.id] = u;
            return u;
        }

        InboxItem Inbox(string cat, string sub, string name, string content, long pay, long senderId)
        {
            return new InboxItem { id = m_NextInboxId++, cat = cat, sub = sub, name = name, content = content, pay = pay, senderId = senderId, until = Now + 7 * 86400 };
        }

        // Launch notices, in view order, from the user's own state.
        JsonArray Popups(User u)
        {
            var list = new JsonArray();
            Action<int, string, string> add = (dest, img, url) => list.Add(new JsonObject
            {
                ["index"] = list.Count + 1, ["type"] = 1, ["viewOrder"] = list.Count + 1, ["bgUrl"] = img, ["clickDestType"] = dest,
                ["clickUrl"] = url, ["show"] = 1, ["aux"] = "", ["options"] = "", ["remarks"] = "",
                ["from_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd 00:00:00"), ["to_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd 23:59:59"),
            });
            if (u.inbox.Count > 0) add(2, "/popup_inbox.png", "");
            if (DealActive(u)) add(3, "/popup_deal.png", "");
            var slots = ShippedSlots().Where(s => !s.premium).ToList();
            if (slots.Count > 0) add(1, "/popup_newgame.png", slots.Last().kind.ToString());
            return list;
        }

        JsonObject LogWrite(User u, JsonObject q)
        {
            u.log.Add(S(q, "action") + " " + S(q, "value", S(q, "value_str")) + " " + S(q, "value_reason"));
            return new JsonObject { ["state"] = "ok" };
        }

        JsonObject Api(User u, JsonObject q)
        {
            var cmds = new List<string>();
            if (q["cmds"] is JsonArray a) foreach (var c in a) cmds.Add(c.ToString());
            else cmds.AddRange(S(q, "cmds").Split(',').Select(c => c.Trim()).Where(c => c != ""));
            if (cmds.Count == 0) throw No("no commands", 400);
            var res = new JsonObject();
            foreach (string cmd in cmds) res[cmd] = Command(u, cmd, q);
            return res;
        }

        JsonNode Command(User u, string cmd, JsonObject q)
        {
            string kind = S(q, "kind", "query");
            switch (cmd)
            {
                case "user_core": return UserCore(u);
                case "time_bonus": return TimeBonusInfo(u, kind);
                case "preloader": return Preloader(u, q);
                case "daily_spin": return DailySpin(u, q);
                case "daily_stamp": return DailyStamp(u, kind);
                case "daily_quest": return DailyQuest(u);
                case "user_inbox": return UserInbox(u, q);
                case "send_gift": return SendGift(u, q);
                case "broad_list": return BroadList(u);
                case "broad_like": return BroadLike(u, q);
                case "broad_result_get": return BroadResult(q);
                case "payment_payout": return PaymentPayout(u, q);
                case "buy_product": return BuyProduct(u, q);
                case "piggybank_info": return PiggyInfo(u);
                case "membership": return Membership(u);
                case "surprise_bonus": return SurpriseBonus(u, kind);
                case "smart_package": return SmartPackage(u, q);
                case "app_update": return new JsonObject { ["app_version"] = S(q, "app_version"), ["latest_version"] = S(q, "app_version"), ["need_update"] = 0 };
            }
            throw No("unknown api command " + cmd, 400);
        }

        JsonObject UserCore(User u)
        {
            return new JsonObject
            {
                ["userid"] = u.id, ["name"] = u.name, ["coin"] = u.coin, ["gem"] = u.gem, ["level_info"] = LevelInfo(u, User.RewardFor(u.level), 0),
                ["new_user"] = u.newUser ? 1 : 0, ["badge_count"] = u.inbox.Count, ["membership_grade"] = u.Grade, ["membership_point"] = u.memberPoint,
                ["piggybank_info"] = PiggyInfo(u), ["dealStateInfo"] = DealState(u),
            };
        }

        static JsonObject LevelInfo(User u, long reward, long rewardGem)
        {
            return new JsonObject
            {
                ["level"] = u.level, ["xp"] = u.xp, ["need_xp"] = User.XpFor(u.level), ["next_xp"] = User.XpFor(u.level + 1),
                ["reward"] = reward, ["reward_gem"] = rewardGem, ["next_reward"] = User.RewardFor(u.level + 1),
            };
        }

        long TimeBonusAmount(User u) { return (long)((20000 + 2000L * u.level) * (1 + u.FreeRate)); }

        JsonObject TimeBonusInfo(User u, string kind)
        {
            long remain = Math.Max(0, u.timeBonusAt - Now), pay = 0;
            if (kind == "claim")
            {
                if (remain > 0) throw No("time bonus not ready: " + remain + " s left");
                pay = TimeBonusAmount(u);
                u.coin += pay;
                u.timeBonusAt = Now + TimeBonusInterval;
                remain = TimeBonusInterval;
            }
            return new JsonObject { ["kind"] = kind, ["remain"] = remain, ["bonus"] = TimeBonusAmount(u), ["paycoin"] = pay, ["usercoin"] = u.coin };
        }

        // proto "time_bonus" (kind=claim): the same fields at the root.
        JsonObject TimeBonus(User u, JsonObject q) { return TimeBonusInfo(u, S(q, "kind", "claim")); }

        long DailyBonusAmount(User u) { return (long)((50000 + 5000L * u.level) * (1 + u.FreeRate)); }

        JsonObject DailyBonus(User u)
        {
            return new JsonObject { ["enter_ok"] = u.dailyBonusDay != Today ? 1 : 0, ["paycoin"] = DailyBonusAmount(u), ["usercoin"] = u.coin };
        }

        JsonObject DailyBonusClaim(User u, JsonObject q)
        {
            if (S(q, "kind", "claim") != "claim") return DailyBonus(u);
            if (u.dailyBonusDay == Today) throw No("daily bonus already claimed today");
            long pay = DailyBonusAmount(u);
            u.coin += pay;
            u.dailyBonusDay = Today;
            return new JsonObject { ["enter_ok"] = 0, ["paycoin"] = pay, ["usercoin"] = u.coin };
        }

        static readonly long[] s_StampCoins = { 50000, 75000, 100000, 150000, 200000, 300000, 500000 };

        JsonObject DailyStamp(User u, string kind)
        {
            // Stamps run on consecutive days; a missed day or a full card starts a new card. claim_ok: today's stamp is given.
            if (u.stampDay < Today - 1 || (u.stampDays >= s_StampCoins.Length && u.stampDay < Today)) u.stampDays = 0;
            bool can = u.stampDay != Today;
            long pay = 0;
            if (kind == "claim" && can)
            {
                pay = s_StampCoins[u.stampDays++];
                u.coin += pay;
                u.stampDay = Today;
                u.stampLast = Now;
            }
            var data = new JsonArray();
            foreach (long c in s_StampCoins) data.Add(new JsonObject { ["value"] = c });
            return new JsonObject
            {
                ["dt"] = Now, ["last"] = u.stampLast, ["days"] = u.stampDays, ["claim_type"] = pay > 0 ? "real" : "acc",
                ["claim_ok"] = u.stampDay == Today ? 1 : 0, ["data"] = data, ["paycoin"] = pay, ["usercoin"] = u.coin,
            };
        }

        static readonly long[] s_OutWheel = { 20000, 50000, 30000, 100000, 25000, 75000, 40000, 150000, 35000, 60000, 45000, 250000 };
        static readonly int[] s_InWheel = { 1, 2, 1, 3, 1, 2, 1, 5, 1, 2, 1, 10 };
        const int SpecialSpinMul = 3;

        double LevelRate(User u) { return Math.Min(u.level, 100) / 100.0; }

        JsonObject DailySpin(User u, JsonObject q)
        {
            string kind = S(q, "kind", "query");
            long remain = Math.Max(0, u.dailySpinAt - Now);
            var p = s_Products[u.specialSpinBought ? "8000003" : "8000002"];
            var o = new JsonObject
            {
                ["kind"] = kind, ["type"] = remain == 0 ? "normal" : "special", ["enter_remain"] = remain,
                ["level_bonus_rate"] = D(LevelRate(u)), ["membership_bonus_rate"] = D(u.FreeRate), ["photo_url"] = "/daily_spin_offer.png",
                ["top_amount"] = (long)(s_OutWheel.Max() * s_InWheel.Max() * SpecialSpinMul * (1 + LevelRate(u) + u.FreeRate)),
                ["add_membership_point"] = p.point, ["product_id"] = p.id, ["product_price"] = D(p.price),
            };
            if (kind == "claim")
            {
                if (remain > 0) throw No("daily spin not ready: " + remain + " s left");
                WheelSpin(u, o, 1, (int)L(q, "friend_count"));
                u.dailySpinAt = Now + 86400;
                o["enter_remain"] = 86400;
            }
            return o;
        }

        void WheelSpin(User u, JsonObject o, int mul, int friends)
        {
            int oi = m_Rand.Next(12), ii = m_Rand.Next(12);
            long mid = s_OutWheel[oi] * s_InWheel[ii] * mul, friendTotal = 1000L * Math.Min(friends, 50);
            long total = (long)(mid * (1 + LevelRate(u) + u.FreeRate)) + friendTotal;
            u.coin += total;
            o["outwheel_idx"] = oi; o["inwheel_idx"] = ii; o["outwheel_value"] = s_OutWheel[oi]; o["inwheel_value"] = s_InWheel[ii];
            o["friend_count"] = friends; o["friend_bonus"] = 1000; o["friend_total"] = friendTotal; o["total_mid"] = mid;
            o["total_value"] = total; o["paycoin"] = total; o["usercoin"] = u.coin;
        }

        JsonObject QuestJson(User u, string[] qd)
        {
            long count;
            u.questCount.TryGetValue(qd[0], out count);
            return new JsonObject
            {
                ["quest_id"] = qd[0], ["title"] = qd[1], ["desc"] = qd[2], ["cur_count"] = Math.Min(count, long.Parse(qd[3])),
                ["max_count"] = long.Parse(qd[3]), ["paycoin"] = long.Parse(qd[4]), ["completed"] = u.questDone.Contains(qd[0]) ? 1 : 0,
            };
        }

        JsonObject DailyQuest(User u)
        {
            u.QuestReset(Today);
            var list = new JsonArray();
            var done = new JsonArray();
            foreach (var qd in User.Quests)
            {
                list.Add(QuestJson(u, qd));
                if (u.questDone.Contains(qd[0])) done.Add(QuestJson(u, qd));
            }
            var main = new JsonObject
            {
                ["total_cur_count"] = Math.Min(u.questDone.Count, User.QuestGoal), ["total_max_count"] = User.QuestGoal, ["reward_coin"] = User.QuestMainReward,
                ["remain_time"] = SecondsToMidnight, ["total_completed"] = u.questMainPaid ? 1 : 0,
            };
            return new JsonObject { ["quest_main"] = main, ["quest_complete"] = done, ["quest_list"] = list };
        }

        // Counts towards a daily quest; a quest done now pays and its id goes into "done" ("main" too when that pays the set's reward).
        void QuestAdd(User u, string id, long add, List<string> done)
        {
            u.QuestReset(Today);
            var qd = User.Quests.First(x => x[0] == id);
            long count;
            u.questCount.TryGetValue(id, out count);
            u.questCount[id] = count + add;
            if (u.questDone.Contains(id) || count + add < long.Parse(qd[3])) return;
            u.questDone.Add(id);
            u.coin += long.Parse(qd[4]);
            done.Add(id);
            if (u.questMainPaid || u.questDone.Count < User.QuestGoal) return;
            u.questMainPaid = true;
            u.coin += User.QuestMainReward;
            done.Add("main");
        }

        // The quests a spin completed, as the daily quest list shows them.
        JsonObject QuestsDone(User u, List<string> done)
        {
            var main = DailyQuest(u)["quest_main"].AsObject();
            main["total_completed"] = done.Contains("main") ? 1 : 0;
            var list = new JsonArray(User.Quests.Where(qd => done.Contains(qd[0])).Select(qd => (JsonNode)QuestJson(u, qd)).ToArray());
            return new JsonObject { ["quest_main"] = main.DeepClone(), ["quest_complete"] = list };
        }

        static JsonObject InboxJson(InboxItem i)
        {
            return new JsonObject
            {
                ["inboxid"] = i.id, ["cat"] = i.cat, ["sub"] = i.sub, ["name"] = i.name, ["sender_id"] = i.senderId, ["pay"] = i.pay,
                ["due"] = DateTimeOffset.FromUnixTimeSeconds(i.until).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss"), ["photo_url"] = i.photo,
                ["content"] = i.content, ["remain"] = Math.Max(0, i.until - Now), ["resend"] = i.resend,
            };
        }

        JsonObject UserInbox(User u, JsonObject q)
        {
            u.inbox.RemoveAll(i => i.until < Now);
            string kind = S(q, "kind", "query");
            var list = new JsonArray();
            if (kind == "query") foreach (var i in u.inbox) list.Add(InboxJson(i));
            else if (kind == "claim" || kind == "resend")
            {
                long id = L(q, "inboxid");
                var items = L(q, "allflag") == 1 ? u.inbox.Where(i => i.cat == "FREECOIN").ToList() : u.inbox.Where(i => i.id == id).ToList();
                if (L(q, "allflag") != 1 && items.Count == 0) throw No("no inbox item " + id);
                if (items.Any(i => i.cat == "COUPON")) throw No("a coupon is used in the coin shop");
                foreach (var i in items)
                {
                    u.coin += i.pay;
                    u.inbox.Remove(i);
                    list.Add(InboxJson(i));
                    User sender;
                    if (kind == "resend" && m_ById.TryGetValue(i.senderId.ToString(), out sender)) GiftTo(u, sender);
                }
            }
            else throw No("unknown inbox kind " + kind, 400);
            return new JsonObject { ["inbox_list"] = list, ["coin"] = u.coin, ["count"] = u.inbox.Count };
        }

        InboxItem GiftTo(User from, User to)
        {
            var item = Inbox("FREECOIN", "FREECOIN", from.name, "sent you a gift!", 10000, long.Parse(from.id));
            item.photo = from.photo;
            item.resend = 1;
            if (to != null) to.inbox.Add(item);
            return item;
        }

        JsonObject SendGift(User u, JsonObject q)
        {
            var sentFb = new List<string>();
            var sentGame = new List<string>();
            foreach (string id in S(q, "fb_friend_ids").Split(',').Select(x => x.Trim()).Where(x => x != ""))
            {
                long day;
                if (u.giftedDay.TryGetValue("fb" + id, out day) && day == Today) continue;
                u.giftedDay["fb" + id] = Today;
                User to;
                var item = GiftTo(u, m_BySess.TryGetValue(id, out to) ? to : null);
                if (to == null)
                {
                    if (!m_PendingGifts.ContainsKey(id)) m_PendingGifts[id] = new List<InboxItem>();
                    m_PendingGifts[id].Add(item);
                }
                sentFb.Add(id);
            }
            foreach (string id in S(q, "game_friend").Split(',').Select(x => x.Trim()).Where(x => x != ""))
            {
                long day;
                User to;
                if (!m_ById.TryGetValue(id, out to) || (u.giftedDay.TryGetValue(id, out day) && day == Today)) continue;
                u.giftedDay[id] = Today;
                GiftTo(u, to);
                sentGame.Add(id);
            }
            return new JsonObject { ["send_fb_ids"] = string.Join(",", sentFb), ["send_game_ids"] = string.Join(",", sentGame) };
        }

        static JsonObject BroadJson(Broadcast b)
        {
            return new JsonObject
            {
                ["broad_id"] = b.id, ["userid"] = b.userId, ["user_name"] = b.nick, ["photo_url"] = b.photo, ["win_type"] = b.winType,
                ["win_coin"] = b.winCoin, ["get_coin"] = b.getCoin, ["slotid"] = b.kind, ["like_count"] = b.likers.Count,
            };
        }

        string AddBroadcast(User u, int kind, int winType, long win)
        {
            var b = new Broadcast { id = (m_NextBroadId++).ToString(), userId = u.id, nick = u.name, photo = u.photo, kind = kind, winType = winType, winCoin = win, getCoin = Math.Max(1000, win / 100) };
            m_Broadcasts.Add(b);
            if (m_Broadcasts.Count > 50) m_Broadcasts.RemoveAt(0);
            return b.id;
        }

        // The latest big wins of other players that the user has not liked yet.
        JsonObject BroadList(User u)
        {
            var list = new JsonArray();
            foreach (var b in m_Broadcasts.Where(b => !b.likers.Contains(u) && b.userId != u.id).Reverse().Take(10)) list.Add(BroadJson(b));
            return new JsonObject { ["list"] = list };
        }

        Broadcast FindBroad(JsonObject q)
        {
            string id = S(Obj(q, "data"), "broad_id");
            var b = m_Broadcasts.FirstOrDefault(x => x.id == id);
            if (b == null) throw No("no broadcast " + id);
            return b;
        }

        JsonObject BroadLike(User u, JsonObject q)
        {
            var b = FindBroad(q);
            if (b.likers.Contains(u)) throw No("already liked");
            if (b.userId == u.id) throw No("one's own win is not liked");
            b.likers.Add(u);
            u.coin += b.getCoin;
            return new JsonObject { ["broad_id"] = b.id, ["get_coin"] = b.getCoin, ["usercoin"] = u.coin, ["like_count"] = b.likers.Count };
        }

        JsonObject BroadResult(JsonObject q)
        {
            var b = FindBroad(q);
            var likers = new JsonArray();
            foreach (var l in b.likers) likers.Add(new JsonObject { ["nick"] = l.name, ["profile"] = l.photo, ["userid"] = l.id });
            return new JsonObject { ["broad_id"] = b.id, ["likers"] = likers };
        }
    }
}

// Stand-in for the game server: the lobby lists from the slots and gachas the client ships (read from its Resources), premium unlocks and gacha draws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        sealed class ListedSlot
        {
            public int kind;
            public string name;
            public bool premium, video;
        }

        const int MaxGauge = 10;

        // The "fields" of every data asset of that type under the client's Resources folder (read at request time).
        static IEnumerable<JsonObject> DataAssets(string type)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) yield break;
            foreach (string file in Directory.EnumerateFiles(root, "*.json", SearchOption.AllDirectories))
            {
                string text = File.ReadAllText(file);
                if (!text.Contains("\"" + type + "\"")) continue;
                JsonObject o = null;
                try { o = JsonNode.Parse(text) as JsonObject; } catch (Exception) { }
                if (o != null && S(o, "type") == type && o["fields"] is JsonObject fields) yield return fields;
            }
        }

        // The slots of the shipped SlotDataList, by kind; one marked "show": false is a premium slot, unlocked through the gacha.
        // Ids of 1000 and more are left out: the lobby opens none of them (LobbySlotItem.Execute).
        List<ListedSlot> ShippedSlots()
        {
            var list = new List<ListedSlot>();
            foreach (var f in DataAssets("SlotDataList"))
                foreach (var item in (f["slotList"] as JsonArray) ?? new JsonArray())
                {
                    int kind = (int)L(item, "kind");
                    if (kind >= 1000 || list.Any(s => s.kind == kind)) continue;
                    var info = Slot(kind);
                    bool hidden = item["show"] is JsonValue v && v.TryGetValue(out bool show) && !show;
                    list.Add(new ListedSlot { kind = kind, name = S(item, "name"), premium = hidden, video = info == null || info.cols > 3 });
                }
            return list.OrderBy(s => s.kind).ToList();
        }

        JsonObject SlotItem(ListedSlot s, int order, int size, string status)
        {
            return new JsonObject
            {
                ["slotid"] = s.kind, ["id"] = s.kind, ["name"] = s.name, ["order"] = order, ["size"] = size,
                ["filename"] = "/slot_" + s.kind + ".png", ["filename2"] = "/slot_" + s.kind + "_tall.png", ["loading_img"] = "/slot_" + s.kind + "_loading.png",
                ["status"] = status, ["slot_kind"] = s.video ? "Video" : "Classic",
            };
        }

        JsonObject UnlockJson(User u)
        {
            var next = ShippedSlots().FirstOrDefault(s => s.premium && !u.unlocked.Contains(s.kind));
            return new JsonObject { ["slotid"] = next == null ? 0 : next.kind, ["gauge"] = next == null ? 0 : u.unlockGauge, ["max_gauge"] = MaxGauge, ["unlocked"] = Arr(u.unlocked) };
        }

        // Each key holds what the lobby model's parse method of that name reads.
        JsonObject Preloader(User u, JsonObject q)
        {
            u.newUser = false;
            var slots = ShippedSlots();
            var open = slots.Where(s => !s.premium).ToList();
            var newest = open.LastOrDefault();
            int order = 0;
            Func<ListedSlot, JsonObject> item = s => SlotItem(s, ++order, 1, s == newest ? "New" : "Normal");
            var stage = new JsonArray(open.Where(s => s != newest).Select(item).ToArray());
            var mainp = new JsonArray(newest == null ? new JsonObject[0] : new[] { SlotItem(newest, 0, 2, "New") });
            var played = u.plays.OrderByDescending(p => p.Value).Select(p => slots.FirstOrDefault(s => s.kind == p.Key)).Where(s => s != null);
            Func<IEnumerable<ListedSlot>, JsonObject> wrapped = list => new JsonObject { ["list"] = new JsonArray(list.Select(s => (JsonNode)new JsonObject { ["slot"] = item(s) }).ToArray()) };
            var banners = new JsonArray();
            if (newest != null) banners.Add(new JsonObject { ["type"] = "NewGame", ["id"] = 1, ["order"] = 1, ["bannerImg"] = "/banner_newgame.png", ["clickUrl"] = "", ["slot"] = SlotItem(newest, 0, 1, "New") });
            banners.Add(new JsonObject { ["type"] = "Sale", ["id"] = 2, ["order"] = 2, ["bannerImg"] = "/banner_sale.png", ["clickUrl"] = "" });
            banners.Add(new JsonObject { ["type"] = "Link", ["id"] = 3, ["order"] = 3, ["bannerImg"] = "/banner_link.png", ["clickUrl"] = "https://www.example.com/" });
            banners.Add(new JsonObject { ["type"] = "NORMAL", ["id"] = 4, ["order"] = 4, ["bannerImg"] = "/banner_notice.png", ["clickUrl"] = "" });
            var premium = wrapped(slots.Where(s => s.premium));
            premium["unlock"] = UnlockJson(u);
            var gachas = new JsonArray(Gachas().Select(g => (JsonNode)new JsonObject { ["gacha_id"] = g.Key, ["use_gem"] = g.Value }).ToArray());
            return new JsonObject
            {
                ["main"] = new JsonObject { ["mainp"] = mainp, ["stage"] = stage },
                ["video"] = new JsonObject { ["stage"] = new JsonArray(open.Where(s => s.video).Select(item).ToArray()) },
                ["classic"] = new JsonObject { ["stage"] = new JsonArray(open.Where(s => !s.video).Select(item).ToArray()) },
                ["favorite"] = new JsonObject { ["stage"] = new JsonArray(played.Select(item).ToArray()) },
                ["new"] = wrapped(open.Where(s => s.video)),
                ["old"] = wrapped(open.Where(s => !s.video)),
                ["premium"] = premium,
                ["gacha"] = gachas,
                ["banner"] = banners,
                ["slot_attr"] = new JsonObject
                {
                    ["is_new"] = Arr(newest == null ? new int[0] : new[] { newest.kind }), ["is_featured"] = Arr(played.Take(1).Select(s => s.kind)),
                    ["is_coming"] = new JsonArray(), ["is_jackpot"] = new JsonArray(), ["is_maintenance"] = new JsonArray(),
                },
                ["daily_spin"] = new JsonObject { ["enter_remain"] = Math.Max(0, u.dailySpinAt - Now) },
                ["daily_bonus"] = DailyBonus(u),
                ["time_bonus"] = TimeBonusInfo(u, "query"),
                ["lastplayed"] = Obj(q, "lastplayed").DeepClone(),
            };
        }

        // Gacha id -> gems per draw, from the shipped GachaDataList (items with an id or kind; gems from use_gem/useGem/gem, else 10).
        static List<KeyValuePair<int, long>> Gachas()
        {
            var list = new List<KeyValuePair<int, long>>();
            foreach (var f in DataAssets("GachaDataList"))
                foreach (var arr in f.Select(p => p.Value).OfType<JsonArray>())
                    foreach (var item in arr.OfType<JsonObject>())
                    {
                        int id = (int)L(item, "gacha_id", L(item, "kind", L(item, "id", -1)));
                        long gem = L(item, "use_gem", L(item, "useGem", L(item, "gem", 10)));
                        if (id >= 0 && !list.Any(g => g.Key == id)) list.Add(new KeyValuePair<int, long>(id, gem));
                    }
            return list;
        }

        // Reel symbols: 0 coins, 1 more coins, 2 a gem, 3 gauge, 4 more gauge, 5 gems; three alike pay three times.
        JsonObject Gacha(User u, JsonObject q)
        {
            int id = (int)L(q, "gacha_id");
            var g = Gachas().FirstOrDefault(x => x.Key == id);
            if (g.Value == 0) throw No("unknown gacha " + id);
            if (u.gem < g.Value) throw No("not enough gems: " + u.gem + " < " + g.Value);
            u.gem -= g.Value;
            int[] reel = { m_Rand.Next(6), m_Rand.Next(6), m_Rand.Next(6) };
            int times = reel.Distinct().Count() == 1 ? 3 : 1;
            long coin = 0, gem = 0, gauge = 0;
            foreach (int s in reel)
            {
                if (s == 0) coin += 20000 * g.Value;
                else if (s == 1) coin += 100000 * g.Value;
                else if (s == 2) gem += 1;
                else if (s == 3) gauge += 1;
                else if (s == 4) gauge += 2;
                else gem += 5;
            }
            coin *= times; gem *= times; gauge *= times;
            u.coin += coin;
            u.gem += gem;
            int unlockedNow = 0;
            var premium = ShippedSlots().Where(s => s.premium).Select(s => s.kind).ToList();
            u.unlockGauge += (int)gauge;
            while (premium.Any(k => !u.unlocked.Contains(k)) && u.unlockGauge >= MaxGauge)
            {
                unlockedNow = premium.First(k => !u.unlocked.Contains(k));
                u.unlocked.Add(unlockedNow);
                u.unlockGauge -= MaxGauge;
            }
            if (!premium.Any(k => !u.unlocked.Contains(k))) u.unlockGauge = 0;
            return new JsonObject
            {
                ["gacha_id"] = id, ["gacha_reel"] = Arr(reel), ["user_gem"] = u.gem, ["user_coin"] = u.coin,
                ["gacha_reward"] = new JsonObject { ["coin"] = coin, ["gem"] = gem, ["gauge"] = gauge }, ["user_unlock"] = UnlockJson(u), ["unlocked_slot"] = unlockedNow,
            };
        }
    }
}

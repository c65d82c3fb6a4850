// Stand-in for the game server: shop lists, purchases (granted only for a store receipt it can verify), piggy bank, membership, deals and surprise bonus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        sealed class Product
        {
            public string id, name;
            public double price;
            public long coin;
            public int point;
        }

        static readonly Dictionary<string, Product> s_Products = MakeProducts();
        readonly HashSet<string> m_UsedOrders = new HashSet<string>();

        static Dictionary<string, Product> MakeProducts()
        {
            var d = new Dictionary<string, Product>();
            Action<string, string, double, long, int> add = (id, name, price, coin, point) => d[id] = new Product { id = id, name = name, price = price, coin = coin, point = point };
            string[] packs = { "MINI", "MINOR", "CLASSIC", "DELUX", "PRO", "MEGA" };
            int[] usd = { 2, 5, 10, 20, 50, 100 };
            for (int i = 0; i < packs.Length; i++)
                for (int x = 1; x <= 3; x++)
                    add((x * 1000000 + usd[i]).ToString(), packs[i] + " PACK" + (x > 1 ? " " + x + "X" : ""), usd[i] - 0.01, usd[i] * (100000L + 1000L * usd[i]) * x, usd[i] * 10);
            add("7000003", "SURPRISE DEAL", 2.99, 1500000, 30);
            add("7100001", "STARTER PACK", 0.99, 500000, 10);
            add("7200001", "FIRST PURCHASE DEAL", 1.99, 1000000, 20);
            add("7200008", "VALUABLE DEAL", 7.99, 4000000, 80);
            add("7200015", "SPECIAL DEAL", 14.99, 9000000, 150);
            add("8000002", "SPECIAL SPIN", 2.99, 0, 30);
            add("8000003", "SPECIAL SPIN", 4.99, 0, 50);
            add("8100004", "PIGGY BANK", 3.99, 0, 4);
            add("8100006", "PIGGY BANK", 5.99, 0, 6);
            return d;
        }

        static readonly string[] s_DealByType = { "7200001", "7200001", "7000003", "7100001", "7200008", "7200015" };

        // A coupon in the inbox raises the coins of a shop pack by its percent.
        static int CouponRate(User u, long couponIndex)
        {
            var c = u.inbox.FirstOrDefault(i => i.id == couponIndex && i.cat == "COUPON");
            return c == null ? 0 : c.sub == "COUPON_20" ? 20 : c.sub == "COUPON_40" ? 40 : 0;
        }

        static long ShopCoins(User u, Product p, int couponRate)
        {
            return (long)(p.coin * (1 + (User.TierBonus[u.Grade - 1] + couponRate) / 100.0));
        }

        JsonObject PaymentPayout(User u, JsonObject q)
        {
            long couponIndex = L(q, "coupon_index");
            int rate = CouponRate(u, couponIndex);
            var infos = new JsonArray();
            var payouts = new JsonObject();
            foreach (var p in s_Products.Values.Where(p => p.id.StartsWith("1000")))
            {
                long coin = ShopCoins(u, p, rate);
                infos.Add(new JsonObject { ["product_id"] = p.id, ["product_name"] = p.name, ["price"] = D(p.price), ["coin"] = coin, ["was_coin"] = p.coin, ["point"] = p.point });
                payouts[p.id] = new JsonObject { ["productid"] = p.id, ["coin"] = coin, ["amount"] = D(p.price) };
            }
            int grade = u.Grade;
            return new JsonObject
            {
                ["store_type"] = L(q, "store_type"), ["coupon_type"] = L(q, "coupon_type"), ["coupon_index"] = couponIndex,
                ["bonus_coin_rate"] = D(1 + (User.TierBonus[grade - 1] + rate) / 100.0),
                ["next_level_point"] = grade < User.TierStart.Length ? User.TierStart[grade] - u.memberPoint : 0, ["cur_level_id"] = grade,
                ["product_infos"] = infos, ["payouts"] = payouts,
            };
        }

        // A purchase is granted only for a known product with the store's receipt ("receipt:{product}:{order}") for an order not used before.
        Product Verify(string productId, string receipt, string order)
        {
            Product p;
            if (!s_Products.TryGetValue(productId, out p)) throw No("unknown product " + productId);
            if (order == "" || receipt != "receipt:" + productId + ":" + order) throw No("purchase not verified: no store receipt for " + productId);
            if (!m_UsedOrders.Add(order)) throw No("receipt already used: " + order);
            return p;
        }

        JsonObject BuyProduct(User u, JsonObject q)
        {
            var d = Obj(q, "data");
            string order = S(d, "orderId") != "" ? S(d, "orderId") : S(d, "transactionid");
            var p = Verify(S(d, "product_id"), S(d, "receipt"), order);
            var res = new JsonObject { ["product_id"] = p.id };
            int oldGrade = u.Grade, oldPoint = u.memberPoint;
            long before = u.coin;
            if (p.id.StartsWith("80"))
            {
                var spin = new JsonObject { ["kind"] = "claim", ["type"] = "special" };
                WheelSpin(u, spin, SpecialSpinMul, (int)L(q, "friend_count"));
                u.specialSpinBought = true;
                res["daily_spin"] = spin;
            }
            else if (p.id.StartsWith("81"))
            {
                u.coin += u.piggy;
                u.piggy = 0;
                u.piggyBought = true;
            }
            else
            {
                long couponIndex = L(d, "coupon_index");
                u.coin += ShopCoins(u, p, CouponRate(u, couponIndex));
                u.inbox.RemoveAll(i => i.id == couponIndex && i.cat == "COUPON");
                if (p.id.StartsWith("7")) u.dealBought = true;
            }
            u.AddPoints(p.point);
            long classUp = u.Grade > oldGrade ? 100000L * u.Grade : 0;
            u.coin += classUp;
            int g = u.Grade;
            res["balance"] = u.coin; res["add_balance"] = u.coin - before;
            res["membership_grade"] = g; res["membership_point"] = u.memberPoint; res["membership_startPoint"] = User.TierStart[g - 1];
            res["membership_max_point"] = g < User.TierStart.Length ? User.TierStart[g] : User.TierStart[g - 1]; res["add_membership_point"] = p.point;
            res["old_membership_grade"] = oldGrade; res["old_max_point"] = oldGrade < User.TierStart.Length ? User.TierStart[oldGrade] : User.TierStart[oldGrade - 1];
            res["old_membership_startPoint"] = User.TierStart[oldGrade - 1]; res["old_cur_point"] = oldPoint; res["membership_up_bonus_coin"] = classUp;
            return res;
        }

        // proto "payment_check": the same verification; the receipt and order id come as extra fields when a store paid.
        JsonObject PaymentCheck(User u, JsonObject q)
        {
            var p = Verify(S(q, "productid"), S(q, "receipt"), S(q, "orderid", S(q, "orderId")));
            long pay = ShopCoins(u, p, 0);
            u.coin += pay;
            u.AddPoints(p.point);
            return new JsonObject { ["productid"] = p.id, ["paycoin"] = pay, ["usercoin"] = u.coin };
        }

        JsonObject PiggyInfo(User u)
        {
            var p = s_Products[u.piggyBought ? "8100006" : "8100004"];
            return new JsonObject
            {
                ["piggy_coin"] = u.piggy, ["piggy_max"] = u.PiggyMax, ["purchase_exp"] = u.piggyBought ? 1 : 0, ["piggy_full"] = u.piggy >= u.PiggyMax ? 1 : 0,
                ["product_id"] = p.id, ["price"] = D(p.price),
            };
        }

        JsonObject Membership(User u)
        {
            int g = u.Grade, n = User.TierStart.Length;
            var classes = new JsonArray();
            for (int i = 0; i < n; i++)
                classes.Add(new JsonObject
                {
                    ["id"] = i + 1, ["title"] = User.Tiers[i], ["bonus"] = 100000L * (i + 1), ["shopCoins"] = User.TierBonus[i], ["freeCoin"] = User.TierBonus[i],
                    ["levelUp"] = User.TierBonus[i], ["giftReceiving"] = 50 + 50 * i, ["startPoint"] = User.TierStart[i], ["nextPoint"] = User.TierStart[Math.Min(i + 1, n - 1)],
                });
            var me = new JsonObject
            {
                ["myclass"] = g, ["mypoint"] = u.memberPoint, ["prev6Point"] = u.memberPoint - u.memberPointMonth, ["thisPoint"] = u.memberPointMonth,
                ["totalPoint"] = u.memberPoint, ["startPoint"] = User.TierStart[g - 1], ["nextPoint"] = User.TierStart[Math.Min(g, n - 1)], ["nextClass"] = Math.Min(g + 1, n),
            };
            return new JsonObject { ["myinfo"] = me, ["classinfo"] = classes };
        }

        bool DealActive(User u) { return !u.dealBought && Now < u.created + 2 * 86400; }

        JsonObject DealState(User u)
        {
            long left = DealActive(u) ? u.created + 2 * 86400 - Now : 0;
            return new JsonObject
            {
                ["dealShopState"] = DealActive(u) ? 1 : u.dealBought ? 4 : 0, ["dealShopLeftTime"] = left,
                ["onSale"] = DealActive(u) ? 1 : 0, ["onSaleLeftTime"] = left, ["product_id"] = DealActive(u) ? s_DealByType[1] : "",
            };
        }

        JsonObject SmartPackage(User u, JsonObject q)
        {
            int type = (int)L(q, "deal_type");
            var p = s_Products[s_DealByType[type >= 0 && type < s_DealByType.Length ? type : 0]];
            return new JsonObject
            {
                ["product_id"] = p.id, ["product_name"] = p.name, ["price"] = D(p.price), ["was_price"] = D(p.price * 3), ["coin"] = ShopCoins(u, p, 0),
                ["class_point"] = p.point, ["coupon_count"] = u.inbox.Count(i => i.cat == "COUPON"), ["deal_type"] = type,
            };
        }

        // Set by a spin that leaves the balance low; "query" shows it, "claim" pays the free coins.
        JsonObject SurpriseBonus(User u, string kind)
        {
            var deal = s_Products["7000003"];
            long free = u.surpriseFree;
            if (kind == "claim")
            {
                if (free <= 0) throw No("no surprise bonus");
                u.coin += free;
                u.surpriseFree = 0;
            }
            else u.surprise = 0;
            return new JsonObject { ["free_coin"] = free, ["deal_coin"] = ShopCoins(u, deal, 0), ["product_id"] = deal.id, ["price"] = D(deal.price), ["usercoin"] = u.coin };
        }
    }
}

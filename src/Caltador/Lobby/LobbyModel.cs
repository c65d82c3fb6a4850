/*
 * Holds lobby state parsed from server JSON: reactive time-bonus and daily-bonus values, premium
 * unlock progress, per-kind slot attributes, and one LobbyListInfo per lobby tab. Init must run
 * before any ParseAndUpdate call, because it creates the attribute map and every reactive property
 * those methods write into. Each list is built by CreateLobbyListInfo, which splits the JSON into
 * sub-lists and hands each array to CreateLobbyItemInfoList; that method builds slot, banner or
 * gacha entries, and every slot entry takes its attribute from GetLobbySlotAttribute.
 * ParseAndUpdateWithSlotAttr refreshes the attribute map and pushes the new attributes into the
 * main, new, old and premium lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UniRx;

namespace Caltador.Lobby
{
    public class LobbyModel
    {
        /// <summary>
        /// Null until Init creates them, as are the reactive properties below; subscribe only after
        /// Init, since a later Init call replaces each instance with a new one.
        /// </summary>
        public ReactiveProperty<bool> dailyBonusActive = null;
        public ReactiveProperty<ulong> dailyBonusPayCoin = null;
        public ReactiveProperty<ulong> dailySpinRemain = null;

        /// <summary>
        /// Each list stays null until its matching ParseAndUpdate call; this setter is protected so
        /// overrides of ParseAndUpdateWithMainSlotList can assign it.
        /// </summary>
        public LobbyListInfo mainLobbyListInfo { get; protected set; }
        public LobbyListInfo newLobbyListInfo { get; private set; }
        public LobbyListInfo oldLobbyListInfo { get; private set; }
        public LobbyListInfo premiumLobbyListInfo { get; private set; }
        public LobbyListInfo gachaLobbyListInfo { get; private set; }
        public ReactiveProperty<bool> timeBonusActive { get; private set; }
        public ReactiveProperty<int> timeBonusRemainSec { get; private set; }
        public ReactiveProperty<ulong> timeBonusCoin { get; private set; }
        public ReactiveProperty<ulong> timeBonusPayCoin { get; private set; }
        public ReactiveProperty<ulong> timeBonusUserCoin { get; private set; }
        public UnlockInfo unlockInfo { get; private set; }
        /// <summary>
        /// Maps a slot kind to the attribute from the last ParseAndUpdateWithSlotAttr call;
        /// GetLobbySlotAttribute reads it, so Init must have created it before any list is parsed.
        /// </summary>
        protected Dictionary<int, LobbySlotAttribute> m_SlotAttrDic = null;
        public virtual void Init()
        {
            m_SlotAttrDic = new Dictionary<int, LobbySlotAttribute>();

            timeBonusRemainSec = new ReactiveProperty<int>();
            timeBonusCoin = new ReactiveProperty<ulong>();
            timeBonusPayCoin = new ReactiveProperty<ulong>();
            timeBonusActive = new ReactiveProperty<bool>();
            timeBonusUserCoin = new ReactiveProperty<ulong>();

            dailyBonusActive = new ReactiveProperty<bool>();
            dailyBonusPayCoin = new ReactiveProperty<ulong>();

            unlockInfo = new UnlockInfo();

            dailySpinRemain = new ReactiveProperty<ulong>();
        }

        /// <summary>
        /// Resolves in three steps: a kind that SlotDataManager has no item for gives UPDATE, a
        /// known kind present in m_SlotAttrDic gives its stored attribute, and any other known kind
        /// gives NONE. Example: kind 7 with a manager item and listed under "is_new" gives NEW; the
        /// same kind listed under no key gives NONE.
        /// </summary>
        public virtual LobbySlotAttribute GetLobbySlotAttribute(int kind)
        {
            // 기본 속성은 update로 함.
            LobbySlotAttribute attr = LobbySlotAttribute.UPDATE;
            // 다운로드 받은 슬롯중 없는 타입은 update로
            if (Singleton<Caltador.Slot.SlotDataManager>.Instance.GetItem(kind) == null)
            {
                return attr;
            }

            // TryGetValue overwrites attr with the enum default on a miss, which is why the miss
            // path assigns NONE explicitly.
            if (m_SlotAttrDic.TryGetValue(kind, out attr) == true)
            {
                return attr;
            }

            attr = LobbySlotAttribute.NONE;
            return attr;
        }

        /// <summary>
        /// Missing keys read as 0. Example: {"time_bonus":{"remain":0}} sets remaining 0, bonus 0
        /// and pay coin 0 and makes the bonus active; {"remain":90,"paycoin":0} makes it inactive
        /// and leaves timeBonusUserCoin at its previous value.
        /// </summary>
        public void ParseAndUpdateWithTimeBonus(JsonData jsonData)
        {
            // Accepts either a response that wraps the data under "time_bonus" or the inner object
            // itself.
            JsonData tb = jsonData;
            if (jsonData.Keys.Contains("time_bonus") == true)
            {
                tb = jsonData["time_bonus"];
            }

            timeBonusRemainSec.Value = JsonWrapper.GetInt(tb, "remain", 0);
            timeBonusCoin.Value = JsonWrapper.GetULong(tb, "bonus", 0);
            timeBonusPayCoin.Value = JsonWrapper.GetULong(tb, "paycoin", 0);

            // 0초가 될 때 -> 로비에서 timeBonusActive,true, 슬롯에선 페이지 닫을 때 true
            if (timeBonusRemainSec.Value == 0)
            {
                timeBonusActive.Value = true;
            }
            else
            {
                timeBonusActive.Value = false;

                // User coin is refreshed only while counting down with a positive pay coin;
                // otherwise it keeps its last value.
                if (timeBonusPayCoin.Value > 0)
                {
                    timeBonusUserCoin.Value = JsonWrapper.GetULong(tb, "usercoin", 0);
                }
            }
        }

        public void ParseAndUpdateWithDailyBonus(JsonData jsonData)
        {
            // Only an "enter_ok" of exactly 1 activates the daily bonus; 0, 2 or a missing key all
            // give false.
            dailyBonusActive.Value = JsonWrapper.GetInt(jsonData, "enter_ok", 0) == 1;
            dailyBonusPayCoin.Value = JsonWrapper.GetULong(jsonData, "paycoin", 0);
        }

        /// <summary>
        /// Rebuilds the attribute map from scratch and then rewrites attributes on lists already
        /// parsed, since CreateSlotInfo fixes each attribute at the moment a list is built.
        /// </summary>
        public virtual void ParseAndUpdateWithSlotAttr(JsonData jsonData)
        {
            m_SlotAttrDic.Clear();

            string[] keyArray = new string[] { "is_new", "is_featured", "is_coming", "is_jackpot", "is_maintenance" };
            // Parallel to keyArray by index: kinds listed under keyArray[i] get entry i, so both
            // arrays must keep the same length and order.
            LobbySlotAttribute[] lobbySlotAttributeArray = new LobbySlotAttribute[] { LobbySlotAttribute.NEW, LobbySlotAttribute.FEATURED, LobbySlotAttribute.MAINTENANCE, LobbySlotAttribute.JACKPOT, LobbySlotAttribute.MAINTENANCE };

            for (int i = 0; i < keyArray.Length; ++i)
            {
                string key = keyArray[i];
                JsonData slotArr = JsonWrapper.GetArray(jsonData, key);

                for (int j = 0; j < slotArr.Count; ++j)
                {
                    int kind = JsonWrapper.GetInt(slotArr[j], 0);

                    // The first key that lists a kind wins, so key order sets priority. Example:
                    // kind 12 listed under both "is_new" and "is_jackpot" stays NEW.
                    if (m_SlotAttrDic.ContainsKey(kind) == false)
                    {
                        LobbySlotAttribute attribute = lobbySlotAttributeArray[i];
                        m_SlotAttrDic.Add(kind, attribute);
                    }
                }
            }

            // The gacha list is not revisited; null or empty lists are skipped inside
            // UpdateSlotAttribute.
            UpdateSlotAttribute(mainLobbyListInfo);
            UpdateSlotAttribute(newLobbyListInfo);
            UpdateSlotAttribute(oldLobbyListInfo);
            UpdateSlotAttribute(premiumLobbyListInfo);
        }

        /// <summary>
        /// Missing numeric keys read as 0. unlockedList is replaced by a new list on each call
        /// rather than cleared, so a list taken from an earlier call keeps its old contents.
        /// </summary>
        public void ParseAndUpdateWithUnlock(JsonData jsonData)
        {
            unlockInfo.slotID = JsonWrapper.GetInt(jsonData, "slotid", 0);
            unlockInfo.gauge = JsonWrapper.GetInt(jsonData, "gauge", 0);
            unlockInfo.maxGauge = JsonWrapper.GetInt(jsonData, "max_gauge", 0);

            unlockInfo.unlockedList = new List<int>();
            JsonData unlockArr = JsonWrapper.GetArray(jsonData, "unlocked");

            for (int i = 0; i < unlockArr.Count; ++i)
            {
                unlockInfo.unlockedList.Add(JsonWrapper.GetInt(unlockArr[i], 0));
            }
        }

        public virtual void ParseAndUpdateWithMainSlotList(JsonData jsonData)
        {
            // Produces three sub-lists in the order left, center, right; LobbyMainView places its
            // divider after index 0, the left list.
            mainLobbyListInfo = CreateLobbyListInfo(jsonData, "main", new string[] { "list_left", "list_center", "list_right" });
        }

        public void ParseAndUpdateWithOldSlotList(JsonData jsonData)
        {
            oldLobbyListInfo = CreateLobbyListInfo(jsonData, "old", new string[] { "list" });
        }

        public void ParseAndUpdateWithNewSlotList(JsonData jsonData)
        {
            newLobbyListInfo = CreateLobbyListInfo(jsonData, "new", new string[] { "list" });
        }

        public void ParseAndUpdateWithPremiumSlotList(JsonData jsonData)
        {
            premiumLobbyListInfo = CreateLobbyListInfo(jsonData, "premium", new string[] { "list" });

            // The unlock state comes from the same premium response, under "unlock", and is parsed
            // after the list itself.
            ParseAndUpdateWithUnlock(jsonData["unlock"]);
        }

        public void ParseAndUpdateWithGachaList(JsonData jsonData)
        {
            // With no position keys, jsonData itself is read as the item array and becomes a
            // single sub-list.
            gachaLobbyListInfo = CreateLobbyListInfo(jsonData, "gacha");
        }

        /// <summary>
        /// Also covers LobbyPremiumSlotInfo items, since the is test matches subclasses; slot infos
        /// held inside banner entries are not revisited.
        /// </summary>
        private void UpdateSlotAttribute(LobbyListInfo itemListInfo)
        {
            if (itemListInfo == null || itemListInfo.itemList.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < itemListInfo.itemList.Count; ++i)
            {
                for (int j = 0; j < itemListInfo.itemList[i].Count; ++j)
                {
                    LobbyItemInfo itemInfo = itemListInfo.itemList[i][j];

                    if (itemInfo is LobbySlotInfo == true)
                    {
                        LobbySlotInfo slotInfo = itemInfo as LobbySlotInfo;
                        slotInfo.attribute = GetLobbySlotAttribute(slotInfo.id);
                    }
                }
            }
        }

        /// <summary>
        /// An empty pos yields one sub-list built from jsonData directly; otherwise one sub-list
        /// per key, in key order. Example: three keys give itemList.Count of 3, even when one of
        /// the arrays has no elements.
        /// </summary>
        protected virtual LobbyListInfo CreateLobbyListInfo(JsonData jsonData, string listName, params string[] pos)
        {
            LobbyListInfo listInfo = new LobbyListInfo();

            if (pos.Length == 0) {
                List<LobbyItemInfo> list = CreateLobbyItemInfoList(jsonData, listName);
                listInfo.itemList.Add(list);
            } else {
                for (int i = 0; i < pos.Length; ++i)
                {
                    List<LobbyItemInfo> list = CreateLobbyItemInfoList(JsonWrapper.GetArray(jsonData, pos[i]), listName);
                    listInfo.itemList.Add(list);
                }
            }

            return listInfo;
        }

        /// <summary>
        /// Each element becomes exactly one entry, in the same order: an element with a "slot" key
        /// becomes a slot info (checked first, so it wins over "banner"), one with "banner" becomes
        /// a banner info, and anything else is read as gacha data.
        /// </summary>
        protected virtual List<LobbyItemInfo> CreateLobbyItemInfoList(JsonData dataArr, string listName)
        {
            List<LobbyItemInfo> list = new List<LobbyItemInfo>();

            for (int i = 0; i < dataArr.Count; ++i)
            {
                JsonData data = dataArr[i];
                LobbyItemInfo itemInfo = null;
                if (data.Keys.Contains("slot") == true)
                {
                    JsonData slotData = data["slot"];

                    // Only the list named "premium" produces LobbyPremiumSlotInfo; every other
                    // list gets plain LobbySlotInfo.
                    if (string.Equals(listName, "premium") == true)
                    {
                        itemInfo = CreateSlotInfo<LobbyPremiumSlotInfo>(slotData);
                    }
                    else
                    {
                        itemInfo = CreateSlotInfo<LobbySlotInfo>(slotData);
                    }
                }
                else if (data.Keys.Contains("banner") == true)
                {
                    JsonData bannerData = JsonWrapper.GetArray(data, "banner");
                    itemInfo = CreateBannerInfo(bannerData);
                }
                else
                {
                    itemInfo = CreateGachaInfo(data);
                }

                list.Add(itemInfo);
            }

            return list;
        }

        /// <summary>
        /// Fills a gacha entry from "gacha_id" and "use_gem", then asks GachaDataManager for the
        /// version and download path; hasDownloaded comes from Unity's Caching.IsVersionCached for
        /// that URL and version.
        /// </summary>
        private LobbyGachaInfo CreateGachaInfo(JsonData gachaData)
        {
            LobbyGachaInfo info = new LobbyGachaInfo();
            info.id = JsonWrapper.GetInt(gachaData, "gacha_id");
            info.useGem = JsonWrapper.GetULong(gachaData, "use_gem");
            info.version = Singleton<Caltador.Gacha.GachaDataManager>.Instance.GetVersion(info.id);
            info.downloadURL = Singleton<Caltador.Gacha.GachaDataManager>.Instance.GetPath(info.id, info.version);
            info.hasDownloaded = Caching.IsVersionCached(info.downloadURL, info.version);
            info.downloadProgress = 0;

            var gachaListItem = Singleton<Caltador.Gacha.GachaDataManager>.Instance.GetItem(info.id);
            // The poster is built only when the manager has an item with an image; otherwise it
            // keeps its default value.
            if (gachaListItem != null && gachaListItem.image != null)
            {
                var texture = Singleton<Caltador.Gacha.GachaDataManager>.Instance.GetItem(info.id).image;
                // The sprite covers the whole texture with a centered pivot; CreateSlotInfo builds
                // its poster the same way.
                info.poster = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            return info;
        }


        /// <summary>
        /// Activator.CreateInstance needs T to have a public parameterless constructor. The
        /// attribute reflects m_SlotAttrDic as it stands when the entry is created.
        /// </summary>
        protected virtual T CreateSlotInfo<T>(JsonData slotData) where T : LobbySlotInfo
        {
            T itemInfo = Activator.CreateInstance(typeof(T)) as T;
            itemInfo.id = JsonWrapper.GetInt(slotData, "id");
            itemInfo.attribute = GetLobbySlotAttribute(itemInfo.id);
            itemInfo.version = Singleton<Caltador.Slot.SlotDataManager>.Instance.GetSlotVersion(itemInfo.id);
            itemInfo.downloadURL = Singleton<Caltador.Slot.SlotDataManager>.Instance.GetSlotPath(itemInfo.id, itemInfo.version);
            // Cache state is checked per URL and version, so a version that was never cached reads
            // as not downloaded.
            itemInfo.hasDownloaded = Caching.IsVersionCached(itemInfo.downloadURL, itemInfo.version);
            itemInfo.downloadProgress = 0;

            // poster
            var slotListItem = Singleton<Caltador.Slot.SlotDataManager>.Instance.GetItem(itemInfo.id);
            if (slotListItem != null && slotListItem.image != null)
            {
                var texture = Singleton<Caltador.Slot.SlotDataManager>.Instance.GetItem(itemInfo.id).image;
                itemInfo.poster = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            return itemInfo;
        }

        /// <summary>
        /// Each element of the banner array becomes one LobbyBannerInfoItem, in the same order.
        /// </summary>
        protected virtual LobbyBannerInfo CreateBannerInfo(JsonData bannerData)
        {
            LobbyBannerInfo bannerInfo = new LobbyBannerInfo();
            for (int i=0;i<bannerData.Count;++i)
            {
                JsonData data = bannerData[i];

                LobbyBannerInfoItem itemInfo = new LobbyBannerInfoItem();

                string bannerStr = JsonWrapper.GetString(data, "type", string.Empty);
                // An unrecognised or missing "type" falls back to SLOT_LINK, so such an entry is
                // also read for a "slot" object below.
                LobbyBannerType bannerType = LobbyBannerType.SLOT_LINK;
                switch (bannerStr) {
                    case "event":
                        bannerType = LobbyBannerType.EVENT;
                        break;
                    case "slot_link":
                        bannerType = LobbyBannerType.SLOT_LINK;
                        break;
                    case "fb_conn":
                        bannerType = LobbyBannerType.FB_CONN;
                        break;
                    case "rate_us":
                        bannerType = LobbyBannerType.RATE_US;
                        break;
                    case "buy_coin":
                        bannerType = LobbyBannerType.BUY_COIN;
                        break;
                    case "time_bonus" :
                        bannerType = LobbyBannerType.TIME_BONUS;
                        break;
                }
                itemInfo.type = bannerType;
                if (bannerType == LobbyBannerType.SLOT_LINK) {
                    JsonData slotData = data["slot"];
                    LobbySlotInfo slotInfo = CreateSlotInfo<LobbySlotInfo>(slotData);
                    itemInfo.lobbySlotInfo = slotInfo;
                }
                // Defaults to 5 when "interval" is absent and is narrowed from double to float;
                // "img" and "url" default to empty strings.
                itemInfo.interval = (float)JsonWrapper.GetDouble(data, "interval", 5);
                itemInfo.imgURL = JsonWrapper.GetString(data, "img", string.Empty);
                itemInfo.URL = JsonWrapper.GetString(data, "url", string.Empty);

                bannerInfo.bannerInfoItemList.Add(itemInfo);
            }
            return bannerInfo;
        }

    }
}

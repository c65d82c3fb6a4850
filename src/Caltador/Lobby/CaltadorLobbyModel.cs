/*
 * Turns server JSON into the lobby's slot lists (main, video, classic, favorite), a banner list
 * and the daily spin count. Each slot-list parser calls CreateLobbyListInfo with a list name and
 * the JSON array keys to read, and each key becomes one sorted sub-list in itemList.
 * CreateLobbyItemInfoList filters entries by slot_kind through ValidateListItem and builds each
 * one with CreateSlotInfo, which fills poster, download and cache fields from SlotDataManager.
 * Banners take a separate path that packs every banner item into one LobbyBannerInfo, held as the
 * only entry of a single list.
 */
using JALNEDOR;
using JALNEDOR.Slot;
using Caltador.Scene;
using Caltador.Slot;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    public class CaltadorLobbyModel : LobbyModel
    {
        /// <summary>
        /// Filled by ParseAndUpdateWithVideoSlotList with one sub-list read from the "stage" array,
        /// holding only entries whose slot_kind is "Video".
        /// </summary>
        public LobbyListInfo videoLobbyListInfo
        {
            get;
            protected set;
        }

        /// <summary>
        /// Filled by ParseAndUpdatefWithClassicSlotList with one sub-list from "stage", holding
        /// only entries whose slot_kind is "Classic".
        /// </summary>
        public LobbyListInfo classicLobbyListInfo
        {
            get;
            protected set;
        }

        /// <summary>
        /// Filled by ParseAndUpdatefWithFavoriteSlotList with one sub-list from "stage"; no kind
        /// filter applies to this list.
        /// </summary>
        public LobbyListInfo favoriteLobbyListInfo
        {
            get;
            protected set;
        }

        /// <summary>
        /// Its itemList holds a single list whose only item is a LobbyBannerInfo carrying every
        /// banner.
        /// </summary>
        public LobbyListInfo lobbyBannerListInfo
        {
            get;
            protected set;
        }

        public override void ParseAndUpdateWithMainSlotList(LitJson.JsonData jsonData)
        {
            // Two keys give two sub-lists: itemList[0] is built from "mainp" and itemList[1] from
            // "stage".
            mainLobbyListInfo = CreateLobbyListInfo(jsonData, "main", new string[] { "mainp", "stage" });
        }

        public void ParseAndUpdateWithVideoSlotList(LitJson.JsonData jsonData)
        {
            videoLobbyListInfo = CreateLobbyListInfo(jsonData, "video", new string[] { "stage" });
        }

        public void ParseAndUpdatefWithClassicSlotList(LitJson.JsonData jsonData)
        {
            classicLobbyListInfo = CreateLobbyListInfo(jsonData, "classic", new string[] { "stage" });
        }

        public void ParseAndUpdatefWithFavoriteSlotList(LitJson.JsonData jsonData)
        {
            favoriteLobbyListInfo = CreateLobbyListInfo(jsonData, "favorite", new string[] { "stage" });
        }

        public void ParseAndUpdateBannerList(LitJson.JsonData jsonData)
        {
            lobbyBannerListInfo = CreateLobbyBannerListInfo(jsonData, "banner");
        }

        public void ParseAndUpdateDailySpin(LitJson.JsonData jsonData)
        {
            // dailySpinRemain belongs to the base model; its Value is set from "enter_remain".
            dailySpinRemain.Value = JsonWrapper.GetULong(jsonData, "enter_remain");
        }

        protected override LobbyListInfo CreateLobbyListInfo(LitJson.JsonData jsonData, string listName, string[] pos)
        {
            LobbyListInfo lobbyListInfo = new LobbyListInfo();
            // With no keys the whole jsonData is read as the array and the result is not sorted;
            // every caller in this class passes at least one key.
            if (pos.Length == 0)
            {
                List<LobbyItemInfo> lobbyItemList = CreateLobbyItemInfoList(jsonData, listName);
                lobbyListInfo.itemList.Add(lobbyItemList);
            }
            else
            {
                for (int i = 0; i < pos.Length; i++)
                {
                    List<LobbyItemInfo> lobbyItemList = CreateLobbyItemInfoList(JsonWrapper.GetArray(jsonData, pos[i]), listName);
                    // List.Sort with no argument uses LobbyItemInfo's default comparison.
                    lobbyItemList.Sort();
                    lobbyListInfo.itemList.Add(lobbyItemList);
                }
            }

            return lobbyListInfo;
        }

        protected override List<LobbyItemInfo> CreateLobbyItemInfoList(LitJson.JsonData dataArr, string listName)
        {
            // The base's lists (premium, new, old, gacha) keep the base's layout and item types:
            // ValidateListItem below knows only its own four lists and left those lists empty.
            if (listName != "main" && listName != "video" && listName != "classic" && listName != "favorite")
            {
                return base.CreateLobbyItemInfoList(dataArr, listName);
            }

            List<LobbyItemInfo> lobbyItemList = new List<LobbyItemInfo>();

            for (int i = 0; i < dataArr.Count; ++i)
            {
                JsonData slotData = dataArr[i];

                if (ValidateListItem(slotData, listName))
                {
                    LobbyItemInfo slotInfo = null;
                    slotInfo = CreateSlotInfo<LobbySlotInfo>(slotData);
                    // CreateSlotInfo returns null for ids below 1000 that have slot version 0, so
                    // such entries are dropped here.
                    if (slotInfo != null)
                        lobbyItemList.Add(slotInfo);
                }
            }

            return lobbyItemList;
        }

        protected override T CreateSlotInfo<T>(JsonData slotData)
        {
            // Activator.CreateInstance needs a public parameterless constructor on T.
            T info = Activator.CreateInstance(typeof(T)) as T;
            info.id = JsonWrapper.GetInt(slotData, "slotid");
            info.order = JsonWrapper.GetInt(slotData, "order");
            info.size = JsonWrapper.GetInt(slotData, "size");

            // All three image addresses are the file name appended to Constants.SLOT_INGAME_URL.
            string mainImageURL = string.Format("{0}{1}", Constants.SLOT_INGAME_URL, JsonWrapper.GetString(slotData, "filename"));
            string tallImageURL = string.Format("{0}{1}", Constants.SLOT_INGAME_URL, JsonWrapper.GetString(slotData, "filename2"));
            string loadingScreenUrl = string.Format("{0}{1}", Constants.SLOT_INGAME_URL, JsonWrapper.GetString(slotData, "loading_img"));
            // Entries of size 2 use the "filename2" image as poster; every other size uses
            // "filename".
            if (info.size == 2 && tallImageURL != null)
            {
                info.posterURL = tallImageURL;
            }
            else
            {
                info.posterURL = mainImageURL;
            }
            info.gameLoadingUrl = loadingScreenUrl;
            info.attribute = GetLobbySlotAttribute(JsonWrapper.GetString(slotData, "status"));
            info.kind = GetLobbySlotKind(JsonWrapper.GetString(slotData, "slot_kind"));
            info.version = SlotDataManager.Instance.GetSlotVersion(info.id);
            info.downloadURL = SlotDataManager.Instance.GetSlotPath(info.id, info.version);
            // hasDownloaded asks Unity's cache whether the bundle at downloadURL with this version
            // is already stored.
            info.hasDownloaded = UnityEngine.Caching.IsVersionCached(info.downloadURL, info.version);
            info.downloadProgress = 0f;

            SlotDataListItem itemPath = SlotDataManager.Instance.GetItem(info.id);
            // When SlotDataManager already holds an image for this id, it becomes the poster
            // sprite covering the whole texture with a centred pivot.
            if (itemPath != null && itemPath.image != null)
            {
                Texture2D texture = SlotDataManager.Instance.GetItem(info.id).image;
                info.poster = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            int version = SlotDataManager.Instance.GetSlotVersion(info.id);
            // For example, id 42 with version 0 gives null, while id 1500 with version 0 is kept.
            // A null here drops the entry from slot lists and leaves a banner's lobbySlotInfo
            // null.
            if(info.id<1000 && version==0)
            {   
                info = null;
            }

            return info;
        }

        private LobbyListInfo CreateLobbyBannerListInfo(LitJson.JsonData jsonData, String param)
        {
            LobbyListInfo lobbyListInfo = new LobbyListInfo();
            // Reads the array under the given key ("banner" from ParseAndUpdateBannerList).
            List<LobbyItemInfo> lobbyItemList = CreateBannerInfoList(JsonWrapper.GetArray(jsonData, param));
            lobbyListInfo.itemList.Add(lobbyItemList);

            return lobbyListInfo;
        }

        protected List<LobbyItemInfo> CreateBannerInfoList(JsonData jsonData)
        {
            List<LobbyItemInfo> lobbyBannerItemList = new List<LobbyItemInfo>();
            // The whole banner array goes into one LobbyBannerInfo, so the list always has exactly
            // one item, however many banners arrive.
            LobbyItemInfo info = CreateBannerInfo(jsonData);
            lobbyBannerItemList.Add(info);
            return lobbyBannerItemList;
        }

        protected override LobbyBannerInfo CreateBannerInfo(JsonData bannerData)
        {
            LobbyBannerInfo info = new LobbyBannerInfo();

            for (int i = 0; i < bannerData.Count; ++i)
            {
                JsonData data = bannerData[i];
                LobbyBannerInfoItem item = new LobbyBannerInfoItem();

                string bannerType = JsonWrapper.GetString(data, "type");
                LobbyBannerType type = LobbyBannerType.NORMAL;

                // Server type strings are matched case-sensitively; unknown or missing types fall
                // back to NORMAL.
                switch (bannerType)
                {
                    case "NORMAL":
                        type = LobbyBannerType.NORMAL;
                        break;
                    case "Sale":
                        type = LobbyBannerType.BUY_COIN;
                        break;
                    case "NewGame":
                        type = LobbyBannerType.SLOT_LINK;
                        break;
                    case "Link":
                        type = LobbyBannerType.WEB_LINK;
                        break;
                    default:
                        type = LobbyBannerType.NORMAL;
                        break;
                }

                if (type == LobbyBannerType.SLOT_LINK)
                {
                    // The "slot" object is read only for NewGame banners. Any exception while
                    // reading it is swallowed, leaving lobbySlotInfo unset, and the banner is
                    // still added.
                    try
                    {
                        JsonData slot = data["slot"];
                        LobbySlotInfo slotInfo = CreateSlotInfo<LobbySlotInfo>(slot);
                        item.lobbySlotInfo = slotInfo;
                    }
                    catch (Exception)
                    {
                    }
                }

                item.type = type;
                item.id = JsonWrapper.GetInt(data, "id");
                // interval falls back to 5.0 when absent.
                item.interval = (float)JsonWrapper.GetDouble(data, "interval", 5.0);
                item.order = JsonWrapper.GetInt(data, "order");

                string imgURL = string.Format("{0}{1}", Constants.SLOT_INGAME_URL, JsonWrapper.GetString(data, "bannerImg"));
                item.imgURL = imgURL;
                item.URL = JsonWrapper.GetString(data, "clickUrl");

                info.bannerInfoItemList.Add(item);
            }

            return info;
        }

        public LobbySlotAttribute GetLobbySlotAttribute(string status)
        {
            // Unknown or missing status gives NONE; "Under Maintenance" and "Coming" both map to
            // MAINTENANCE.
            LobbySlotAttribute attribute = LobbySlotAttribute.NONE;
            switch (status)
            {
                case "Normal":
                    attribute = LobbySlotAttribute.NONE;
                    break;
                case "New":
                    attribute = LobbySlotAttribute.NEW;
                    break;
                case "Featured":
                    attribute = LobbySlotAttribute.FEATURED;
                    break;
                case "Hot":
                    attribute = LobbySlotAttribute.HOT;
                    break;
                case "Under Maintenance":
                    attribute = LobbySlotAttribute.MAINTENANCE;
                    break;
                case "Coming":
                    attribute = LobbySlotAttribute.MAINTENANCE;
                    break;
            }
            return attribute;
        }

        public LobbySlotKind GetLobbySlotKind(string kind)
        {
            // Anything other than "Video", including null, is treated as CLASSIC.
            LobbySlotKind _kind = LobbySlotKind.CLASSIC;
            switch (kind)
            {
                case "Classic":
                    _kind = LobbySlotKind.CLASSIC;
                    break;
                case "Video":
                    _kind = LobbySlotKind.VIDEO;
                    break;
            }
            return _kind;
        }

        private bool ValidateListItem(LitJson.JsonData slotData, string listName)
        {
            bool result = false;
            // A missing slot_kind reads as an empty string so Equals cannot throw; such entries
            // pass only the main and favorite lists.
            string kind = JsonWrapper.GetString(slotData, "slot_kind", string.Empty);

            // Comparisons are case-sensitive; a list name not handled here yields false, so its
            // entries are all rejected.
            switch (listName)
            {
                case "main":
                    result = true;
                    break;

                case "video":
                    if (kind.Equals("Video"))
                    {
                        result = true;
                    }
                    break;

                case "classic":
                    if (kind.Equals("Classic"))
                    {
                        result = true;
                    }
                    break;

                case "favorite":
                    result = true;
                    break;
            }

            return result;
        }
    }
}

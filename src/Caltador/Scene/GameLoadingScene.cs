/*
 * Drives the loading screen between the lobby and a slot game. Awake reads the slot kind, version
 * and lobby slot info from the scene parameters, sets the orientation, caches the initial-bet
 * popup and shows the classic or video info panel. When the base scene calls OnEnterLoadingScene,
 * the code asks the server to enter the slot and makes sure the slot's asset bundle is cached,
 * downloading it through a popup if it is not. It then loads the bundle, builds a
 * CaltadorSlotModel from the bundle data and the entry response, and sends a bet-change request.
 * On success it loads the game scene with the model and both server responses; each failure
 * checked along the way sends the player back to the lobby loading scene.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using Caltador.Lobby;
using Caltador.Net;
using Caltador.Popup;
using Caltador.Slot;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Scene
{
    /// <summary>
    /// Loading scene for one slot game; the progress bar moves forward at each stage of the entry
    /// chain.
    /// </summary>
    public class GameLoadingScene : BaseLoadingScene
    {
        /// <summary>
        /// Progress fractions from 0 to 1, set on the slider in call order: enter request, enter
        /// response, bundle load start, bundle loaded, bet request, game scene load.
        /// </summary>
        const float ENTER_SLOT = 0.1f;
        const float ENTER_SLOT_AFTER = 0.2f;
        const float LOAD_ASSETBUNDLE_START = 0.3f;
        const float LOAD_ASSETBUNDLE_END = 0.5f;
        const float LINE_BET = 0.7f;
        const float LOAD_GAME_SCENE = 1f;

        /// <summary>
        /// Numeric slot id from parameters[0]. It is the key into m_gameInfo and is used for the
        /// server enter request, the slot path and the orientation lookup.
        /// </summary>
        int m_Kind;
        int m_Version;
        /// <summary>
        /// Set in LoadAssetBundle just before the entry data is parsed, then forwarded to the game
        /// scene.
        /// </summary>
        JsonData m_EnterJsonData;
        /// <summary>
        /// Bet-change response, stored only after ParseBetData succeeds and forwarded to the game
        /// scene.
        /// </summary>
        JsonData m_StartBetJsonData;
        int m_InitialBetType = -1;

        /// <summary>
        /// Lobby info for the slot. Its kind picks the classic or video panel, its gameLoadingUrl
        /// supplies the video title image, and it is passed on to the game scene.
        /// </summary>
        LobbySlotInfo m_SlotInfo;

        /// <summary>
        /// Slider and label that UpdateLoading changes together.
        /// </summary>
        [SerializeField] Slider m_progress;
        [SerializeField] Text m_txtProgress;
        
        [Header("Classic")]
        [SerializeField] GameObject m_goClassic;
        [SerializeField] Text m_txtClassicInfo;

        [Header("Video")]
        [SerializeField] GameObject m_goVideo;
        [SerializeField] Text m_txtVideoInfo;
        /// <summary>
        /// Hidden in InitScene and shown only after the title texture download returns a non-null
        /// image.
        /// </summary>
        [SerializeField] RawImage m_rawTitle;
        
        /// <summary>
        /// Description text for each slot kind. InitScene reads it with the indexer, so every kind
        /// that reaches this scene needs an entry. Kinds 33 and 1000 map to an empty string and
        /// show no text.
        /// </summary>
        Dictionary<int, string> m_gameInfo = new Dictionary<int, string>
        {
            {1, "Wild symbols and a lot of combinations pay out \n\nSuddenly, you take Free Spin up to 20"},
            {3, "Caltador symbols pay out from multiplying total bet\nto progressive wins\n\nDuring Free Game, all wins are 2X with a possibility of retrigger"},
            {4, "Caltador symbols pay out from multiplying total bet\nto progressive wins\n\nAdditionally, you can choose three types of Bonus (Free Game)"},
            {5, "Wheels Party Bonus gives you huge win directly \n\nWild symbols and Bonus Games symbols also volume up this party"},
            {6, "Fruits Almighty symbols are not only Wild but also Jackpot \n\nCherry symbols make another chance of winning individually \nand as a combination"},
            {7, "Fruits Almighty symbols function as Wild, individually pay out, \nand make Jackpot \n\nDon't forget Bar symbols' combinations!" },
            {8, "Solar Wild & Lunar Wild will nudge down/up to try to make wins \n\nThere are various Wild combinations too"},
            {9, "Here are diverse ways of winning Jackpot with different payouts \n\n2X and 3X with a combination symbols pay out amazingly"},
            {10, "Wild symbols function as 2X, 3X, and 5X to maximize your wins \n\nIn addition, Wild symbols individually and with a combination pay out"},
            {11, "Not only Four Element symbols as 7 but also any 7 with \na combination make you win  \n\nWild symbols naturally pay out as well "},
            {12, "More Scatters, more Free Games (Up to 50 Free Spins) \n\nDuring Free Game, symbols near Boom Wild can become \nanother Boom Wild as a result of explosion"},
            {14, "Let's clone the reel(s) to make wins more \n\nUsually, 2 reels are identical as being cloned, \nbut it could be 3, 4, or 5 reels"},
            {15, "The special Wild symbols will be locked with two statues \nduring Free Game \n\nCollect golden keys and open the treasure box filled with Coins"},
            {16, "Whenever you win, winning symbols are locked and respin \nfor more wins \n\nDuring the Free Spin, 20 more paylines with \nextended reels also excite you"},
            {17, "Explore space together. Astronomical symbols evolve \nfrom normal symbols  \n\nAnd don't forget Wild symbols will move through reels \nduring Free Game"},
            {18, "Collect 6 or more Pharaoh Coins and take Pharaoh Link  \n\nPharaoh Coins will appear and respin  \n\nLast Chance at the end of Free Game awaits you as well"},
            {19, "During Free Game, symbols can change into buffalo  \n\nHigh-paying buffalo symbols make you win more  \n\nEven there are 2X and 3X Wild symbols"},
            {20, "Cascadings awaken dragons and make you win with one of four different ways. \nDuring Free Game, two dragons are awakened together"},
            {21, "The success of hit triggers Wild \n\nDuring Free Game, three K.O. punches result 5 more rounds \nafter 10 rounds"},
            {22, "When two Scatters appear, a reel will respin one time\nfor expecting another scatter\n\nDuring Free Game, Reel 1 will become River Wild\nand all Wilds will move into it"},
            {23, "Join the Royal Ball Dance with enchanted symbols that pay 2X\nduring Free Game\n\nEnchanted symbols will let you choose and see magical features"},
            {24, "During Free Game, Wild becomes expanding by standing upright\n\nAfter collecting Bonus, explore the world and get Coins & Jackpot"},
            {25, "Extra reel provides more Free Spin, expanding Wild, 2X Wild, symbol change\n\nVarious symbols will make you thrilled"},
            {26, "Collect 6 or more Full Moon symbols and Link Feature will be activated\n\nDuring Free Game, mega symbols will appear in the middle of the reels"},
            {27, "Win 10 Free Games with Scatter payout\n\nAfter collecting Wilds, match three identical Jackpot tickets"},
            {28, "Collect 6 or more Genie's Coin and trigger Coin Feature\n\nMega symbol makes you win big during Free Game"},
            {29, "During Free Game, Wild multiplies the toal win by 2 or 3\n\nAfter collecting gold symbols, animal symbols can change into pig during Free Game"},
            {30, "Collect 5 or more Bonus symbols to activate Link Feature\n\n3 Scatters trigger 8 free spins and the spins can be retriggered"},
            {31, "Bonus symbols appearing on 3 or more reels\nfrom the leftmost activate Coin Feature\n\n3 Scatters trigger 10 free spins and the spins can be retriggered"},
            {32, "Bonus symbols appearing on 3 or more reels\nfrom the leftmost activate Coin Link Feature\n\n3 Scatters trigger 8 free spins and the spins can be retriggered"},
            {33, string.Empty },
            {1000, string.Empty }
        };
        
        /// <summary>
        /// base.Awake runs first. Orientation, the popup cache and the info panel are all set up
        /// before the base scene starts the entry chain through OnEnterLoadingScene.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Parameters are read by position: kind, then version, then LobbySlotInfo.
            if (parameters.Length > 1)
            {
                m_Kind = (int)parameters[0];
                m_Version = (int)parameters[1];
                m_SlotInfo = (LobbySlotInfo)parameters[2];
            }

            // The orientation comes from the slot data entry for m_Kind, not from the lobby info.
            bool isPortrait = Singleton<SlotDataManager>.Instance.GetItem(m_Kind).orientation == SlotOrientationType.PORTRAIT;

            SetOrientation(isPortrait);

            // The popup is cached here and removed again by both LoadGameScene and LoadLobbyScene.
            AddPopupCache();

            InitScene();
        }

        /// <summary>
        /// Shows the panel for the slot's kind with its upper-cased description. Video slots also
        /// start an async download of the title image from the cache.
        /// </summary>
        private void InitScene()
        {
            SwitchScene(m_SlotInfo.kind);
            m_rawTitle.gameObject.SetActive(false);

            if(m_SlotInfo.kind == LobbySlotKind.CLASSIC)
            {
                m_txtClassicInfo.text = m_gameInfo[m_Kind].ToUpper();
            }
            else
            {
                m_txtVideoInfo.text = m_gameInfo[m_Kind].ToUpper();
                GameObjectSingleton<DownloadManager>.Instance.WebDownloadImageInCache(m_SlotInfo.gameLoadingUrl, (value)=> {
                    // A null image means the download gave nothing, so the title stays hidden and
                    // loading goes on without it.
                    if (value != null)
                    {
                        m_rawTitle.texture = value;
                        m_rawTitle.gameObject.SetActive(true);
                    }
                }, false);
            }
        }

        /// <summary>
        /// Each panel is active only for its own kind. A kind that is neither CLASSIC nor VIDEO
        /// leaves both panels hidden.
        /// </summary>
        private void SwitchScene(LobbySlotKind kind)
        {
            m_goClassic.SetActive(kind == LobbySlotKind.CLASSIC);
            m_goVideo.SetActive(kind == LobbySlotKind.VIDEO);
        }
        
        /// <summary>
        /// Registers the InitialBetPopup prefab under its cache id only when no popup is cached
        /// under that id yet, so entering this scene again adds no duplicate.
        /// </summary>
        private void AddPopupCache()
        {
            if (!GameObjectSingleton<PopupManager>.Instance.HasCachedPopup(DEF.CACHED_INITIALBET_POPUP_ID))
            {
                GameObjectSingleton<PopupManager>.Instance.AddPopupCache<InitialBetPopup>(DEF.CACHED_INITIALBET_POPUP_ID, PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + "InitialBetPopup", "InitialBetPopup", 0.3f, 0, false, string.Empty), true);
            }
        }

        private void RemovePopupCache()
        {
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(DEF.CACHED_INITIALBET_POPUP_ID);
        }

        /// <summary>
        /// Base-scene hook that starts the chain: EnterSlot, LoadAssetBundle, SetBetOnInit,
        /// LoadGameScene.
        /// </summary>
        protected override void OnEnterLoadingScene()
        {
            EnterSlot(m_Kind, m_Version);
        }

        /// <summary>
        /// A base-scene failure exits to the lobby through the same path as the failures inside the
        /// chain.
        /// </summary>
        protected override void OnFailedLoadingScene()
        {
            LoadLobbyScene();
        }
       
        /// <summary>
        /// 게임 입장
        /// </summary>
        private void EnterSlot(int kind, int version)
        {
            UpdateLoading(ENTER_SLOT);

            // Both a failed request and a successful one without JSON return to the lobby before
            // any bundle work starts.
            Singleton<CFHTTPManager>.Instance.Send(Singleton<CFHTTPManager>.Instance.MakeSlotEnter(kind), (resp) =>
            {
                if (!resp.isSuccess || resp.json == null)
                {
                    LoadLobbyScene();
                    return;
                }

                UpdateLoading(ENTER_SLOT_AFTER);

                // Forces a full garbage collection after the enter response and before the bundle
                // is checked and loaded.
                GC.Collect();

                string uri = Singleton<SlotDataManager>.Instance.GetSlotPath(kind, version);

                m_InitialBetType = -1;

                // Unity's Caching.IsVersionCached checks whether the bundle at this URL and
                // version is already in the cache. If it is, loading starts at once; if not, the
                // download popup opens.
                if (Caching.IsVersionCached(uri, version))
                {
                    LoadAssetBundle(uri, kind, version, resp.json);
                }
                else
                {
                    // 입장시 다운로드는 수동으로 진행
                    GameObjectSingleton<PopupManager>.Instance.Open<SlotDownloadPopup>(
                        PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + "SlotDownloadPopup", "slotDownload", 0f, 0, false, string.Empty),
                        (p) =>
                        {
                            // The popup is reset for this kind and version. Its result callback
                            // continues to LoadAssetBundle with the captured enter response, or
                            // returns to the lobby on failure.
                            p.Reset(kind, version, (success) =>
                            {
                                if (success)
                                {
                                    LoadAssetBundle(uri, kind, version, resp.json);
                                }
                                else
                                {
                                    LoadLobbyScene();
                                }
                            });
                        }, null);
                }
            });
        }

        /// <summary>
        /// Repeats the cache check and download-popup branch of EnterSlot, but takes the entry JSON
        /// from the caller instead of a fresh enter request.
        /// </summary>
        private void EnterSlotAfterInitBet(string uri, int kind, int version, JsonData jsonData)
        {
            if (Caching.IsVersionCached(uri, version))
            {
                LoadAssetBundle(uri, kind, version, jsonData);
            }
            else
            {
                // 입장시 다운로드는 수동으로 진행
                GameObjectSingleton<PopupManager>.Instance.Open<SlotDownloadPopup>(
                    PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + "SlotDownloadPopup", "slotDownload", 0f, 0, false, string.Empty),
                    (p) =>
                    {
                        p.Reset(kind, version, (success) =>
                        {
                            if (success)
                            {
                                LoadAssetBundle(uri, kind, version, jsonData);
                            }
                            else
                            {
                                LoadLobbyScene();
                            }
                        });
                    }, null);
            }
        }

        /// <summary>
        /// Loads the slot's bundle and reads its SlotDataInfo asset. It then builds and initialises
        /// the model and parses the enter response into it. Each failure after the bundle is loaded
        /// unloads the bundle before returning to the lobby; a failed load goes straight to the
        /// lobby.
        /// </summary>
        private void LoadAssetBundle(string uri, int kind, int version, JsonData jsonData)
        {
            UpdateLoading(LOAD_ASSETBUNDLE_START);

            // The bundle name comes from the kind alone, so the same name is used for Load,
            // GetAsset and UnloadAssets.
            string bundleName = SlotUtil.GetAssetBundleName(kind);

            GameObjectSingleton<AssetBundleManager>.Instance.Load(uri, bundleName, version, Constants.ASSETBUNDLE_DEFAULT_VARIANT, (success) =>
            {
                if (success)
                {
                    UpdateLoading(LOAD_ASSETBUNDLE_END);

                    var slotDataInfo = GameObjectSingleton<AssetBundleManager>.Instance.GetAsset<SlotDataInfo>(bundleName, Constants.ASSETBUNDLE_SLOTDATA_NAME);

                    if (slotDataInfo == null)
                    {
                        UnloadAssets(bundleName);

                        LoadLobbyScene();
                    }
                    else
                    {
                        var model = new CaltadorSlotModel();
                        // The model starts with the user's current coin value.
                        model.Init(slotDataInfo, Singleton<User>.Instance.coin.Value, 100);

                        // Stored before parsing, so the value is already in place when
                        // LoadGameScene builds its parameters.
                        m_EnterJsonData = jsonData;

                        if (model.ParseEnterData(jsonData))
                        {
                            SetBetOnInit(model);
                        }
                        else
                        {
                            UnloadAssets(bundleName);

                            LoadLobbyScene();
                        }
                    }
                }
                else
                {
                    LoadLobbyScene();
                }
            });
        }

        /// <summary>
        /// Passes true to the manager's Unload for this bundle name. It is called only on failure
        /// paths that come after the bundle has loaded.
        /// </summary>
        private void UnloadAssets(string assetBundleName)
        {
            var assetBundleManager = GameObjectSingleton<AssetBundleManager>.Instance;

            assetBundleManager.Unload(assetBundleName, true);
        }

        /// <summary>
        /// Sends the model's starting line bet, bet index, payline count and line bet index as a
        /// bet change. The model itself parses the response, and only a successful parse moves on
        /// to the game scene.
        /// </summary>
        private void SetBetOnInit(CaltadorSlotModel model)
        {
            UpdateLoading(LINE_BET);

            ulong lineBet = model.lineBet.Value;
            int betChans = model.betChansIndex.Value;
            Singleton<CFHTTPManager>.Instance.Send(Singleton<CFHTTPManager>.Instance.MakeSlotBetChange(
                model.kind, model.paylineCount, lineBet, betChans, model.lineBetIndex.Value), (resp) =>
            {
                bool success = model.ParseBetData(resp.json);

                if (success == true)
                {
                    m_StartBetJsonData = resp.json;
                    LoadGameScene(model);
                }
                else
                {
                    // The bundle name is taken from the model here, because only the model reaches
                    // this method.
                    UnloadAssets(model.assetBundleName);

                    LoadLobbyScene();
                }
            });
        }

        /// <summary>
        /// Sets the bar to full and drops the cached popup. The game scene receives, by position,
        /// the model, the enter response, the bet response and the lobby slot info.
        /// </summary>
        private void LoadGameScene(CaltadorSlotModel model)
        {
            UpdateLoading(LOAD_GAME_SCENE);

            RemovePopupCache();

            bool isPortrait = Singleton<SlotDataManager>.Instance.GetItem(model.kind).orientation == SlotOrientationType.PORTRAIT;

            Scene.Load(Constants.SCENE_GAME, new object[] { model, m_EnterJsonData, m_StartBetJsonData, m_SlotInfo });
        }
        
        /// <summary>
        /// Removes the cached popup before leaving and loads the lobby loading scene with an empty
        /// parameter array.
        /// </summary>
        private void LoadLobbyScene()
        {
            RemovePopupCache();
            Scene.Load(Constants.SCENE_LOBBY_LOADING, new object[0]);
        }

        /// <summary>
        /// The label is the fraction times 100; for example, LOAD_ASSETBUNDLE_END (0.5) shows "50
        /// %".
        /// </summary>
        private void UpdateLoading(float value)
        {
            m_progress.value = value;
            m_txtProgress.text = $"{value * 100} %";
        }
    }
}

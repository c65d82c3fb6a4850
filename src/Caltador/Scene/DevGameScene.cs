/*
 * Development slot scene that loads a slot straight from inspector values and can force reel
 * symbols on a spin. OnEnterScene logs in and copies user_core into User. It then enters the slot
 * and loads its bundle, builds a CaltadorSlotModel from the slot data, enter response and current
 * coins, and sends a bet change. Only after that does it pass four parameters to the base
 * OnEnterScene. CachedPopups runs at once, before any of these callbacks. A grid set in the debug
 * editor is attached to the next RequestSlotSpin and then dropped.
 */
using System;
using System.Collections.Generic;
using LitJson;

using JALNEDOR.Slot;
using JALNEDOR.CFDebug;

using Caltador.Gacha;
using Caltador.Slot;
using Caltador.Model;
using Caltador.Net;

using UnityEngine;

namespace Caltador.Scene
{
    public class DevGameScene : GameScene, ISlotHandler
    {
        /// <summary>
        /// Kind used for the slot-enter request; a negative value leaves the scene unloaded.
        /// </summary>
        [SerializeField] private int m_Kind = -1;
        /// <summary>
        /// Bundle number that gives the slot's bundle name, version and path; it is separate from
        /// m_Kind.
        /// </summary>
        [SerializeField] private int m_AssetBundleName;

        private SlotMachine m_TempSlot;

        // The grid laid out in the debug reel editor, sent as debug_syms with the next spin only.
        private int[] m_UserDefinedSymbols;

        /// <summary>
        /// Opens the debug reel editor (Prefabs/Debug/UserDefinedPopup) for this slot; its spin button
        /// keeps the grid for the next spin and closes it.
        /// </summary>
        public void OpenUserDefinedPopup()
        {
            var go = Instantiate(Resources.Load<GameObject>(Constants.RESOURCES_PATH_PREFABS_DEBUG + "UserDefinedPopup"), transform);
            go.SetActive(true);
            go.GetComponent<UserDefinedPopup>().Init(slotModel.kind, slotModel.reelColumn, slotModel.reelRow,
                (presetIndex, symbols) => m_UserDefinedSymbols = symbols, () => Destroy(go));
        }

        /// <summary>
        /// Declared new, so it hides GameScene's method: calls through a GameScene-typed reference
        /// run the base version, while a matching ISlotHandler member, re-listed on this class,
        /// maps here.
        /// </summary>
        public new void RequestSlotSpin(int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback)
        {
            // A pending grid replaces the caller's debug value and array; it is cleared at once so
            // that it applies to a single spin.
            if (m_UserDefinedSymbols != null)
            {
                debug = SlotDataCheatKeyType.USER_DEFINED.ToString();
                userDefinedArr = m_UserDefinedSymbols;
                m_UserDefinedSymbols = null;
            }
            base.RequestSlotSpin(kind, betChansIndex, lineBet, lines, autoSpin, lob, debug, userDefinedArr, callback);
        }

        protected override void Awake()
        {
            m_StartToLoginScene = false;
            base.Awake();

            m_TempSlot = GetComponentInChildren<SlotMachine>();
            if (m_TempSlot != null)
            {
                // The slot placed in the scene is hidden, and the model built from the loaded
                // bundle is passed on instead.
                m_TempSlot.gameObject.SetActive(false);
            }
        }

        protected override void OnEnterScene()
        {
            if (m_Kind < 0)
            {
                return;
            }

            LoginManager.Instance.LogIn(true, (LoginInfo info) =>
            {
                if (info.state == LoginState.COMPLETE)
                {
                    CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeApi(new List<string>
                    {
                        "user_core"
                    }), (CFHTTPResponse apiResp) =>
                    {
                        if (apiResp.isSuccess)
                        {
                            var root = apiResp.json;
                            var core = root["user_core"];
                            var levelInfo = core["level_info"];

                            // Same profile copy as BaseLoadingScene; missing fields become 0.
                            User.Instance.coin.Value = core.GetULong("coin", 0);
                            User.Instance.gem.Value = core.GetULong("gem", 0);
                            User.Instance.level.Value = levelInfo.GetInt("level", 0);
                            User.Instance.xp.Value = levelInfo.GetULong("xp", 0);
                            User.Instance.needXP.Value = levelInfo.GetULong("need_xp", 0);
                            User.Instance.nextXP.Value = levelInfo.GetULong("next_xp", 0);
                            User.Instance.reward.Value = levelInfo.GetULong("reward", 0);
                            User.Instance.nextReward.Value = levelInfo.GetULong("next_reward", 0);

                            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotEnter(m_Kind), (CFHTTPResponse resp) =>
                            {
                                // A failed slot enter stops here with no retry and no return to
                                // the lobby.
                                if (!resp.isSuccess || resp.json == null)
                                {
                                    return;
                                }

                                string tag = SlotUtil.GetAssetBundleName(m_AssetBundleName);
                                // The slot's bundle loads under its tag, as GameLoadingScene loads it.
                                int version = SlotDataManager.Instance.GetSlotVersion(m_AssetBundleName);
                                JALNEDOR.AssetBundleManager.Instance.Load(SlotDataManager.Instance.GetSlotPath(m_AssetBundleName, version), tag, version, Constants.ASSETBUNDLE_DEFAULT_VARIANT, (success) =>
                                {
                                    var model = new CaltadorSlotModel();
                                    // Slot data comes from the bundle just loaded under tag, and
                                    // the starting balance is the coin value set above.
                                    model.Init(JALNEDOR.AssetBundleManager.Instance.GetAsset<SlotDataInfo>(tag, Constants.ASSETBUNDLE_SLOTDATA_NAME), User.Instance.coin.Value, 100);
                                    model.ParseEnterData(resp.json);
                                    // The bet change is sent with the model's values after
                                    // ParseEnterData, and its response is parsed into the same
                                    // model.
                                    CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotBetChange(model.kind, model.paylineCount, model.lineBet.Value, model.betChansIndex.Value, model.lineBetIndex.Value), (betResp) =>
                                    {
                                        model.ParseBetData(betResp.json);
                                        // Four parameters in a fixed order: the model, the enter
                                        // response, the bet response, and null in the last
                                        // position.
                                        m_Parameters = new object[] { model, resp.json, betResp.json, null };
                                        base.OnEnterScene();
                                    });
                                });
                            });
                        }
                        else
                        {
                            // A failed profile request goes back to the lobby, as no slot was loaded.
                            ToLobby();
                        }
                    });
                }
            });

            // Runs right after the login starts, not after it completes.
            CachedPopups();
        }
    }
}

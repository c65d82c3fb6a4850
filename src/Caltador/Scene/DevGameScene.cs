using System.Collections.Generic;

using JALNEDOR.Slot;

using Caltador.Gacha;
using Caltador.Slot;
using Caltador.Model;
using Caltador.Net;

using UnityEngine;

namespace Caltador.Scene
{
    /// <summary>
    /// Test scene that opens a slot machine by kind without going through the login scene,
    /// reloading the user profile first.
    /// </summary>
    public class DevGameScene : GameScene
    {
        [SerializeField] private int m_Kind = -1;
        [SerializeField] private int m_AssetBundleName;

        private SlotMachine m_TempSlot;

        protected override void Awake()
        {
            // Set before base.Awake so the base scene sees it while it initialises.
            m_StartToLoginScene = false;
            base.Awake();

            // A slot placed in the scene for editing is hidden at start.
            m_TempSlot = GetComponentInChildren<SlotMachine>();
            if (m_TempSlot != null)
            {
                m_TempSlot.gameObject.SetActive(false);
            }
        }

        protected override void OnEnterScene()
        {
            // A negative kind, the default, leaves the scene idle.
            if (m_Kind < 0)
            {
                return;
            }

            LoginManager.Instance.LogIn(true, (LoginInfo info) =>
            {
                if (info.state == LoginState.COMPLETE)
                {
                    // Only user_core is requested here; the time bonus and aux data read by the
                    // loading scenes are not reloaded.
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

                            User.Instance.coin.Value = core.GetULong("coin", 0);
                            User.Instance.gem.Value = core.GetULong("gem", 0);
                            User.Instance.level.Value = levelInfo.GetInt("level", 0);
                            User.Instance.xp.Value = levelInfo.GetULong("xp", 0);
                            User.Instance.needXP.Value = levelInfo.GetULong("need_xp", 0);
                            User.Instance.nextXP.Value = levelInfo.GetULong("next_xp", 0);
                            User.Instance.reward.Value = levelInfo.GetULong("reward", 0);
                            User.Instance.nextReward.Value = levelInfo.GetULong("next_reward", 0);

                            // The slot entry request is sent only after the profile has loaded.
                            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotEnter(m_Kind), (CFHTTPResponse resp) =>
                            {
                                if (!resp.isSuccess || resp.json == null)
                                {
                                    return;
                                }

                                string tag = SlotUtil.GetAssetBundleName(m_AssetBundleName);
                            });
                        }
                        else
                        {
                            // A failed profile request leaves the scene through Exit.
                            Exit();
                        }
                    });
                }
            });

            // Runs right after the login request is sent, without waiting for its reply.
            CachedPopups();
        }
    }
}

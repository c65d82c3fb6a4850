/*
 * Development gacha scene that enters the gacha of the kind set in the inspector without going
 * through the loading scenes. Awake clears m_StartToLoginScene before the base Awake and hides any
 * BaseGacha already in the scene. OnEnterScene logs in, sends a slot-enter request for the kind
 * and loads the gacha bundle. It then builds a GachaModel and passes it as the only scene
 * parameter to the base OnEnterScene. A negative kind does nothing, and a failed login or enter
 * request stops without notice.
 */
using Caltador.Gacha;
using Caltador.Net;
using UnityEngine;

namespace Caltador.Scene
{
    public class DevGachaScene : GachaScene
    {
        [SerializeField] private int m_Kind = -1;

        private BaseGacha m_TempGacha;

        protected override void Awake()
        {
            m_StartToLoginScene = false;

            base.Awake();

            m_TempGacha = GetComponentInChildren<BaseGacha>();
            if (m_TempGacha != null)
            {
                m_TempGacha.gameObject.SetActive(false);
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
                    CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotEnter(m_Kind), (CFHTTPResponse resp) =>
                    {
                        if (!resp.isSuccess || resp.json == null)
                        {
                            return;
                        }

                        // Uses the same tag format as GachaLoadingScene, so the bundle is
                        // registered under the same name.
                        string tag = string.Format(Constants.ASSETBUNDLE_GACHA_NAME, m_Kind);
                        // The gacha's bundle loads under its tag, as GachaLoadingScene loads it.
                        int version = GachaDataManager.Instance.GetVersion(m_Kind);
                        GameObjectSingleton<JALNEDOR.AssetBundleManager>.Instance.Load(GachaDataManager.Instance.GetPath(m_Kind, version), tag, version, Constants.ASSETBUNDLE_DEFAULT_VARIANT, (success) =>
                        {
                            var model = new GachaModel();
                            // Starts with 0 gems used and an empty UnlockInfo.
                            model.Init(m_Kind, 0, new UnlockInfo());
                            m_Parameters = new object[] { model };
                            base.OnEnterScene();
                        });
                    });
                }
            });
        }
    }
}

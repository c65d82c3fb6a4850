/*
 * Loading step before the gacha scene. Awake reads the kind, version, gems spent and unlock info
 * from the scene parameters. After the base class has loaded user data, the gacha bundle is loaded
 * only if that version is already cached; a GachaModel is then built and the gacha scene opened.
 * Every failure, including an uncached bundle or a failed user load, goes to the lobby loading
 * scene.
 */
using Caltador.Gacha;
using UnityEngine;

namespace Caltador.Scene
{
    public class GachaLoadingScene : BaseLoadingScene
    {
        private int m_Kind;
        private int m_Version;
        private ulong m_UseGem;
        private UnlockInfo m_UnlockInfo;

        protected override void Awake()
        {
            base.Awake();

            // Fewer than four parameters leave kind 0, version 0, 0 gems and a null unlock info;
            // the casts unbox, so each value must be boxed as exactly int, int, ulong and
            // UnlockInfo, or an InvalidCastException is thrown.
            if (parameters.Length > 3)
            {
                m_Kind = (int)parameters[0];
                m_Version = (int)parameters[1];
                m_UseGem = (ulong)parameters[2];
                m_UnlockInfo = (UnlockInfo)parameters[3];
            }
        }

        protected override void OnEnterLoadingScene()
        {
            EnterGacha(m_Kind, m_Version);
        }

        protected override void OnFailedLoadingScene()
        {
            LoadLobbyScene();
        }

        private void EnterGacha(int kind, int version)
        {
            var uri = GachaDataManager.Instance.GetPath(kind, version);
            // No download happens here: a bundle version that is not in Unity's cache sends the
            // player to the lobby.
            if (Caching.IsVersionCached(uri, version))
            {
                LoadAssetBundle(uri, kind, version);
            }
            else
            {
                LoadLobbyScene();
            }
        }

        private void LoadAssetBundle(string uri, int kind, int version)
        {
            // The tag is built from the kind, which matches the tag DevGachaScene uses.
            var tag = string.Format(Constants.ASSETBUNDLE_GACHA_NAME, kind);
            GameObjectSingleton<JALNEDOR.AssetBundleManager>.Instance.Load(uri, tag, version, Constants.ASSETBUNDLE_DEFAULT_VARIANT, (success) =>
            {
                if (success)
                {
                    var model = new GachaModel();
                    // The gems spent and the unlock info from the parameters go into the model the
                    // gacha scene receives.
                    model.Init(kind, m_UseGem, m_UnlockInfo);

                    LoadGachaScene(model);
                }
                else
                {
                    LoadLobbyScene();
                }
            });
        }

        private void UnloadAssets(string assetBundleName)
        {
            GameObjectSingleton<JALNEDOR.AssetBundleManager>.Instance.Unload(assetBundleName, true);
        }

        private void LoadGachaScene(GachaModel model)
        {
            Scene.Load(Constants.SCENE_GACHA, model);
        }

        private void LoadLobbyScene()
        {
            Scene.Load(Constants.SCENE_LOBBY_LOADING);
        }
    }
}

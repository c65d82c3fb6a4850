/*
 * Shows the gacha whose GachaModel arrives as the first scene parameter. It loads the gacha prefab
 * from the model's asset bundle, parents it under the scene and hands it the model. A missing
 * parameter, prefab or BaseGacha component sends the user to the lobby loading scene, as does the
 * top bar's back button. On destroy it unloads the model's bundle and unsubscribes from the top
 * bar.
 */
using UnityEngine;
using JALNEDOR.Slot;
using Caltador.UI;
using Caltador.Gacha;

namespace Caltador.Scene
{
    public class GachaScene : Scene
    {
        public GachaModel gachaModel { get; protected set; }
        private TopUI m_TopUI;
        public TopUI topUI
        {
            get { return m_TopUI; }
        }
     
        protected override void Start()
        {
            base.Start();
            // The top bar is created in landscape layout under the first Canvas found among the
            // children.
            m_TopUI = TopUI.New(transform.GetComponentInChildren<Canvas>().GetComponent<RectTransform>(), SlotOrientationType.LANDSCAPE);
            m_TopUI.OnBack += OnBackHandler;
        }

        protected override void OnDestroy()
        {
            if(gachaModel != null)
            {
                GameObjectSingleton<JALNEDOR.AssetBundleManager>.Instance.Unload( gachaModel.assetBundleName, true);
            }
            if (m_TopUI != null)
            {
                m_TopUI.OnBack -= OnBackHandler;
            }
        }

        protected override void OnEnterScene()
        {
            base.OnEnterScene();
            if (parameters.Length > 0)
            {
                // The cast requires the first parameter to be a GachaModel; any other type throws
                // InvalidCastException.
                gachaModel = (GachaModel)parameters[0];
            }
            else
            {
                ToLobby();
                return;
            }

            string assetBundleName = gachaModel.assetBundleName;
            string prefabName = Constants.GACHA_PREFAB_NAME;
            GameObject prefab = GameObjectSingleton<JALNEDOR.AssetBundleManager>.Instance.GetGameObject(assetBundleName, prefabName, true);
            if (prefab == null)
            {
                ToLobby();
                return;
            }

            BaseGacha gacha = prefab.GetComponent<BaseGacha>();
            if (gacha == null)
            {
                ToLobby();
                return;
            }
            // Passing false keeps the gacha's local layout when it is reparented under the scene.
            gacha.transform.SetParent(this.transform, false);
            gacha.Init(gachaModel);
        }
 
        private void OnBackHandler()
        {
            ToLobby();
        }

        public void ToLobby()
        {
            Load(Constants.SCENE_LOBBY_LOADING);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Caltador;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// Loads the slot and gacha asset bundles and hands out their assets. In simulation mode
    /// (Constants.ASSETBUNDLE_SIMULATION_MODE) nothing is downloaded: a bundle's assets are the
    /// resources under "AssetBundles/{bundle name}/".
    /// </summary>
    public class AssetBundleManager : GameObjectSingleton<AssetBundleManager>
    {
        private HashSet<string> m_LoadedBundles = new HashSet<string>();

        /// <summary>
        /// Makes the bundle available on a later frame and reports whether it could be.
        /// </summary>
        public void Load(string uri, string assetBundleName, int version, string variant, Action<bool> onComplete)
        {
            StartCoroutine(LoadCoroutine(assetBundleName, onComplete));
        }

        private IEnumerator LoadCoroutine(string assetBundleName, Action<bool> onComplete)
        {
            yield return null;

            bool success = Constants.ASSETBUNDLE_SIMULATION_MODE;
            if (success)
            {
                m_LoadedBundles.Add(assetBundleName);
            }

            onComplete(success);
        }

        /// <summary>
        /// The named asset of a loaded bundle, or null.
        /// </summary>
        public T GetAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            if (!m_LoadedBundles.Contains(assetBundleName))
            {
                return null;
            }

            return Resources.Load<T>(Constants.ASSETBUNDLES_BUILDER_OUTPUTPATH + "/" + assetBundleName + "/" + assetName);
        }

        /// <summary>
        /// A new copy of the named prefab (or the prefab itself when instantiate is false), or null.
        /// </summary>
        public GameObject GetGameObject(string assetBundleName, string assetName, bool instantiate = true)
        {
            GameObject prefab = GetAsset<GameObject>(assetBundleName, assetName);
            if (prefab == null || !instantiate)
            {
                return prefab;
            }

            return Instantiate(prefab);
        }

        /// <summary>
        /// Hands the named prefab to the callback on a later frame.
        /// </summary>
        public void GetGameObjectAsync(string assetBundleName, string assetName, Action<GameObject> onComplete)
        {
            StartCoroutine(GetGameObjectCoroutine(assetBundleName, assetName, onComplete));
        }

        private IEnumerator GetGameObjectCoroutine(string assetBundleName, string assetName, Action<GameObject> onComplete)
        {
            yield return null;
            onComplete(GetGameObject(assetBundleName, assetName, false));
        }

        /// <summary>
        /// Forgets the bundle; its assets are no longer handed out.
        /// </summary>
        public void Unload(string assetBundleName, bool unloadAllLoadedObjects)
        {
            m_LoadedBundles.Remove(assetBundleName);
        }
    }
}

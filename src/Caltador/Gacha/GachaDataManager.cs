using UnityEngine;

namespace Caltador.Gacha
{
    /// <summary>
    /// The prize machines this build ships (Resources/Data/GachaDataList) and the versions of their
    /// asset bundles ("gacha_{kind}" in Resources/Data/AssetBundleData), with the address each
    /// bundle is downloaded from.
    /// </summary>
    public class GachaDataManager : Singleton<GachaDataManager>
    {
        private GachaDataList m_GachaDataList = Resources.Load<GachaDataList>("Data/GachaDataList");
        private AssetBundleData m_AssetBundleData = Resources.Load<AssetBundleData>("Data/AssetBundleData");

        public GachaDataListItem GetItem(int kind)
        {
            return m_GachaDataList.GetItem(kind);
        }

        /// <summary>
        /// The bundle version for this platform, 0 when the machine has no bundle entry.
        /// </summary>
        public int GetVersion(int kind)
        {
            AssetBundleDataItem item = m_AssetBundleData.GetItem(string.Format(Constants.ASSETBUNDLE_GACHA_NAME, kind));
            if (item == null)
            {
                return 0;
            }

            return IsIOS ? item.ios.version : item.android.version;
        }

        /// <summary>
        /// The download address of the machine's bundle, for example
        /// ASSETBUNDLES_URL + "android/gacha/gacha_1.unity3d".
        /// </summary>
        public string GetPath(int kind, int version)
        {
            string platformDir = IsIOS ? Constants.ASSETBUNDLES_DIR_IOS : Constants.ASSETBUNDLES_DIR_ANDROID;
            return Constants.ASSETBUNDLES_URL + platformDir + Constants.ASSETBUNDLES_DIR_GACHA
                + string.Format(Constants.ASSETBUNDLE_GACHA_NAME, kind) + "." + m_GachaDataList.assetBundleGachaVariant;
        }

        private static bool IsIOS
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer; }
        }
    }
}

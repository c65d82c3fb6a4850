using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot
{
    /// <summary>
    /// The slots this build ships (Resources/Data/SlotDataList) and the versions of their asset
    /// bundles (Resources/Data/AssetBundleData), with the address each bundle is downloaded from.
    /// </summary>
    public class SlotDataManager : Singleton<SlotDataManager>
    {
        private SlotDataList m_SlotDataList = Resources.Load<SlotDataList>("Data/SlotDataList");
        private AssetBundleData m_AssetBundleData = Resources.Load<AssetBundleData>("Data/AssetBundleData");

        /// <summary>
        /// Null when the build does not ship the slot.
        /// </summary>
        public SlotDataListItem GetItem(int kind)
        {
            return m_SlotDataList.GetItem(kind);
        }

        /// <summary>
        /// The bundle version for this platform, 0 when the slot has no bundle entry.
        /// </summary>
        public int GetSlotVersion(int kind)
        {
            AssetBundleDataItem item = m_AssetBundleData.GetItem(SlotUtil.GetAssetBundleName(kind));
            if (item == null)
            {
                return 0;
            }

            return IsIOS ? item.ios.version : item.android.version;
        }

        /// <summary>
        /// The download address of the slot's bundle, for example
        /// ASSETBUNDLES_URL + "android/slot/slot_1000.unity3d"; the version is given to the cache
        /// alongside it.
        /// </summary>
        public string GetSlotPath(int kind, int version)
        {
            string platformDir = IsIOS ? Constants.ASSETBUNDLES_DIR_IOS : Constants.ASSETBUNDLES_DIR_ANDROID;
            return Constants.ASSETBUNDLES_URL + platformDir + m_SlotDataList.assetBundleSlotPath
                + SlotUtil.GetAssetBundleName(kind) + "." + m_SlotDataList.assetBundleSlotVariant;
        }

        private static bool IsIOS
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer; }
        }
    }
}

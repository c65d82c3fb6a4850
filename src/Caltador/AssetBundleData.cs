/*
 * Keeps build records for asset bundles in a Unity asset: each item is keyed by name and holds a
 * version, date and file-size string for iOS, Android and WebGL. Lookups scan the list in order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Caltador
{
    public class AssetBundleData : ScriptableObject
    {
        public List<AssetBundleDataItem> assetBundleDataItemList = new List<AssetBundleDataItem>();

        /// <summary>
        /// Case-sensitive ordinal scan. A null name matches an item whose name is also null.
        /// </summary>
        public bool Contains(string assetBundleName)
        {
            for (int i = 0 ; i < assetBundleDataItemList.Count ; ++i)
            {
                if (string.Equals(assetBundleDataItemList[i].name, assetBundleName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first match, so when names repeat, later entries are never returned. Returns
        /// null when there is no match.
        /// </summary>
        public AssetBundleDataItem GetItem(string assetBundleName)
        {
            for (int i = 0; i < assetBundleDataItemList.Count; ++i)
            {
                if (string.Equals(assetBundleDataItemList[i].name, assetBundleName))
                {
                    return assetBundleDataItemList[i];
                }
            }

            return null;
        }
    }

    [Serializable]
    public class AssetBundleDataItem
    {
        public string name;
        public  AssetBundleDataItemDetail ios = new AssetBundleDataItemDetail();
        public AssetBundleDataItemDetail android = new AssetBundleDataItemDetail();
        public AssetBundleDataItemDetail webGL = new AssetBundleDataItemDetail();
    }

    [Serializable]
    public class AssetBundleDataItemDetail
    {
        public int version;
        public string date;
        public string fileSize;
    }
}

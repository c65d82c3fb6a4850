using System;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Gacha
{
    /// <summary>
    /// The prize machines (gacha) this build ships, with their lobby posters.
    /// </summary>
    public class GachaDataList : ScriptableObject
    {
        public List<GachaDataListItem> gachaList = new List<GachaDataListItem>();
        public string assetBundleGachaVariant = "unity3d";

        /// <summary>
        /// Null when the build does not ship that machine.
        /// </summary>
        public GachaDataListItem GetItem(int kind)
        {
            return gachaList.Find(item => item.kind == kind);
        }
    }

    [Serializable]
    public class GachaDataListItem
    {
        public int kind;
        public string name;
        public Texture2D image;
    }
}

/*
 * Holds the settings for opening a popup, built by one of two factories: one for a Resources path
 * and one for a file inside an asset bundle, and both set the other fields from the same optional
 * arguments.
 */
namespace JALNEDOR.Popup
{
    public struct PopupOptions
    {
        public string id;
        public string assetBundleName;
        /// <summary>
        /// Holds the Resources path or, for asset-bundle popups, the file name within the bundle,
        /// as pathType tells.
        /// </summary>
        public string path;
        public int popupLayer;
        public bool ignoreBlock;
        public string groupName;
        public float backgroundAlpha;
      
        public PopupPathType pathType;
       
        static public PopupOptions New(string resourcePath, string id = "", float backgroundAlpha = 0, int popupLayer = 0, bool ignoreBlock = false, string groupName = "")
        {
            // assetBundleName is left null here, since only the asset-bundle factory sets it.
            return new PopupOptions
            {
               id = id,
               pathType = PopupPathType.RESOURCES,
               path = resourcePath,
               backgroundAlpha = backgroundAlpha,
               popupLayer = popupLayer,
               ignoreBlock = ignoreBlock,
               groupName = groupName
            };
        }

        static public PopupOptions New(string assetBundleName, string fileName, string id = "", float backgroundAlpha = 0, int popupLayer = 0, bool ignoreBlock = false, string groupName = "")
        {
            return new PopupOptions
            {
                id = id,
                pathType = PopupPathType.ASSETS_BUNDLE,
                assetBundleName = assetBundleName,
                path = fileName,
                backgroundAlpha = backgroundAlpha,
                popupLayer = popupLayer,
                ignoreBlock = ignoreBlock,
                groupName = groupName
            };
        }
    }
}

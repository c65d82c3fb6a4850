/*
 * Holds the shared string constants for the game: outside page links, lobby and general UI prefab
 * names, slot status, mode and kind labels, lobby list keys, and popup identifiers. The class has
 * no behaviour; callers compare or look up against these exact strings, so any edit must match the
 * name of the prefab, popup or data value it refers to, including case and spacing.
 */
namespace Caltador
{
    public class DEF
    {
        /// <summary>
        /// Const strings are copied into every assembly that reads them at compile time, so
        /// changing one of these values needs those assemblies rebuilt as well.
        /// </summary>
        public const string URL_CONTACT_SUPPORT = "http://www.gamestudio.example/contact_support.php";
        public const string URL_FB_FANPAGE = "https://www.facebook.com/examplegamespage/";
        public const string URL_TERMS_OF_SERVICE = "http://www.gamestudio.example/terms_of_service.html";
        public const string URL_PRIVACY_POLICY = "http://www.gamestudio.example/privacy_policy.html";

        // LOBBY PREFABS
        public const string PREFABS_LOBBY_SLOT_DIVIDER = "LobbySlotDividerBar";
        public const string PREFABS_LOBBY_SLOT_EMPTY = "LobbySlotEmptyBar";
        public const string PREFABS_LOBBY_SLOT_ITEM = "LobbySlotItem";
        public const string PREFABS_LOBBY_SLOT_ITEM_S1 = "LobbySlotItem_s1";
        public const string PREFABS_LOBBY_SLOT_ITEM_S2 = "LobbySlotItem_s2";
        public const string PREFABS_LOBBY_BANNER_ITEM = "LobbyBannerItem";
        public const string PREFABS_LOBBY_BOTTOM_UI = "GeneralLobbyBottomUI_new";
        public const string PREFABS_LOBBY_ITEM_CONTAINER_S = "LobbyItemContainer_s";
        public const string PREFABS_LOBBY_ITEM_CONTAINER_SC = "LobbyItemContainer_sc";
        public const string PREFABS_BANNER_ITEM_CONTAINER_S = "BannerItemContainer_s2";
        public const string PREFABS_MEMBERSHIP_ITEM = "MembershipItem";
        public const string PREFABS_GENERAL_BOTTOM_UI = "LandscapeGeneralBottomUI_new";
        /// <summary>
        /// The _PHONEX variants sit beside their plain counterparts, and each pair names a separate
        /// prefab for the same bottom or top bar.
        /// </summary>
        public const string PREFABS_GENERAL_BOTTOM_UI_PHONEX = "LandscapeGeneralBottomUI_new_phoneX";
        public const string PREFABS_GENERAL_TOP_UI = "LandscapeGeneralTopUI_new";
        public const string PREFABS_GENERAL_TOP_UI_PHONEX = "LandscapeGeneralTopUI_new_phoneX";

        /// <summary>
        /// Slot status labels are case-sensitive exact strings, and the maintenance label contains
        /// a space, so compare against these constants rather than retyped text.
        /// </summary>
        public const string S_STATUS_NORMAL = "Normal";
        public const string S_STATUS_NEW = "New";
        public const string S_STATUS_FEATURED = "Featured";
        public const string S_STATUS_HOT = "Hot";
        public const string S_STATUS_UNDER = "Under Maintenance";
        public const string S_STATUS_COMING = "Coming";

        /// <summary>
        /// Slot mode values are lowercase, unlike the capitalised status and kind labels around
        /// them.
        /// </summary>
        public const string SLOT_MODE_NORMAL = "normal";
        public const string SLOT_MODE_FREE = "freespin";

        public const string S_KIND_CLASSIC = "Classic";
        public const string S_KIND_VIDEO = "Video";

        /// <summary>
        /// Keys for the lobby's lists, also lowercase; "main", "video", "classic" and "favorite"
        /// are the four values defined here.
        /// </summary>
        public const string LOBBY_LIST_MAIN = "main";
        public const string LOBBY_LIST_VIDEO = "video";
        public const string LOBBY_LIST_CLASSIC = "classic";
        public const string LOBBY_LIST_FAVORITE = "favorite";

        #region // POPUP ID
        /// <summary>
        /// Unlike the consts above, these are static readonly fields, so their values are read at
        /// run time and are not copied into callers.
        /// </summary>
        public static readonly string CACHED_MENU_POPUP_ID = "TopMenuPopup";

        //SHOP POPUP
        public static readonly string CACHED_SHOP_POPUP_ID = "ShopPopup";
        public static readonly string CACHED_MENU_SETTINGS_POPUP_ID = "MenuSettingsPopup";
        public static readonly string CACHED_MENU_RATEUS_POPUP_ID = "MenuRateUsPopup";
        public static readonly string CACHED_MENU_ABOUT_POPUP_ID = "MenuAboutPopup";
        public static readonly string CACHED_MEMBERSHIP_POPUP_ID = "MembershipPopup";
        public static readonly string CACHED_MEMBERSHIP_CLASSUP_POPUP_ID = "MembershipClassUpPopup";
        public static readonly string CACHED_INBOX_POPUP_ID = "InboxPopup";
        public static readonly string CACHED_QUEST_POPUP_ID = "DailyQuestPopup";
        public static readonly string CACHED_NETWORK_LOADING_POPUP_ID = "NetLoadingPopup";
        public static readonly string CACHED_COINSHOP_POPUP_ID = "CoinShopPopup";
        public static readonly string CACHED_PIGGYBANK_POPUP_ID = "PiggyBankPopup";
        public static readonly string CACHED_FB_CONNECT_POPUP_ID = "FBConnectPopup";
        public static readonly string CACHED_SURPRISE_BONUS_POPUP_ID = "SurpriseBonusPopup";
        public static readonly string CACHED_WELCOME_BONUS_POPUP_ID = "WelcomeBonusPopup";
        public static readonly string CACHED_THANKS_PURCHASE_POPUP_ID = "ThanksPurchasePopup";
        public static readonly string CACHED_DAILY_STAMP_POPUP_ID = "DailyStampPopup";
        public static readonly string CACHED_DAILY_SPIN_POPUP_ID = "DailySpinPopup";
        public static readonly string CACHED_INITIALBET_POPUP_ID = "InitialBetPopup";
        public static readonly string CACHED_NOTICE_POPUP_ID = "NoticeErrorPopup";
        public static readonly string CACHED_SELECT_POPUP_ID = "SelectPopup";
        public static readonly string CACHED_COMMON_POPUP_ID = "CommonPopup";
        public static readonly string CACHED_DEAL_POPUP_ID = "DealPopup";
        /// <summary>
        /// Kept in the popup group even though its name has no _ID suffix like the others.
        /// </summary>
        public static readonly string CACHED_LOBBY_POPUP = "LobbyLaunchPopup";
        public static readonly string CACHED_SLOT_WIN_POPUP_ID = "SlotWinPopup";
        public static readonly string CACHED_FREERESULT_POPUP_ID = "FreeResultPopup";
        #endregion
    }
}

/*
 * Creates and initializes the lobby item prefab that matches an info's runtime type. Banners,
 * premium slots, gacha entries and slots each get their own prefab, and slots also choose a prefab
 * by size. Gacha items get the download prefix "gacha", and both slot kinds get "slot".
 */
using UnityEngine;

namespace Caltador.Lobby
{
	public class LobbyItemManager : Singleton<LobbyItemManager>
	{
		LobbyItemManager(){}

		public LobbyBaseItem Get(LobbyBaseView view, LobbyItemInfo itemInfo)
		{
			LobbyBaseItem item = null;

		    // The order of checks matters because of inheritance. A premium slot info is also a
		    // slot info, so it must be tested before the plain slot case.
		    if (itemInfo is LobbyBannerInfo)
			{
		        string resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbyBannerItem";
		        item = GameObject.Instantiate(Resources.Load
					(resourcePath) as GameObject).GetComponent<LobbyBannerItem>();
				(item as LobbyBannerItem).Init(view, itemInfo as LobbyBannerInfo);
			}
		    else if (itemInfo is LobbyPremiumSlotInfo)
		    {
                string resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbyPremiumSlotItem";
                item = GameObject.Instantiate(Resources.Load
                    (resourcePath) as GameObject).GetComponent<LobbyPremiumSlotItem>();
                (item as LobbyPremiumSlotItem).Init(view, itemInfo as LobbyPremiumSlotInfo, "slot");
            }
		    else if (itemInfo is LobbyGachaInfo)
		    {
                string resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbyGachaItem";
                item = GameObject.Instantiate(Resources.Load
                    (resourcePath) as GameObject).GetComponent<LobbyGachaItem>();
                (item as LobbyGachaItem).Init(view, itemInfo as LobbyGachaInfo, "gacha");
            }
		    else if (itemInfo is LobbySlotInfo)
		    {
		        string resourcePath = string.Empty;
                // Size 1 uses the small slot prefab; every other size uses the size-2 prefab.
                if (itemInfo.size == 1)
                {
                    resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbySlotItem_s1";
                }
                else
                {
                    resourcePath = Constants.RESOURCES_PATH_PREFABS_UI + "LobbySlotItem_s2";
                }
				
		        item = GameObject.Instantiate(Resources.Load
					(resourcePath) as GameObject).GetComponent<LobbySlotItem>();
				(item as LobbySlotItem).Init(view, itemInfo as LobbySlotInfo, "slot");
			}
			// Infos that match none of the cases, such as a plain item info, return null.
			return item;
		}
	}
}

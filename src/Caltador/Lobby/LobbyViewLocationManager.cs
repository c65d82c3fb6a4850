using System.Collections.Generic;

namespace Caltador.Lobby
{
    /// <summary>
    /// Remembers where each lobby tile sits (view, list entry, place in its container), so banners
    /// and launch notices can go to a slot, and the lobby can return to the tile the player left
    /// from (Save).
    /// </summary>
    public static class LobbyViewLocationManager
    {
        public struct LobbyItemLocation
        {
            public string viewID;
            public int listIndex;
            public int subIndex;
        }

        static Dictionary<LobbyItemType, Dictionary<int, LobbyItemLocation>> s_Locations = new Dictionary<LobbyItemType, Dictionary<int, LobbyItemLocation>>();
        static LobbyItemType s_SavedType;
        static int s_SavedID = -1;

        /// <summary>
        /// The tile the player leaves the lobby from; the next lobby returns to it.
        /// </summary>
        public static void Save(LobbyItemType type, int id)
        {
            s_SavedType = type;
            s_SavedID = id;
        }

        /// <summary>
        /// A tile shown in several views keeps the first view that registered it, except that the
        /// same view registering again (a new lobby) updates it.
        /// </summary>
        public static void AddItemLocation(LobbyItemType type, string viewID, int itemId, int listIndex, int subIndex)
        {
            Dictionary<int, LobbyItemLocation> dic;
            if (!s_Locations.TryGetValue(type, out dic))
            {
                dic = new Dictionary<int, LobbyItemLocation>();
                s_Locations.Add(type, dic);
            }

            LobbyItemLocation old;
            if (dic.TryGetValue(itemId, out old) && old.viewID != viewID)
            {
                return;
            }

            dic[itemId] = new LobbyItemLocation { viewID = viewID, listIndex = listIndex, subIndex = subIndex };
        }

        /// <summary>
        /// An unknown tile gives a location with an empty viewID.
        /// </summary>
        public static LobbyItemLocation GetItemLocation(LobbyItemType type, int id)
        {
            Dictionary<int, LobbyItemLocation> dic;
            LobbyItemLocation location;
            if (s_Locations.TryGetValue(type, out dic) && dic.TryGetValue(id, out location))
            {
                return location;
            }
            return new LobbyItemLocation { viewID = string.Empty };
        }

        /// <summary>
        /// The location of the tile saved by Save, once: the saved tile is forgotten.
        /// </summary>
        public static LobbyItemLocation TakeSavedLocation()
        {
            if (s_SavedID < 0)
            {
                return new LobbyItemLocation { viewID = string.Empty };
            }
            LobbyItemLocation location = GetItemLocation(s_SavedType, s_SavedID);
            s_SavedID = -1;
            return location;
        }
    }
}

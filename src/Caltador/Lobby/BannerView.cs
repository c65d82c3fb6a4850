using UnityEngine;

namespace Caltador.Lobby
{
    /// <summary>
    /// The place of a list view's banner carousel; holds the container its banners go into.
    /// </summary>
    public class BannerView : MonoBehaviour
    {
        public LobbyItemContainer Container { get; set; }
    }
}

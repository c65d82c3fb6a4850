/*
 * Base for lobby items, holding their view and RectTransform, which Init sets. listView is copied
 * only from a LobbyListView view, so with any other view it stays null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNEDOR.UI;
using JALNEDOR.Slot;
 
namespace Caltador.Lobby
{
    [RequireComponent(typeof(RectTransform))]
    public class LobbyBaseItem : UIBehaviour
    {
        public LobbyBaseView view { get; private set; }
        [HideInInspector]
        public ListView listView;
        public RectTransform rectTransform { get; private set; }

        public virtual void Init(LobbyBaseView view)
        {
            this.view = view;
            this.rectTransform = GetComponent<RectTransform>();
            if(view is LobbyListView)
            {
                this.listView = ((LobbyListView)view).listView;
            }
        }

    }
}

/*
 * Base for lobby UI components: in Start it gets the LobbyScene component from the running scene
 * and caches its model and top UI for subclasses, leaving both null when there is no such
 * component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Caltador.Lobby
{
    public class LobbyUIBehaviour : UIBehaviour
    {
        protected CaltadorLobbyModel model { get; private set; }
        protected Caltador.UI.TopUI topUI { get; private set; }

        /// <summary>
        /// Subclasses that override Start must call base.Start, or model and topUI stay null.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            var lobbyScene = Caltador.Scene.Scene.runningScene.GetComponent<Caltador.Scene.LobbyScene>();
            if (lobbyScene != null)
            {
                model = lobbyScene.model;
                topUI = lobbyScene.topUI;
            }
        }
    }
}

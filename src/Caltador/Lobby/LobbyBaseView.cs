 /*
  * Abstract base for lobby views. Init stores the model and controller and asks the controller for
  * this view's id. OnFocus and OnEnter are empty virtual hooks here.
  */
 using Caltador.Net;
using UnityEngine;

namespace Caltador.Lobby
{
    public abstract class LobbyBaseView : MonoBehaviour
    {
        public CaltadorLobbyModel model { get; private set; }
        public LobbyViewController lobbyViewController { get; private set; }
        public string id { get; private set; }
        public virtual void Init(CaltadorLobbyModel model, LobbyViewController lobbyViewController)
        {
            this.lobbyViewController = lobbyViewController;
            this.model = model;
            this.id = lobbyViewController.GetLobbyViewID(this);
        }

        public virtual void OnFocus(bool value)
        {
             
        }
    
        public virtual void OnEnter()
        {
            
        }
    }
}

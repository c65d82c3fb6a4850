/*
 * Premium slot entry with download and unlock elements. Init keeps the slot info and hides both
 * elements for UPDATE slots; Execute records the slot in LobbyViewLocationManager and then loads
 * the game loading scene with the slot's id, version and info.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Caltador.Lobby
{
	public class LobbyPremiumSlotItem : LobbyUnlockItem
    {
        private LobbySlotInfo m_SlotInfo;

        public void Init(LobbyBaseView view, LobbyPremiumSlotInfo info, string downloadID)
        {
            base.Init(view, info, downloadID);

            m_SlotInfo = info;

            // UPDATE is what GetLobbySlotAttribute returns for a kind SlotDataManager has no item
            // for; such slots show neither element.
            if (info.attribute == LobbySlotAttribute.UPDATE)
            {
                m_DownloadElement.gameObject.SetActive(false);
                m_UnlockElement.gameObject.SetActive(false);
            }
        }

        protected override void Execute()
        {
            LobbyViewLocationManager.Save(LobbyItemType.SLOT, m_SlotInfo.id);
            // GameLoadingScene reads three parameters, the slot info the third.
            Caltador.Scene.Scene.Load(Constants.SCENE_GAME_LOADING, m_SlotInfo.id, m_SlotInfo.version, m_SlotInfo);
        }
    }
}

using Caltador.Net;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Gacha
{
    /// <summary>
    /// The prize machine of a gacha bundle's "Gacha" prefab: each draw costs the model's useGem.
    /// The server answers with the reel, the reward and the premium unlock gauge; when the slot
    /// being unlocked comes into the unlocked list, the unlock popup offers to go to it. A draw the
    /// server refuses (too few gems) brings no result, and the model ignores it.
    /// </summary>
    public class BaseGacha : MonoBehaviour
    {
        [SerializeField]
        private Button m_DrawButton;
        [SerializeField]
        private Text m_GemText;
        [SerializeField]
        private Text m_ResultText;
        [SerializeField]
        private Text m_GaugeText;

        private GachaModel m_Model;
        private bool m_Drawing;

        public void Init(GachaModel model)
        {
            m_Model = model;
            m_DrawButton.onClick.AddListener(Draw);
            UpdateView();
        }

        public void Draw()
        {
            if (m_Drawing)
            {
                return;
            }

            m_Drawing = true;
            int[] lastReel = m_Model.gachaReel;
            int unlockingSlot = m_Model.unlockInfo.slotID;
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeGacha(m_Model.kind), resp =>
            {
                m_Drawing = false;
                if (resp.json == null)
                {
                    return;
                }

                m_Model.ParseAndUpdateGacha(resp.json);
                if (m_Model.gachaReel == lastReel)
                {
                    return;
                }

                Singleton<User>.Instance.gem.Value = m_Model.userGem;
                Singleton<User>.Instance.coin.Value = m_Model.userCoin;
                UpdateView();

                if (unlockingSlot > 0 && m_Model.unlockInfo.unlockedList.Contains(unlockingSlot))
                {
                    PopupManager.Instance.Open<GachaUnlockPopup>(PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + "GachaUnlockPopup"), popup => popup.Init(unlockingSlot));
                }
            });
        }

        private void UpdateView()
        {
            m_GemText.text = string.Format("GEMS {0} (DRAW {1})", m_Model.userGem, m_Model.useGem);
            m_GaugeText.text = string.Format("UNLOCK {0}/{1}", m_Model.unlockInfo.gauge, m_Model.unlockInfo.maxGauge);
            if (m_Model.gachaReel != null)
            {
                m_ResultText.text = string.Format("{0}: +{1} COINS +{2} GEMS +{3} GAUGE", string.Join(" ", m_Model.gachaReel),
                    m_Model.rewardCoin, m_Model.rewardGem, m_Model.rewardGauge);
            }
        }
    }
}

using Caltador.Lobby;
using Caltador.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    /// <summary>
    /// One membership class card in the membership popup: its title, the points that reach it and
    /// its bonus, with a mark on the player's own class.
    /// </summary>
    public class MembershipItem : MonoBehaviour
    {
        [SerializeField] private Text m_txtTitle;
        [SerializeField] private Text m_txtPoint;
        [SerializeField] private Text m_txtBonus;
        [SerializeField] private GameObject m_goMyClass;
        [SerializeField] private GameObject m_goBgEffect;

        public void Init(MembershipPopup popup)
        {
            m_goMyClass.SetActive(false);
            m_goBgEffect.SetActive(false);
        }

        public void UpdateData(MembershipItemInfo info, MembershipMyInfo myInfo)
        {
            m_txtTitle.text = info.title.ToUpper();
            m_txtPoint.text = info.startPoint.ToString("#,#0") + " POINTS";
            m_txtBonus.text = info.bonus.ToString("#,#0");
            m_goMyClass.SetActive(myInfo != null && myInfo.myClass == info.id);
        }

        /// <summary>
        /// Replays the card's background effect when the card is selected.
        /// </summary>
        public void PlayBgEffect(int index)
        {
            m_goBgEffect.SetActive(false);
            m_goBgEffect.SetActive(true);
        }
    }
}

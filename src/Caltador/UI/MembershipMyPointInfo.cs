using Caltador.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    /// <summary>
    /// The bubble with the player's membership points: class, points of this month and of the six
    /// before, and the points still needed for the next class.
    /// </summary>
    public class MembershipMyPointInfo : MonoBehaviour
    {
        [SerializeField] private Text m_txtClass;
        [SerializeField] private Text m_txtMyPoint;
        [SerializeField] private Text m_txtThisPoint;
        [SerializeField] private Text m_txtPrev6Point;
        [SerializeField] private Text m_txtNext;

        public void Init(MembershipMyInfo info)
        {
            // Class 0 (no purchase yet) is shown as the first class.
            m_txtClass.text = info.myClass > 0 ? ((MembershipTier)info.myClass).ToString().ToUpper() : "BRONZE";
            m_txtMyPoint.text = info.myPoint.ToString("#,#0");
            m_txtThisPoint.text = info.thisPoint.ToString("#,#0");
            m_txtPrev6Point.text = info.prev6Point.ToString("#,#0");
            int left = Mathf.Max(0, info.nextPoint - info.myPoint);
            m_txtNext.text = info.nextClass > info.myClass
                ? string.Format("{0} MORE POINTS TO {1}", left.ToString("#,#0"), ((MembershipTier)info.nextClass).ToString().ToUpper())
                : string.Empty;
        }
    }
}

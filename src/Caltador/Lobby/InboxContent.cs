/*
 * Base for inbox content panels. Init records whether the current user is a guest for the Guest
 * property, which reads true until Init runs.
 */
using UnityEngine;

namespace Caltador.Lobby {
    public class InboxContent : MonoBehaviour {
        private bool m_isGuest = true;

        public bool Guest { get { return m_isGuest; } }

        public virtual void Init(int dataCount = 0) {
            m_isGuest = Singleton<User>.Instance.isGuest;
        }

        protected virtual void UpdateData() { }
    }
}

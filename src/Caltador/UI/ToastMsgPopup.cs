using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// An information bubble over its button: Init shows it, and it closes by itself after a few
    /// seconds or when Close is called.
    /// </summary>
    public class ToastMsgPopup : MonoBehaviour
    {
        [SerializeField]
        float m_ShowSeconds = 3f;

        public void Init()
        {
            gameObject.SetActive(true);
            CancelInvoke("Close");
            Invoke("Close", m_ShowSeconds);
        }

        public void Close()
        {
            CancelInvoke("Close");
            gameObject.SetActive(false);
        }
    }
}

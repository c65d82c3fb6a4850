/*
 * Shows the user's gem count, setting the first value without animation and animating each later
 * distinct change.
 */
using UnityEngine;
using UniRx;

namespace Caltador.UI
{
    public class MyGemHUD : MonoBehaviour
    {
        #region Variable

        [SerializeField] JALNEDOR.UI.AnimatedNumberCount m_MyGemText;

        bool m_IsFirst;

        #endregion

        #region MonoBehavior

        void Start()
        {
            m_IsFirst = true;
            User.Instance.gem.AsObservable().DistinctUntilChanged().Subscribe(myGem =>
            {
                var coinVal = (long)myGem;

                // m_IsFirst starts true, so the value present at subscription is shown
                // immediately.
                m_MyGemText.SetNumber(coinVal, !m_IsFirst);

                if (m_IsFirst)
                {
                    m_IsFirst = false;
                }

            }).AddTo(gameObject);
        }

        #endregion
    }
}

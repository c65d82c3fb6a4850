/*
 * Shows the user's coins, setting the first value directly and animating later changes. A coin
 * sound plays only when coins rise after the first value and the lobby sound instance exists.
 */
using Caltador.Lobby;
using UnityEngine;
using UniRx;

namespace Caltador.UI
{
    public class MyCoinHUD : MonoBehaviour
    {
        #region Variable

        [SerializeField] JALNEDOR.UI.AnimatedNumberCount m_MyCoinText;

        bool m_IsFirst;
        long m_PrevCoin;

        #endregion

        #region MonoBehavior

        void Start()
        {
            m_IsFirst = true;
            User.Instance.coin.AsObservable().DistinctUntilChanged().Subscribe(myCoin =>
            {
                var coinVal = (long)myCoin;

                m_MyCoinText.SetNumber(coinVal, !m_IsFirst);

                if (m_IsFirst)
                {
                    m_IsFirst = false;
                }
                else if(coinVal > m_PrevCoin)
                {
                    if(CaltadorLobbySound.Instance != null)
                        CaltadorLobbySound.Instance.PlayCoinGetSFX();
                }

                // Kept so the next change can be compared against it; for example, 100 then 150
                // plays the sound, but 150 then 120 does not.
                m_PrevCoin = coinVal;

            }).AddTo(gameObject);
        }

        #endregion
    }
}

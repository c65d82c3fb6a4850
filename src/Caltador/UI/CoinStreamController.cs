using System;
using Caltador.Lobby;
using DG.Tweening;
using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// Coins flying from a reward to the coin counter; when they land the reward is added to the
    /// player's coins, then the stream removes itself and calls onComplete.
    /// </summary>
    public class CoinStreamController : MonoBehaviour
    {
        [SerializeField]
        float m_Duration = 1f;

        public void CoinStreamPlay(Action onComplete, Vector3 from, Vector3 to, ulong coin)
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayCoinStreamStartSFX();
            }

            transform.position = from;
            DOTween.To(() => 0f, (t) => transform.position = Vector3.Lerp(from, to, t), 1f, m_Duration).OnComplete(() =>
            {
                if (CaltadorLobbySound.Instance != null)
                {
                    CaltadorLobbySound.Instance.PlayCoinGetSFX();
                }
                Singleton<User>.Instance.coin.Value += coin;
                if (onComplete != null)
                {
                    onComplete();
                }
                Destroy(gameObject);
            });
        }
    }
}

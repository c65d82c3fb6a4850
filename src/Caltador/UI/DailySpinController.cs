/*
 * Keeps a local one-second countdown of the lobby model's daily spin remaining value. Start
 * subscribes only when the running scene has a LobbyScene. Each distinct change restarts the
 * countdown from the new value and shows the new marker when the value is zero. AddTo disposes the
 * subscription along with the game object.
 */
using System.Collections;
using System.Collections.Generic;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Scene;
using UniRx;
using UnityEngine;


namespace Caltador.UI
{
    public class DailySpinController : MonoBehaviour
    {
        CaltadorLobbyModel model;
        Coroutine m_Coroutine;
        public ulong dailySpinRemain { get; private set; }
        [SerializeField] GameObject m_imgNew;
        private bool m_IsFirst = true;

        void Start()
        {
            var lobbyScene = Scene.Scene.runningScene.GetComponent<LobbyScene>();
            if (lobbyScene != null)
            {
                model = lobbyScene.model;
                model.dailySpinRemain.AsObservable().DistinctUntilChanged().Subscribe(remain =>
                {
                    if (m_Coroutine != null)
                    {
                        StopCoroutine(m_Coroutine);
                    }

                    m_Coroutine = StartCoroutine(TimeCoroutine());
                    m_imgNew.SetActive(remain == 0);
                }).AddTo(gameObject);
            }
        }


        IEnumerator TimeCoroutine()
        {
            // Copied once at the start, then lowered by 1 each second and held at 0, so 3 reaches
            // 0 after three seconds.
            dailySpinRemain = model.dailySpinRemain.Value;
            while (true)
            {
                yield return new WaitForSeconds(1f);
                if (dailySpinRemain > 0)
                {
                    dailySpinRemain--;
                }
                else
                {
                    // As a ulong the value cannot go negative, so this branch only keeps it at 0.
                    dailySpinRemain = 0;
                }
            }
        }
    }
}

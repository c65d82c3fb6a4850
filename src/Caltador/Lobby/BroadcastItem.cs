/*
 * Drives one scrolling banner that announces a player's win. Spawn stores the movement settings
 * and the callback, then PlayAnimation puts the body at the start point, fills the texts, hides
 * the body briefly and starts Move. Move slides the body left each frame until the rear marker
 * passes the end point. It calls the spawn callback once, when the rear crosses the respawn point.
 * isMove is true while sliding, and Release stops the coroutines and tweens and hides the body.
 */
using System;
using System.Collections;
using JALNEDOR;
using DG.Tweening;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using Caltador.Scene;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Caltador.Lobby
{
    public class BroadcastItem : MonoBehaviour
    {
        [SerializeField] private GameObject m_Body;
        [SerializeField] private Image m_InGameEmblem;
        [SerializeField] private Text m_InGameTitle;
        [SerializeField] private Text m_WinType;
        [SerializeField] private Text m_WinCoin;
        [SerializeField] private Text m_UserName;

        /// <summary>
        /// Set true when Move starts and false when the rear passes the end point; Release stops
        /// Move without resetting it.
        /// </summary>
        public bool isMove;

        private BroadcastItemInfo m_BroadItemInfo;

        /// <summary>
        /// Only this transform's world x is compared with the end and respawn points, so it alone
        /// decides when movement stops and when the callback fires.
        /// </summary>
        [SerializeField] private Transform m_Rear;

        private Action m_OnSpawnCallback;
        private BroadItemMoveInfo m_BroadMoveInfo;


        public string GetBroadId()
        {
            return m_BroadItemInfo.broadcastInfo.broadId;
        }

        public void SetActive(bool isOn)
        {
            m_Body.SetActive(isOn);
        }

        public void Spawn(BroadcastItemInfo broadItemInfo, BroadItemMoveInfo broadMoveInfo, Action onSpawnCallback)
        {
            m_OnSpawnCallback = onSpawnCallback;
            m_BroadMoveInfo = broadMoveInfo;
            StartCoroutine(PlayAnimation(broadItemInfo));
        }

        private IEnumerator PlayAnimation(BroadcastItemInfo broadItemInfo)
        {
            m_Body.transform.localPosition = m_BroadMoveInfo.itemStartPoint.localPosition;
            UpdateContents(broadItemInfo);
            // The body is shown by UpdateContents, hidden after a 0.01 s wait, then shown again by
            // Move after another 0.01 s.
            yield return new WaitForSeconds(0.01f);
            m_Body.SetActive(false);
            yield return new WaitForSeconds(0.01f);
            StartCoroutine(Move());
        }

        public void UpdateContents(BroadcastItemInfo broadItemInfo)
        {
            m_BroadItemInfo = broadItemInfo;
            m_Body.SetActive(true);
            m_InGameEmblem.sprite = broadItemInfo.emblemImage;
            m_InGameEmblem.SetNativeSize();
            m_InGameTitle.text = broadItemInfo.inGameTitle;
            // Win types 1 to 4 map to labels, for example 2 gives "Mega Win", which becomes "MEGA
            // WIN"; any other value keeps the previous label text.
            switch (broadItemInfo.broadcastInfo.winType)
            {
                case 1:
                    m_WinType.text = "Big Win";
                    break;
                case 2:
                    m_WinType.text = "Mega Win";
                    break;
                case 3:
                    m_WinType.text = "Epic Win";
                    break;
                case 4:
                    m_WinType.text = "Jackpot";
                    break;
            }

            m_WinType.text = m_WinType.text.ToUpper();
            // "#,#0" groups thousands, so 1234567 becomes "1,234,567" and 0 becomes "0".
            m_WinCoin.text = broadItemInfo.broadcastInfo.winCoin.ToString("#,#0");
            m_UserName.text = "by " + broadItemInfo.broadcastInfo.userName;
        }

        private IEnumerator Move()
        {
            bool callback = false;
            m_Body.SetActive(true);
            isMove = true;

            // Runs once per frame, lowering x by smoothDeltaTime times speed: at speed 300 and a
            // 0.016 s frame the body moves 4.8 units left, and y is forced to 0.
            while (m_Rear.position.x > m_BroadMoveInfo.itemEndPoint.position.x)
            {
                m_Body.transform.localPosition = new Vector2(m_Body.transform.localPosition.x -
                                                             Time.smoothDeltaTime * m_BroadMoveInfo.itemMoveSpeed, 0);
                
                // The flag makes the callback fire at most once per Move; Invoke on a null
                // delegate would throw, so Spawn needs a non-null callback.
                if (!callback)
                {
                    if (m_Rear.position.x < m_BroadMoveInfo.itemRespawnPoint.position.x)
                    {
                        callback = true;
                        m_OnSpawnCallback.Invoke();
                    }
                }
                yield return null;
            }

            isMove = false;
        }

        public void Release()
        {
            // DOKill removes tweens that target the body's transform, so nothing moves it after it
            // is hidden.
            StopAllCoroutines();
            m_Body.transform.DOKill();
            m_Body.SetActive(false);
        }
    }
}

/*
 * Plays broadcast items one at a time through a single BroadcastLikeItem. Init resets the item and
 * starts a run, while Renewal adds items and starts a run only when none is active. Each run skips
 * any broadId already shown and waits for the item's done callback before moving on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Lobby
{
	public class BroadcastLikePopup : MonoBehaviour
	{
		[SerializeField] private GameObject m_Body;

		[SerializeField] private BroadcastLikeItem m_BroadcastLikeItem;

		private List<string> m_PrevBroadIdList = new List<string>();
		private Queue<BroadcastItemInfo> m_BroadItemQueue = new Queue<BroadcastItemInfo>();

		private bool m_IsPlaying = false;
		

		public void Init(List<BroadcastItemInfo> broadItemList)
		{
			Release();

			m_Body.SetActive(true);

			for(int i = 0; i < broadItemList.Count; i++)
			{
				m_BroadItemQueue.Enqueue(broadItemList[i]);
			}

			StartCoroutine(PopupCoroutine());
		}

		public void Renewal(List<BroadcastItemInfo> broadItemList)
		{
			for (int i = 0; i < broadItemList.Count; i++)
			{
				m_BroadItemQueue.Enqueue(broadItemList[i]);
			}

			if (!m_IsPlaying)
			{
				StartCoroutine(PopupCoroutine());
			}
		}

		private IEnumerator PopupCoroutine()
		{
			// Takes a snapshot of the count, so items added by Renewal during this run stay queued
			// until a later Init or Renewal starts a run.
			int loopCnt = m_BroadItemQueue.Count;

			m_IsPlaying = true;
			for (int i = 0; i < loopCnt; i++)
			{
				var item = m_BroadItemQueue.Dequeue();

				// 브로드캐스트 아이템 중복체크
				if (m_PrevBroadIdList.Contains(item.broadcastInfo.broadId))
				{
					continue;
				}
				// This list is never cleared, not even by Init, so each broadId is shown at most
				// once while this component exists.
				m_PrevBroadIdList.Add(item.broadcastInfo.broadId);

				bool isDone = false;
				m_BroadcastLikeItem.Spawn(item, () =>
				{
					isDone = true;
				});
				while (!isDone)
				{
					yield return null;
				}
			}

			m_IsPlaying = false;
		}



		public void Close()
		{
			Release();

			m_Body.gameObject.SetActive(false);
		}

		private void Release()
		{
			// Stops every coroutine on this component, including a running PopupCoroutine, before
			// the item is reset.
			StopAllCoroutines();

			m_BroadcastLikeItem.Release(0f);
		}
	}

	[System.Serializable]
	public class BroadItemMoveInfo
	{
		public Transform itemStartPoint;
		public Transform itemEndPoint;
		public Transform itemRespawnPoint;
		/// <summary>
		/// Default move speed used when the value is not set in the inspector.
		/// </summary>
		public float itemMoveSpeed = 150f;
	}
}

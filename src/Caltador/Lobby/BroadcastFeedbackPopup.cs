/*
 * Shows an animated list of people who reacted to a broadcast. Init queues broadcast ids, and a
 * loop started in Start checks the queue once per frame. When nothing is playing, it takes one id,
 * requests its feedback over HTTP, and spawns one item per liker with random gaps between them.
 * m_IsPlaying is the shared gate: it is set when a request or dummy run starts, and completion
 * callbacks clear it after failure, empty likers, or once no item is still playing. InitDummy
 * skips the queue and uses generated likers; while m_IsDummy is set, the loop only keeps the gate
 * closed.
 */
using System.Collections;
using System.Collections.Generic;
using Caltador.Model;
using Caltador.Net;
using UnityEngine;

namespace Caltador.Lobby
{
	public class BroadcastFeedbackPopup : MonoBehaviour
	{
		[SerializeField] private GameObject m_Body;
		/// <summary>
		/// Its length caps how many likers are shown, and the first liker goes into the last slot
		/// in use.
		/// </summary>
		[SerializeField] private List<BroadcastFeedbackItem> m_BroadcastFeedbackItem = new List<BroadcastFeedbackItem>();

		/// <summary>
		/// Both sprite arrays must hold at least one sprite, because the getters index them with a
		/// value drawn from [0, Length).
		/// </summary>
		[SerializeField] private Sprite[] m_DummySpr;
		[SerializeField] private Sprite[] m_CongratSpr;

		private int m_CurrentRetryCnt = 0;
		/// <summary>
		/// Non-null once the loop has started, so Start never launches a second copy.
		/// </summary>
		private Coroutine m_Coroutine;
		private Queue<string> m_BroadIdQueue = new Queue<string>();

		private bool m_IsPlaying = false;
		private bool m_IsDummy = false;
		
		
		private void Start()
		{
			if (m_Coroutine == null)
			{
				m_Coroutine = StartCoroutine(PopupCoroutine());
			}
		}

		public void Init(string broadId)
		{
			// The body stays hidden until the request succeeds, and an id queued twice is
			// requested twice.
			m_BroadIdQueue.Enqueue(broadId);
		}

		public void InitDummy()
		{
			// Set first so the loop, on its next frame, closes the gate and no queued id is
			// dequeued during the dummy run.
			m_IsDummy = true;
			
			Release();
			
			m_Body.SetActive(true);
			// The integer Random.Range excludes its upper bound, so this makes 5 to 19 dummy
			// likers.
			BroadcastFeedbackInfo broadFeedbackInfo = BroadcastFeedbackInfo.SetDummyData(Random.Range(5, 20));
			if (broadFeedbackInfo.likers.Count > 0)
			{
				StartCoroutine(SpawnCastItem(broadFeedbackInfo, () =>
				{
					m_IsDummy = false;
					// The queue loop marks a dummy run as playing; cleared, the loop reads real feedback again.
					m_IsPlaying = false;
				}));
			}
		}

		private IEnumerator PopupCoroutine()
		{
			while (true)
			{
				if (!m_IsPlaying)
				{
					if (m_IsDummy)
					{
						m_IsPlaying = true;
					}
					else
					{
						if (m_BroadIdQueue.Count > 0)
						{
							m_IsPlaying = true;
					
							string itemBroadId = m_BroadIdQueue.Dequeue();
							// Every outcome of the request ends in this callback, which reopens
							// the gate for the next id.
							RequestBroadFeedback(itemBroadId, () =>
							{
								m_IsPlaying = false;
							});
						}
					}
				}

				yield return null;
			}
		}

		private void RequestBroadFeedback(string broadId, System.Action onCompleteCallback)
		{
			BroadFeedbackReqData reqData = new BroadFeedbackReqData();
			reqData.broad_id = broadId;

			CFHTTPRequest request = Singleton<CFHTTPManager>.Instance.MakeBroadcastFeedbackApi( new List<string>() { "broad_result_get" }, reqData);

			Singleton<CFHTTPManager>.Instance.Send(request, (CFHTTPResponse resp) =>
			{
				if (!resp.isSuccess || resp.json == null)
				{
					onCompleteCallback();
				}
				else
				{
					// An exception while releasing, showing or parsing still reaches the callback,
					// so the loop is not left gated.
					try
					{
						// 1. clear
						Release();

						// 2. init contents
						m_Body.SetActive(true);

						BroadcastFeedbackInfo broadFeedbackInfo = BroadcastFeedbackInfo.ParseData(resp.json);
						if (broadFeedbackInfo.likers.Count > 0)
						{
							// 3. spawn items
							StartCoroutine(SpawnCastItem(broadFeedbackInfo, onCompleteCallback));
						}
						else
						{
							onCompleteCallback();
						}
					}
					catch (System.Exception)
					{
						onCompleteCallback();
					}
				}
			});
		}

		private IEnumerator SpawnCastItem(BroadcastFeedbackInfo broadFeedbackInfo, System.Action onCompleteCallback)
		{
			// Example: 7 likers and 5 items give cnt = 5, so liker 0 fills item 4 and liker 4
			// fills item 0.
			int cnt = broadFeedbackInfo.likers.Count;
			if (cnt > m_BroadcastFeedbackItem.Count)
			{
				cnt = m_BroadcastFeedbackItem.Count;
			}

			for (int i = 0; i < cnt; i++)
			{
				m_BroadcastFeedbackItem[(cnt - 1) - i].UpdateContents(broadFeedbackInfo.likers[i], false);
				m_BroadcastFeedbackItem[(cnt - 1) - i].Spawn();

				// The float Random.Range includes both ends, so spawns come 0.2 to 0.5 seconds
				// apart.
				yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
			}

			// Checks every item, including ones left playing from earlier, before signalling
			// completion.
			while (!IsCompletedItems())
			{
				yield return null;
			}

			onCompleteCallback();
		}

		private bool IsCompletedItems()
		{
			for(int i = 0; i < m_BroadcastFeedbackItem.Count; i++)
			{
				if (m_BroadcastFeedbackItem[i].isPlaying)
				{
					return false;
				}
			}

			return true;
		}

		public void Close()
		{
			// Only hides the body; the queue loop keeps running, so a later queued id shows it
			// again.
			Release();

			m_Body.gameObject.SetActive(false);
		}

		private void Release()
		{
			for (int i = 0; i < m_BroadcastFeedbackItem.Count; i++)
			{
				m_BroadcastFeedbackItem[i].Release();
			}
		}

		public Sprite GetDummySprite()
		{
			return m_DummySpr[Random.Range(0, m_DummySpr.Length)]; 
		}

		public Sprite GetCongratSprite()
		{
			return m_CongratSpr[Random.Range(0, m_CongratSpr.Length)];
		}
	}
}

/*
 * Runs a pick game that reveals jackpot items from a prepared queue of results. Play starts
 * StartSeq, which fills the queue, plays the intro, shows the buttons and then sets
 * m_IsMinigameReady. That flag gates both the click handlers and the idle shimmer set up in Awake.
 * Each pick dequeues one result, spawns that type's item where the button was and, on a second
 * match, loops both copies. The completion callback runs when the queue empties. PlayWinAni plays
 * "win" on the jackpot-type items, and ResetGame destroys spawned items for the next round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Sound;
using DG.Tweening;
using Spine.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot28
{
	public class Slot28_Minigame : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup m_ItemRoot;

		[SerializeField]
		private HorizontalLayoutGroup[] m_RowItemRoot;

		[SerializeField]
		private Image m_MinigameBG;

		[SerializeField]
		private SkeletonGraphic m_JackpotIntro;

		[SerializeField]
		private Button[] m_Buttons;

		[SerializeField]
		private SkeletonGraphic[] m_JackpotItemObjects;

		[Header("- Sound")]
		[SerializeField]
		private SFXAudioClipInfo PickBG;

		[SerializeField]
		private SFXAudioClipInfo PickClick;

		[SerializeField]
		private SFXAudioClipInfo PickEnd;

		/// <summary>
		/// Type of each spawned item, index-aligned with m_JackpotItemGameObjectList.
		/// </summary>
		private List<int> m_JackpotItemObjIdx;

		private List<SkeletonGraphic> m_JackpotItemGameObjectList;

		/// <summary>
		/// Results still to reveal, one per pick in order; the last entry is always the jackpot
		/// type.
		/// </summary>
		private Queue<int> m_ResultQueue;

		private Action m_OnCompleteCallback;

		private List<SkeletonGraphic> m_JackpotSkel;

		private int m_jackpotType;

		/// <summary>
		/// Pick-animation length of the latest jackpot-type item; PlayWinAni waits this long before
		/// the win plays.
		/// </summary>
		private float m_winPlayTime;

		public bool m_IsMinigameReady { get; protected set; }

		private void Awake()
		{
			m_ResultQueue = new Queue<int>();
			m_JackpotSkel = new List<SkeletonGraphic>();
			m_JackpotItemGameObjectList = new List<SkeletonGraphic>();
			m_JackpotItemObjIdx = new List<int>();
			// Every 130 frames while ready, one random button plays its "loop" skeleton once in
			// place of its image; an already picked, inactive button just skips that tick.
			Observable.IntervalFrame(130).Where((long _) => m_IsMinigameReady).Subscribe(delegate
			{
				int num = UnityEngine.Random.Range(0, m_Buttons.Length);
				Button button = m_Buttons[num];
				if (button.isActiveAndEnabled)
				{
					Image img = button.transform.GetChild(0).gameObject.GetComponent<Image>();
					SkeletonGraphic skel = button.transform.GetChild(1).gameObject.GetComponent<SkeletonGraphic>();
					img.color = new Color(img.color.r, img.color.g, img.color.b, 0f);
					skel.color = new Color(skel.color.r, skel.color.g, skel.color.b, 1f);
					img.gameObject.SetActive(false);
					skel.gameObject.SetActive(true);
					skel.AnimationState.SetAnimation(0, "loop", false);
					// The zero-length fades act as timers: both fire when the skeleton animation
					// ends, swapping the image back in.
					skel.DOFade(0f, 0f).SetDelay(skel.AnimationState.GetCurrent(0).AnimationEnd).OnComplete(delegate
					{
						skel.gameObject.SetActive(false);
					});
					img.DOFade(1f, 0f).SetDelay(skel.AnimationState.GetCurrent(0).AnimationEnd).OnComplete(delegate
					{
						img.gameObject.SetActive(true);
					});
				}
			})
				.AddTo(base.gameObject);
			for (int i = 0; i < m_Buttons.Length; i++)
			{
				Button button = m_Buttons[i];
				// The queue check drops clicks that arrive after every result has been revealed.
				button.OnClickAsObservable().Where((Unit _) => m_IsMinigameReady && m_ResultQueue.Count > 0).Subscribe(delegate
				{
					OnButtonClick(button);
				})
					.AddTo(base.gameObject);
			}
			// ResetGame uses the lists created above, so it has to run after them.
			ResetGame();
		}

		public IEnumerator PlayWinAni()
		{
			yield return new WaitForSeconds(m_winPlayTime);
			GameObjectSingleton<SoundManager>.Instance.PlayFX(PickEnd.id, PickEnd.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			for (int i = 0; i < m_JackpotItemGameObjectList.Count; i++)
			{
				m_JackpotItemGameObjectList[i].AnimationState.ClearTracks();
			}
			for (int j = 0; j < m_JackpotSkel.Count; j++)
			{
				m_JackpotSkel[j].AnimationState.SetAnimation(0, "win", false);
			}
			m_IsMinigameReady = false;
		}

		public void Hide()
		{
			m_MinigameBG.DOColor(new Color(m_MinigameBG.color.r, m_MinigameBG.color.g, m_MinigameBG.color.b, 0f), 0.3f);
			base.gameObject.SetActive(false);
		}

		public void Show()
		{
			m_MinigameBG.DOColor(new Color(m_MinigameBG.color.r, m_MinigameBG.color.g, m_MinigameBG.color.b, 1f), 0.3f);
			base.gameObject.SetActive(true);
		}

		public void ResetGame()
		{
			m_ResultQueue.Clear();
			m_IsMinigameReady = false;
			m_JackpotSkel.Clear();
			m_JackpotIntro.DOKill(true);
			m_ItemRoot.DOKill(true);
			m_ItemRoot.DOFade(0f, 0f);
			for (int i = 0; i < m_Buttons.Length; i++)
			{
				Button button = m_Buttons[i];
				button.gameObject.SetActive(false);
			}
			for (int j = 0; j < m_JackpotItemGameObjectList.Count; j++)
			{
				UnityEngine.Object.Destroy(m_JackpotItemGameObjectList[j].gameObject);
			}
			m_JackpotItemObjIdx.Clear();
			m_JackpotItemGameObjectList.Clear();
		}

		public void Play(Slot28.JACKPOT_TYPE jackpotType, Action onComplete = null)
		{
			m_ItemRoot.DOKill(true);
			m_OnCompleteCallback = onComplete;
			StartCoroutine(StartSeq(jackpotType));
		}

		/// <summary>
		/// Drops one to five entries from the front of a shuffled pair list, but a dropped
		/// jackpot-type entry is re-appended, so that type keeps both copies. Example: jackpotType
		/// 2, num 3, list starting 1,2,0: 1 goes, 2 moves to the end, 0 goes, leaving 6 entries.
		/// After the reshuffle a final 2 is added, making 7 picks.
		/// </summary>
		private void MakeResultQueue(int jackpotType)
		{
			m_jackpotType = jackpotType;
			List<int> list = new List<int>
			{
				0, 0, 1, 1, 2, 2, 3, 3
			};
			Caltador.Util.Utils.ShuffleList(list);
			int num = UnityEngine.Random.Range(1, 6);
			for (int i = 0; i < num; i++)
			{
				if (list[0] == jackpotType)
				{
					list.Add(jackpotType);
				}
				list.RemoveAt(0);
			}
			Caltador.Util.Utils.ShuffleList(list);
			// Appending after the shuffle makes the last pick the jackpot type's third copy; every
			// other type appears at most twice.
			list.Add(jackpotType);
			for (int j = 0; j < list.Count; j++)
			{
				m_ResultQueue.Enqueue(list[j]);
			}
		}

		private IEnumerator StartSeq(Slot28.JACKPOT_TYPE jackpotType)
		{
			MakeResultQueue((int)jackpotType);
			EnableLayoutGroup(true);
			m_JackpotIntro.AnimationState.SetAnimation(0, "intro", false);
			m_JackpotIntro.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.1f);
			m_JackpotIntro.Skeleton.A = 1f;
			for (int i = 0; i < m_Buttons.Length; i++)
			{
				Button button = m_Buttons[i];
				button.gameObject.SetActive(true);
			}
			yield return new WaitForSeconds(m_JackpotIntro.AnimationState.GetCurrent(0).AnimationEnd);
			m_ItemRoot.alpha = 1f;
			m_JackpotIntro.Skeleton.A = 0f;
			yield return new WaitForSeconds(0.5f);
			m_JackpotIntro.gameObject.SetActive(false);
			// Layout groups arrange the buttons while they appear and are then disabled, so items
			// parented to m_ItemRoot keep the positions copied from their buttons.
			EnableLayoutGroup(false);
			GameObjectSingleton<SoundManager>.Instance.PlayBGM(PickBG.audioClip, 1f, 0f, 0f, 0f, false, 0.3f);
			m_IsMinigameReady = true;
		}

		/// <summary>
		/// Auto-picks the first still-active button; the result queue must not be empty, because
		/// Queue.Dequeue throws when it is.
		/// </summary>
		public void FlipItem()
		{
			for (int i = 0; i < m_Buttons.Length; i++)
			{
				Button button = m_Buttons[i];
				if (button.gameObject.activeSelf)
				{
					OnButtonClick(button);
					break;
				}
			}
		}

		private void OnButtonClick(Button button, bool bPlaySFX = true)
		{
			Vector3 position = button.transform.position;
			button.gameObject.SetActive(false);
			int pickedType = m_ResultQueue.Dequeue();
			// The index of the latest earlier item of the same type, and how many there are.
			int lastSameIndex = -1;
			int sameTypeCount = 0;
			for (int i = 0; i < m_JackpotItemObjIdx.Count; i++)
			{
				if (m_JackpotItemObjIdx[i] == pickedType)
				{
					lastSameIndex = i;
					sameTypeCount++;
				}
			}
			// m_JackpotItemObjects is indexed by result type, so it needs an entry for every type
			// from 0 to 3.
			SkeletonGraphic skeletonGraphic = UnityEngine.Object.Instantiate(m_JackpotItemObjects[pickedType]);
			skeletonGraphic.transform.SetParent(m_ItemRoot.transform, false);
			skeletonGraphic.transform.position = position;
			skeletonGraphic.AnimationState.SetAnimation(0, "pick", false);
			m_JackpotItemGameObjectList.Add(skeletonGraphic);
			m_JackpotItemObjIdx.Add(pickedType);
			if (bPlaySFX)
			{
				GameObjectSingleton<SoundManager>.Instance.PlayFX(PickClick.id, PickClick.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			}
			float animationEnd = skeletonGraphic.AnimationState.GetCurrent(0).AnimationEnd;
			// Only the second item of a type starts looping, together with the first, once its
			// pick animation ends; a third pick finds a count of 2 and does not restart them.
			if (lastSameIndex != -1 && sameTypeCount == 1)
			{
				SkeletonGraphic prvItem = m_JackpotItemGameObjectList[lastSameIndex];
				// AddTo ties the timer to the new item, so destroying it in ResetGame also
				// disposes the timer.
				Observable.Timer(TimeSpan.FromSeconds(animationEnd)).Subscribe(delegate
				{
					prvItem.AnimationState.SetAnimation(0, "loop", true);
					skeletonGraphic.AnimationState.SetAnimation(0, "loop", true);
				}).AddTo(skeletonGraphic.gameObject);
			}
			if (m_jackpotType == pickedType)
			{
				m_winPlayTime = animationEnd;
				m_JackpotSkel.Add(skeletonGraphic);
			}
			if (m_ResultQueue.Count == 0 && m_OnCompleteCallback != null)
			{
				m_OnCompleteCallback();
			}
		}

		private void EnableLayoutGroup(bool bEnable)
		{
			VerticalLayoutGroup component = m_ItemRoot.GetComponent<VerticalLayoutGroup>();
			component.enabled = bEnable;
			for (int i = 0; i < m_RowItemRoot.Length; i++)
			{
				m_RowItemRoot[i].enabled = bEnable;
			}
		}
	}
}

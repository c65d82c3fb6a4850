/*
 * Shows the display objects that belong to a Symbol's current state and hides the rest. Awake
 * initialises each serialized info, keys it by state in a dictionary, subscribes to the Symbol's
 * state event and applies NORMAL index 0 at once. Each state change picks one item from that
 * state's info, hides the others unless that item overwrites, then places, tints, animates and
 * sorts it. ExpandingType is set from outside, and while its SLAVE bit is set every state change
 * is ignored; a forced sorting order, once set, overrides each later change.
 */
using JALNEDOR.Slot;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Caltador.Slot.Slot17
{
	/// <summary>
	/// 특별한 경우에만 사용하는 심벌이 상태에 따라 표시되어야 하는 이미지 및 오브젝트 
	/// </summary>
	[RequireComponent(typeof(Symbol))]
	public class Slot17_SymbolStateDisplay : MonoBehaviour
	{
		/// <summary>
		/// One object shown for a state, with its Spine, sprite, animator, depth and sorting
		/// settings.
		/// </summary>
		[System.Serializable]
		public class Slot17_SymbolStateDisplayItem
		{
			/// <summary>
			/// When true, showing this item leaves every other item's active flag as it was.
			/// </summary>
			public bool overwrite;

			public GameObject gameObject;
			[Spine.Unity.SpineAnimation("", "skeletonAnimation", true)]
			public string spineAnimationName;
			public bool spineLoop;
			public bool changeLocalZ;
			public float localZ;

			public bool useSortingOrder;
			public int sortingOrder;
			public int defaultSortingOrder;

			protected Spine.Unity.SkeletonAnimation m_SkeletonAnim;
			protected MeshRenderer m_MeshRenderer;
			protected SpriteRenderer[] m_SpriteRenderer;
			protected SpriteRenderer m_MainSpriteRenderer;

			public Color color = new Color(1, 1, 1, 1);

			/// <summary>
			/// Caches the renderers and animator this item drives; must run before any other method
			/// of the item.
			/// </summary>
			public virtual void Init()
			{
				m_SpriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();

				if (useSpine)
				{
					m_SkeletonAnim = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
					m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
					// Without useSortingOrder the renderer's current order is copied in, so a
					// later InitSortingOrder writes back the same value.
					sortingOrder = useSortingOrder ? sortingOrder : m_MeshRenderer.sortingOrder;
				}
				else
				{
					// With no SpriteRenderer found, the serialized sortingOrder is kept.
					if (m_SpriteRenderer.Length > 0)
					{
						sortingOrder = useSortingOrder ? sortingOrder : m_SpriteRenderer[0].sortingOrder;
					}
				}

				if(useAnimator)
                {
					m_Animator = gameObject.GetComponentInChildren<Animator>();
                }

				// Same pattern as sortingOrder: without changeLocalZ the object's current z is
				// stored and restored on each activation.
				localZ = changeLocalZ ? localZ : gameObject.transform.localPosition.z;
			}

			//아이템 색변경
			public void ChangeColor()
			{
				// Spine items tint the whole skeleton; other items tint every cached
				// SpriteRenderer.
				if (useSpine)
				{
					if (m_SkeletonAnim.skeleton != null)
					{
						m_SkeletonAnim.skeleton.SetColor(color);
					}
				}
				else
				{
					for (int i = 0; i < m_SpriteRenderer.Length; i++)
					{
						m_SpriteRenderer[i].color = color;
					}
				}
			}

			/// <summary>
			/// SortingOrder 변경
			/// </summary>
			public void SetSortingOrder(int order)
			{
				sortingOrder = order;

				if (useSpine)
				{
					m_MeshRenderer.sortingOrder = order;
				}
				else
				{
					for (int i = 0; i < m_SpriteRenderer.Length; i++)
					{
						m_SpriteRenderer[i].sortingOrder = order;
					}
				}
			}

			/// <summary>
			/// SortingOrder 초기화
			/// </summary>
			public virtual void InitSortingOrder()
			{
				SetSortingOrder(sortingOrder);
			}

			/// <summary>
			/// 스파인 연출하기
			/// </summary>
			public void PlaySpine()
			{
				if (m_SkeletonAnim.state != null)
				{
					// An empty name clears track 0 with a zero-length mix instead of playing an
					// animation.
					if (spineAnimationName.Equals(string.Empty))
					{
						m_SkeletonAnim.state.SetEmptyAnimation(0, 0);
					}
					else
					{
						m_SkeletonAnim.state.SetAnimation(0, spineAnimationName, spineLoop);
						// Update(0) applies the new animation's pose now without advancing time.
						m_SkeletonAnim.Update(0);
					}
				}
			}

			/// <summary>
			/// Named by the SpineAnimation attribute above as the skeleton source for the animation
			/// name; Init looks its own skeleton up separately.
			/// </summary>
			[SerializeField]
			protected Spine.Unity.SkeletonAnimation skeletonAnimation;
			public bool useSpine;
			protected Animator m_Animator;

			public bool useAnimator;
			public string animTriggerName;


			/// <summary>
			/// m_Animator is only assigned by Init when useAnimator is true.
			/// </summary>
			public void PlayAnim()
			{
				m_Animator.SetTrigger(animTriggerName);
			}
			
		}
		/// <summary>
		/// Groups the items that can be shown for one SymbolState.
		/// </summary>
		[System.Serializable]
		public class Slot17_SymbolStateDisplayInfo
		{
			public SymbolState state;
			public int gameObjectLength;
			public List<Slot17_SymbolStateDisplayItem> itemList;

			/// <summary>
			/// 해당 정보 초기화
			/// </summary>
			public virtual void Init()
			{
				for (int i = 0; i < itemList.Count; i++)
				{
					Slot17_SymbolStateDisplayItem item = itemList[i];
					item.Init();
				}
			}

			/// <summary>
			/// 해당 아이템 색 변경하기
			/// </summary>
			/// <param name="index"></param>
			public void ChangeColor(int index = 0)
			{
				var item = GetItem(index);
				item.ChangeColor();
			}

			/// <summary>
			/// 해당 정보에서 아이템을 가져오기
			/// </summary>
			/// <param name="index"></param>
			/// <returns></returns>
			public virtual Slot17_SymbolStateDisplayItem GetItem(int index)
			{
				// Returns null when there are no items.
				if (itemList == null || itemList.Count == 0)
				{
					return null;
				}

				// An index past the end is clamped: with 3 items, index 5 returns item 2.
				if (index > itemList.Count - 1)
				{
					index = itemList.Count - 1;
				}

				return itemList[index];
			}
		}

		/// <summary>
		/// Filled in Awake from m_SymbolDisplayList; states missing from it are ignored on change.
		/// </summary>
		protected Dictionary<SymbolState, Slot17_SymbolStateDisplayInfo> m_InfoDic;
		protected Symbol m_Symbol;
		protected Slot17_SymbolStateDisplayItem m_CurrentItemInfo;
		protected bool m_UseForceSortingOrder;
		protected int m_ForceSortingOrder;

		//확장심벌 정보타입
		private int m_ExpandingType = 0;

		/// <summary>
		/// Bit flags from Slot17_SymbolExpDisplay; only the SLAVE bit is read here.
		/// </summary>
		public int ExpandingType
		{
			get
			{
				return m_ExpandingType;
			}
			set
			{
				m_ExpandingType = value;
			}
		}

		[SerializeField]
		protected List<Slot17_SymbolStateDisplayInfo> m_SymbolDisplayList = new List<Slot17_SymbolStateDisplayInfo>();
       
		/// <summary>
		/// 초기화
		/// </summary>
		protected virtual void Awake()
		{
			// A state listed twice in m_SymbolDisplayList makes Add throw.
			m_InfoDic = new Dictionary<SymbolState, Slot17_SymbolStateDisplayInfo>(new StateComparer());
			for (int i = 0; i < m_SymbolDisplayList.Count; i++)
			{
				Slot17_SymbolStateDisplayInfo item = m_SymbolDisplayList[i];
				item.Init();
				m_InfoDic.Add(item.state, item);
			}

			m_Symbol = GetComponent<Symbol>();
			m_Symbol.OnChageState += OnChangeSymbolState;
			// Applies the NORMAL display right away so a state is shown before the first event.
			OnChangeSymbolState(new SymbolParam { state = SymbolState.NORMAL, index = 0 });
		}

		/// <summary>
		/// 해제
		/// </summary>
		protected virtual void OnDestroy()
		{
			m_Symbol.OnChageState -= OnChangeSymbolState;
		}

		/// <summary>
		/// Compares states by value and hashes their integer value.
		/// </summary>
		protected class StateComparer : IEqualityComparer<SymbolState>
		{
			public bool Equals(SymbolState x, SymbolState y)
			{
				return x == y;
			}

			public int GetHashCode(SymbolState obj)
			{
				return ((int)obj).GetHashCode();
			}
		}

		protected virtual void OnChangeSymbolState(SymbolParam param)
		{
			SetActiveObjects(param.state, param.index);
		}

		/// <summary>
		/// 특정 상태에 대한 심볼 변경 처리
		/// </summary>
		/// <param name="currentType"></param>
		/// <param name="index"></param>
		protected virtual void SetActiveObjects(SymbolState currentType, int index = 0)
		{
			//확장타입이 SLAVE인 경우는 보여줄 필요가 없음
			if ((m_ExpandingType & Slot17_SymbolExpDisplay.SLAVE) > 0)
			{
				// With SLAVE set (for example 2), the change is skipped and the objects already
				// active stay as they are; MASTER|PLUS is 5, and 5 & 2 is 0, so it continues.
				return;
			}

			if (!m_InfoDic.ContainsKey(currentType))
			{
				return;
			}

			m_CurrentItemInfo = m_InfoDic[currentType].GetItem(index);

			for (int i = 0; i < m_SymbolDisplayList.Count; i++)
			{
				Slot17_SymbolStateDisplayInfo item = m_SymbolDisplayList[i];
				for (int j = 0; j < item.itemList.Count; j++)
				{
					Slot17_SymbolStateDisplayItem itemChild = item.itemList[j];
					// Hides items of every state, not only the new state's, unless the chosen item
					// overwrites.
					if (m_CurrentItemInfo != itemChild && !m_CurrentItemInfo.overwrite)
					{
						itemChild.gameObject.SetActive(false);
					}
				}
			}

			Vector3 vec = m_CurrentItemInfo.gameObject.transform.localPosition;
			// Keeps x and y but resets z to the localZ stored by Init.
			m_CurrentItemInfo.gameObject.transform.localPosition = new Vector3(vec.x, vec.y, m_CurrentItemInfo.localZ);
			m_CurrentItemInfo.gameObject.SetActive(true);
			m_CurrentItemInfo.ChangeColor();

			if (m_CurrentItemInfo.useSpine)
			{
				m_CurrentItemInfo.PlaySpine();
			}

			if (m_UseForceSortingOrder)
			{
				// A forced order takes priority over the item's own order for every later state
				// change.
				m_CurrentItemInfo.useSortingOrder = true;
				m_CurrentItemInfo.SetSortingOrder(m_ForceSortingOrder);
			}
			else if (m_CurrentItemInfo.useSortingOrder)
			{
				m_CurrentItemInfo.useSortingOrder = true;
				// Reapplies the order stored at Init or set before, undoing orders left from
				// earlier use.
				m_CurrentItemInfo.InitSortingOrder();
			}

			if(m_CurrentItemInfo.useAnimator)
            {
				m_CurrentItemInfo.PlayAnim();
            }
		}

		/// <summary>
		/// 강제로 SortingOrder를 변경하기
		/// </summary>
		/// <param name="order"></param>
		public void SetForceSortingOrder(int order)
		{
			// Stays in effect for all later state changes; nothing here clears it.
			m_ForceSortingOrder = order;
			m_UseForceSortingOrder = true;

			if (m_CurrentItemInfo != null)
			{
				m_CurrentItemInfo.useSortingOrder = true;
				m_CurrentItemInfo.SetSortingOrder(order);
			}
		}

		/// <summary>
		/// 심벌타입을 리셋
		/// </summary>
		public void ResetExpandingType()
		{
			// Clears all flags, including SLAVE, so later state changes are shown again.
			m_ExpandingType = 0;
		}
	}
}

/*
 * Switches which child GameObject a symbol shows as its state changes. Awake indexes the
 * serialized list by state, subscribes to the Symbol's state event and shows the NORMAL item. Each
 * change picks one item, hides the items of all states unless the picked item is flagged
 * overwrite, and then applies its z, color, Spine animation and sorting order. A hit-wild flag
 * changes which item is picked, and a forced sorting order changes which order is applied.
 */
using JALNEDOR.Slot;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot12
{
    [RequireComponent(typeof(Symbol))]
    public class Slot12_SymbolStateDisplay : MonoBehaviour
    {
        [SerializeField]
        protected List<SymbolStateDisplayInfo> m_SymbolDisplayList = new List<SymbolStateDisplayInfo>();

        protected Dictionary<SymbolState, SymbolStateDisplayInfo> m_InfoDic;
        protected Symbol m_Symbol;
        protected SymbolStateDisplayItem m_CurrentItemInfo;

        protected bool m_UseForceSortingOrder;
        protected int m_ForceSortingOrder;

        private bool m_HitWild = false;
        /// <summary>
        /// When set, a HIT change shows item 2 and the next NORMAL change shows item 1, which also
        /// clears the flag.
        /// </summary>
        public bool HitWild
        {
            set { m_HitWild = value; }
            get { return m_HitWild; }
        }

        [System.Serializable]
        public class SymbolStateDisplayInfo
        {
            public SymbolState state; //상태값
            public int gameObjectLength;
            public List<SymbolStateDisplayItem> itemList;  // 심볼의 상황에 따라서 사용할 게임오브젝트들

            public virtual void Init()
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    var item = itemList[i];
                    item.Init();
                }
            }

            public void ChangeColor(int index = 0)
            {
                GetItem(index).ChangeColor();
            }

            /// <summary>
            /// An index past the end is clamped to the last item, so 3 items and index 5 give item
            /// 2. A null or empty list gives null.
            /// </summary>
            public virtual SymbolStateDisplayItem GetItem(int index)
            {
                if (itemList == null || itemList.Count == 0) return null;

                if (index > itemList.Count - 1)
                {
                    index = itemList.Count - 1;
                }

                return itemList[index];
            }
        }

        [System.Serializable]
        public class SymbolStateDisplayItem
        {
            public bool overwrite = false;

            protected SkeletonAnimation m_SkeletonAnim;
            protected MeshRenderer m_MeshRenderer;
            protected SpriteRenderer[] m_SpriteRenderer;
            protected SpriteRenderer m_MainSpriteRenderer;

            public GameObject gameObject;

            [SerializeField]
            protected SkeletonAnimation skeletonAnimation; // SkeletonAnimation 스크립트(Spine)
            public bool useSpine = false; // SpineAnim을 사용할지 말지
            [SpineAnimation(dataField: "skeletonAnimation", startsWith: "", includeNone: true)]
            public string spineAnimationName; // 스파인 이름
            public bool spineLoop = false; // 루프돌지 말지
            public bool changeLocalZ = false; // 쓰는지 말지
            public float localZ; // z값
            public bool useSortingOrder = false; // 쓰는지 말지
            public int sortingOrder;
            public int defaultSortingOrder; // 사용안하고 있음
            /// <summary>
            /// Caches renderers. For each flag left off, it records the current sorting order or
            /// local z as the value to restore later, so sortingOrder and localZ keep authored
            /// values only when their flags are on.
            /// </summary>
            public virtual void Init()
            {
                m_SpriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();

                if (useSpine)
                {
                    m_SkeletonAnim = gameObject.GetComponentInChildren<SkeletonAnimation>();
                    m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();

                    sortingOrder = useSortingOrder ? sortingOrder : m_MeshRenderer.sortingOrder;
                }
                else if (m_SpriteRenderer.Length > 0)
                {
                    sortingOrder = useSortingOrder ? sortingOrder : m_SpriteRenderer[0].sortingOrder;
                }
                localZ = changeLocalZ ? localZ : gameObject.transform.localPosition.z;
            }

            /// <summary>
            /// Applied by ChangeColor to every SpriteRenderer cached under the item.
            /// </summary>
            public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            public void ChangeColor()
            {
                for (int i = 0; i < m_SpriteRenderer.Length; i++)
                {
                    m_SpriteRenderer[i].color = color;
                }
            }

            /// <summary>
            /// Also overwrites the stored sortingOrder, so InitSortingOrder later reapplies this
            /// value. Spine items set only their MeshRenderer.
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

            public virtual void InitSortingOrder()
            {
                SetSortingOrder(sortingOrder);
            }

            /// <summary>
            /// Update(0) applies the new animation's first pose at once instead of on the next
            /// frame.
            /// </summary>
            public void PlaySpine()
            {
                m_SkeletonAnim.state.SetAnimation(0, spineAnimationName, spineLoop);
                m_SkeletonAnim.Update(0);
            }
        }

        protected class StateComparer : IEqualityComparer<SymbolState>
        {
            public bool Equals(SymbolState x, SymbolState y)
            {
                return x == y;
            }
            public int GetHashCode(SymbolState obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Items are initialized before the first state is shown, because SetActiveObjects needs
        /// their cached renderers and stored z.
        /// </summary>
        protected virtual void Awake()
        {
            m_InfoDic = new Dictionary<SymbolState, SymbolStateDisplayInfo>(new StateComparer());
            for (int i = 0; i < m_SymbolDisplayList.Count; i++)
            {
                SymbolStateDisplayInfo symbolDisplayInfo = m_SymbolDisplayList[i];
                symbolDisplayInfo.Init();
                m_InfoDic.Add(symbolDisplayInfo.state, symbolDisplayInfo);
            }

            m_Symbol = GetComponent<Symbol>();
            m_Symbol.OnChageState += OnChangeSymbolState; //Symbol 스크립트의 OnchargeState에 들어가면 OnChangeSymbolState함수가 실행

            OnChangeSymbolState(new SymbolParam() { state = SymbolState.NORMAL, index = 0 });
        }

        protected virtual void OnDestroy()
        {
            m_Symbol.OnChageState -= OnChangeSymbolState;
        }

        protected virtual void OnChangeSymbolState(SymbolParam param)
        {
            SetActiveObjects(param.state, param.index);
        }

        protected virtual void SetActiveObjects(SymbolState currentType, int index = 0)
        {
            // A state missing from the list changes nothing, and the previous item stays visible.
            if (!m_InfoDic.ContainsKey(currentType)) return;

            if (m_HitWild && currentType == SymbolState.HIT)
            {
                index = 2;
            }

            if(m_HitWild && currentType == SymbolState.NORMAL)
            {
                index = 1;
                m_HitWild = false;
            }

            // GetItem clamps, so index 2 on a HIT list of two items picks item 1.
            m_CurrentItemInfo = m_InfoDic[currentType].GetItem(index);
            for (int i = 0; i < m_SymbolDisplayList.Count; i++)
            {
                SymbolStateDisplayInfo stateDisplayInfo = m_SymbolDisplayList[i];
                for (int j = 0; j < stateDisplayInfo.itemList.Count; j++)
                {
                    SymbolStateDisplayItem item = stateDisplayInfo.itemList[j];

                    // With an overwrite item nothing is hidden, and it shows over any items
                    // already active.
                    if (m_CurrentItemInfo != item && !m_CurrentItemInfo.overwrite)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }

            Vector3 lp = m_CurrentItemInfo.gameObject.transform.localPosition;
            m_CurrentItemInfo.gameObject.transform.localPosition = new Vector3(lp.x, lp.y, m_CurrentItemInfo.localZ);
            m_CurrentItemInfo.gameObject.SetActive(true);
            m_CurrentItemInfo.ChangeColor();

            if (m_CurrentItemInfo.useSpine)
            {
                m_CurrentItemInfo.PlaySpine();
            }

            // A forced order wins and marks the item useSortingOrder. Nothing in this class clears
            // m_UseForceSortingOrder once it is set.
            if (m_UseForceSortingOrder)
            {
                m_CurrentItemInfo.useSortingOrder = true;
                m_CurrentItemInfo.SetSortingOrder(m_ForceSortingOrder);
            }
            else if (m_CurrentItemInfo.useSortingOrder)
            {
                m_CurrentItemInfo.useSortingOrder = true;
                m_CurrentItemInfo.InitSortingOrder();
            }
        }

        /// <summary>
        /// Stores an order that applies to every item shown from now on, and to the current item at
        /// once.
        /// </summary>
        public void SetForceSortingOrder(int order)
        {
            m_ForceSortingOrder = order;

            m_UseForceSortingOrder = true;
            if (m_CurrentItemInfo != null)
            {
                m_CurrentItemInfo.useSortingOrder = true;
                m_CurrentItemInfo.SetSortingOrder(order);
            }
        }
    }
}

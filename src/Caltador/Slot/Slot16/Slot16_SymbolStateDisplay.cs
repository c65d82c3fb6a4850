/*
 * Shows one visual variant of a symbol for each of its states. Each serializable info entry ties a
 * SymbolState to a list of display items. Awake initializes every entry into a dictionary keyed by
 * state, subscribes to the Symbol's state-change event and applies NORMAL with index 0 at once. On
 * each change, SetActiveObjects picks the item for the state and index and hides other items
 * unless that item is marked overwrite. It then restores the item's local Z, activates it, tints
 * it, and plays its Spine animation, sorting order and animator trigger as configured. An order
 * passed to SetForceSortingOrder overrides each later item's own order.
 */
namespace Caltador.Slot.Slot16
{
    using System.Collections.Generic;
    using UnityEngine;

    using JALNEDOR.Slot;
    using Spine.Unity;

    [RequireComponent(typeof(Symbol))]
    public class Slot16_SymbolStateDisplay : MonoBehaviour
    {
        /// <summary>
        /// One displayable variant. Init must run before ChangeColor, SetSortingOrder, PlaySpine or
        /// PlayAnim, because those use the components it caches.
        /// </summary>
        [System.Serializable]
        public class Slot16_SymbolStateDisplayItem
        {
            /// <summary>
            /// When the chosen item has this set, SetActiveObjects hides nothing, so items shown
            /// for earlier states stay visible.
            /// </summary>
            public bool overwrite;

            public GameObject gameObject;

            /// <summary>
            /// Only the SpineAnimation attribute below refers to this field. Runtime calls use
            /// m_SkeletonAnim, which Init finds.
            /// </summary>
            [SerializeField] protected SkeletonAnimation skeletonAnimation;
            public bool useSpine;
            [SpineAnimation("", "skeletonAnimation")] public string spineAnimationName;
            public bool spineLoop;

            public bool changeLocalZ;
            public float localZ;

            public bool useSortingOrder;
            public int sortingOrder;
            public int defaultSortingOrder;
            /// <summary>
            /// Defaults to opaque white and is applied by ChangeColor each time the item is shown.
            /// </summary>
            public Color color = new Color(1f, 1f, 1f, 1f);

            protected SkeletonAnimation m_SkeletonAnim;
            protected MeshRenderer m_MeshRenderer;
            protected SpriteRenderer[] m_SpriteRenderer;
            protected SpriteRenderer m_MainSpriteRenderer;

            Animator m_Animator;
            public bool useAnimator;
            public string animTriggerName;

            public virtual void Init()
            {
                m_SpriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();

                if (useSpine == true)
                {
                    // The skeleton is searched in children, but the mesh renderer is read from the
                    // item's own object.
                    m_SkeletonAnim = gameObject.GetComponentInChildren<SkeletonAnimation>();

                    m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();

                    // Keeps the inspector value only when useSortingOrder is set; otherwise it
                    // captures the renderer's current order, e.g. 7, so InitSortingOrder later
                    // restores 7.
                    sortingOrder = (useSortingOrder == true ? sortingOrder : m_MeshRenderer.sortingOrder);
                }
                else if (m_SpriteRenderer.Length > 0)
                {
                    // Uses the first sprite renderer's order. With no sprite renderers and no
                    // Spine, sortingOrder keeps its configured value.
                    sortingOrder = (useSortingOrder == true ? sortingOrder : m_SpriteRenderer[0].sortingOrder);
                }

                if (useAnimator == true)
                {
                    m_Animator = gameObject.GetComponentInChildren<Animator>();
                }

                // Captures the current Z unless changeLocalZ is set, so by default
                // SetActiveObjects re-applies the position the object already had.
                localZ = (changeLocalZ == true ? localZ : gameObject.transform.localPosition.z);
            }

            public void ChangeColor()
            {
                // Spine items tint the whole skeleton; other items tint every child sprite
                // renderer.
                if (useSpine == true)
                {
                    m_SkeletonAnim.skeleton.SetColor(color);
                }
                else
                {
                    for (int i = 0; i < m_SpriteRenderer.Length; i++)
                    {
                        m_SpriteRenderer[i].color = color;
                    }
                }
            }

            public void SetSortingOrder(int order)
            {
                // Stored so that a later InitSortingOrder re-applies this value, including a
                // forced order.
                sortingOrder = order;

                if (useSpine == true)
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

            public void PlaySpine()
            {
                // Replaces whatever plays on track 0. Update(0) applies the new animation without
                // advancing time.
                m_SkeletonAnim.state.SetAnimation(0, spineAnimationName, spineLoop);
                m_SkeletonAnim.Update(0);
            }

            public void PlayAnim()
            {
                // Works only when useAnimator was set before Init, since Init caches the Animator
                // only then.
                m_Animator.SetTrigger(animTriggerName);
            }
        }

        /// <summary>
        /// Groups the alternative items for one state; the index in SymbolParam selects among them.
        /// </summary>
        [System.Serializable]
        public class Slot16_SymbolStateDisplayInfo
        {
            public SymbolState state;
            public int gameObjectLength;
            public List<Slot16_SymbolStateDisplayItem> itemList;

            public virtual void Init()
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    var symbolDisplayItem = itemList[i];

                    symbolDisplayItem.Init();
                }
            }

            public void ChangeColor(int index = 0)
            {
                var itemInfo = GetItem(index);

                itemInfo.ChangeColor();
            }

            public virtual Slot16_SymbolStateDisplayItem GetItem(int index)
            {
                // Returns null for a missing or empty list. An index past the end is clamped, e.g.
                // 3 items with index 5 returns item 2.
                if (itemList == null || itemList.Count == 0)
                {
                    return null;
                }

                if (index > itemList.Count - 1)
                {
                    index = itemList.Count - 1;
                }

                var symbolDisplayItem = itemList[index];

                return symbolDisplayItem;
            }
        }


        protected Dictionary<SymbolState, Slot16_SymbolStateDisplayInfo> m_InfoDic;


        protected Symbol m_Symbol;

        protected Slot16_SymbolStateDisplayItem m_CurrentItemInfo;

        protected bool m_UseForceSortingOrder;
        protected int m_ForceSortingOrder;

        [SerializeField] protected List<Slot16_SymbolStateDisplayInfo> m_SymbolDisplayList = new List<Slot16_SymbolStateDisplayInfo>();


        protected virtual void Awake()
        {
            // The dictionary uses StateComparer to compare and hash the enum keys.
            m_InfoDic = new Dictionary<SymbolState, Slot16_SymbolStateDisplayInfo>(new StateComparer());

            for (int i = 0; i < m_SymbolDisplayList.Count; i++)
            {
                var info = m_SymbolDisplayList[i];
                info.Init();
                // Dictionary.Add throws if two entries in m_SymbolDisplayList share a state.
                m_InfoDic.Add(info.state, info);
            }

            m_Symbol = GetComponent<Symbol>();

            m_Symbol.OnChageState += OnChangeSymbolState;

            // Shows the NORMAL variant from the start, provided an entry for NORMAL exists.
            OnChangeSymbolState(new SymbolParam()
            {
                state = SymbolState.NORMAL,
                index = 0
            });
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
            // A state with no entry changes nothing, and m_CurrentItemInfo keeps the previous
            // item.
            if (m_InfoDic.ContainsKey(currentType) == false)
            {
                return;
            }

            m_CurrentItemInfo = m_InfoDic[currentType].GetItem(index);

            // Walks the items of every state, not only the current one, so a switch of state hides
            // the old state's items too.
            for (int i = 0; i < m_SymbolDisplayList.Count; i++)
            {
                var info = m_SymbolDisplayList[i];

                for (int j = 0; j < info.itemList.Count; j++)
                {
                    var symbolDisplayItem = info.itemList[j];

                    if (m_CurrentItemInfo != symbolDisplayItem && m_CurrentItemInfo.overwrite == false)
                    {
                        symbolDisplayItem.gameObject.SetActive(false);
                    }
                }
            }

            var localPosition = m_CurrentItemInfo.gameObject.transform.localPosition;

            // Re-applies the Z that was configured or captured in Init.
            m_CurrentItemInfo.gameObject.transform.localPosition = new Vector3(localPosition.x, localPosition.y, m_CurrentItemInfo.localZ);

            m_CurrentItemInfo.gameObject.SetActive(true);

            m_CurrentItemInfo.ChangeColor();

            if (m_CurrentItemInfo.useSpine == true)
            {
                m_CurrentItemInfo.PlaySpine();
            }

            // A forced order takes precedence over the item's own order. Otherwise the item's
            // order is re-applied only when useSortingOrder is set.
            if (m_UseForceSortingOrder == true)
            {
                m_CurrentItemInfo.useSortingOrder = true;

                m_CurrentItemInfo.SetSortingOrder(m_ForceSortingOrder);
            }
            else if (m_CurrentItemInfo.useSortingOrder == true)
            {
                m_CurrentItemInfo.useSortingOrder = true;

                m_CurrentItemInfo.InitSortingOrder();
            }

            if (m_CurrentItemInfo.useAnimator == true)
            {
                m_CurrentItemInfo.PlayAnim();
            }
        }

        /// <summary>
        /// Stays in effect for every later state change and applies at once to the item currently
        /// shown, if there is one.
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

        /// <summary>
        /// Compares states by value and hashes them through their integer value.
        /// </summary>
        protected class StateComparer : IEqualityComparer<JALNEDOR.Slot.SymbolState>
        {
            public bool Equals(SymbolState x, SymbolState y)
            {
                return x == y;
            }

            public int GetHashCode(SymbolState obj)
            {
                int hashCode = (int)obj;

                return hashCode.GetHashCode();
            }
        }
    }
}

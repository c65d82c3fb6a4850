/*
 * Shows one configured display item of the sibling Symbol for each symbol state and hides the
 * rest. Awake initialises every info and its items, indexes the infos by state in a dictionary,
 * subscribes to the symbol's OnChageState event and applies NORMAL at index 0 at once. Each state
 * change goes through SetActiveObjects. It picks an item by state and index and hides the other
 * items unless the chosen one is marked overwrite. It then puts the item at its stored local Z,
 * tints it, restarts its Spine or Animator animation and applies a sorting order.
 * SetForceSortingOrder pins the sorting order for the current item and for every item shown after
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Slot;
using Spine.Unity;
using UnityEngine;

namespace Caltador.Slot.Slot14
{
    /// <summary>
    /// 심볼 스테이트에 따른 심볼 프리팹 보이기/숨기기
    /// </summary>
    [RequireComponent(typeof(Symbol))]
    public class Slot14_SymbolStateDisplay : MonoBehaviour
    {
        /// <summary>
        /// One displayable object for a state: it holds serialized settings and the renderers that
        /// Init caches from the object's hierarchy.
        /// </summary>
        [Serializable]
        public class Slot14_SymbolStateDisplayItem
        {
            /// <summary>
            /// When true, showing this item leaves the active flag of every other item untouched
            /// instead of hiding them.
            /// </summary>
            public bool overwrite = false;
            public GameObject                                gameObject;
            [SerializeField] protected SkeletonAnimation     skeletonAnimation;
            public                     bool                  useSpine;
            /// <summary>
            /// The name is picked against the skeletonAnimation field's skeleton data, but
            /// PlaySpine plays it on m_SkeletonAnim, which Init finds among the children.
            /// </summary>
            [SpineAnimation(dataField: "skeletonAnimation")] public string spineAnimationName;
            public                     bool                  spineLoop;
            /// <summary>
            /// If false, Init replaces localZ with the object's starting local Z, so
            /// SetActiveObjects restores that depth each time the item is shown.
            /// </summary>
            public                     bool                  changeLocalZ = false;
            public                     float                 localZ;
            public Color                                     color          = new Color(1f, 1f, 1f, 1f);
            /// <summary>
            /// When false, Init copies the renderer's current order into sortingOrder, so the item
            /// keeps whatever order its prefab had.
            /// </summary>
            public bool                                      useSortingOrder;
            public int                                       sortingOrder;
            public int                                       defaultSortingOrder;
            protected SkeletonAnimation                      m_SkeletonAnim;
            protected MeshRenderer                           m_MeshRenderer;
            protected SpriteRenderer[]                       m_SpriteRenderer;
            protected SpriteRenderer                         m_MainSpriteRenderer;
            private   Animator                               m_Animator;
            public    bool                                   useAnimator    = false;
            public    string                                 animTriggerName;


            /// <summary>
            /// Must run before any other item method, because they all use the renderers cached
            /// here. With useSpine, the MeshRenderer is read from gameObject itself; otherwise the
            /// first SpriteRenderer found supplies the order. With neither, sortingOrder keeps its
            /// serialized value.
            /// </summary>
            public virtual void Init() {
                m_SpriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();
                if (useSpine) {
                    m_SkeletonAnim = gameObject.GetComponentInChildren<SkeletonAnimation>();
                    m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
                    sortingOrder   = useSortingOrder ? sortingOrder : m_MeshRenderer.sortingOrder;
                } else if (m_SpriteRenderer.Length > 0) {
                    sortingOrder = useSortingOrder ? sortingOrder : m_SpriteRenderer[0].sortingOrder;
                }
                if (useAnimator) {
                    m_Animator = gameObject.GetComponentInChildren<Animator>();
                }

                localZ = changeLocalZ ? localZ : gameObject.transform.localPosition.z;
            }

            /// <summary>
            /// Spine items tint the whole skeleton; sprite items tint each SpriteRenderer cached in
            /// Init.
            /// </summary>
            public void ChangeColor() {
                if (useSpine) {
                    m_SkeletonAnim.skeleton.SetColor(color);
                } else {
                    for (int i = 0; i < m_SpriteRenderer.Length; i++) {
                        m_SpriteRenderer[i].color = color;
                    }
                }
            }

            /// <summary>
            /// Stores the order as well as applying it, so a later InitSortingOrder reapplies this
            /// value to the MeshRenderer or to every SpriteRenderer.
            /// </summary>
            public void SetSortingOrder(int order) {
                sortingOrder = order;
                if (useSpine) {
                    m_MeshRenderer.sortingOrder = order;
                } else {
                    for (int i = 0; i < m_SpriteRenderer.Length; i++) {
                        m_SpriteRenderer[i].sortingOrder = order;
                    }
                }
            }

            public virtual void InitSortingOrder() {
                SetSortingOrder(sortingOrder);
            }

            /// <summary>
            /// Update(0) applies the new animation's first pose in the same frame, without
            /// advancing time.
            /// </summary>
            public void PlaySpine() {
                m_SkeletonAnim.state.SetAnimation(0, spineAnimationName, spineLoop);
                m_SkeletonAnim.Update(0);
            }

            public void PlayAnim() {
                m_Animator.SetTrigger(animTriggerName);
            }
        }

        /// <summary>
        /// Groups the items that belong to one SymbolState; the index carried by a state change
        /// selects among them.
        /// </summary>
        [Serializable]
        public class Slot14_SymbolStateDisplayInfo
        {
            public SymbolState                               state;
            public List<Slot14_SymbolStateDisplayItem>       itemList;
            public int                                       gameObjectLength;

            public virtual void Init() {
                for (int i = 0; i < itemList.Count; i++) {
                    var target = itemList[i];
                    target.Init();
                }
            }

            public void ChangeColor(int index = 0) {
                GetItem(index).ChangeColor();
            }

            /// <summary>
            /// Only the upper bound is clamped: with three items, index 5 returns itemList[2]. An
            /// empty or null list returns null.
            /// </summary>
            public virtual Slot14_SymbolStateDisplayItem GetItem(int index) {
                if (itemList == null || itemList.Count == 0) {
                    return null;
                }

                if (index > itemList.Count - 1) {
                    index = itemList.Count - 1;
                }

                return itemList[index];
            }
        }

        /// <summary>
        /// Built in Awake from m_SymbolDisplayList. Dictionary.Add throws on a repeated key, so
        /// each state may appear only once in the list.
        /// </summary>
        protected Dictionary<SymbolState, Slot14_SymbolStateDisplayInfo> m_InfoDic;
        [SerializeField] protected List<Slot14_SymbolStateDisplayInfo>   m_SymbolDisplayList = new List<Slot14_SymbolStateDisplayInfo>();
        protected                  Symbol                                m_Symbol;
        /// <summary>
        /// The item shown last. It stays null until SetActiveObjects first finds a matching state,
        /// which is why SetForceSortingOrder checks it.
        /// </summary>
        protected                  Slot14_SymbolStateDisplayItem         m_CurrentItemInfo;
        protected                  bool                                  m_UseForceSortingOrder;
        protected                  int                                   m_ForceSortingOrder;
        /// <summary>
        /// Equality and hashing both go through the enum's integer value.
        /// </summary>
        protected class StateComparer : IEqualityComparer<SymbolState>
        {
            public bool Equals(SymbolState x, SymbolState y) {
                return x == y;
            }

            public int GetHashCode(SymbolState obj) {
                return ((int)obj).GetHashCode();
            }
        }

        /// <summary>
        /// Infos are initialised before NORMAL is applied below, because SetActiveObjects uses the
        /// renderers they cache.
        /// </summary>
        protected virtual void Awake() {
            m_InfoDic = new Dictionary<SymbolState, Slot14_SymbolStateDisplayInfo>(new StateComparer());
            for (int i = 0; i < m_SymbolDisplayList.Count; i++) {
                var target = m_SymbolDisplayList[i];
                target.Init();
                m_InfoDic.Add(target.state, target);
            }

            m_Symbol                 =  GetComponent<Symbol>();
            m_Symbol.OnChageState    += OnChangeSymbolState;
            // Applying NORMAL here means the symbol starts with its NORMAL item shown, whatever
            // was active in the prefab.
            OnChangeSymbolState(new SymbolParam() { state = SymbolState.NORMAL, index = 0 });
        }

        /// <summary>
        /// Removes the handler added in Awake, so the Symbol no longer calls into this destroyed
        /// component.
        /// </summary>
        protected virtual void OnDestroy() {
            m_Symbol.OnChageState -= OnChangeSymbolState;
        }

        protected virtual void OnChangeSymbolState(SymbolParam param) {
            SetActiveObjects(param.state, param.index);
        }

        /// <summary>
        /// A state without an info is ignored and leaves the current display unchanged.
        /// </summary>
        protected virtual void SetActiveObjects(SymbolState currentType, int index = 0) {
            if (!m_InfoDic.ContainsKey(currentType)) {
                return;
            }

            m_CurrentItemInfo = m_InfoDic[currentType].GetItem(index);
            for (int i = 0; i < m_SymbolDisplayList.Count; i++) {
                var target = m_SymbolDisplayList[i];
                for (int j = 0; j < target.itemList.Count; j++) {
                    var innerTarget = target.itemList[j];
                    // Other items are hidden only when the chosen item is not overwrite. The
                    // chosen item is skipped here and activated below.
                    if (m_CurrentItemInfo != innerTarget && !m_CurrentItemInfo.overwrite) {
                        innerTarget.gameObject.SetActive(false);
                    }
                }
            }

            // Keeps x and y and resets z to the localZ captured or configured in Init.
            var localPos = m_CurrentItemInfo.gameObject.transform.localPosition;
            m_CurrentItemInfo.gameObject.transform.localPosition = new Vector3(localPos.x, localPos.y, m_CurrentItemInfo.localZ);
            m_CurrentItemInfo.gameObject.SetActive(true);
            m_CurrentItemInfo.ChangeColor();

            if (m_CurrentItemInfo.useSpine) {
                m_CurrentItemInfo.PlaySpine();
            }
            
            // A forced order wins and also sets useSortingOrder on the item. Otherwise an item
            // with useSortingOrder reapplies its stored sortingOrder, which can still hold a value
            // forced earlier.
            if (m_UseForceSortingOrder) {
                m_CurrentItemInfo.useSortingOrder = true;
                m_CurrentItemInfo.SetSortingOrder(m_ForceSortingOrder);
            } else if (m_CurrentItemInfo.useSortingOrder) {
                m_CurrentItemInfo.useSortingOrder = true;
                m_CurrentItemInfo.InitSortingOrder();
            }

            if (m_CurrentItemInfo.useAnimator) {
                m_CurrentItemInfo.PlayAnim();
            }
        }

        /// <summary>
        /// Applies the order to the item shown now and to every item shown later; nothing in this
        /// class turns m_UseForceSortingOrder off again.
        /// </summary>
        public void SetForceSortingOrder(int order) {
            m_ForceSortingOrder    = order;
            m_UseForceSortingOrder = true;

            if (m_CurrentItemInfo != null) {
                m_CurrentItemInfo.useSortingOrder = true;
                m_CurrentItemInfo.SetSortingOrder(order);
            }
        }
    }
}

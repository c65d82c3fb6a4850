/*
 * A rotating lobby banner that cycles through banner entries using two visual slots, which swap
 * and slide horizontally with DOTween tweens. Init builds one LobbyBannerData per info item and
 * requests textures for items with an image URL; each finished download becomes that entry's
 * sprite. A coroutine started in OnEnable advances the banner after each entry's own interval, or
 * follows a horizontal drag while a pointer is down. A pointer release without a drag runs the
 * current entry's action: shop, slot link or web link. Clicking an indicator jumps to an index and
 * pauses touch input and auto-rolling for autoRollingDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using JALNEDOR.Slot;
using Caltador;
using Caltador.UI;
using Caltador.Net;

namespace Caltador.Lobby
{
    public class LobbyBannerItem : LobbyBaseItem, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Animated moves toggle between index 0 and 1 of this array, and Start sizes the slide
        /// from entry 0.
        /// </summary>
        public GameObject[] visualItems;
        public float autoRollingDuration = 1f;
        public Ease autoRollingEase = Ease.InOutQuint;
        public float rollingDuration = 0.3f;
        public Ease rollingEase = Ease.OutQuint;
        /// <summary>
        /// Horizontal pointer travel, in screen pixels, that a press must reach before it rolls the
        /// banner.
        /// </summary>
        public float rollingDist = 30f;
        public ToggleGroup indicatorGroup;
        public Toggle[] indicators;
        // Rolling Change Interval
        float m_AutoRollingInterval;
        /// <summary>
        /// Holds one entry per banner info item, in input order. Indices into it are wrapped by
        /// CalcIndex.
        /// </summary>
        List<LobbyBannerData> m_DataList;
        ScrollRect m_Scrollerct;

        private bool         m_IsTouch;
        /// <summary>
        /// Set while an indicator-triggered move runs. Pointer handlers and auto-rolling wait until
        /// it clears.
        /// </summary>
        private bool         m_IsClick;
        /// <summary>
        /// True from the start of an animated move until the outgoing tween completes. Further
        /// moves are refused meanwhile.
        /// </summary>
        private bool         m_IsRolling;
        private bool         m_IsDrag;
        private bool         m_EnableRolling;
        private Vector2      m_RollingContentSize;
        /// <summary>
        /// Index into m_DataList of the banner now shown. It is -1 before the first move.
        /// </summary>
        private int          m_CurrentRollingIndex;
        private int          m_CurrentVisualIndex;
        private Vector2      m_DownPos;
        /// <summary>
        /// Copied from the ScrollRect's scrollSensitivity. It acts as a first threshold, checked
        /// before rollingDist.
        /// </summary>
        private float        m_DragSensitivity;
		
        public void Init(LobbyBaseView view, LobbyBannerInfo lobbyBannerInfo)
        {
            base.Init(view);
            
            // listView is assigned by the base Init only when the view is a LobbyListView.
            m_Scrollerct = listView.GetComponent<ScrollRect>();
            m_DragSensitivity = m_Scrollerct.scrollSensitivity;

            m_DataList = new List<LobbyBannerData>();
            for (int i = 0; i < lobbyBannerInfo.bannerInfoItemList.Count; i++)
            {
                LobbyBannerInfoItem infoItem = lobbyBannerInfo.bannerInfoItemList[i];
                LobbyBannerData data = new LobbyBannerData(transform);
                data.infoItem = infoItem;
                m_DataList.Add(data);
                // Slot-link entries get no image download here, even when imgURL is set.
                if (data.infoItem.type == LobbyBannerType.SLOT_LINK) continue;
                if (!string.IsNullOrEmpty(infoItem.imgURL))
                {
                    // The URL doubles as the download id. OnDownloadCompleteHandler matches
                    // completions to entries by comparing imgURL with that id.
                    GameObjectSingleton<DownloadManager>.Instance.DownloadTexture(infoItem.imgURL, infoItem.imgURL);
                }
            }

            // With zero or one entry the banner never rolls and every indicator stays hidden.
            m_EnableRolling = lobbyBannerInfo.bannerInfoItemList.Count > 1;
            
            for(int i = 0; i < indicators.Length; ++i)
            {
                // Only as many indicators as there are entries are shown. For example, 3 entries
                // and 5 toggles leave the last two hidden.
                indicators[i].gameObject.SetActive(m_EnableRolling && i < lobbyBannerInfo.bannerInfoItemList.Count);
            }
            // Subscribed here and removed again in OnDestroy.
            GameObjectSingleton<DownloadManager>.Instance.OnTextureDownloadComplete += OnDownloadCompleteHandler;
        }

        protected override void Start()
        {
            // Setting -1 lets MoveRollingBanner(0, ...) below pass its same-index check.
            m_CurrentRollingIndex = -1;
            RectTransform firstVisualRect = visualItems[0].GetComponent<RectTransform>();
            // The first slot's width is the slide distance used to place the incoming slot to one
            // side.
            m_RollingContentSize = new Vector2(firstVisualRect.rect.width, firstVisualRect.rect.height);
            for (int i = 0; i < visualItems.Length; i++)
            {
                visualItems[i].SetActive(i == 0);
                transform.localPosition = Vector3.zero;
            }
            // A zero duration takes the instant branch, which parents entry 0 into slot 0 without
            // a tween.
            MoveRollingBanner(0, 0, Ease.Linear);
            ShowIndicator(0);
        }

        protected override void OnEnable()
        {
            // An OnEnable that runs before Init starts no loop; the loop starts on a later enable.
            if (view != null)
            {
                // Clears touch state so that a press interrupted by a disable does not carry over.
                m_IsTouch = false;
                m_IsDrag = false;
                m_IsClick = false;
                StartCoroutine("UpdateRollingBanner");
            }
        }

        protected override void OnDestroy()
        {
            GameObjectSingleton<DownloadManager>.Instance.OnTextureDownloadComplete -= OnDownloadCompleteHandler;
        }

        IEnumerator UpdateRollingBanner()
        {
            // Waiting one frame lets Start place the first banner before the loop reads any state.
            yield return null;
            
            if (!m_EnableRolling)
            {
                yield break;
            }

            // Seconds accumulated since the last move. Both a touch and each automatic move reset
            // it.
            float rollingTime = 0f;
            while (true)
            {
                if (m_IsTouch)
                {
                    rollingTime = 0f;
                    // find drag direction
                    float diff = CalcDragDist(m_DownPos.x, Input.mousePosition.x);
                    float diffAbs = Mathf.Abs(diff);
                    if (diffAbs >= m_DragSensitivity)
                    {
                        // cannot scroll. but check if it is valid scroll
                        if (!m_EnableRolling)
                        {
                            OnPointerUp(null);
                        } else if (diffAbs >= rollingDist)
                        {
                            m_IsDrag = true;
                            int direction = (diff > 0f) ? 1 : -1;
 
                            int startPanel = m_CurrentRollingIndex;
                            int targetPanel = startPanel + direction;
                            MoveRollingBanner(targetPanel, rollingDuration, rollingEase);
                            ShowIndicator(targetPanel);
                            // The touch ends right after the move with m_IsDrag set, so
                            // OnPointerUp skips the banner action. The real release is then
                            // ignored because m_IsTouch is already false.
                            OnPointerUp(null);
                        }
                    }
                }
                else
                {
                    // While an indicator move runs, the timer is frozen rather than reset.
                    if (m_IsClick)
                    {
                        yield return null;
                        continue;
                    }
 
                    if (m_EnableRolling)
                    {
                        rollingTime += Time.deltaTime;
                        // The interval belongs to the current entry and is refreshed on every move
                        // by UpdateAutoRollingInterval.
                        if (rollingTime >= m_AutoRollingInterval)
                        {
                            rollingTime = 0f;
                            
                            int startPanel = m_CurrentRollingIndex;
                            // The index is not wrapped here. MoveRollingBanner and ShowIndicator
                            // wrap it, so with 3 entries, index 2 goes to 3 and wraps to 0.
                            int targetPanel = startPanel + 1;
                            MoveRollingBanner(targetPanel, autoRollingDuration, autoRollingEase);
                            ShowIndicator(targetPanel);
                        }
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Wraps any index into 0..Count-1 and needs at least one entry. An index that is too large
        /// uses the remainder, so 5 with 3 entries gives 2. A negative index counts back from the
        /// end: -1 gives 3-1=2, while -3 gives 3-0=3, which is not below Count and so becomes 0.
        /// </summary>
        int CalcIndex(int targetIndex)
        {
            if(targetIndex >= m_DataList.Count)
            {
                targetIndex %= m_DataList.Count;
            }
            else if( targetIndex < 0 )
            {
                int moveIndex = m_DataList.Count - (Mathf.Abs(targetIndex) % m_DataList.Count);
                targetIndex = ( moveIndex < m_DataList.Count ) ? moveIndex : 0;
            }
            return targetIndex;
        }

        float CalcDragDist(float oldX, float newX)
        {
            return oldX - newX;
        }

        void MoveRollingBanner(int targetIndex, float duration, Ease ease = Ease.Linear)
        {
            // Refuses to move while a tween is still running and when the unwrapped target equals
            // the current index.
            if (m_IsRolling || targetIndex == m_CurrentRollingIndex) return;
            // Direction comes from the unwrapped target, so wrapping from the last entry to the
            // first still slides forward.
            int direction = (targetIndex > m_CurrentRollingIndex) ? 1 : -1;

            targetIndex = CalcIndex(targetIndex);
 
            int startPanel = m_CurrentRollingIndex;
            int targetPanel = targetIndex;
            m_CurrentRollingIndex = targetPanel;
            // The interval is taken from the new entry, so each banner stays up for its own
            // duration.
            UpdateAutoRollingInterval();
 
            if (duration > 0f)
            {
                m_IsRolling = true;
                int currentIndex = m_CurrentVisualIndex;
                // Flips between slot 0 and 1. The incoming slot starts one content width to the
                // side given by direction.
                m_CurrentVisualIndex = (m_CurrentVisualIndex == 0) ? 1 : 0;
                GameObject firstVisualItem = visualItems[currentIndex];
                GameObject targetVisualItem = visualItems[m_CurrentVisualIndex];
                targetVisualItem.SetActive(true);
                targetVisualItem.transform.localPosition = new Vector3(direction * m_RollingContentSize.x, 0f, 0f);
                LobbyBannerData currentData = m_DataList[startPanel];
                LobbyBannerData targetData = m_DataList[targetIndex];
                // Reparenting moves the entry's visual object into the incoming slot. Passing
                // false keeps its local position, rotation and scale.
                targetData.visualObject.transform.SetParent(targetVisualItem.transform, false);
                targetData.visualObject.SetActive(true);
                // The outgoing slot slides the opposite way over the same duration. Its completion
                // hides it and the previous entry's object and clears m_IsRolling, which allows
                // the next move.
                firstVisualItem.transform.DOLocalMoveX(-direction * m_RollingContentSize.x, duration).SetEase(ease).OnComplete(() =>
                {
                    firstVisualItem.SetActive(false);
                    currentData.visualObject.SetActive(false);
                    m_IsRolling = false;
                });
                targetVisualItem.transform.DOLocalMoveX(0f, duration).SetEase(ease);
            }
            else
            {
                // The instant branch resets the slot toggle, shows only slot 0 and puts the target
                // entry into it.
                m_CurrentVisualIndex = 0;
                for (int i = 0; i < visualItems.Length; i++)
                {
                    GameObject visualItem = visualItems[i];
                    bool isFirst = i == 0;
                    visualItem.SetActive(isFirst);
                    if (isFirst)
                    {
                        LobbyBannerData targetData = m_DataList[targetIndex];
                        targetData.visualObject.transform.SetParent(visualItem.transform, false);
                        targetData.visualObject.SetActive(true);
                    }
                }
            }
        }

        void UpdateAutoRollingInterval()
        {
            // This is the value the loop compares with accumulated deltaTime.
            m_AutoRollingInterval = m_DataList[m_CurrentRollingIndex].infoItem.interval;
        }
        void ShowIndicator(int targetIndex)
        {
            // Indicators are hidden when rolling is off, so none is toggled.
            if (!m_EnableRolling)
            {
                return;
            }
            targetIndex = CalcIndex(targetIndex);
            indicators[targetIndex].isOn = true;
        }

        #region EventHandler
        public void OnButtonClickHandler()
        {
            // Acts on the entry shown now, read through m_CurrentRollingIndex.
            LobbyBannerData bannerData = m_DataList[m_CurrentRollingIndex];
            if( bannerData.infoItem.type == LobbyBannerType.BUY_COIN)
            {
                // The shop opens through the TopUI found by tag. With no tagged object, the click
                // does nothing.
                GameObject gnbTopObj = GameObject.FindWithTag( "GNB_TOP");
                if( gnbTopObj != null )
                {
                    TopUI topUI = gnbTopObj.GetComponent<TopUI>();
                    topUI.OpenShop();
                }
            }
            else if (bannerData.infoItem.type == LobbyBannerType.SLOT_LINK)
            {
                // Slot links act only when the banner sits in a LobbyContainerView and the entry
                // has slot info.
                if (view is LobbyContainerView)
                {
                    if( bannerData.infoItem.lobbySlotInfo == null )
                    {
                        return;
                    }
                    // The lookup gives the slot's view id, list index and sub index in the lobby.
                    // An empty view id ends here.
                    LobbyViewLocationManager.LobbyItemLocation itemLocation = LobbyViewLocationManager.GetItemLocation(LobbyItemType.SLOT, bannerData.infoItem.lobbySlotInfo.id);
                    if (!string.IsNullOrEmpty(itemLocation.viewID))
                    {
                        // Switches to that list view, moves its list to the slot's index and finds
                        // the slot item in its container.
                        LobbyListView lobbyListView = view.lobbyViewController.GetLobbyView(itemLocation.viewID) as LobbyListView;
                        view.lobbyViewController.GoTo(lobbyListView, false);
                        lobbyListView.listView.MoveTo(itemLocation.listIndex, 1f);
                        LobbyItemContainer itemContainer = lobbyListView.listView.GetItem(itemLocation.listIndex).GetComponent<LobbyItemContainer>();
                        if (itemContainer != null)
                        {
                            LobbyBaseItem tempItem = itemContainer.GetItem(itemLocation.subIndex);
                            if (tempItem is LobbySlotItem)
                            {
                                LobbySlotItem lobbySlotItem = (LobbySlotItem)tempItem;
                                // The slot's own click handler runs one second later through
                                // DelaySlotExecute.
                                StartCoroutine(DelaySlotExecute(1, lobbySlotItem));
                            }
                        }
                    }
                }
            }
            else if( bannerData.infoItem.type == LobbyBannerType.WEB_LINK)
            {
                if (!string.IsNullOrEmpty(bannerData.infoItem.URL))
                {
                    // Opens the URL through Unity's Application.OpenURL. An empty URL does
                    // nothing.
                    Application.OpenURL(bannerData.infoItem.URL);
                }
            }
        }

        void OnDownloadCompleteHandler(string id, Texture2D texture, bool success)
        {
            // Failed downloads and null textures are ignored, so those entries get no sprite.
            if (success && texture != null)
            {
                for (int i = 0; i < m_DataList.Count; ++i)
                {
                    LobbyBannerData bannerData = m_DataList[i];
                    // Every entry with the same imgURL gets a sprite built from this one texture.
                    if (string.Equals(bannerData.infoItem.imgURL, id))
                    {
                        // The sprite covers the whole texture with a centred pivot. The sprite
                        // setter puts it on an Image on the entry's visual object.
                        bannerData.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Ignored during an indicator move, which re-enables the scroll views itself when it
            // ends.
            if (m_IsClick)
            {
                return;
            }

            // With no press recorded, for example after a drag already ended the touch, there is
            // nothing to release.
            if (!m_IsTouch)
            {
                return;
            }

            // Re-enables the scrolling that OnPointerDown turned off while the banner could roll.
            m_Scrollerct.enabled = true;
            listView.enabled = true;
            // Counts as a click only when there was no drag and no tween is running.
            if (!m_IsDrag && !m_IsRolling)
            {
                OnButtonClickHandler();
            }
            m_IsTouch = false;
            m_IsDrag = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (m_IsClick)
            {
                return;
            }
            m_IsTouch = true;
    
            // Scrolling of the enclosing list is suspended during the press, so a horizontal drag
            // rolls the banner. With a single entry, the list keeps scrolling.
            if (m_EnableRolling)
            {
                m_Scrollerct.enabled = false;
                listView.enabled = false;
            }
            
            // The start point for drag distance, compared with Input.mousePosition.x in the
            // rolling loop.
            m_DownPos = eventData.position;
        }

        IEnumerator DelaySlotExecute(int delay, LobbySlotItem slotItem)
        {
            yield return new WaitForSeconds(delay);
            slotItem.OnClickHandler();
        }

        #endregion

        public void OnClickIndicator(int nextIndex)
        {
            if(m_IsClick)
            {
                return;
            }
            StartCoroutine(OnClickMoveRollingCoroutine(nextIndex));
        }

        IEnumerator OnClickMoveRollingCoroutine(int nextIndex)
        {
            // Blocks the pointer handlers and freezes auto-rolling until the wait below ends.
            m_IsClick = true;

            if (m_EnableRolling)
            {
                m_Scrollerct.enabled = false;
                listView.enabled = false;
            }

            // MoveRollingBanner ignores the request if a tween is running or nextIndex is already
            // current, but the block still lasts autoRollingDuration.
            MoveRollingBanner(nextIndex, autoRollingDuration, autoRollingEase);
            ShowIndicator(nextIndex);
            yield return new WaitForSeconds(autoRollingDuration);

            // Scrolling is re-enabled even when rolling is off, where it was never disabled.
            m_Scrollerct.enabled = true;
            listView.enabled = true;
            m_IsClick = false;
        }

        /// <summary>
        /// Pairs one banner info item with a hidden GameObject created under the banner.
        /// MoveRollingBanner reparents that object into a visual slot to show it.
        /// </summary>
        public class LobbyBannerData
        {
            public LobbyBannerInfoItem infoItem;
            private Sprite m_Sprite;
            public Sprite sprite
            {
                get { return m_Sprite; }
                // A non-null sprite is put on an Image on visualObject, adding the Image if
                // absent, and resized to the sprite's native size. Null only clears the stored
                // value.
                set
                {
                    m_Sprite = value;
                    if (m_Sprite != null)
                    {
                        Image image = visualObject.GetComponent<Image>();
                        if( image == null )
                        {
                            image = visualObject.AddComponent<Image>();
                        }
                        image.sprite = m_Sprite;
                        image.SetNativeSize();
                    }
                }
            }
            public GameObject visualObject;

            public LobbyBannerData( Transform parent )
            {
                visualObject = new GameObject("VisualObject");
                visualObject.transform.SetParent(parent, false);
                visualObject.SetActive(false);
            }
        }
    }
}

/*
 * Manages UI popups drawn by their own camera and canvas on a named layer, above cameras of lower
 * depth. Open requests go into m_popupQueue, and Load takes them one at a time: it inserts each
 * into m_popupList in layer order, then LoadPopupCoroutine creates the instance from Resources or
 * an asset bundle, parents it under the canvas and fires the open callbacks before calling Load
 * again. Sequence requests wait in a second queue and feed the main queue one at a time, moving on
 * only when the current one closes or is skipped. Cached popups are built ahead of time under an
 * inactive root and move between that root and the visible one instead of being destroyed. A
 * per-id "block today" map stored in PlayerPrefs lets Load skip popups for the rest of the day,
 * and Init must run before any other call because it creates the collections, the root and the
 * panels.
 */
namespace JALNEDOR.Popup
{
    using DG.Tweening;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.UI;

    public class PopupManager : GameObjectSingleton<PopupManager>
    {
        /// <summary>
        /// Raised once a loaded popup is active in the hierarchy, before the caller's open
        /// callback.
        /// </summary>
        public event EventPopupDelegate EventOpenPopup;
        /// <summary>
        /// Raised by Close and CloseAll for entries that have an instance, before that instance is
        /// destroyed or returned to the cache.
        /// </summary>
        public event EventPopupDelegate EventClosePopup;

        /// <summary>
        /// The canvas transform; shown popups and both panels are its children, and their sibling
        /// order decides which draws on top.
        /// </summary>
        private RectTransform m_root;
        /// <summary>
        /// Inactive child of the root, so cached popups parented here stay hidden until reopened.
        /// </summary>
        private RectTransform m_cachedRoot;

        /// <summary>
        /// Entries accepted by Load, sorted by ascending layer so the last one is topmost; an entry
        /// is listed before its popup exists, so popup may be null while it loads.
        /// </summary>
        private List<PopupInfo> m_popupList;
        private Dictionary<string, PopupInfo> m_cachedPopupDic;

        /// <summary>
        /// Pending entries. Load drains it one entry per finished load.
        /// </summary>
        private Queue<PopupInfo> m_popupQueue;
        private Queue<PopupInfo> m_sequencePopupQueue;
        /// <summary>
        /// The sequence entry that has been passed on to m_popupQueue; null means none is in
        /// flight, so the next sequence request starts at once.
        /// </summary>
        private PopupInfo m_currentSequencePopupInfo;

        /// <summary>
        /// Maps a popup id to the "yyyy-MM-dd" day its block was set, or to an empty string once
        /// the block is cleared.
        /// </summary>
        private Dictionary<string, string> m_blockDic;
        private Image m_bgPanel;
        private Image m_transPanel;
        /// <summary>
        /// Set by ShowBgPanel and cleared by HideBgPanel; UpdatePanels reads it to tell a lone
        /// popup that already has the background from the first popup after an empty list.
        /// </summary>
        private bool m_isBgPanelOn;
        private int m_count;
        /// <summary>
        /// Non-null while a popup is loading. Load does nothing while it is set, which keeps loads
        /// strictly one at a time.
        /// </summary>
        private Coroutine m_loadCoroutine;
        private long m_idCount;
        private string m_PopupLayerName;
        private JALNEDOR.Resolution m_Resolution;

        /// <summary>
        /// When true, Open, OpenAsync and the non-sequence cached opens all go through the sequence
        /// queue instead.
        /// </summary>
        public bool forceSequenceAll = default(bool);

        private PopupManager()
        {
        }

        /// <summary>
        /// Uses the global resolution, so the FIX_HEIGHT mode and unit size passed on are never
        /// applied to the component.
        /// </summary>
        public void Init(string popupLayer = "Popup")
        {
            Init(popupLayer, true, ResolutionMode.FIX_HEIGHT, Vector2.one);
        }
        public void Init(string popupLayer, ResolutionMode screenResolutionMode, Vector2 screenResolutionSize)
        {
            Init(popupLayer, false, screenResolutionMode, screenResolutionSize);
        }
        /// <summary>
        /// LoadOptions must run first so m_blockDic exists, and InitRoot must run before InitPanels
        /// because CreatePanel parents the panels under m_root.
        /// </summary>
        public void Init(string popupLayer, bool useGlobalResolution, ResolutionMode screenResolutionMode, Vector2 screenResolutionSize)
        {
            m_PopupLayerName = popupLayer;
            m_idCount = 0;

            LoadOptions();

            m_popupList = new List<PopupInfo>();
            m_cachedPopupDic = new Dictionary<string, PopupInfo>();
            m_popupQueue = new Queue<PopupInfo>();
            m_sequencePopupQueue = new Queue<PopupInfo>();

            InitRoot();
            InitPanels();

            m_Resolution = gameObject.AddComponent<JALNEDOR.Resolution>();
            m_Resolution.useGlobalResolution = useGlobalResolution;
            // The explicit mode and size are applied only when the global resolution is not used.
            if (!useGlobalResolution)
            {
                m_Resolution.resolutionMode = screenResolutionMode;
                m_Resolution.size = screenResolutionSize;
            }
            m_Resolution.ForceUpdate();
        }

        void InitRoot()
        {
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            camera.orthographic = true;
            // The camera renders only the popup layer, so the canvas and both panels are put on
            // that same layer.
            camera.cullingMask = 1 << LayerMask.NameToLayer(m_PopupLayerName);
            camera.transform.SetParent(transform, false);
            // Clearing only depth keeps what earlier cameras drew, so popups overlay the scene,
            // and depth 50 makes this camera render after cameras with a lower depth.
            camera.clearFlags = CameraClearFlags.Depth;
            camera.depth = 50;

            Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
            // In ScreenSpaceCamera mode the canvas is drawn by this camera, which is why its
            // culling mask must include the canvas layer.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            canvas.gameObject.AddComponent<CanvasScaler>();
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            canvas.gameObject.layer = LayerMask.NameToLayer(m_PopupLayerName);
            canvas.transform.SetParent(transform, false);
            m_root = canvas.GetComponent<RectTransform>();

            m_cachedRoot = new GameObject("Cached Root").AddComponent<RectTransform>();
            m_cachedRoot.SetParent(m_root, false);
            m_cachedRoot.gameObject.SetActive(false);
        }

        void InitPanels()
        {
            // Both panels start inactive at zero alpha. The background panel later fades to the
            // top entry's bgAlpha, while the transparent panel stays invisible and is only moved
            // in the sibling order.
            m_bgPanel = CreatePanel();
            m_bgPanel.gameObject.name = "BalckPanel";
            m_bgPanel.color = new Color(0, 0, 0, 0);
            m_bgPanel.gameObject.SetActive(false);
            m_bgPanel.gameObject.layer = LayerMask.NameToLayer(m_PopupLayerName);

            m_transPanel = CreatePanel();
            m_transPanel.gameObject.name = "TransparentPanel";
            m_transPanel.color = new Color(0, 0, 0, 0);
            m_transPanel.gameObject.SetActive(false);
            m_transPanel.gameObject.layer = LayerMask.NameToLayer(m_PopupLayerName);
        }

        /// <summary>
        /// Each panel is parented last under m_root, so the root must exist before this is called.
        /// </summary>
        Image CreatePanel()
        {
            GameObject go = new GameObject("New Panel");
            go.AddComponent<RectTransform>().Fit();
            go.transform.SetParent(m_root, false);
            return go.AddComponent<Image>();
        }

        /// <summary>
        /// True stores today's local date under the id, and false stores an empty string, which
        /// GetBlockToday treats as not blocked; the map is saved at once.
        /// </summary>
        public void SetBlockToday(string id, bool value)
        {
            string date = string.Empty;
            if (value == true)
            {
                date = DateTime.Now.ToString("yyyy-MM-dd");
            }

            if (m_blockDic.ContainsKey(id) == false)
            {
                m_blockDic.Add(id, date);
            }
            else
            {
                m_blockDic[id] = date;
            }

            SaveOptions();
        }

        /// <summary>
        /// Unknown ids and cleared entries are not blocked. Otherwise the answer comes from
        /// comparing the stored day with today.
        /// </summary>
        public bool GetBlockToday(string id)
        {
            if (m_blockDic.ContainsKey(id) == false) return false;

            string date = m_blockDic[id];
            if (date == string.Empty)
            {
                return false;
            }
            else
            {
                return IsToday(date);
            }
        }

        /// <summary>
        /// Both days parse to midnight, so ts.Days counts whole days. A day stored yesterday gives
        /// 1 and returns false, today gives 0 and returns true, and a future day gives a negative
        /// count that also returns true, so a block lapses at local midnight.
        /// </summary>
        bool IsToday(string date)
        {
            DateTime date0 = DateTime.Parse(date);
            DateTime date1 = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            TimeSpan ts = date1 - date0;
            int userIdleDay = Convert.ToInt16(ts.Days.ToString());
            if (userIdleDay <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The map is written as an Int32 count followed by key and value pairs of length-prefixed
        /// strings, then Base64-encoded into the PlayerPrefs key "popup_blockToday".
        /// </summary>
        void SaveOptions()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(m_blockDic.Count);
            foreach (var pair in m_blockDic)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value ?? string.Empty);
            }
            writer.Flush();
            PlayerPrefs.SetString("popup_blockToday", Convert.ToBase64String(ms.ToArray()));
        }

        /// <summary>
        /// Reads the format SaveOptions writes. Bad Base64 or a truncated stream throws, and the
        /// map is cleared so it starts empty rather than half filled.
        /// </summary>
        void LoadOptions()
        {
            string str = PlayerPrefs.GetString("popup_blockToday");
            m_blockDic = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(str) == false)
            {
                try
                {
                    BinaryReader reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(str)));
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        // A repeated key overwrites the earlier value, because the indexer is used
                        // rather than Add.
                        m_blockDic[key] = reader.ReadString();
                    }
                }
                catch (Exception)
                {
                    m_blockDic.Clear();
                }
            }
        }

        /// <summary>
        /// An empty options.id gets a generated one inside CreatePopupInfo. When forceSequenceAll
        /// is set, the entry built here goes unused and SequenceOpen builds its own.
        /// </summary>
        public void Open<T>(PopupOptions options, Action<T> OnOpen = null, Action OnClose = null) where T : Popup
        {
            PopupInfo newInfo = CreatePopupInfo<T>(options, OnOpen, OnClose);

            if (forceSequenceAll)
            {
                SequenceOpen<T>(options, OnOpen, OnClose);
                return;
            }

            m_popupQueue.Enqueue(newInfo);
            // If a load is running, Load returns at once and this entry waits until the running
            // coroutine calls Load after it finishes.
            Load();
        }

        /// <summary>
        /// Starts at once only when no sequence entry is in flight. Otherwise it waits until Close,
        /// CloseGroup, CloseAll or a blocked skip calls NextSequencePopup.
        /// </summary>
        public void SequenceOpen<T>(PopupOptions options, Action<T> OnOpen = null, Action OnClose = null) where T : Popup
        {
            PopupInfo newInfo = CreatePopupInfo<T>(options, OnOpen, OnClose);

            m_sequencePopupQueue.Enqueue(newInfo);
            if (m_currentSequencePopupInfo == null)
            {
                NextSequencePopup();
            }
        }

        /// <summary>
        /// Same as Open, but the entry is marked async, so the prefab loads over several frames.
        /// </summary>
        public void OpenAsync<T>(PopupOptions options, Action<T> OnOpen = null, Action OnClose = null) where T : Popup
        {
            PopupInfo newInfo = CreatePopupInfo<T>(options, OnOpen, OnClose, true);

            if (forceSequenceAll)
            {
                SequenceOpenAsync<T>(options, OnOpen, OnClose);
                return;
            }

            m_popupQueue.Enqueue(newInfo);
            Load();
        }

        public void SequenceOpenAsync<T>(PopupOptions options, Action<T> OnOpen = null, Action OnClose = null) where T : Popup
        {
            PopupInfo newInfo = CreatePopupInfo<T>(options, OnOpen, OnClose, true);

            m_sequencePopupQueue.Enqueue(newInfo);
            if (m_currentSequencePopupInfo == null)
            {
                NextSequencePopup();
            }
        }

        /// <summary>
        /// Reopens with the bgAlpha the cached entry last used. An unknown id does nothing.
        /// </summary>
        public void OpenCachedPopup<T>(string id, Action<T> OnOpen = null, Action OnClose = null)
        {
            if (HasCachedPopup(id) == false)
            {
                return;
            }
            PopupInfo popupInfo = m_cachedPopupDic[id];
            OpenCachedPopup(id, popupInfo.bgAlpha, false, OnOpen, OnClose);
        }

        public void OpenCachedPopup<T>(string id, float bgAlpha, Action<T> OnOpen = null, Action OnClose = null)
        {
            OpenCachedPopup(id, bgAlpha, false, OnOpen, OnClose);
        }

        public void SequenceOpenCachedPopup<T>(string id, Action<T> OnOpen = null, Action OnClose = null)
        {
            if (HasCachedPopup(id) == false)
            {
                return;
            }
            PopupInfo popupInfo = m_cachedPopupDic[id];
            OpenCachedPopup(id, popupInfo.bgAlpha, true, OnOpen, OnClose);
        }

        /// <summary>
        /// The cached entry is one shared object, so each call replaces its callbacks and bgAlpha.
        /// Passing no OnOpen clears the callback from an earlier opening.
        /// </summary>
        void OpenCachedPopup<T>(string id, float bgAlpha, bool useSequence = false, Action<T> OnOpen = null, Action OnClose = null)
        {
            if (HasCachedPopup(id) == false)
            {
                return;
            }

            MethodInfo openMethodInfo = (OnOpen == null) ? null : OnOpen.Method;
            MethodInfo closeMethodInfo = (OnClose == null) ? null : OnClose.Method;
            // The target comes from OnOpen when given, else from OnClose. Only the open method is
            // later invoked against it.
            object methodTarget = (OnOpen == null) ? (OnClose == null) ? null : OnClose.Target : OnOpen.Target;

            PopupInfo cachedInfo = m_cachedPopupDic[id];
            cachedInfo.openMethodInfo = openMethodInfo;
            cachedInfo.methodTarget = methodTarget;
            cachedInfo.closeAction = OnClose;
            cachedInfo.bgAlpha = bgAlpha;
            if (useSequence || forceSequenceAll)
            {
                m_sequencePopupQueue.Enqueue(cachedInfo);
                if (m_currentSequencePopupInfo == null)
                {
                    NextSequencePopup();
                }
            }
            else
            {
                m_popupQueue.Enqueue(cachedInfo);
                Load();
            }
        }

        public bool HasCachedPopup(string id)
        {
            return m_cachedPopupDic.ContainsKey(id);
        }

        /// <summary>
        /// With overwrite, an existing entry and its instance are destroyed first; without it, the
        /// old entry is kept and the new options are ignored.
        /// </summary>
        public void AddPopupCache<T>(string id, PopupOptions options, bool overwrite = true) where T : Popup
        {
            if (HasCachedPopup(id))
            {
                if (overwrite)
                {
                    RemovePopupCache(id);
                }
                else
                {
                    return;
                }
            }

            var newInfo = CreatePopupInfo<T>(options);
            newInfo.cacheID = id;
            // Forcing a synchronous load means the creation coroutine has no yield and finishes
            // inside StartCoroutine. The instance therefore sits under the cached root by the time
            // the entry is added to the dictionary.
            newInfo.useAsync = false;

            StartCoroutine(CreatePopupCoroutine(newInfo, () =>
            {
                newInfo.popup.transform.SetParent(m_cachedRoot, false);
            }));

            m_cachedPopupDic.Add(id, newInfo);
        }

        /// <summary>
        /// Removes the entry from the cache and destroys its instance. Unknown ids are ignored.
        /// </summary>
        public void RemovePopupCache(string id)
        {
            if (HasCachedPopup(id) == false)
            {
                return;
            }

            PopupInfo info = m_cachedPopupDic[id];
            m_cachedPopupDic.Remove(id);
            Destroy(info.popup.gameObject);
        }

        /// <summary>
        /// Destroys every cached instance before emptying the dictionary.
        /// </summary>
        public void RemoveAllPopupCaches()
        {
            foreach (var pair in m_cachedPopupDic)
            {
                Destroy(pair.Value.popup.gameObject);
            }

            m_cachedPopupDic.Clear();
        }

        /// <summary>
        /// Forgets the current and pending sequence entries. A current popup that is already shown
        /// stays open, but closing it later no longer advances the sequence, since it no longer
        /// matches m_currentSequencePopupInfo.
        /// </summary>
        public void ClearSequence()
        {
            m_currentSequencePopupInfo = null;
            m_sequencePopupQueue.Clear();
        }

        void NextSequencePopup()
        {
            // Clearing first means an empty queue leaves no entry in flight, so the next sequence
            // request starts immediately.
            m_currentSequencePopupInfo = null;
            if (m_sequencePopupQueue.Count == 0)
            {
                return;
            }

            m_currentSequencePopupInfo = m_sequencePopupQueue.Dequeue();
            m_popupQueue.Enqueue(m_currentSequencePopupInfo);
            Load();
        }

        /// <summary>
        /// One popup request. The same object is queued, placed in m_popupList and, for cached
        /// popups, kept in the dictionary across openings; popup stays null until it is created.
        /// </summary>
        class PopupInfo
        {
            public string id;
            public Popup popup;
            /// <summary>
            /// Sort key for m_popupList; higher layers draw above lower ones.
            /// </summary>
            public int layer;
            public string path;
            /// <summary>
            /// Empty for RESOURCES entries, which load by path alone.
            /// </summary>
            public string assetBundleName;
            public PopupPathType pathType;
            public object methodTarget;
            /// <summary>
            /// The open callback is kept as a method and target and invoked by reflection with the
            /// popup as its only argument.
            /// </summary>
            public MethodInfo openMethodInfo;
            public Action closeAction;
            public string group;
            public float bgAlpha;
            /// <summary>
            /// Lets the entry load even when its id is blocked for today.
            /// </summary>
            public bool ignoreBlock;
            public bool useAsync;
            /// <summary>
            /// Non-empty for cached entries. These are not created by LoadPopupCoroutine, and on
            /// close they go back to the cached root instead of being destroyed.
            /// </summary>
            public string cacheID;

            public PopupInfo(string id, string path, string assetBundleName, MethodInfo openMethodInfo, object methodTarget, Action closeAction, bool ignoreBlock, int layer,
                PopupPathType pathType, string group, float bgAlpha, bool useAsync)
            {
                this.id = id;
                this.path = path;
                this.layer = layer;
                this.assetBundleName = assetBundleName;
                this.openMethodInfo = openMethodInfo;
                this.closeAction = closeAction;
                this.methodTarget = methodTarget;
                this.pathType = pathType;
                this.group = group;
                this.bgAlpha = bgAlpha;
                this.ignoreBlock = ignoreBlock;
                this.useAsync = useAsync;
            }
        }

        /// <summary>
        /// Generated ids have the form "r_&lt;counter&gt;_&lt;random&gt;", so counter 3 with random
        /// 42 gives "r_3_42". The counter keeps ids distinct even when the random part repeats, and
        /// Init resets it to 0.
        /// </summary>
        PopupInfo CreatePopupInfo<T>(PopupOptions options, Action<T> OnOpen = null, Action OnClose = null, bool useAsync = false) where T : Popup
        {
            if (string.IsNullOrEmpty(options.id))
            {
                options.id = "r_" + m_idCount + "_" + UnityEngine.Random.Range(0, 9999999);
                m_idCount++;
            }

            MethodInfo openMethodInfo = (OnOpen == null) ? null : OnOpen.Method;
            MethodInfo closeMethodInfo = (OnClose == null) ? null : OnClose.Method;
            object methodTarget = (OnOpen == null) ? (OnClose == null) ? null : OnClose.Target : OnOpen.Target;
            // The asset bundle name is dropped for Resources entries.
            return new PopupInfo(options.id, options.path, options.pathType == PopupPathType.RESOURCES ? string.Empty : options.assetBundleName, openMethodInfo, methodTarget, OnClose, options.ignoreBlock, options.popupLayer, options.pathType, options.groupName, options.backgroundAlpha, useAsync);
        }

        /// <summary>
        /// Handles at most one entry per call, and only when no load is running.
        /// </summary>
        void Load()
        {
            if (m_popupQueue.Count > 0 && m_loadCoroutine == null)
            {
                var currentInfo = m_popupQueue.Dequeue();

                // A blocked entry is dropped. If it was the current sequence entry, the sequence
                // advances, and Load recurses to try the next queued entry.
                if (currentInfo.ignoreBlock == false && GetBlockToday(currentInfo.id))
                {
                    if (currentInfo == m_currentSequencePopupInfo)
                    {
                        NextSequencePopup();
                    }
                    Load();
                    return;
                }

                // The entry goes before the first entry with a higher layer, after all entries of
                // equal or lower layer. Layers [0,1,1,3] plus a new 1 give index 3, or
                // [0,1,1,1,3], so among equal layers the newest draws on top.
                int index = 0;
                for (index = 0; index < m_popupList.Count; index++)
                {
                    var info = m_popupList[index];
                    if (currentInfo.layer < info.layer)
                    {
                        break;
                    }
                }
                m_popupList.Insert(index, currentInfo);
                Count = m_popupList.Count;

                // The panels update before the instance exists: the background fades toward this
                // entry's alpha, and the transparent panel goes last because popup is still null.
                UpdatePanels();

                m_loadCoroutine = StartCoroutine(LoadPopupCoroutine(currentInfo));
            }
        }

        /// <summary>
        /// Stops the running load, if any, and clears the handle so Load may start another entry.
        /// The entry that was loading stays in m_popupList.
        /// </summary>
        void Unload()
        {
            try
            {
                StopCoroutine(m_loadCoroutine);
            }
            catch { }
            m_loadCoroutine = null;
        }

        /// <summary>
        /// Creates the instance in one of four ways. The async Resources path polls isDone each
        /// frame and the async bundle path waits for its callback to set popup, while the two
        /// synchronous paths have no yield and end at once.
        /// </summary>
        IEnumerator CreatePopupCoroutine(PopupInfo currentInfo, Action OnCompleteCallback = null)
        {
            Popup popup = null;
            if (currentInfo.pathType == PopupPathType.RESOURCES)
            {
                if (currentInfo.useAsync == true)
                {
                    var request = Resources.LoadAsync(currentInfo.path);
                    while (request.isDone == false)
                    {
                        yield return null;
                    }
                    popup = Instantiate(request.asset as GameObject).GetComponent<Popup>();
                }
                else
                {
                    popup = Instantiate(Resources.Load(currentInfo.path) as GameObject).GetComponent<Popup>();
                }
            }
            else
            {
                if (currentInfo.useAsync == true)
                {
                    GameObjectSingleton<AssetBundleManager>.Instance.GetGameObjectAsync(currentInfo.assetBundleName, currentInfo.path, asset =>
                    {
                        popup = Instantiate(asset).GetComponent<Popup>();
                    });

                    while (popup == null)
                    {
                        yield return null;
                    }
                }
                else
                {
                    popup = GameObjectSingleton<AssetBundleManager>.Instance.GetGameObject(currentInfo.assetBundleName, currentInfo.path, true).GetComponent<Popup>();
                }
            }
            popup.ID = currentInfo.id;
            // Strips the suffix Instantiate adds, so "ShopPopup(Clone)" becomes "ShopPopup".
            popup.name = popup.name.Replace("(Clone)", string.Empty);
            currentInfo.popup = popup;

            if (OnCompleteCallback != null)
            {
                OnCompleteCallback();
            }
        }

        IEnumerator LoadPopupCoroutine(PopupInfo currentInfo)
        {
            // A cached popup loads nothing, so this coroutine ended inside StartCoroutine and Load then
            // kept the finished coroutine in m_loadCoroutine, holding back every later popup: wait a frame.
            yield return null;

            // Cached entries already have their instance, so only new entries are created here.
            if (string.IsNullOrEmpty(currentInfo.cacheID))
            {
                yield return StartCoroutine(CreatePopupCoroutine(currentInfo));
            }

            var popup = currentInfo.popup;
            // The entry may have been closed while it was loading: a new instance is then destroyed,
            // a cached one stays in the cache, and the next entry loads.
            if (m_popupList.Contains(currentInfo) == false)
            {
                if (string.IsNullOrEmpty(currentInfo.cacheID))
                {
                    Destroy(popup.gameObject);
                }
                m_loadCoroutine = null;
                Load();
                yield break;
            }
            // Moves the instance under the visible root; cached instances come here from the
            // inactive cached root.
            popup.transform.SetParent(m_root, false);
            var currentIndex = m_popupList.IndexOf(currentInfo);
            // If a higher-layer entry follows in the list, the new popup is placed below that
            // entry's instance so it does not cover higher layers.
            if (currentIndex + 1 != m_popupList.Count)
            {
                var nextPopup = m_popupList[currentIndex + 1].popup;
                popup.GetComponent<RectTransform>().SetSiblingIndex(nextPopup.GetComponent<RectTransform>().GetSiblingIndex() - 1);
            }
            // Runs again now that the instance exists, so a topmost popup is moved above the
            // transparent panel.
            UpdatePanels();

            // Callbacks wait, one frame per check, until the instance is active in the hierarchy;
            // until then the handle stays set and later entries wait.
            while (currentInfo.popup.gameObject.activeInHierarchy == false)
            {
                yield return null;
            }

            if (EventOpenPopup != null)
            {
                EventOpenPopup(popup);
            }

            if (currentInfo.openMethodInfo != null)
            {
                currentInfo.openMethodInfo.Invoke(currentInfo.methodTarget, new object[] { currentInfo.popup });
            }

            // The handle must be cleared before calling Load, because Load does nothing while a
            // load is recorded.
            m_loadCoroutine = null;
            Load();
        }

        /// <summary>
        /// With no entries, both panels hide at once. One entry with the background already on
        /// shows only the background; in every other case both panels show. The first popup after
        /// an empty list has m_isBgPanelOn false, so it takes the last branch, and the next update
        /// with one entry takes the second.
        /// </summary>
        void UpdatePanels()
        {
            if (m_popupList.Count == 0)
            {
                HideBgPanel(false);
                HideTransparentPanel();
                return;
            }

            if (m_popupList.Count == 1 && m_isBgPanelOn == true)
            {
                HideTransparentPanel();
                ShowBgPanel(true);
                return;
            }

            ShowBgPanel(true);
            ShowTransparentPanel();

            // The transparent panel goes last, then the top popup goes above it, leaving the panel
            // just under the top popup and above every other child.
            PopupInfo popInfo = m_popupList[m_popupList.Count - 1];
            m_transPanel.transform.SetAsLastSibling();
            if (popInfo.popup != null)
            {
                popInfo.popup.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }

        /// <summary>
        /// The target alpha is the topmost entry's bgAlpha, and no tween starts when it already
        /// matches. DOKill stops any running fade, so a hide and a show cannot fight over the
        /// alpha.
        /// </summary>
        void ShowBgPanel(bool anim = true)
        {
            if (m_bgPanel == null)
                return;
            m_isBgPanelOn = true;

            m_bgPanel.gameObject.SetActive(true);
            var pInfo = m_popupList[m_popupList.Count - 1];
            var alpha = pInfo.bgAlpha;
            if (alpha == m_bgPanel.color.a)
                return;

            m_bgPanel.DOKill();
            if (anim)
            {
                m_bgPanel.DOFade(alpha, 0.3f);
            }
            else
            {
                var color = m_bgPanel.color;
                color.a = alpha;
                m_bgPanel.color = color;
            }
        }

        /// <summary>
        /// The animated path fades out over 0.15 seconds and then deactivates the panel, checking
        /// for null because the panel may be destroyed before the tween ends.
        /// </summary>
        void HideBgPanel(bool anim = true)
        {
            if (m_bgPanel == null)
                return;
            m_isBgPanelOn = false;

            m_bgPanel.DOKill();
            if (anim)
            {
                m_bgPanel.DOFade(0, 0.15f).OnComplete(() =>
                {
                    if (m_bgPanel != null)
                    {
                        m_bgPanel.gameObject.SetActive(false);
                    }
                });
            }
            else
            {
                var color = m_bgPanel.color;
                color.a = 0f;
                m_bgPanel.color = color;
                if (m_bgPanel != null)
                {
                    m_bgPanel.gameObject.SetActive(false);
                }
            }
        }

        void ShowTransparentPanel()
        {
            if (m_transPanel == null)
                return;

            m_transPanel.gameObject.SetActive(true);
        }

        void HideTransparentPanel()
        {
            if (m_transPanel == null)
                return;

            m_transPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Number of entries in m_popupList, counting entries that are still loading.
        /// </summary>
        public int Count
        {
            get
            {
                return m_count;
            }
            private set
            {
                if (m_count == value)
                    return;

                m_count = value;
            }
        }

        /// <summary>
        /// Returns the first match in layer order; it is null when no entry has the id or the entry
        /// is still loading.
        /// </summary>
        public Popup GetPopup(string id)
        {
            for (int i = 0; i < m_popupList.Count; ++i)
            {
                PopupInfo popInfo = m_popupList[i];
                if (popInfo.id.Equals(id))
                    return popInfo.popup;
            }
            return null;
        }

        /// <summary>
        /// Index 0 is the lowest layer; an index out of range throws ArgumentOutOfRangeException.
        /// </summary>
        public Popup GetPopup(int index)
        {
            return m_popupList[index].popup;
        }

        /// <summary>
        /// Returns the lowest-layer match. Entries still loading have a null popup, which the as
        /// cast turns into a miss.
        /// </summary>
        public T GetPopup<T>() where T : Popup
        {
            for (int i = 0; i < m_popupList.Count; ++i)
            {
                Popup popup = m_popupList[i].popup;
                T t = popup as T;
                if (t != null)
                    return t;
            }
            return null;
        }

        public void CloseGroup(string group)
        {
            // Matches are collected first because Close removes entries from m_popupList, which
            // would shift the indices during this loop.
            var closeList = new List<PopupInfo>();
            for (int i = 0; i < m_popupList.Count; i++)
            {
                var p = m_popupList[i];
                if (p.group == group)
                {
                    if (p == m_currentSequencePopupInfo)
                    {
                        NextSequencePopup();
                    }
                    closeList.Add(p);
                }
            }
            while (closeList.Count > 0)
            {
                Close(closeList[0].popup);
                closeList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Order matters: the sequence advances, the close callback runs, the entry leaves the
        /// list, then the instance is destroyed or returned to the cache. A popup not in the list
        /// only refreshes the panels.
        /// </summary>
        public void Close(Popup popup)
        {
            PopupInfo popInfo = GetPopupInfo(popup);
            if (popInfo != null)
            {
                if (popInfo == m_currentSequencePopupInfo)
                {
                    NextSequencePopup();
                }

                if (popInfo.closeAction != null)
                {
                    popInfo.closeAction();
                }

                m_popupList.Remove(popInfo);
                // The entry is removed before UpdatePanels runs, so the panels reflect only the
                // popups that remain.
                Count = m_popupList.Count;

                if (popInfo.popup != null)
                {
                    if (EventClosePopup != null)
                    {
                        EventClosePopup(popup);
                    }

                    if (string.IsNullOrEmpty(popInfo.cacheID))
                    {
                        Destroy(popInfo.popup.gameObject);
                    }
                    else
                    {
                        popInfo.popup.transform.SetParent(m_cachedRoot, false);
                    }
                }
            }

            UpdatePanels();
        }

        /// <summary>
        /// By default it clears the sequence and skips close callbacks. The running load stops
        /// first so its coroutine cannot add a popup after the list is emptied.
        /// </summary>
        public void CloseAll(bool clearSequence = true, bool ignoreCloseAction = true)
        {
            Unload();
            if (clearSequence)
            {
                ClearSequence();
            }

            // Entries waiting to load are discarded without firing their close callbacks. Only the
            // popups already in the list get them, unless ignoreCloseAction.
            m_popupQueue.Clear();

            foreach (PopupInfo info in m_popupList)
            {
                if (!ignoreCloseAction && info.closeAction != null)
                {
                    info.closeAction();
                }
                if (info.popup != null)
                {
                    if (EventClosePopup != null)
                    {
                        EventClosePopup(info.popup);
                    }

                    if (string.IsNullOrEmpty(info.cacheID))
                    {
                        Destroy(info.popup.gameObject);
                    }
                    else
                    {
                        info.popup.transform.SetParent(m_cachedRoot);
                    }
                }
            }
            m_popupList.Clear();
            Count = 0;

            // Reached only when clearSequence is false. The current sequence entry counts as
            // closed, so the next pending one starts loading into the empty list.
            if (m_currentSequencePopupInfo != null)
            {
                NextSequencePopup();
            }

            UpdatePanels();
        }

        bool HasPopup(Popup popup)
        {
            for (int i = 0; i < m_popupList.Count; ++i)
            {
                if (m_popupList[i].popup == popup)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Linear search by instance reference. It returns null for a popup that is not listed.
        /// </summary>
        PopupInfo GetPopupInfo(Popup popup)
        {
            for (int i = 0; i < m_popupList.Count; ++i)
            {
                PopupInfo popInfo = m_popupList[i];
                if (popInfo.popup == popup)
                    return popInfo;
            }
            return null;
        }

        public Vector2 GetResolutionSize()
        {
            return m_Resolution.size;
        }

        public RectTransform GetRoot()
        {
            return m_root;
        }

        public delegate void EventPopupDelegate(Popup popup);
    }
}

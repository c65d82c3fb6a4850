/*
 * A debug popup where the user fills a grid of slot symbol IDs, one column per reel, and then
 * either spins with that grid or saves it as one of ten presets in a file per kind. Init runs
 * once. It builds a palette of symbols from the symbol manager, creates the reel columns with
 * their empty slots, and then loads the presets, which also restores preset 0 onto the reels.
 * Clicking a palette entry selects it, and clicking a reel slot copies that entry's ID and sprite
 * into the slot. Saving and restoring both flatten the grid row-major: index i maps to column i %
 * columns and row i / columns. Update hides the spin and save buttons each frame while any slot is
 * still empty.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALNEDOR.UI;
using JALNEDOR.Slot;

namespace JALNEDOR.CFDebug
{
    public class UserDefinedPopup : MonoBehaviour
    {
        /// <summary>
        /// One prefab serves as the reel column, and m_SymbolItem is reused for both the palette
        /// entries and the reel slots.
        /// </summary>
        [SerializeField] private GameObject m_ReelItem;
        [SerializeField] private GameObject m_SymbolItem;
        [SerializeField] private GameObject m_PresetItem;
        [SerializeField] private ListView m_SymbolListView;
        [SerializeField] private ListView m_PresetListView;
        [SerializeField] private Button m_SpinButton;
        [SerializeField] private Button m_SaveButton;
        [SerializeField] private Text m_SavedObject;

        /// <summary>
        /// The {0} placeholder is filled with m_Kind, so each kind reads and writes its own preset
        /// file.
        /// </summary>
        private readonly string FILE_NAME_FORMAT = "UserDefineDebug_{0}.sav";
        /// <summary>
        /// Ten preset buttons are created, indices 0 to 9. A preset counts as used only if the
        /// dictionary has that key.
        /// </summary>
        private readonly int PRESET_MAX_NUM = 10;
        private readonly float REEL_SPACE_WIDTH = 20f;
        private readonly float REEL_SIZE_WIDTH = 100f;

        /// <summary>
        /// Stays null until a palette entry is clicked, and reel clicks are ignored until then.
        /// </summary>
        private UDSymbolItem m_CurrentMenuItem = null;
        private UDPresetItem m_CurrentPresetItem = null;
        private List<UDReelItem> m_ReelList = null;
        private int m_ReelColumn = 0;
        private int m_ReelRow = 0;
        /// <summary>
        /// Receives the current preset index and the flattened grid built by
        /// CreateCurrentSymbolsArray.
        /// </summary>
        private Action<int, int[]> m_OnSpinCallback = null;
        private Action m_OnCloseCallback = null;

        /// <summary>
        /// Maps a preset index to the flattened ID array saved for it. The whole dictionary is
        /// serialized to the preset file on every save.
        /// </summary>
        private Dictionary<int, int[]> m_CurrentPresetDic = null;
        private int m_Kind = 0;
        private int m_CurrentPresetIndex = 0;
        private int m_SymbolCount = 0;

        private Dictionary<int, Sprite> m_SpriteDic = null;

        private bool m_Init = false;

        public void Init(int kind,
                         int reelColumn,
                         int reelRow,
                         Action<int, int[]> onSpinCallback,
                         Action onCloseCallback)
        {
            // Later calls return here without rebuilding the palette, the reels or the presets.
            if (m_Init)
            {
                return;
            }
            m_Init = true;
            m_Kind = kind;
            // The "saved" label starts fully transparent, and OnSaveButtonClicked flashes it back
            // in.
            m_SavedObject.color = new Color(1f, 1f, 1f, 0f);
            m_OnSpinCallback = onSpinCallback;
            m_OnCloseCallback = onCloseCallback;
            // The list views' item events (a delegate, not wired in the editor) reach the menu and preset handlers.
            m_SymbolListView.onTriggerEvent = OnSymbolMenuClicked;
            m_PresetListView.onTriggerEvent = OnPresetButtonClicked;
            m_ReelRow = reelRow;
            m_ReelColumn = reelColumn;

            // Length of every flattened grid; for example, 5 columns and 3 rows give 15.
            m_SymbolCount = reelColumn * reelRow;

            var infoArray = Singleton<SymbolManager>.Instance.GetSymbolInfoArray();
            m_SpriteDic = new Dictionary<int, Sprite>();
            for (int i = 0; i < infoArray.Length; i++)
            {
                var info = infoArray[i];

                // 조작심볼 없는건 스킵
                if (info.ignoreUD)
                {
                    continue;
                }

                // The symbol is borrowed from the manager and set to its normal state so its
                // sprite can be read, then handed back below.
                var symbol = Singleton<SymbolManager>.Instance.Get(info.id);
                symbol.SetState(SymbolState.NORMAL, 0);
                var SpriteRenderers = symbol.GetComponentInChildren<SpriteRenderer>();
                Sprite sprite = null;
                // With no SpriteRenderer the sprite stays null and no dictionary entry is made, so
                // restoring a preset shows that ID with no image.
                if (SpriteRenderers != null)
                {
                    sprite = symbol.GetComponentInChildren<SpriteRenderer>().sprite;
                    m_SpriteDic.Add(info.id, sprite);
                }
                Singleton<SymbolManager>.Instance.Return(symbol);
                var itemGo = Instantiate(m_SymbolItem);
                var udSymbol = itemGo.AddComponent<UDSymbolItem>();
                udSymbol.SetID(symbol.ID);
                udSymbol.SetSprite(sprite);
                m_SymbolListView.AddMultiItem(itemGo.GetComponent<RectTransform>());
            }
            m_ReelList = new List<UDReelItem>();
            for (int i = 0; i < reelColumn; i++)
            {
                var reelGo = Instantiate(m_ReelItem);
                var udReel = reelGo.AddComponent<UDReelItem>();
                udReel.transform.SetParent(transform.Find("Root/Reels"), false);
                // Each reel receives its column index, which its slot buttons send back to
                // OnReelItemClicked together with the row.
                udReel.Init(i, reelRow, m_SymbolItem, OnReelItemClicked);
                m_ReelList.Add(udReel);
            }
            // Reels are positioned only after all of them exist, and presets load last because
            // restoring a preset writes into the reel slots.
            UpdateReelsPositions();
            m_SymbolListView.JumpToFirst();
            LoadPresets();
        }

        private void Close()
        {
            m_OnCloseCallback.Invoke();
        }
        
        private void Update()
        {
            // Button visibility is polled every frame rather than updated when a slot changes.
            CheckAndUpdateButtons();
        }

        private void CheckAndUpdateButtons()
        {
            if (m_ReelList == null)
            {
                return;
            }
            for (int i = 0; i < m_ReelList.Count; i++)
            {
                var reel = m_ReelList[i];
                for (int j = 0; j < m_ReelRow; j++)
                {
                    var symbolItem = reel.GetSymbolItem(j);
                    // A negative ID marks an empty slot. One empty slot is enough to hide both
                    // buttons, so they show only when every slot holds an ID.
                    if (symbolItem.GetID() < 0)
                    {
                        m_SpinButton.gameObject.SetActive(false);
                        m_SaveButton.gameObject.SetActive(false);
                        return;
                    }
                }
            }

            m_SpinButton.gameObject.SetActive(true);
            m_SaveButton.gameObject.SetActive(true);
        }

        private void UpdateReelsPositions()
        {
            // Worked example with 5 reels: 5*100 + 4*20 = 580, half is 290, and the first centre
            // is -290 + 50 = -240. The reels then sit at -240, -120, 0, 120 and 240.
            var totalWidth = REEL_SIZE_WIDTH * m_ReelList.Count + REEL_SPACE_WIDTH * (m_ReelList.Count - 1);
            var halfTotalWidth = totalWidth * 0.5f;
            var posX = -halfTotalWidth + REEL_SIZE_WIDTH * 0.5f;
            // All reels share one height: half the popup resolution height minus 70.
            var posY = GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.GetResolutionSize().y * 0.5f - 70f;
            for (int i = 0; i < m_ReelList.Count; i++)
            {
                var reel = m_ReelList[i];
                reel.transform.localPosition = new Vector3(posX, posY, 0f);
                posX += REEL_SPACE_WIDTH + REEL_SIZE_WIDTH;
            }
        }

        private void OnReelItemClicked(int index, int rowIndex)
        {
            if (m_CurrentMenuItem == null)
            {
                return;
            }
            var symbolItem = m_ReelList[index].GetSymbolItem(rowIndex);
            symbolItem.SetID(m_CurrentMenuItem.GetID());
            symbolItem.SetSprite(m_CurrentMenuItem.GetSprite());
        }

        public void OnSaveButtonClicked()
        {
            // Overwrites the selected preset's entry with the current grid, then rewrites the
            // whole preset file.
            m_CurrentPresetDic[m_CurrentPresetIndex] = CreateCurrentSymbolsArray();
            SavePresets();
            var item = m_PresetListView.GetItem(m_CurrentPresetIndex).gameObject.GetComponent<UDPresetItem>();
            item.SetUse(true);
            // Completing any running fade first makes each save restart the flash: the label is
            // shown at full alpha and fades out over one second.
            m_SavedObject.DOKill(true);
            m_SavedObject.color = new Color(1f, 1f, 1f, 1f);
            m_SavedObject.DOFade(0f, 1f);
        }

        public void OnSpinButtonClicked()
        {
            var newSymbols = CreateCurrentSymbolsArray();
            // The grid is handed to the spin callback as-is, and the popup then asks its owner to
            // close through the close callback.
            m_OnSpinCallback.Invoke(m_CurrentPresetIndex, newSymbols);
            Close();
        }

        private int[] CreateCurrentSymbolsArray()
        {
            var newSymbols = new int[m_SymbolCount];
            for (int i = 0; i < m_SymbolCount; i++)
            {
                // m_ReelList.Count equals m_ReelColumn, because Init creates one reel per column.
                // Example with 3 columns: i = 4 gives column 1, row 1.
                var columnIndex = i % m_ReelList.Count;
                var rowIndex = i / m_ReelList.Count;
                newSymbols[i] = m_ReelList[columnIndex].GetSymbolItem(rowIndex).GetID();
            }
            return newSymbols;
        }

        public void OnSymbolMenuClicked(int index, GameObject gameObject, ListViewEventTriggerType type, UnityEngine.EventSystems.BaseEventData data)
        {
            if (m_CurrentMenuItem != null)
            {
                // Only one palette entry is highlighted at a time; the previous one is cleared
                // before the new one is marked.
                m_CurrentMenuItem.Select(false);
            }
            m_CurrentMenuItem = gameObject.GetComponent<UDSymbolItem>();
            m_CurrentMenuItem.Select(true);
        }

        public void OnPresetButtonClicked(int index, GameObject gameObject, ListViewEventTriggerType type, UnityEngine.EventSystems.BaseEventData data)
        {
            if (m_CurrentPresetItem != null)
            {
                m_CurrentPresetItem.Select(false);
            }
            // If the clicked preset has no saved entry, the reels keep their current symbols, so a
            // later save copies the current grid into that slot.
            m_CurrentPresetIndex = index;
            SetReelsWithPresetIndex(m_CurrentPresetIndex);
            m_CurrentPresetItem = gameObject.GetComponent<UDPresetItem>();
            m_CurrentPresetItem.Select(true);
        }

        private string GetFileName()
        {
            return string.Format(FILE_NAME_FORMAT, m_Kind.ToString());
        }

        private void SavePresets()
        {
            string json = Serializer.ObjectToStringSerialize(m_CurrentPresetDic);
            FileIO.WriteStringToFile(json, GetFileName());
        }

        private void LoadPresets()
        {
            // A null or empty read starts an empty dictionary and writes it out at once, so the
            // file exists from then on.
            string json = FileIO.ReadStringFromFile(GetFileName());
            if (string.IsNullOrEmpty(json))
            {
                m_CurrentPresetDic = new Dictionary<int, int[]>();
                SavePresets();
            }
            else
            {
                m_CurrentPresetDic = Serializer.Deserialize<Dictionary<int, int[]>>(json);
            }
            // InitPresets resets the index to 0, so preset 0 is what gets restored onto the reels
            // here.
            InitPresets();
            SetReelsWithPresetIndex(m_CurrentPresetIndex);
        }

        private void InitPresets()
        {
            m_CurrentPresetIndex = 0;
            for (int i = 0; i < PRESET_MAX_NUM; i++)
            {
                var itemGo = Instantiate(m_PresetItem);
                var udPreset = itemGo.AddComponent<UDPresetItem>();
                udPreset.SetID(i);
                // The used colour depends only on whether the dictionary has that index.
                udPreset.SetUse(m_CurrentPresetDic.ContainsKey(i));
                udPreset.Select(m_CurrentPresetIndex == i);
                m_PresetListView.AddMultiItem(itemGo.GetComponent<RectTransform>());
                if (i == 0)
                {
                    // Preset 0 starts as the current item, so the first click on another preset
                    // clears its highlight.
                    m_CurrentPresetItem = udPreset;
                }
            }
            m_PresetListView.JumpToFirst();
        }

        private void SetReelsWithPresetIndex(int presetIndex)
        {
            if (m_CurrentPresetDic.ContainsKey(presetIndex))
            {
                var preset = m_CurrentPresetDic[presetIndex];
                // Walks the stored array and maps each entry back to its column and row with the
                // same row-major formula used when saving.
                for (int i = 0; i < preset.Length; i++)
                {
                    var reelIndex = i % m_ReelColumn;
                    var rowIndex = i / m_ReelColumn;
                    var symbolItem = m_ReelList[reelIndex].GetSymbolItem(rowIndex);
                    var symbolId = preset[i];
                    symbolItem.SetID(symbolId);
                    // IDs with no recorded sprite get a null sprite, which SetSprite hides by
                    // setting alpha to 0.
                    if (m_SpriteDic.ContainsKey(symbolId))
                    {
                        symbolItem.SetSprite(m_SpriteDic[symbolId]);
                    }
                    else
                    {
                        symbolItem.SetSprite(null);
                    }
                }
            }
        }

        /// <summary>
        /// One reel column. Init instantiates a slot for each row under this column and turns each
        /// slot into a button that reports the column and row.
        /// </summary>
        public class UDReelItem : MonoBehaviour
        {
            private RectTransform m_Rt = null;
            public RectTransform rectTransform => m_Rt;
            private Text m_Text = null;
            private List<UDSymbolItem> m_SymbolList = null;

            private void Awake()
            {
                m_Rt = GetComponent<RectTransform>();
                // Unity runs Awake during AddComponent on an active object, so these references
                // are ready when UDReelItem.Init is called right after.
                m_Text = transform.Find("Title/Text").GetComponent<Text>();
            }

            public void Init(int index, int row, GameObject symbolItem, Action<int, int> onClickedCallback)
            {
                m_SymbolList = new List<UDSymbolItem>();
                m_Text.text = index.ToString();
                for (int i = 0; i < row; i++)
                {
                    var itemGo = Instantiate(symbolItem);
                    var udSymbol = itemGo.AddComponent<UDSymbolItem>();
                    itemGo.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    // Every slot starts empty with ID -1, which keeps spin and save hidden until
                    // it is filled.
                    udSymbol.SetID(-1);
                    udSymbol.SetSprite(null);
                    var trigger = itemGo.transform.Find("Hitbox");
                    // The slot prefab's list trigger is removed so a reel slot doesn't raise
                    // list-view events, and a Button takes its place.
                    Destroy(trigger.GetComponent<ListEventTrigger>());
                    // A per-iteration copy is needed because the lambda would otherwise capture
                    // the shared loop variable and report the final row for every slot.
                    int rowIndex = i;
                    var btn = trigger.gameObject.AddComponent<Button>();
                    btn.onClick.AddListener(() => {
                        onClickedCallback.Invoke(index, rowIndex);
                    });
                    m_SymbolList.Add(udSymbol);
                    udSymbol.transform.SetParent(m_Rt, false);
                }
            }

            public UDSymbolItem GetSymbolItem(int index)
            {
                return m_SymbolList[index];
            }
        }

        /// <summary>
        /// Shared by palette entries and reel slots. It shows a sprite, an ID label and a selection
        /// highlight on its background.
        /// </summary>
        public class UDSymbolItem : MonoBehaviour
        {
            private Image m_Bg = null;
            private Image m_Image = null;
            private Text m_Text = null;
            private int m_ID = 0;

            private Color m_NoneSelectColor;
            private readonly Color SELECT_COLOR = (Color)new Color32(255, 216, 0, 255);
            
            private void Awake()
            {
                m_Bg = transform.Find("Bg").GetComponent<Image>();
                // The prefab's background colour is kept as the unselected colour that
                // Select(false) restores.
                m_NoneSelectColor = m_Bg.color;
                m_Image = transform.Find("ImageBG/Image").GetComponent<Image>();
                m_Text = transform.Find("ID").GetComponent<Text>();
            }

            public void SetSprite(Sprite sprite)
            {
                m_Image.sprite = sprite;
                // A null sprite is hidden by zero alpha, not by disabling the image.
                m_Image.color = new Color(1f, 1f, 1f, (sprite == null ? 0 : 1));
            }

            public Sprite GetSprite()
            {
                return m_Image.sprite;
            }

            public void SetID(int id)
            {
                m_ID = id;
                // Negative IDs show as red "Empty"; all other IDs show as white numbers.
                m_Text.text = id < 0 ? "Empty" : m_ID.ToString();
                m_Text.color = id < 0 ? Color.red : Color.white;
            }

            public int GetID()
            {
                return m_ID;
            }

            public void Select(bool on)
            {
                m_Bg.color = on ? SELECT_COLOR : m_NoneSelectColor;
            }
        }

        /// <summary>
        /// One preset button. Its background shows selection, and its inner image shows whether the
        /// preset has saved data.
        /// </summary>
        public class UDPresetItem : MonoBehaviour
        {
            private Image m_Bg = null;
            private Image m_ImageBg = null;
            private Text m_Text = null;
            private int m_ID = 0;

            private Color m_NoneSelectColor;
            private Color m_emptyColor;
            private readonly Color SELECT_COLOR = (Color)new Color32(255, 216, 0, 255);
            private readonly Color USED_COLOR = (Color)new Color32(0, 137, 131, 255);
            
            private void Awake()
            {
                m_Bg = transform.Find("Bg").GetComponent<Image>();
                m_NoneSelectColor = m_Bg.color;
                m_ImageBg = transform.Find("ImageBG").GetComponent<Image>();
                // The prefab's inner colour marks an unused preset and is restored by
                // SetUse(false).
                m_emptyColor = m_ImageBg.color;
                m_Text = transform.Find("ID").GetComponent<Text>();
            }

            public void SetID(int id)
            {
                m_ID = id;
                m_Text.text = id < 0 ? "Empty" : m_ID.ToString();
            }

            public int GetID()
            {
                return m_ID;
            }

            public void SetUse(bool use)
            {
                m_ImageBg.color = use ? USED_COLOR : m_emptyColor;
            }

            public void Select(bool on)
            {
                m_Bg.color = on ? SELECT_COLOR : m_NoneSelectColor;
            }
        }
    }
}

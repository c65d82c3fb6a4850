/*
 * Bottom HUD bar of a slot scene. It exposes its serialized child widgets, loads the prefab
 * variant that matches the orientation and device, slides in and out by tweening its anchored Y,
 * and forwards pay-table and more-coin clicks. Init must run before OnClickPayTable, because that
 * method sends its message to the slot that Init stores.
 */
using JALNEDOR.Slot;
using DG.Tweening;
using Caltador.Lobby;
using Caltador.Popup;
using Caltador.Scene;
using Caltador.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    public class BottomUI : MonoBehaviour
    {
        [SerializeField]
        private WinCoinHUD m_WinCoinHUD;
        public WinCoinHUD winCoinHUD
        {
            get { return m_WinCoinHUD; }
        }

        [SerializeField]
        private FreeSpinsHUD m_freeSpinsHUD;
        public FreeSpinsHUD freeSpinsHUD
        {
            get { return m_freeSpinsHUD; }
        }

        [SerializeField]
        private SpinButton m_SpinButton;
        public SpinButton spinButton
        {
            get { return m_SpinButton; }
        }

        [SerializeField]
        private AutoSpinButton m_AutoSpinButton;
        public AutoSpinButton autoSpinButton
        {
            get { return m_AutoSpinButton; }
        }

        [SerializeField]
        private BetUI m_BetUI;
        public BetUI betUI
        {
            get { return m_BetUI; }
        }

        private RectTransform m_RectTransform;

        /// <summary>
        /// Anchored Y used when hidden. Show moves the bar back to 0, so Hide slides it 150 units
        /// downward.
        /// </summary>
        private float HIDE_Y = -150.0f;

        [SerializeField]
        private ToastMsgPopup m_MoreCoinPopup;
        public ToastMsgPopup MoreCoinPopup
        {
            get { return m_MoreCoinPopup; }
        }

        public SlotMachine slot { get; private set; }
        /// <summary>
        /// Shared by BetUI, which sets it when a bet change starts and clears it when the slot
        /// answers, so only one bet change is in flight at a time.
        /// </summary>
        public bool LockButton { get; set; }

        private SlotUI m_slotUI;

        public void Init(SlotMachine slot)
        {
            this.slot = slot;

            // The SlotUI is looked up once among the running scene's children and kept across
            // later Init calls. It can stay null, which OnClickMoreCoin checks.
            if(m_slotUI == null)
            {
                m_slotUI = Scene.Scene.runningScene.GetComponentInChildren<SlotUI>();
            }

            LockButton = false;

        }

        /// <summary>
        /// Portrait uses one prefab. Landscape picks the phone-X variant when Constants.IS_PHONE_X
        /// is set. The prefab is loaded from Resources under RESOURCES_PATH_PREFABS_UI, its
        /// BottomUI component is instantiated, and the result is attached to parent.
        /// </summary>
        public static BottomUI New(RectTransform parent, SlotOrientationType orientationType)
        {
            string resource = null;

            if(orientationType == SlotOrientationType.PORTRAIT)
            {
                resource = "PortraitGeneralBottomUI";
            }
            else
            {
                resource = Constants.IS_PHONE_X ? "LandscapeGeneralBottomUI_new_phoneX" : "LandscapeGeneralBottomUI_new";
            }
            BottomUI ui = Instantiate((Resources.Load(Constants.RESOURCES_PATH_PREFABS_UI + resource) as GameObject).GetComponent<BottomUI>());

            return New(parent, ui);
        }

        private static BottomUI New(RectTransform parent, BottomUI bottomUI)
        {
            // Passing false keeps the prefab's local layout relative to the new parent instead of
            // preserving its world position.
            bottomUI.transform.SetParent(parent, false);
            return bottomUI;
        }

        private void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        public void Show(float duration = 0.3f, Ease ease = Ease.OutQuint)
        {
            Move(0f, duration, ease);
        }

        public void Hide(float duration = 0.3f, Ease ease = Ease.OutQuint)
        {
            Move(HIDE_Y, duration, ease);
        }

        private void Move(float targetY, float duration, Ease ease = Ease.OutQuint)
        {
            // Stops any slide in progress first, so a Show followed quickly by a Hide does not
            // leave two tweens fighting over the same position.
            m_RectTransform.DOKill();
            m_RectTransform.DOAnchorPosY(targetY, duration).SetEase(ease);
        }

        public void OnClickPayTable()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }
            // With DontRequireReceiver, nothing fails when no component on the slot's GameObject
            // handles OnClickPayTable.
            slot.SendMessage("OnClickPayTable", SendMessageOptions.DontRequireReceiver);
        }

        public void OnClickMoreCoin()
        {
            if (m_slotUI != null)
            {
                m_slotUI.topUI.OpenShop();
            }
        }

    }
}

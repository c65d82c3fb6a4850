/*
 * Builds the slot screen's top and bottom bars for the machine's orientation and links the back
 * action to leaving the slot. It then broadcasts OnInitSlotUI so SlotUiBehaviour components under
 * the parent can read slot, topUI and bottomUI. It also offers one place to force all slot buttons
 * on or off and to lock the spin button.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Slot;

namespace Caltador.UI
{
    public class SlotUI : MonoBehaviour
    {
        public SlotMachine slot { get; private set; }
        public TopUI topUI { get; private set; }
        public BottomUI bottomUI { get; private set; }

        [SerializeField] RectTransform m_Root;
        InteractableSlotButton[] m_SlotButtons;
        SpinButton m_SpinButton;

        void OnDestroy()
        {
            if (topUI != null)
            {
                topUI.OnBack -= slot.Exit;
            }
        }

        public void Init(SlotMachine slot)
        {
            this.slot = slot;

            // Any orientation other than landscape gets a portrait top bar; the bottom bar always
            // gets the model's orientation.
            if (slot.model.orientationType == SlotOrientationType.LANDSCAPE)
            {
                topUI = TopUI.New(m_Root, SlotOrientationType.LANDSCAPE);
                bottomUI = BottomUI.New(m_Root, slot.model.orientationType);
            }
            else
            {
                topUI = TopUI.New(m_Root, SlotOrientationType.PORTRAIT);
                bottomUI = BottomUI.New(m_Root, slot.model.orientationType);
            }

            // As first sibling, the top bar draws behind the other children of m_Root.
            topUI.GetComponent<RectTransform>().SetAsFirstSibling();
            topUI.OnBack += slot.Exit;
            topUI.SetViewMode(false);

            bottomUI.Init(slot);

            // Collected after the bars are created; GetComponentsInChildren skips inactive objects
            // by default.
            m_SlotButtons = GetComponentsInChildren<InteractableSlotButton>();
            m_SpinButton = GetComponentInChildren<SpinButton>();

            // Sent last so every receiver sees slot, topUI and bottomUI already set.
            transform.parent.gameObject.BroadcastMessage("OnInitSlotUI", this, SendMessageOptions.DontRequireReceiver);
        }

        public void SetInteractableSlotButtons(bool val)
        {
            for (int i = 0; i < m_SlotButtons.Length; ++i)
            {
                m_SlotButtons[i].forceInteractable = val;
            }
        }

        void MatchModeChange(float value)
        {
            CanvasScaler cs = GetComponentInChildren<CanvasScaler>();
            cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            cs.matchWidthOrHeight = value;
        }

        public void LockSpinButton(bool bLock)
        {
            m_SpinButton.LockSpinButton(bLock);
        }

        public void SetActiveFreeSpinStopButton(bool isOn)
        {
            bottomUI.spinButton.OnChangeActivateFreeSpinStop(isOn);
        }
    }
}

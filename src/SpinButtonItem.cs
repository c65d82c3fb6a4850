/*
 * Turns a press on the Button on this object into a short click or a long click. A press schedules
 * the long-press callback after a delay, and a release cancels it and raises the click callback
 * unless the long press already ran. The held flag, reset on each press and set by the long press,
 * is the only state linking the two paths.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpinButtonItem : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [System.Serializable]
    public class Callbacks
    {
        public UnityEvent onClick;
        public UnityEvent onClickLong;
    }

    public Callbacks callbacks;

    private Button m_Button;
    private bool held;

    // Kích hoạt longClick hay không
    [SerializeField] private bool activeLongClick = true;

    /// <summary>
    /// Seconds from press to the long-press callback; with 0.4, releasing at 0.3 seconds raises
    /// onClick, but at 0.5 only onClickLong.
    /// </summary>
    [SerializeField][Space(10)] private float holdTime = 0.4f;


    void Awake()
    {
        m_Button = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_Button.interactable == false)
        {
            return;
        }

        held = false;
        if (activeLongClick)
        {
            Invoke(nameof(OnLongPress), holdTime);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Button.interactable == false)
        {
            return;
        }

        CancelInvoke(nameof(OnLongPress));
        if (held == false)
        {
            callbacks.onClick.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_Button.interactable == false)
        {
            return;
        }

        CancelInvoke(nameof(OnLongPress));
    }

    private void OnLongPress()
    {
        held = true;
        callbacks.onClickLong.Invoke();
    }
}

/*
 * Turns a Button into an on/off switch shown by a 0 to 1 Slider. Each click flips isOn, which
 * moves the slider and raises onChangeValue with the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Caltador.UI
{
    [RequireComponent(typeof(Button))]
    public class SliderButton : MonoBehaviour
    {
        [System.Serializable]
        public class ButtonDelegate : UnityEngine.Events.UnityEvent<bool> { }

        public float duration = 0.2f;
        public Slider slider;

        public ButtonDelegate onChangeValue;

        Button m_Button;

        void Awake()
        {
            slider.minValue = 0f;
            slider.maxValue = 1f;

            m_Button = GetComponent<Button>();
            m_Button.onClick.AddListener(() =>
            {
                // Clearing m_IsFirst makes a click always animate, even when it is the first
                // change.
                m_IsFirst = false;
                isOn = !isOn;
            });
        }

        void OnDestroy()
        {
            if (m_Button != null)
            {
                m_Button.onClick.RemoveAllListeners();
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Setting the same value does nothing and raises no event. Since m_IsOn starts
                // false, an initial isOn = false leaves m_IsFirst set.
                if (m_IsOn == value)
                {
                    return;
                }

                m_IsOn = value;

                // The first change made from code snaps the slider into place. Later changes kill
                // any running tween and slide over duration seconds.
                if (m_IsFirst)
                {
                    m_IsFirst = false;
                    slider.value = m_IsOn ? 1 : 0;
                }
                else
                {
                    slider.DOKill();
                    slider.DOValue(m_IsOn ? 1 : 0, duration);
                }

                if (onChangeValue != null)
                {
                    onChangeValue.Invoke(m_IsOn);
                }
            }
        }
        bool m_IsOn;
        bool m_IsFirst = true;
    }
}

// Stand-in for UnityEngine.UI's Selectable, Button, Slider and Scrollbar: pointer-driven controls without visuals.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A Selectable takes pointer presses, so presses on it (or its children) stop here and do not
    // reach handlers on its parents, as in Unity. It has no pressed tint to show.
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Not serialized: a clone starts with no runtime listeners, as in Unity.
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();


        // Clamped to minValue..maxValue; onValueChanged runs when the stored value changes.
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // A drag moves the value by the drag's share of the slider's width, times the range.
        public virtual void OnDrag(PointerEventData eventData)
        {
            Set(m_Value + eventData.delta.x / ((RectTransform)transform).sizeDelta.x * (m_MaxValue - m_MinValue));
        }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        // The handle position, clamped to 0..1.
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}

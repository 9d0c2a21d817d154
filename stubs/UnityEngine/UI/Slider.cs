// Stand-in for the Unity engine's UI Slider (UnityEngine.UI): value is clamped to the range the prefab
// set (serialized m_MinValue..m_MaxValue, default 0..1) and a change fires onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float m_Value;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private float m_MinValue = 0f, m_MaxValue = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public RectTransform handleRect
        {
            get { return m_HandleRect; }
            set { m_HandleRect = value; }
        }

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        // With the range 0..1 the normalized value is the value.
        public float normalizedValue
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}

// Stand-in for the Unity engine's UI Slider (UnityEngine.UI): value is clamped to the default
// range 0..1 (the game only sets fractions) and a change fires onValueChanged.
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
                float v = Mathf.Clamp01(value);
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

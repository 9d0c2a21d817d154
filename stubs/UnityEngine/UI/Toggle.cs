// Stand-in for the Unity engine's UI Toggle and ToggleGroup (UnityEngine.UI): setting isOn to a
// new value fires onValueChanged; a toggle turned on turns the other toggles of its group off, and
// a group keeps its last toggle on (unless SetAllTogglesOff), as far as the toggle is active. A
// group's toggles are the active toggles whose `group` is set to it (the host sets `group` where
// a prefab would have).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                bool grouped = m_Group != null && IsActive();
                if (!value && grouped && !m_Group.CanSwitchOff(this)) return;
                m_IsOn = value;
                if (value && grouped) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private bool m_AllowSwitchOff;

        private Toggle[] Members()
        {
            return FindObjectsOfType<Toggle>().Where(t => t.group == this).ToArray();
        }

        internal bool CanSwitchOff(Toggle toggle)
        {
            return m_AllowSwitchOff || Members().Any(t => t != toggle && t.isOn);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Members())
                if (t != toggle) t.isOn = false;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return Members().Where(t => t.isOn);
        }

        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            try
            {
                foreach (Toggle t in Members()) t.isOn = false;
            }
            finally { m_AllowSwitchOff = old; }
        }
    }
}

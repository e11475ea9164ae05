// Stand-in for UnityEngine.UI's Toggle and ToggleGroup: on/off state, flipped by a click, one on per group.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }


        // Turning on turns the rest of the group off; the group's last toggle that is on will not
        // turn off unless the group allows it. onValueChanged runs when the state changes.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                // Unity also needs the group itself to be active and enabled before the group
                // rules apply, but this stub checks only the toggle's own state.
                bool grouped = m_Group != null && IsActive();
                if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this))
                {
                    return;
                }
                m_IsOn = value;
                if (value && grouped)
                {
                    m_Group.NotifyToggleOn(this);
                }
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        private bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        private void OnEnable()
        {
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
            }
        }

        private void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            return m_Toggles.Exists(t => t != toggle && t.isOn);
        }

        // Turns every other registered toggle off.
        internal void NotifyToggleOn(Toggle toggle)
        {
            // Unity throws when the toggle passed in is not registered with the group, but this
            // stub turns the others off without that check.
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle && t.isOn)
                {
                    t.isOn = false;
                }
            }
        }
    }
}

// Stand-in for the game engine's UnityEngine.UI.Toggle and ToggleGroup: isOn changes fire onValueChanged;
// a group keeps at most one member on, turning the others off (each firing its own event).
using System;
using System.Collections.Generic;
using System.Linq;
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

        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged;

        public ToggleEvent onValueChanged
        {
            get { return Owned.Get(this, ref m_OnValueChanged, old => new ToggleEvent()); }
            set { m_OnValueChanged = value; }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            // In a group that does not allow "none on", the last toggle that is on stays on.
            if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff
                && !m_Group.AnyOtherToggleOn(this))
            {
                // No event fires here; Unity instead forces the toggle back on and still invokes
                // onValueChanged with true.
                return;
            }
            m_IsOn = value;
            if (m_IsOn && m_Group != null && m_Group.isActiveAndEnabled)
            {
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (graphic != null)
            {
                // Unity leaves the graphic enabled and fades its alpha to 1 or 0 instead.
                graphic.enabled = m_IsOn;
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
                if (m_IsOn)
                {
                    // Unity's OnEnable notifies the group with callbacks on, so the toggles it
                    // turns off fire their events.
                    m_Group.NotifyToggleOn(this, false);
                }
            }
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            base.OnDisable();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        List<Toggle> m_Toggles;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        List<Toggle> Toggles
        {
            get { return Owned.Get(this, ref m_Toggles, old => new List<Toggle>()); }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle))
            {
                Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            Toggles.Remove(toggle);
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // A toggle that is not registered is accepted here; Unity's ToggleGroup throws an
            // ArgumentException.
            foreach (Toggle other in Toggles.ToArray())
            {
                if (other != toggle && other != null && other.isOn)
                {
                    if (sendCallback)
                    {
                        other.isOn = false;
                    }
                    else
                    {
                        other.SetIsOnWithoutNotify(false);
                    }
                }
            }
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            return Toggles.Any(t => t != toggle && t != null && t.isOn);
        }
    }
}

// Stand-in for the game engine: UnityEngine.UI.Toggle and ToggleGroup. Setting isOn to a new value
// invokes onValueChanged; a toggle turned on in a group turns the group's other toggles off (each
// reporting its change), and unless the group allows switching off, its last toggle that is on
// cannot be turned off (it stays on and reports on). A toggle belongs to its group's members while
// it is active and enabled.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition
        {
            None = 0,
            Fade = 1
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleTransition m_ToggleTransition = ToggleTransition.Fade;
        [SerializeField] private Graphic m_Graphic;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public ToggleTransition toggleTransition
        {
            get { return m_ToggleTransition; }
            set { m_ToggleTransition = value; }
        }

        // The graphic shown while the toggle is on (the checkmark).
        public Graphic graphic
        {
            get
            {
                if (m_Graphic == null) m_Graphic = UIBlank.Child<Image>(this, "Checkmark");
                return m_Graphic;
            }
            set { m_Graphic = value; }
        }

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); }
            set { m_OnValueChanged = value; }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (!ReferenceEquals(m_Group, null)) m_Group.UnregisterToggle(this);
                m_Group = value;
                JoinGroup();
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        private void Set(bool value)
        {
            if (m_IsOn == value) return;
            bool grouped = m_Group != null && IsActive();
            if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this)) { onValueChanged.Invoke(true); return; }
            m_IsOn = value;
            if (value && grouped) m_Group.NotifyToggleOn(this);
            onValueChanged.Invoke(m_IsOn);
        }

        private void JoinGroup()
        {
            if (m_Group == null || !IsActive()) return;
            m_Group.RegisterToggle(this);
            if (m_IsOn) m_Group.NotifyToggleOn(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            JoinGroup();
        }

        protected override void OnDisable()
        {
            if (!ReferenceEquals(m_Group, null)) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        // Whether every toggle of the group may be off at once.
        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.RemoveAll(t => ReferenceEquals(t, toggle));
        }

        // Turns every other member off.
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in m_Toggles.ToArray())
            {
                if (ReferenceEquals(t, toggle) || t == null) continue;
                t.isOn = false;
            }
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            foreach (var t in m_Toggles)
                if (!ReferenceEquals(t, toggle) && t != null && t.isOn) return true;
            return false;
        }

        public bool AnyTogglesOn()
        {
            foreach (var t in m_Toggles)
                if (t != null && t.isOn) return true;
            return false;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            var on = new List<Toggle>();
            foreach (var t in m_Toggles)
                if (t != null && t.isOn) on.Add(t);
            return on;
        }

        // Turns every member off, even when the group does not allow it.
        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            try
            {
                foreach (var t in m_Toggles.ToArray())
                    if (t != null) t.isOn = false;
            }
            finally
            {
                m_AllowSwitchOff = old;
            }
        }
    }
}

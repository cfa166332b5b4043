// Stand-in for the game engine: UnityEngine.UI.Dropdown. It keeps the option list and the chosen
// index; setting a different index (clamped to the options) shows the option's text in the caption
// and invokes onValueChanged. Show (a click on the dropdown) opens the list as a child object
// "Dropdown List" holding one toggle per option ("Item 0", "Item 1" ...); turning an item's toggle
// on chooses that option and closes the list; clicking the chosen item closes it. Hide closes it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            private OptionData() { }
            public OptionData(string text) { m_Text = text; }

            internal string text { get { return m_Text; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] private GameObject m_List;

        public List<OptionData> options
        {
            get { return m_Options ?? (m_Options = new List<OptionData>()); }
            set { m_Options = value; RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent()); }
            set { m_OnValueChanged = value; }
        }

        // The index of the chosen option. Ignored while there are no options.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (options.Count == 0) return;
                int v = Mathf.Clamp(value, 0, options.Count - 1);
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        // Shows the chosen option's text in the caption (on a blank dropdown, a blank "Label" child).
        public void RefreshShownValue()
        {
            if (m_CaptionText == null) m_CaptionText = UIBlank.Child<Text>(this, "Label");
            if (m_CaptionText == null) return;
            var list = options;
            m_CaptionText.text = m_Value >= 0 && m_Value < list.Count && list[m_Value] != null ? (list[m_Value].text ?? "") : "";
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            if (newOptions == null) return;
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions)
        {
            if (newOptions == null) return;
            foreach (var s in newOptions) options.Add(new OptionData(s));
            RefreshShownValue();
        }

        // Removes every option; the index goes back to 0 without a change event.
        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            m_List = new GameObject("Dropdown List");
            m_List.layer = gameObject.layer;
            m_List.transform.SetParent(transform, false);
            var list = options;
            for (int i = 0; i < list.Count; i++)
            {
                var item = new GameObject("Item " + i);
                item.layer = gameObject.layer;
                item.transform.SetParent(m_List.transform, false);
                var label = new GameObject("Item Label");
                label.layer = gameObject.layer;
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = list[i] != null ? list[i].text : "";
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(on => OnItemToggled(index, on));
            }
        }

        // Clicking an item chooses it; clicking the chosen one (which turns its toggle off) just
        // closes the list.
        private void OnItemToggled(int index, bool on)
        {
            if (on) value = index;
            Hide();
        }

        public void Hide()
        {
            if (m_List == null) return;
            Destroy(m_List);
            m_List = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }
    }
}

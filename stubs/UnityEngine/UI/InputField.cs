// Stand-in for the game engine: UnityEngine.UI.InputField. There is no on-screen keyboard: the
// text is set by code (or by the host). Setting a different text (cut to characterLimit) shows it
// in textComponent, hides the placeholder while there is text, and invokes onValueChanged. The
// field gains focus with ActivateInputField or when selected; losing the selection while focused
// ends the edit and invokes onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [NonSerialized] private bool m_Focused;

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); }
            set { m_OnEndEdit = value; }
        }

        // The Text that shows the field's text.
        public Text textComponent
        {
            get
            {
                if (m_TextComponent == null) m_TextComponent = UIBlank.Child<Text>(this, "Text");
                return m_TextComponent;
            }
            set { m_TextComponent = value; ShowText(); }
        }

        // The graphic shown while the field is empty.
        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null) m_Placeholder = UIBlank.Child<Text>(this, "Placeholder");
                return m_Placeholder;
            }
            set { m_Placeholder = value; ShowText(); }
        }

        // The most characters the text may hold; 0 means no limit.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                text = m_Text;
            }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v) return;
                m_Text = v;
                ShowText();
                onValueChanged.Invoke(m_Text);
            }
        }

        private void ShowText()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        // Starts editing: the field takes the focus.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_Focused = true;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            EndEdit();
            base.OnDeselect(eventData);
        }

        protected override void OnDisable()
        {
            EndEdit();
            base.OnDisable();
        }

        private void EndEdit()
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }
    }
}

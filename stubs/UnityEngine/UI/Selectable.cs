// Stand-in for the game engine: UnityEngine.UI.Selectable (interactable state, target graphic,
// colours, selection) and ColorBlock. Pointer events come through ExecuteEvents.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_DisabledColor;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }

        // The engine's defaults for a new control.
        internal static ColorBlock Default
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = new Color32(255, 255, 255, 255),
                    m_PressedColor = new Color32(200, 200, 200, 255),
                    m_DisabledColor = new Color32(200, 200, 200, 128)
                };
            }
        }
    }

    public class Selectable : UIBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        [SerializeField] private ColorBlock m_Colors = ColorBlock.Default;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private bool m_Interactable = true;

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        // The graphic the control tints. When none was set, the graphic on the control's own object
        // (as the engine assigns when the control is created).
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = FirstGraphic() ?? UIBlank.Own<Image>(this);
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                // A control that stops being interactable loses the selection.
                var es = EventSystem.existing;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        private Graphic FirstGraphic()
        {
            var graphics = GetComponents<Graphic>();
            return graphics.Length > 0 ? graphics[0] : null;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Pressing an interactable control selects it.
            if (IsInteractable())
            {
                var es = EventSystem.current;
                if (es != null) es.SetSelectedGameObject(gameObject, eventData);
            }
        }

        // Nothing is drawn, so the press, hover and selection tints have nothing to change.
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}

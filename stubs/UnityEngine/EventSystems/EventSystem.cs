// Stand-in for the game engine: UnityEngine.EventSystems.EventSystem (the current event system and
// the selected object). There is no input module: the host or a test delivers pointer events with
// ExecuteEvents.Execute. When no EventSystem component is alive, `current` makes one, as every
// scene of the game would hold one.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        [System.NonSerialized] private GameObject m_CurrentSelected;
        [System.NonSerialized] private bool m_Selecting;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    var found = Object.FindObjectOfType<EventSystem>();
                    s_Current = found != null ? found : new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
        }

        // The live event system, without making one.
        internal static EventSystem existing
        {
            get { return s_Current != null ? s_Current : null; }
        }

        internal GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected != null ? m_CurrentSelected : null; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null) s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // Sends OnDeselect to the old selection and OnSelect to the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) return;
            if (pointer == null) pointer = new BaseEventData(this);
            GameObject previous = currentSelectedGameObject;
            if (previous == selected) return;
            m_Selecting = true;
            try
            {
                if (previous != null)
                    ExecuteEvents.Execute(previous, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                if (selected != null)
                    ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_Selecting = false;
            }
        }
    }
}

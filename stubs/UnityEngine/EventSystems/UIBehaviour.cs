// Stand-in for the game engine: UnityEngine.EventSystems.UIBehaviour, the base of the UI components.
// The engine core finds the lifecycle messages by name; here they are virtual so UI components and
// game scripts can override them and call base.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        // True while the component is enabled on an object that is active in the hierarchy.
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}

// Stand-in for the game engine: what a missing prefab would hold under a UI control. On an object
// that the stand-in made blank (a filled field, a blank asset), a control asked for a part that
// its prefab would have had (a toggle's checkmark, an input field's text ...) makes that part on
// first use; on objects the host built, a part that was never set stays null, as in the engine.
namespace UnityEngine.UI
{
    internal static class UIBlank
    {
        public static bool IsBlank(Component owner)
        {
            return owner != null && owner.gameObject != null && owner.gameObject.m_Blank;
        }

        // A new blank child object named `name` under the owner, carrying a T.
        public static T Child<T>(Component owner, string name) where T : Component
        {
            if (!IsBlank(owner)) return null;
            var go = GameObject.MakeChild(name, owner.transform, true);
            go.layer = owner.gameObject.layer;
            return go.AddComponent<T>();
        }

        // A T on the owner's own object: the one it has, or, on a blank object, a new one.
        public static T Own<T>(Component owner) where T : Component
        {
            var found = owner.GetComponents<T>();
            if (found.Length > 0) return found[0];
            return IsBlank(owner) ? owner.gameObject.AddComponent<T>() : null;
        }
    }
}

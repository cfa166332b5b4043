/*
 * Abstract base for popup components. It caches its RectTransform and GameObject on first access,
 * hiding the UIBehaviour members of the same names, and by default passes itself to the
 * PopupManager singleton through Push when it leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLib
{
    public abstract class UIBasePopup : UIBehaviour
    {
        private RectTransform baserectTransform;
        private GameObject m_GameObject;

        public new RectTransform rectTransform
        {
            get
            {
                // GetComponent runs only on the first access; later reads return the cached
                // reference.
                if (baserectTransform == null)
                {
                    baserectTransform = GetComponent<RectTransform>();
                }
                return baserectTransform;
            }
        }

        public new GameObject gameObject
        {
            get
            {
                if (m_GameObject == null)
                {
                    m_GameObject = base.gameObject;
                }
                return m_GameObject;
            }
        }

        public virtual void OnEnter() { }

        public virtual void OnLeave()
        {
            // Overrides that don't call the base method skip this Push.
            SingletonWithMono<PopupManager>.Instance.Push(this);
        }
    }
}

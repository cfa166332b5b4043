/*
 * Base for chat popups: subclasses supply OnEnter and OnLeave, a RectTransform is cached on first
 * use, and SetAlign places the popup at one of three fixed horizontal positions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ChatPopBase : UIBehaviour
{
    public enum PopAlign
    {
        Left,
        Center,
        Right,
    }

    private RectTransform m_rectTransform;
    public abstract void OnEnter();
    public abstract void OnLeave();

    /// <summary>
    /// Looked up with GetComponent on first access and cached afterwards.
    /// </summary>
    public RectTransform rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }

            return m_rectTransform;
        }
    }

	/// <summary>
	/// Left and Right shift the anchored position 250 units along x in either direction; Center
	/// zeroes it.
	/// </summary>
	public virtual void SetAlign(PopAlign align){
		switch (align) {
		case PopAlign.Center:
			gameObject.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
			break;
		case PopAlign.Left:
			gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-250f, 0f);;
			break;
		case PopAlign.Right:
			gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (250f, 0f);;
			break;
		}
	}
}

/*
 * Base for PVP lobby sub-pages, lazily caching the RectTransform and parent PVPUILobby and giving
 * an x position from the main camera's viewport rect.
 */
using UnityEngine;

public abstract class PvpSubPageBase : GameLib.UIBaseState 
{
	private RectTransform m_rectTransform = null;
	protected PVPUILobby cachingLobby = null;

	protected RectTransform rectTransform
	{
		get
		{
			if(m_rectTransform == null)
				m_rectTransform = GetComponent<RectTransform>();
			return m_rectTransform;
		}
	}

	protected void CachingLobby()
	{
		if(cachingLobby == null)
			cachingLobby = GetComponentInParent<PVPUILobby>();
	}

	protected float GetPosX
	{
		get
		{
			if(Camera.main == null)
				return 0f;

			// With rect x 0 and width 1 this yields -840.
			return -840f * Camera.main.rect.width + 840f * Camera.main.rect.x;
		}
	}
}

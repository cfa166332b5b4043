/*
 * Generic singleton for component types: each T has one static instance. Awake registers it, the
 * Instance getter finds or creates one on demand, and OnApplicationQuit clears it.
 */
using UnityEngine;

public class BaseMain<T> : BaseMain where T : BaseMain<T>
{
    #region singleton
	private static T m_Instance;
	
	public BaseMain() : base() {
	}
	
	protected virtual void Awake () {
		if (m_Instance != null) {
			// An extra copy found while an instance already exists destroys itself.
			if (FindObjectsOfType<T>().Length > 1) {
				DestroyImmediate(gameObject);
				return;
			}
		}
		
		m_Instance = base.GetComponent<T>();
		
		// Only root objects survive scene loads.
		if (m_Instance.transform.parent == null)
			DontDestroyOnLoad(gameObject);
	}
	
	public static T Instance {
		get {
			if (m_Instance != null)
				return m_Instance;
			
			m_Instance = FindObjectOfType<T>();
			
			if (m_Instance == null) {
				var goInstance = new GameObject(typeof(T).ToString(), typeof(T));
				m_Instance = goInstance.GetComponent<T>();
			}
			return m_Instance;
		}
	}
		
		public virtual void OnApplicationQuit() {
			m_Instance = null;
			DestroyImmediate(gameObject);
		}

    #endregion
}

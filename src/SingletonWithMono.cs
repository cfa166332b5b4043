// Written for the missing project base class SingletonWithMono<T>, from its callers in src/ and from
// the project's own SimpleSingletonWithMono<T>, whose conventions it follows.
using UnityEngine;

public class SingletonWithMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;

    /// <summary>
    /// True once an instance exists, whether it woke up in a scene or was made by Instance.
    /// </summary>
    public static bool IsCreate
    {
        get { return m_Instance != null; }
    }

    public static T Instance
    {
        get
        {
            // The cached instance first, then one from the scene, and only if none exists a new
            // object named after the type.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();

                if (m_Instance == null)
                {
                    m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }

            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        // An instance placed in a scene registers itself, so IsCreate turns true without a call
        // to Instance. Like SimpleSingletonWithMono, it survives scene loads.
        if (m_Instance == null)
        {
            m_Instance = this as T;
        }
        DontDestroyOnLoad(gameObject);
    }

    public virtual void OnApplicationQuit()
    {
        m_Instance = null;
        DestroyImmediate(gameObject);
    }
}

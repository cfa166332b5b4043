using UnityEngine;

/// <summary>
/// Lazy singleton for a MonoBehaviour. Instance reuses a scene object of type T or creates a new
/// GameObject carrying T. Awake keeps the object across scene loads, and quitting clears the
/// reference and destroys the object.
/// </summary>
public class SimpleSingletonWithMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            // Unity's null check is also true after the object is destroyed, so a fresh lookup
            // follows.
            if (m_Instance == null)
            {
                // 再度從場景獲取
                m_Instance = FindObjectOfType<T>();

                if (m_Instance == null)
                {
                    // 場景沒有這個物件，創建新的
                    m_Instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                }
            }

            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 程式結束時
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        // The reference is cleared first, so a later Instance call searches or creates again.
        m_Instance = null;
        DestroyImmediate(gameObject);
    }
}

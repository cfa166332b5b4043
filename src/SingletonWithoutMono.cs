/*
 * Creates the single instance of T with its parameterless constructor on the first Instance access
 * and returns that same object afterwards.
 */
using UnityEngine;
/// <summary>
/// 不與MonoBehaviour合併寫的單例模式
/// </summary>
public class SingletonWithoutMono<T> where T : new()
{

    /// <summary>
    /// 唯一實例
    /// </summary>
    private static T m_Instance;
    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }

}

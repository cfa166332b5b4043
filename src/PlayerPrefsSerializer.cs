/*
 * Saves objects as NJson-encoded strings in PlayerPrefs under a key and reads them back, turning
 * storage and decode failures into silent no-ops or null results.
 */
using UnityEngine;

/// <summary>
/// 玩家偏好設置序列化器
/// </summary>
public class PlayerPrefsSerializer
{
    /// <summary>
    /// 序列化物件
    /// </summary>
    public static void Serialize(string key, object obj)
    {
        var encodeStr = NJson.Encode(obj);
        // A PlayerPrefsException during the write is swallowed, so the call returns with nothing
        // saved.
        try
        {
            PlayerPrefs.SetString(key, encodeStr);
            PlayerPrefs.Save();
        }
        catch (PlayerPrefsException)
        {
        }
    }

    /// <summary>
    /// 反序列化物件
    /// </summary>
    public static T DeSerialize<T>(string key) where T : class
    {
        try
        {
            string tempStr = PlayerPrefs.GetString(key, string.Empty);
            // A missing key and a stored empty string both give null.
            if (string.IsNullOrEmpty(tempStr))
            {
                return null;
            }

            // Any exception thrown while decoding is caught below and also yields null.
            return NJson.Decode<T>(tempStr);
        }
        catch (System.Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// 檢查是否已經存在Key
    /// </summary>
    public static bool HasKey(string pKey)
    {
        return PlayerPrefs.HasKey(pKey);
    }

    /// <summary>
    /// 清除序列化的物件
    /// </summary>
    public static void Clear(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}

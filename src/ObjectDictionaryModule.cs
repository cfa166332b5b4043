/*
 * Keeps one pooled component per key: adding stores it under the key from GetKey or a given key,
 * replaces any earlier object there, hides it and drops it from the active list. PopObject looks
 * the key up, shows the object and records it as active, but leaves it stored under its key.
 * ClearPool destroys every stored and active object and forces a garbage collection; it runs on
 * destroy and on application quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 帶有鍵值的物件池模塊
/// </summary>
public abstract class ObjectDictionaryModule<K, T, M> : SingletonWithMono<M>
    where T : Component
    where M : ObjectDictionaryModule<K, T, M>
{
    /// <summary>
    /// 物件池
    /// </summary>
    private Dictionary<K, T> m_ObjDic;

    /// <summary>
    /// 已啟用列表
    /// </summary>
    private List<T> m_activeList;

    /// <summary>
    /// 獲取指定物件的鍵值
    /// </summary>
    protected abstract K GetKey(T pObj);

    protected ObjectDictionaryModule()
    {
    }

    /// <summary>
    /// Overrides the base Awake without calling it, so the base Awake logic does not run for this
    /// module.
    /// </summary>
    protected override void Awake()
    {
    }

    /// <summary>
    /// 推送至物件池
    /// </summary>
    public void Push(T pObj)
    {
        this.AddObject(pObj);
    }

    /// <summary>
    /// 放入物件
    /// </summary>
    public virtual void AddObject(T pObj)
    {
        // The key comes from the subclass, so two objects that give the same key share one slot.
        K key = this.GetKey(pObj);
        this.AddObject(key, pObj);
    }

    /// <summary>
    /// 放入物件
    /// </summary>
    public virtual void AddObject(T[] pObjArr)
    {
        for (int i = 0; i < pObjArr.Length; i++)
        {
            this.AddObject(pObjArr[i]);
        }
    }

    /// <summary>
    /// 放入物件
    /// </summary>
    public virtual void AddObject(List<T> pObjList)
    {
        for (int i = 0; i < pObjList.Count; i++)
        {
            this.AddObject(pObjList[i]);
        }
    }

    /// <summary>
    /// 放入物件
    /// </summary>
    public virtual void AddObject(K pKey, T pObj)
    {
        if (null == m_ObjDic)
        {
            m_ObjDic = new Dictionary<K, T>();
        }

        // A second object under an existing key takes over the slot; the earlier object is no
        // longer held by the dictionary.
        if (!m_ObjDic.CheckKey(pKey))
        {
            m_ObjDic.Add(pKey, pObj);
        }
        else
        {
            m_ObjDic[pKey] = pObj;
        }

        if (null == m_activeList)
        {
            m_activeList = new List<T>();
        }

        // Adding is how an object goes back to the pool: it is hidden and no longer counted as
        // active.
        pObj.gameObject.SetActive(false);

        if (m_activeList.Contains(pObj))
        {
            m_activeList.Remove(pObj);
        }
    }

    /// <summary>
    /// 獲取物件
    /// </summary>
    /// <param name="pKey">物件池鍵值</param>
    public T PopObject(K pKey)
    {
        // An unknown key returns null and leaves the active list untouched.
        if (!m_ObjDic.CheckKey(pKey))
        {
            return null;
        }

        if (null == m_activeList)
        {
            m_activeList = new List<T>();
        }

        T obj = m_ObjDic[pKey];
        // The check keeps one entry per object even if the same key is popped twice without being
        // added back.
        if (!m_activeList.Contains(obj))
        {
            m_activeList.Add(obj);
        }
        obj.gameObject.SetActive(true);
        return obj;
    }

    /// <summary>
    /// 清除物件池
    /// </summary>
    public void ClearPool()
    {
        if (null != m_ObjDic)
        {
            // Popped objects are still in the dictionary, so this loop destroys active ones too.
            foreach (var pKey in m_ObjDic)
            {
                if (null != pKey.Value)
                {
                    UnityEngine.Object.DestroyImmediate(pKey.Value.gameObject);
                }
            }

            m_ObjDic.Clear();
        }

        if (null != m_activeList)
        {
            for (int i = 0; i < m_activeList.Count; i++)
            {
                var go = m_activeList[i];
                // Components destroyed by the first loop compare equal to null through Unity's
                // overloaded operator, so they are skipped here rather than destroyed twice.
                if (go != null && go.gameObject != null)
                {
                    var obj = m_activeList[i];
                    UnityEngine.Object.DestroyImmediate(obj.gameObject);
                }
            }

            m_activeList.Clear();
        }

        GC.Collect();
    }

    private void OnDestroy()
    {
        this.ClearPool();
    }

    public override void OnApplicationQuit()
    {
        this.ClearPool();
        // The pool is cleared before the base quit logic runs.
        base.OnApplicationQuit();
    }
}

/*
 * Keeps inactive GameObjects, each carrying a fresh T component, under a root transform and hands
 * them out in first-in, first-out order. Create must run first to set the root. GetPool adds one
 * object when the queue is empty. ReturnToPool reparents, resets and deactivates an object before
 * queuing it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Object pool for Objects
/// </summary>
/// <typeparam name="T"></typeparam>
public class ObjectPool<T> where T : Component
{

    private Transform rootTransform;
    private Queue<T> poolQueue = new Queue<T>();

    /// <summary>
    /// Pool Create
    /// </summary>
    /// <param name="root">root transform which has pool object</param>
    /// <param name="count">number of pool object</param>
    public void Create(Transform root, int count)
    {
        rootTransform = root;

        // Destroys objects left from an earlier Create; objects handed out and not returned
        // survive.
        PoolDispose();

        poolQueue = new Queue<T>();

        for (int i = 0; i < count; i++)
        {
            AddPoolData();
        }
    }

    private void AddPoolData()
    {
        GameObject poolObject = new GameObject();

        poolObject.SetActive(false);
        poolObject.transform.parent = rootTransform;
        poolObject.transform.localScale = Vector3.one;
        poolObject.transform.localPosition = Vector3.zero;
        poolObject.name = "poolObject";
        poolQueue.Enqueue(poolObject.AddComponent<T>());
    }

    public T GetPool()
    {
        // After PoolDispose the queue is null, so GetPool returns null until Create runs again.
        if (poolQueue == null) return null;
        if (poolQueue.Count == 0)
            AddPoolData();

        T obj = poolQueue.Peek();
        obj.gameObject.SetActive(true);

        return poolQueue.Dequeue();
    }

    public void ReturnToPool(T obj)
    {
        // A returned object is dropped silently, staying active, when the pool was disposed or
        // never created.
        if (poolQueue == null) return;
        if (rootTransform == null) return;

        obj.transform.parent = rootTransform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.gameObject.SetActive(false);
        poolQueue.Enqueue(obj);
    }

    public void PoolDispose()
    {
        if (poolQueue == null) return;
        while (poolQueue.Count > 0)
        {
            T item = poolQueue.Dequeue();
            if (item != null)
                MonoBehaviour.DestroyImmediate(item.gameObject);
        }
        poolQueue = null;
    }
}

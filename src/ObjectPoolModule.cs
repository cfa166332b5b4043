using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pool of components grouped by key. Pooled objects wait inactive under this transform in per-key
/// queues, and handed-out objects are tracked in m_activeList.
/// </summary>
public abstract class ObjectPoolModule<K, T, M> : SingletonWithMono<M> where T : Component where M : ObjectPoolModule<K, T, M>
{
	private Dictionary<K, Queue<T>> m_poolDic;
	private List<T> m_activeList;
	
	protected abstract K GetKey(T pObj);

	/*************************************************
	*	CheckActive
	*	들어온 키
	*************************************************/
	public bool CheckActive(K pKey)
	{
		// m_activeList is still null if nothing has been registered or popped yet.
		if(m_activeList == null)
			return false;

		for(int i=0; i<m_activeList.Count; ++i)
		{
			if(GetKey(m_activeList[i]).Equals(pKey))
				return true;
		}

		return false;
	}


	/*************************************************
	*	ActiveListPush
	*	파라미터 x
	*************************************************/
	public void ActiveListPush()
	{
		if(m_activeList == null)
			return;

		// Push removes the object from m_activeList, so index 0 moves forward each pass and the
		// loop ends when the list is empty.
		while(m_activeList.Count > 0)
		{
			T obj = m_activeList[0];
			Push(obj);
		}
	}
	

	/*************************************************
	*	PushAllKey
	*	파라미터 키
	*************************************************/
	public void PushAllKey(K pKey)
	{
		if(m_activeList == null)
			return;

		//nTempObjList 변수를, 리스트형으로 선언했다.
		List<T> nTempObjList = new List<T>();

		//currentT 변수에는 m_activeList[i]를 
		//GetKey(m_activeList[i])를 pKey 변수와 같을 때, nTempObjList 변수에 추가한다.
		for(int i=0; i<m_activeList.Count; ++i)
		{
			//currentT 변수 대입 
			T currentT = m_activeList[i];
			K currentKey = GetKey(currentT);

			//currentKey 와 pKey가 같을 때
			if(currentKey.Equals(pKey))
			{
				// Matches are collected first, because AddObject removes entries from m_activeList
				// and would shift the indices during iteration.
				nTempObjList.Add(m_activeList[i]);
			}
		}

		//nTempObjList.Count의 값이 0 일때, nTempObjList의 값이 Null 일때, 리턴해라
		if(nTempObjList == null || nTempObjList.Count == 0)
			return;

		//i의 값이 0 부터 nTempObjList.Count 의 값보다 작은 동안 i + 1 한다.
		//AddObject.()를 실행한다.
		for(int i=0; i<nTempObjList.Count; ++i)
		{
			//nTempObjList[i]를 매개변수로 받아와서, AddObject를 실행한다.
			AddObject(nTempObjList[i]);
		}
	}

	/*************************************************
	*	Push
	*	파라미터 pObj
	*************************************************/
	public void Push(T pObj)
	{
		// Only objects currently handed out can be returned; anything else is ignored, so the same
		// object is never queued twice through Push.
		if(m_activeList == null || !m_activeList.Contains(pObj))
			return;

		AddObject(pObj);
	}

	/*************************************************
	*	AddObject1
	*	파라미터 pObj, 애드 오브젝트 
	*************************************************/
	public virtual void AddObject(T pObj)
	{
		K key = GetKey(pObj);
		AddObject(key, pObj);
	}
	
	/*************************************************
	*	AddObject2
	*	파라미터 pObj를 1 ~ n, 배열 
	*************************************************/
	public virtual void AddObject(T[] pObjArr)
	{
		for(int i=0; i<pObjArr.Length; ++i)
		{
			AddObject(pObjArr[i]);
		}
	}

	/*************************************************
	*	AddObject3
	*	파라미터 pObjList, 리스트 형태
	*	public virtual는 가상 함수란 의미로, override 하여 재정의를 한다. 
	*************************************************/
	public virtual void AddObject(List<T> pObjList)
	{
		for(int i=0; i<pObjList.Count; ++i)
		{
			AddObject(pObjList[i]);
		}
	}

	/*************************************************
	*	AddObject4
	*	파라미터 pKey, pObj 
	*************************************************/
	public virtual void AddObject(K pKey, T pObj)
	{
		//m_poolDic이 null인지 아닌지 확인
		if(m_poolDic == null)
			//m_poolDic 생성 
			//Dictionary 목록형 구조로 m_poolDic 이름은 Dictioanry의 key와 value 를 갖고있는 구조 
			//안의 파라미터 K pKey는 key 값, Queue<T>는 value 값
			m_poolDic = new Dictionary<K, Queue<T>>();

		//CheckKey 메서드로 m_poolDic 와 pKey값을 비교해서 같은게 있으면 true , 없으면 false 
		if(!m_poolDic.CheckKey(pKey))
			m_poolDic.Add(pKey, new Queue<T>());

		m_poolDic[pKey].Enqueue(pObj);

		if(m_activeList == null)
			m_activeList = new List<T>();
		
		// Deactivated and reparented before leaving the active list, so every queued object is
		// inactive under the pool.
		pObj.gameObject.SetActive(false);
		pObj.transform.parent = transform;

		if(m_activeList.Contains(pObj))
			m_activeList.Remove(pObj);
	}
	
	/*************************************************
	*	RegisterObject
	*	파라미터 pKey, pObj 
	*************************************************/
	public virtual void RegisterObject(K pKey, T pObj)
	{
		if(m_poolDic == null)
			m_poolDic = new Dictionary<K, Queue<T>>();

		// Makes sure a queue exists for the key even though the object goes straight to the active
		// list.
		if(!m_poolDic.CheckKey(pKey))
			m_poolDic.Add(pKey, new Queue<T>());

		if(m_activeList == null)
			m_activeList = new List<T>();	

		//사용 리스트에 추가
		m_activeList.Add(pObj);
	}
	

	/*************************************************
	*	PopObject
	*	파라미터 pKey
	*************************************************/
	public T PopObject(K pKey)
	{
		//CheckKey 확인
		if(!m_poolDic.CheckKey(pKey) || m_poolDic[pKey].Count == 0)
			return null;

		//Dequeue() 메서드는 대기열에서 최상위에 있는 객체를 제거하고 그 값을 반환합니다.
		T obj = m_poolDic[pKey].Dequeue();

		//사용 리스트가 있는지 확인하고 아니면 재할당 
		if(m_activeList == null)
			m_activeList = new List<T>();
		
		// The object is tracked as active before being shown, so Push will accept it back.
		m_activeList.Add(obj);
		obj.gameObject.SetActive(true);
		
		//obj 반환 
		return obj;
	}
	
	/*************************************************
	*	ClearPool
	*	파라미터 x
	*************************************************/
	public void ClearPool()
	{
		//foreach 구문 : 열거형, 컬렉션, 배열에 대한 반복 업무를 처리할 때 foreach 문을 사용한다.
		//foreach로 KeyValuePair 의 컬렉션을 실행한다.
		if(m_poolDic != null)
		{
			foreach(KeyValuePair<K, Queue<T>> pair in m_poolDic)
			{
				//지역 변수 value에 pair.Value 변수 값을 대입한다.
				//만약 0이 보다 크면 반복했다가 0이 되면 멈춘다
				Queue<T> value = pair.Value;
				while(value.Count > 0)
				{
					T removeObj = value.Dequeue();
					// DestroyImmediate is used so the objects are gone within this call, even
					// during quit or teardown.
					DestroyImmediate(removeObj.gameObject);
				}
			}
		}
		
		if(m_activeList != null)
		{
			for(int i=0; i<m_activeList.Count; ++i)
			{
				T removeObj = m_activeList[i];
				if(removeObj != null)
					DestroyImmediate(removeObj.gameObject);
			}

			m_activeList.Clear();
		}
	}

	private void OnDestroy()
	{
		//ClearPool 메서드를 실행한다.
		ClearPool();
	}

	public override void OnApplicationQuit()
	{
		ClearPool();
		
		base.OnApplicationQuit();
	}
}

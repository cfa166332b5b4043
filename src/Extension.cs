/*
 * Unity extension helpers that walk transform hierarchies, fetch or add components, attach UI and
 * event-trigger callbacks, run callbacks over arrays and lists while skipping nulls, parse strings
 * into typed values, read and write members by reflection, and replace single vector components.
 * Several helpers build on one another: the "AndEvent" variants call GetorAddComponent,
 * AddEventTriggerListener uses GetorAddComponentAndEvent, Split and ArrayAddListener parse through
 * ConvertString, and GetValue and AddCheck share CheckKey. Most guards return quietly or return a
 * default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public static class Extension 
{
	#region Static Methods

	//To apply all child objects
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void TransformChildEvent(this Transform trans, Action<Transform> pAction)
	{
		if (null == trans || null == pAction)
			return;
		// Depth-first pre-order: each child gets pAction before its own children are visited, so a
		// tree A{B{C},D} calls B, C, D in that order, and trans itself is never passed.
		for (int i = 0; i < trans.childCount; ++i)
		{
			var child = trans.GetChild(i);
			pAction(child);
			child.TransformChildEvent(pAction);
		}
	}

	/// <summary>
	/// Reparents and resets the local pose to position zero, identity rotation and scale one.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetParentStateDefalut(this Transform trans, Transform pParent)
	{
		trans.SetParent(pParent, Vector3.zero, Quaternion.identity, Vector3.one);
	}

	/// <summary>
	/// Same reset as SetParentStateDefalut, but with a caller-chosen local position.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetParent(this Transform trans, Transform pParent, Vector3 pLocalPos)
	{
		trans.SetParent(pParent, pLocalPos, Quaternion.identity, Vector3.one);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetParent(this Transform trans, Transform pParent, Vector3 pLocalPos, Quaternion pLocalRot, Vector3 pLocalScale)
	{
		// Assigning parent first keeps the world pose, so the three local values below must come
		// after it to be taken relative to the new parent.
		trans.parent = pParent;
		trans.localPosition = pLocalPos;
		trans.localRotation = pLocalRot;
		trans.localScale = pLocalScale;
	}

	/// <summary>
	/// Returns the existing T on the object and adds one only when none is found; Unity's
	/// overloaded null check also treats a destroyed component as missing.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T GetorAddComponent<T>(this GameObject go) where T : UnityEngine.Component
	{
		T com = go.GetComponent<T>();
		if (null == com)
			com = go.AddComponent<T>();
		return com;
	}
	/// <summary>
	/// Same lookup, adding to the GameObject that carries com.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T GetorAddComponent<T>(this Component com) where T : UnityEngine.Component
	{
		T pReturn_com = com.GetComponent<T>();
		if (null == pReturn_com)
			pReturn_com = com.gameObject.AddComponent<T>();
		return pReturn_com;
	}
	/// <summary>
	/// Runs pAction only when the object already has a T; nothing is added.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void GetComponentAndEvent<T>(this GameObject go, Action<T> pAction) where T : UnityEngine.Component
	{
		if (null == pAction)
			return;
		var com = go.GetComponent<T>();
		if (null == com)
			return;
		pAction(com);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void GetComponentAndEvent<T>(this Component base_com, Action<T> pAction) where T : UnityEngine.Component
	{
		if (null == pAction)
			return;
		var com = base_com.GetComponent<T>();
		if (null == com)
			return;
		pAction(com);
	}

	/// <summary>
	/// Like GetComponentAndEvent, but the component is created when absent, so pAction runs
	/// whenever the object is valid.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void GetorAddComponentAndEvent<T>(this GameObject go, Action<T> pAction) where T : UnityEngine.Component
	{
		if (null == pAction)
			return;
		var com = go.GetorAddComponent<T>();
		if (null == com)
			return;
		pAction(com);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void GetorAddComponentAndEvent<T>(this Component base_com, Action<T> pAction) where T : UnityEngine.Component
	{
		if (null == pAction)
			return;
		var com = base_com.GetorAddComponent<T>();
		if (null == com)
			return;
		pAction(com);
	}

	/// <summary>
	/// Every call appends a new entry, so registering the same event twice fires callback twice; an
	/// EventTrigger is added to the object if it has none.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void AddEventTriggerListener(this Component base_com, EventTriggerType eventType, UnityAction<BaseEventData> callback)
	{
		base_com.GetorAddComponentAndEvent<EventTrigger>(trigger =>
		{
			EventTrigger.Entry entry;
			entry = new EventTrigger.Entry();
			entry.eventID = eventType;
			entry.callback = new EventTrigger.TriggerEvent();
			entry.callback.AddListener(callback);
			trigger.triggers.Add(entry);
		});
	}

	/// <summary>
	/// Only com is null-checked; pAction is called as given.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Event<T>(this T com, Action<T> pAction)
	{
		if (null == com) return;
		pAction(com);
	}

	/// <summary>
	/// Null elements are skipped; the length is read once before the loop.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ArrayEvent<T>(this T[] ob, Action<T> pAction)
	{
		if (null == pAction || null == ob || 0 == ob.Length) return;
		int loofCount = ob.Length;
		for (int i = 0; i < loofCount; i++)
			if (null != ob[i])
				pAction(ob[i]);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static F ListFindIdxEvent<T, F>(this List<T> pList, int pidx, Func<T, F> pAction, F pDefaultReturnValue = default(F))
	{
		if (null == pAction || null == pList || 0 == pList.Count || pList.Count <= pidx)
			return pDefaultReturnValue;
		return pAction(pList[pidx]);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T ListFindIdxEventSelf<T>(this List<T> pList, int pidx, T pDefaultReturnValue = default(T))
	{
		return pList.ListFindIdxEvent(pidx, param => { return param; }, pDefaultReturnValue);
	}

	/// <summary>
	/// List counterpart of ArrayEvent; the count is fixed before the loop, so items appended by
	/// pAction are not visited.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ListEvent<T>(this List<T> ob, Action<T> pAction)
	{
		if (null == pAction || null == ob || 0 == ob.Count) return;
		int loofCount = ob.Count;
		for (int i = 0; i < loofCount; i++)
			if (null != ob[i])
				pAction(ob[i]);
			
	}

	/// <summary>
	/// The indices passed are the elements' real positions, so [a, null, b] yields (0, a) and (2,
	/// b).
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ArrayEvent<T>(this T[] ob, Action<int, T> pAction)
	{
		if (null == pAction || null == ob || 0 == ob.Length) return;
		int loofCount = ob.Length;
		for (int i = 0; i < loofCount; i++)
			if (null != ob[i])
				pAction(i, ob[i]);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ListEvent<T>(this List<T> ob, Action<int, T> pAction)
	{
		if (null == pAction || null == ob || 0 == ob.Count) return;
		int loofCount = ob.Count;
		for (int i = 0; i < loofCount; i++)
			if (null != ob[i])
				pAction(i, ob[i]);
	}

	/// <summary>
	/// pName is looked up as a tag; the result is null when no object carries it, otherwise
	/// whatever GetComponent finds.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T FindGameObjectWithTag<T>(string pName) where T : UnityEngine.Component
	{
		GameObject pFind = GameObject.FindGameObjectWithTag(pName);
		if (null == pFind)
			return null;
		return pFind.GetComponent<T>();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ClearAndAddListener(this Button pButton, UnityAction pAction)
	{
		if (null == pButton)
			return;
		// RemoveAllListeners drops only listeners added from code, so pAction becomes the sole
		// runtime listener while any set in the Inspector stay.
		pButton.onClick.RemoveAllListeners();
		pButton.onClick.AddListener(pAction);
	}

	/// <summary>
	/// Each toggle reports its array index, converted to T through ConvertString, and only when it
	/// switches on; turning on toggle 2 with T = int calls pAction(2).
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ArrayAddListener<T>(this Toggle[] ob, Action<T> pAction, bool bClear)
	{
		if (null == pAction || null == ob || 0 == ob.Length) return;
		int loofCount = ob.Length;
		for (int i = 0; i < loofCount; i++)
		{
			// A fresh copy for each iteration, because the lambda would otherwise capture the
			// shared loop variable and every toggle would report its final value.
			int idx = i;
			if (null != ob[idx])
			{
				if (bClear)
					ob[idx].onValueChanged.RemoveAllListeners();
				ob[idx].onValueChanged.AddListener((bool pIson) => { if (pIson) pAction(Extension.ConvertString<T>(idx.ToString())); });
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static int Toint<T>(this T pEnum)
	{
		return CastTo<int>.From(pEnum);
	}

	/// <summary>
	/// Handles string, byte, int, bool, double, DateTime and enums; any other T, or any conversion
	/// that throws, returns default(T), so "abc" as int gives 0.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T ConvertString<T>(this string str)
	{
		object convert_res = default(T);
		try
		{
			Type itype = typeof(T);
			if (typeof(string) == itype)
				convert_res = str;
			else if (typeof(byte) == itype)
				convert_res = Convert.ToByte(str);
			else if (typeof(int) == itype)
				convert_res = Convert.ToInt32(str);
			else if (typeof(bool) == itype)
				convert_res = Convert.ToBoolean(str);
			else if (typeof(double) == itype)
				convert_res = Convert.ToDouble(str);
			else if(typeof(DateTime) == itype)
				convert_res = Convert.ToDateTime(str);
			else if (itype.IsEnum)
				convert_res = GameUtil.ConvertEnum<T>(str);
		}
		catch (Exception)
		{
		}
		return (T)convert_res;
	}

	/// <summary>
	/// Each piece goes through ConvertString, so bad pieces become defaults rather than errors:
	/// "1,x,3".Split&lt;int&gt;(',') gives [1, 0, 3].
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static List<T> Split<T>(this string str, params char[] separator)
	{
		string[] strArray = str.Split(separator);
		List<T> pList = new List<T>();
		for (int i = 0; i < strArray.Length; i++)
			pList.Add(ConvertString<T>(strArray[i]));
		strArray = null;
		return pList;
	}

	/// <summary>
	/// Compares ToString text and returns true when any parameter's text is a substring of pEnum's;
	/// an enum value named FireBall matches a parameter named Fire.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool Contains<T>(this T pEnum, params T[] check_params) 
	{
		for (int i = 0; i < check_params.Length; i++)
			if (pEnum.ToString().Contains(check_params[i].ToString()))
				return true;
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool ContainEqualss<T>(this T pThis, params T[] check_params)
	{
		// Equality with any parameter, where Contains matches substrings of the names.
		for (int i = 0; i < check_params.Length; i++)
			if (EqualityComparer<T>.Default.Equals(pThis, check_params[i]))
				return true;
		return false;
	}

	/// <summary>
	/// Whole-string equality between pStr and each parameter's ToString.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool ContainsStr<T>(this string pStr, params T[] check_params)
	{
		for (int i = 0; i < check_params.Length; i++)
			if (pStr.Equals(check_params[i].ToString()))
				return true;
		return false;
	}

	/// <summary>
	/// A null or empty dictionary reports false without a lookup.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool CheckKey<TKey, TValue>(this Dictionary<TKey, TValue> pDic, TKey pKey)
	{
		if (null == pDic || 0 == pDic.Count || false == pDic.ContainsKey(pKey))
			return false;
		return true;
	}
	/// <summary>
	/// Returns default_value when the dictionary is null or lacks pKey.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> pDic, TKey pKey, TValue default_value = default(TValue))
	{
		if (pDic.CheckKey(pKey))
			return pDic[pKey];
		return default_value;
	}

	/// <summary>
	/// Overwrites an existing key or adds a new one, so a repeated key replaces the value instead
	/// of throwing.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void AddCheck<TKey, TValue>(this Dictionary<TKey, TValue> pDic, TKey pKey, TValue pValue)
	{
		if(pDic.CheckKey(pKey))
			pDic[pKey] = pValue;
		else
			pDic.Add(pKey, pValue);
	}
	#endregion
	
	#region Reference Methods

	/// <summary>
	/// Any failure, such as no public property with that name, no getter or a value not castable to
	/// T, is caught and yields default(T).
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T GetProperty<T>(this System.Object pThis, string pParamName)
	{
		try
		{
			return (T)pThis.GetType().GetProperty(pParamName).GetGetMethod().Invoke(pThis, null);
		}
		catch
		{
			return default(T);
		}
	}

	/// <summary>
	/// Reads a public instance field; failures give default(T) as in GetProperty.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T GetValue<T>(this System.Object pThis, string pParamName)
	{
		try
		{
			return (T)pThis.GetType().GetField(pParamName).GetValue(pThis);
		}
		catch
		{
			return default(T);
		}
	}

	/// <summary>
	/// Unlike GetValue, nothing is caught here: a missing field or a value of the wrong type
	/// throws.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetValue<T>(this System.Object pThis, string pParamName, T pValue)
	{
		pThis.GetType().GetField(pParamName).SetValue(pThis, pValue);
	}

	/// <summary>
	/// Looks up a public method by name and does nothing when none is found; Type.GetMethod throws
	/// AmbiguousMatchException when several overloads share the name.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void CallMethod<T>(this System.Object pThis, string pMethodName, params System.Object[] pParam)
	{
		MethodInfo pMethod = pThis.GetType().GetMethod(pMethodName);
		if (null != pMethod)
			pMethod.Invoke(pThis, pParam);
	}

	/// <summary>
	/// Only values that name a defined member convert; 7 on an enum with members 0 to 3 returns
	/// pDefault.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T ConvertEnum<T>(this int pThis, T pDefault = default(T))
	{
		if (false == Enum.IsDefined(typeof(T), pThis))
			return pDefault;
		return (T)Enum.ToObject(typeof(T), pThis);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static T ConvertEnum<T>(this string pThis, T pDefault = default(T))
	{
		// A member name; anything else gives pDefault (GameUtil.ConvertEnum).
		return GameUtil.ConvertEnum<T>(pThis, pDefault);
	}

	/// <summary>
	/// pCallback runs only when pThis is non-null and actually a TT; the result says whether it
	/// ran.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool CheckEvent<T, TT>(this T pThis, Action<TT> pCallback) where T : class where TT : class, T
	{
		if (null == pThis || (pThis as TT) == null || null == pCallback)
			return false;

		pCallback(pThis as TT);
		
		return true;
	}

	/// <summary>
	/// Returns false when the cast fails, otherwise the callback's own answer.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool CheckEvent<T, TT>(this T pThis, Func<TT, bool> pCallback) where T : class where TT : class, T
	{
		if (null == pThis || (pThis as TT) == null || null == pCallback)
			return false;

		return pCallback(pThis as TT);
	}

	/// <summary>
	/// Vectors are structs, so callers must assign the result back; (3, 5).SetX(7) adds (4, 0) and
	/// returns (7, 5).
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static Vector2 SetX(this Vector2 pThis, float pX)
	{
		pThis += (pX - pThis.x) * Vector2.right;
		return pThis;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static Vector2 SetY(this Vector2 pThis, float pY)
	{
		pThis += (pY - pThis.y) * Vector2.up;
		return pThis;
	}

	/// <summary>
	/// Same single-axis replacement for Vector3; SetZ uses forward, which is the z axis.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static Vector3 SetX(this Vector3 pThis, float pX)
	{
		pThis += (pX - pThis.x) * Vector3.right;
		return pThis;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static Vector3 SetY(this Vector3 pThis, float pY)
	{
		pThis += (pY - pThis.y) * Vector3.up;
		return pThis;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static Vector3 SetZ(this Vector3 pThis, float pZ)
	{
		pThis += (pZ - pThis.z) * Vector3.forward;
		return pThis;
	}
	#endregion
	
	#region Not Using Methods :: Array

	/// <summary>
	/// Compares each element to pEqualsT with Equals.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static public bool Exists<T>(this T[] pTypes, T pEqualsT)
	{
		return Array.Exists(pTypes, (T pType) => pType.Equals(pEqualsT));
	}

	/// <summary>
	/// Returns the first matching index, or -1 when none match.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static public int FindIndex<T>(this T[] pTypes, T pEqualsT)
	{
		return Array.FindIndex(pTypes, (T pType) => pType.Equals(pEqualsT));
	}

	#endregion
}

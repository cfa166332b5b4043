/*
 * Component that only stores an integer Index, read and written with no checks or side effects.
 */
using System.Runtime.CompilerServices;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class ScrollItem : UIBehaviour
{
	private int _index;
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ScrollItem()
	{
	}
	public int Index
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this._index;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			this._index = value;
		}
	}
}

/*
 * Each frame copies the target's position onto this object on every axis that is not frozen, then
 * adds offSet on those axes only; frozen axes keep their own value.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ObjectPositionTracker : MonoBehaviour
{
	// 追跡ターゲット
	public	Transform target;

	//	湯江凍結フラグ
	public	bool	freezeX;
	public	bool	freezeY;
	public	bool	freezeZ;

	//	近似
	public	Vector3	offSet;

	Transform	_myTransform;

	// 初期化
	[MethodImpl( MethodImplOptions.NoInlining )]
	public	void	Start()
	{
		this._myTransform	= transform;
	}

	//	更新
	[MethodImpl( MethodImplOptions.NoInlining )]
	public	void	Update()
	{
		// Unity's bool test is also false for a destroyed target, so tracking stops.
		if( !target )
		{
			return;
		}

		var	tar		= target.position;
		var	self	= _myTransform.position;
		if( !freezeX )
		{
			self.x	= tar.x;
		}
		if( !freezeY )
		{
			self.y	= tar.y;
		}
		if( !freezeZ )
		{
			self.z	= tar.z;
		}

		_myTransform.position	= self + new Vector3( freezeX ? 0f : offSet.x, freezeY ? 0f : offSet.y, freezeZ ? 0f : offSet.z );
	}
}

/*
 * Base MonoBehaviour with helpers for derived scripts: toggling enabled, a per-instance cache of
 * component lookups, delayed calls run as coroutines, and logging entry points. Invoke runs
 * EnumeratorUtility.WaitForSecond as a coroutine on this object, so StopAllCoroutine also cancels
 * delayed calls that have not fired yet.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using CommonUtility;
using System.Runtime.CompilerServices;

namespace Common
{
	[Obfuscation(Exclude=true)]
	public class CommonBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Created on the first GetComponentCache call; holds each non-null component found, in
		/// lookup order, and entries are never removed.
		/// </summary>
		ArrayList mComponents;	//	キャッシュ

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void SetEnabled( bool enabled )
		{
			this.enabled = enabled;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public bool IsEnabled()
		{
			return enabled;
		}

		//	コンポーネントをキャッシュ化
		[MethodImpl( MethodImplOptions.NoInlining )]
		public T GetComponentCache<T>() where T : class
		{
			if( mComponents == null )
			{
				mComponents = new ArrayList();
			}

			// The first cached entry assignable to T wins. For example, after a BoxCollider is
			// cached, GetComponentCache<Collider>() returns it without calling GetComponent again.
			for( int i = 0, e = mComponents.Count; i < e; ++i )
			{
				if( mComponents[ i ] is T )
				{
					return mComponents[ i ] as T;
				}
			}

			T comp = this.GetComponent<T>();
			// ReferenceEquals tests the raw reference rather than UnityEngine.Object's ==
			// overload; only non-null results are stored, so a missing component is searched for
			// again on every call.
			if( !ReferenceEquals( comp, null ) )
			{
				mComponents.Add( comp );
			}

			return comp;
		}


		//	全てのコルーチンを止める。
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void StopAllCoroutine()
		{
			print( "Stop All " + name );
			StopAllCoroutines();
		}

		//	指定時間たったら関数を呼ぶ
		[MethodImpl( MethodImplOptions.NoInlining )]
		public Coroutine Invoke( Action action, float delay )
		{
			// The returned handle can be passed to StopCoroutine to cancel this one delayed call.
			return StartCoroutine( EnumeratorUtility.WaitForSecond( action, delay ) );
		}

		#region Log Control Code
		//	デバッグ文字列出力
		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logf( string format, params object[] args )
		{
		}

		/// <summary>
		/// With Conditional, calls to this method are removed, arguments included, unless
		/// ENABLE_LOG is defined where the call is compiled; the logError, logWarning and
		/// logException overloads lack it and always stay.
		/// </summary>
		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void log( string text )
		{
		}

		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void log( string text, UnityEngine.Object context )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logError( string text )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logError( string text, UnityEngine.Object context )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logWarning( string text )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logWarning( string text, UnityEngine.Object context )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logException( Exception exception )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logException( Exception exception, UnityEngine.Object context )
		{
		}

		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logf( object format, params object[] args )
		{
		}

		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void log( object text )
		{
		}

		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void log( object text, UnityEngine.Object context )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logError( object text )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logError( object text, UnityEngine.Object context )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logWarning( object text )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logWarning( object text, UnityEngine.Object context )
		{
		}

		[ Conditional( "ENABLE_LOG" ) ]
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void logs( params object[] text )
		{
		}
		#endregion

		#region Debug Tool
		// スタックトレース出力
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void printStack()
		{
			// ログ出力などで使うときはこちら
			StackTrace st = new StackTrace();
			StackFrame sf = st.GetFrame( 1 );
		}

		// スタックトレース出力
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void printStack( string txt )
		{
			// ログ出力などで使うときはこちら
			StackTrace st = new StackTrace();
			StackFrame sf = st.GetFrame( 1 );
		}


		[MethodImpl( MethodImplOptions.NoInlining )]
		public override string ToString()
		{
			// A Player script on a GameObject named Hero gives "[Player] Hero".
			return "[" + GetType().Name + "] " + name;
		}
		#endregion
	}
}

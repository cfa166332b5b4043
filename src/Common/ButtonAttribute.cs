/*
 * Marks a field or method so the inspector can show a button that calls a named public method on
 * the owning script, optionally only while the game is playing.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

//
//  inpsectorでのボタン表示機能
//
namespace Common
{
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
	[Obfuscation(Exclude = true)]
    public class ButtonAttribute : PropertyAttribute
    {
		//	表示Lバル名
		public string	labelName;
		//	スクリプト内呼ぶメソッド名
		public string	methodName;
		//	プレイ時のみ動くならtrue
		public bool		playOnly;

		public bool	shouldDraw
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return !playOnly || Application.isPlaying;
			}
		}

		//	自分が持っているスクリプト内の指定したメソッドを取る
		[MethodImpl( MethodImplOptions.NoInlining )]
		public MethodInfo	GetMethod( object o )
		{
			// Searches only public methods of the runtime type of o; returns null when no method
			// has that name.
			return o.GetType().GetMethod( methodName );
		}
    }
}

/*
 * Static gateway to file logging: a system log built with a fixed file name, and a user log whose
 * file is chosen by SN. Setting SN ends the current user log and, when the value is not empty,
 * begins a new file named from it. The Log overloads write only while SN is non-empty, and calls
 * to them compile only under ENABLE_LOG_FILE. Close ends both logs and the shared
 * LogSystem.Instance.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Common
{
	public class CommonLog
	{
		// ファイル出力関連
		static	LogSystem	systemLog	= new LogSystem("TSB_log_System.txt", string.Empty);
		static	LogSystem	userLog		= new LogSystem();

		static	string		_sn			= string.Empty;
		public static string SN
		{
		    [MethodImpl( MethodImplOptions.NoInlining )]
		    get { return _sn; }
		    [MethodImpl( MethodImplOptions.NoInlining )]
		    set
		    {
		        _sn = value;

		        userLog.End();
		        // Null would throw on Length; an empty string leaves the user log closed.
		        if(_sn.Length > 0)
		            userLog.Begin(string.Format("TSB_log_({0}).txt", _sn), string.Empty);
		    }
		}

        //	ファイル出力でログを出す。
		[MethodImpl( MethodImplOptions.NoInlining )]
		[Conditional("ENABLE_LOG_FILE")]
		public static void Log(string msg)
		{
            // Messages sent before SN is set are dropped, not buffered.
            if(SN.Length > 0)
                userLog.Write(msg);
		}

        //	ファイル出力でログを出す。
		[MethodImpl( MethodImplOptions.NoInlining )]
		[Conditional("ENABLE_LOG_FILE")]
		public	static void	Log( object msg )
		{
            if(SN.Length > 0)
                userLog.Write(msg);
		}

        //	ファイル出力でログを出す。
		[MethodImpl( MethodImplOptions.NoInlining )]
		[Conditional("ENABLE_LOG_FILE")]
		public static void Log(string msg, object arg)
		{
            if(SN.Length > 0)
                userLog.Write(msg, arg);
		}

        //	ファイル出力でログを出す。
		[MethodImpl( MethodImplOptions.NoInlining )]
		[Conditional("ENABLE_LOG_FILE")]
		public static void Log(string msg, params object [] arg)
		{
            if(SN.Length > 0)
                userLog.Write(msg, arg);
		}

        //	ログを閉じる。
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static void Close()
		{
			systemLog.End();
			userLog.End();
			LogSystem.Instance.End();
		}
	}
}

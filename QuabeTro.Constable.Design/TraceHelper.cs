/*
 * Writes trace lines under one category, but only when the shared switch allows the message's
 * level. Each line starts with the thread hash in hex, the time of day with milliseconds, and the
 * calling type and method, which are found by skipping stack frames. The switch is created on
 * first use behind a lock, and its level comes from configuration under the switch name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

internal sealed class TraceHelper
{
	#region Private fields

	private const string TraceCategory   = "QuabeTro.Constable.Design";

	private const string TraceSwitchName = "QuabeTro.Constable.Design";

	#endregion
    
	#region Source tracing methods
        
	public static void TraceError (string format, params object[] args)
	{
		// Three frames are skipped: WriteLineImpl, WriteLineIfLevel and this method. That makes
		// frame 0 the caller of TraceError, and the same count holds for the other three level
		// methods.
		WriteLineIfLevel( 3, TraceLevel.Error, format, args );
	}

	public static void TraceWarning (string format, params object[] args)
	{
		WriteLineIfLevel( 3, TraceLevel.Warning, format, args );
	}
        
	public static void TraceInfo (string format, params object[] args)
	{
		WriteLineIfLevel( 3, TraceLevel.Info, format, args );
	}
        
	public static void TraceVerbose (string format, params object[] args)
	{
		WriteLineIfLevel( 3, TraceLevel.Verbose, format, args );
	}
        
	public static void TraceForLevel( TraceLevel level, string format, params object[] args )
	{
		// Levels run from Off 0 to Verbose 4, and a message passes when its level is at most the
		// switch level; with the switch at Warning (2), Error and Warning are written and Info is
		// dropped.
		if( level>TraceHelper.Switch.Level )
		{
			return;
		}

		// Two frames are skipped here, WriteLineImpl and this method, because this path bypasses
		// WriteLineIfLevel.
		WriteLineImpl(2, format, args);
	}
        
	#endregion
	#region State inspection methods

	public static string GetObjectString(object o)
	{
		if (o == null)
		{
			return "(NULL)";
		}

		return o.ToString();
	}
	#endregion

	#region Private implementation

	private static void WriteLineIfLevel( int framesToIgnore, TraceLevel level, string format, params object[] args )
	{
		if( level > TraceHelper.Switch.Level )
		{
			return;
		}

		WriteLineImpl( framesToIgnore, format, args );
	}

	private static void WriteLineImpl( int framesToIgnore, string format, params object[] args )
	{
		try
		{
			string typeAndMethodStr = "(unknown)";

			StackTrace stackTrace = new StackTrace(framesToIgnore,false);

			// No frames remain when the skip count exceeds the stack depth, and the caller is then
			// shown as "(unknown)".
			if (stackTrace.FrameCount > 0)
			{
				StackFrame frame      = stackTrace.GetFrame(0);
				MethodBase methodBase = frame.GetMethod();

				if (methodBase != null)
				{
					typeAndMethodStr  = methodBase.DeclaringType.Name + "." + methodBase.Name;
				}
			}

			string msg            = string.Format(format, args);
			// Milliseconds are not zero-padded, so 5 ms after 14:03:07 prints as 14:03:07.5.
			string time           = String.Format( "{0:HH:mm:ss}.{1}", DateTime.Now, DateTime.Now.Millisecond );
			// The thread's hash code is shown in hex, for example 26 becomes 0x1A.
			string thread         = string.Format("0x{0:X}", Thread.CurrentThread.GetHashCode());
			msg                   = String.Format( "[{0}][{1}] {2}: {3}", thread, time, typeAndMethodStr, msg );
            
			Trace.WriteLine( msg, TraceCategory );
		}
		catch(Exception ex)
		{
			// Absorb any tracing exceptions.
			Trace.WriteLine( ex.ToString(), TraceCategory );
		}
	}

	#endregion
	internal static TraceSwitch Switch
	{
		get
		{
			return InternalTraceSwitch.Switch;
		}
	}

	private sealed class InternalTraceSwitch : TraceSwitch
	{
		/// <summary>
		/// Both the name and the description are the constant, and an unconfigured switch stays at
		/// Off.
		/// </summary>
		private InternalTraceSwitch() : base(TraceHelper.TraceSwitchName, TraceHelper.TraceSwitchName)
		{
		}

		public static InternalTraceSwitch Switch
		{
			get
			{
				if (_instance == null)
				{
					lock (typeof(InternalTraceSwitch))
					{
						if (_instance == null)
						{
							_instance = new InternalTraceSwitch();
						}
					}
				}
				return _instance;
			}
		}

		private static InternalTraceSwitch _instance;
	}

	private TraceHelper()
	{
	}
}

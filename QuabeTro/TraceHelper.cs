using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;

/// <summary>
/// Provides the basic debug and trace functionalities to the QuabeTro framework.
/// </summary>
/// <remarks>
/// <para><strong>TraceHelper</strong> provides all the basic debug and trace functionalities provided by
/// the QuabeTro framework. The trace is implemented as a wrapper around the QuabeTro
/// TraceSwitch.</para>
/// </remarks>
internal sealed class TraceHelper
{
	#region Ctor

	/// <summary>
	/// Static-only helper; never instantiated.
	/// </summary>
	private TraceHelper()
	{
	}

	#endregion

	#region Private switch class

	private sealed class InternalTraceSwitch : TraceSwitch
	{
		/// <summary>
		/// Uses the same name for both the switch and the category, so the level is configured
		/// under the "QuabeTro.Design" switch in the application configuration.
		/// </summary>
		private InternalTraceSwitch() : base(TraceSwitchName, TraceCategory) {}
		public static InternalTraceSwitch Switch
		{
			get
			{
				if (_instance == null)
				{
					// The lock together with the second null check ensures that only one switch
					// instance is created.
					lock (typeof (InternalTraceSwitch))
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
	
	#endregion

	#region Public members

	public static string GetObjectString(object o)
	{
		return (o == null) ? "(NULL)" : o.ToString();
	}

	public static void TraceError(string format, params object[] args)
	{
		// The value 3 skips the StackTrace frame inside WriteLineImpl, WriteLineImpl itself and
		// WriteLineIfLevel. The reported method is therefore TraceError's caller only if this call
		// is not inlined.
		WriteLineIfLevel(3, TraceLevel.Error, format, args);
	}

	public static void TraceWarning(string format, params object[] args)
	{
		WriteLineIfLevel(3, TraceLevel.Warning, format, args);
	}

	public static void TraceInfo(string format, params object[] args)
	{
		WriteLineIfLevel(3, TraceLevel.Info, format, args);
	}

	public static void TraceVerbose(string format, params object[] args)
	{
		WriteLineIfLevel(3, TraceLevel.Verbose, format, args);
	}

	public static void TraceForLevel(TraceLevel level, string format, params object[] args)
	{
		// A level greater than the switch level is more detailed than the switch allows, so the
		// trace is dropped. The value 2 reaches this method's caller because no intermediate
		// helper sits in between.
		if (level > Switch.Level)
		{
			return;
		}
		WriteLineImpl(2, format, args);
	}

	#endregion

	#region Private members

	private const string TraceCategory = "QuabeTro.Design";
	private const string TraceSwitchName = "QuabeTro.Design";
	internal static TraceSwitch Switch
	{
		get
		{
			return InternalTraceSwitch.Switch;
		}
	}

	private static void WriteLineIfLevel(int framesToIgnore, TraceLevel level, string format, params object[] args)
	{
		if (level > Switch.Level)
		{
			// The switch level is not sufficient, we discard the trace
			return;
		}
		// The switch level is sufficient, we build and trace the string
		WriteLineImpl(framesToIgnore, format, args);
	}

	private static void WriteLineImpl(int framesToIgnore, string format, params object[] args)
	{
		try
		{
			string traceMethod = "(unknown)";

			// Get the informations (current method name) from the stack trace
			StackTrace stackTrace = new StackTrace(framesToIgnore, false);
			if (stackTrace.FrameCount > 0)
			{
				StackFrame frame = stackTrace.GetFrame(0);
				MethodBase method = frame.GetMethod();
				if (method != null)
				{
					// For global methods, DeclaringType is null; the resulting exception is caught
					// below and logged instead.
					traceMethod = method.DeclaringType.Name + "." + method.Name;
				}
			}

			// Format the string
			string formatted = string.Format(format, args);
			// Milliseconds are not zero-padded, and DateTime.Now is read twice, so the two parts
			// can come from different instants.
			string time = string.Format("{0:HH:mm:ss}.{1}", DateTime.Now, DateTime.Now.Millisecond);
			// Thread.CurrentThread.GetHashCode() identifies the managed thread here, not the
			// operating system thread ID.
			string thread = string.Format("0x{0:X}", Thread.CurrentThread.GetHashCode());

			// Ouput
			Trace.WriteLine(string.Format("[{0}][{1}] {2}: {3}", thread, time, traceMethod, formatted), TraceCategory);
		}
		catch(Exception exc)
		{
			Trace.WriteLine(exc.ToString(), TraceCategory);
		}
	}

	#endregion
}

/*
 * Shows failed debug assertions from an ASP.NET application in a Windows message box, but only
 * while a debugger is attached and the current request came from the server machine itself. Fail
 * builds the text from the message, the optional detail and a filtered stack trace, then lets
 * DisplayAssertMessageBox's answer decide whether to exit the process, break into the debugger or
 * carry on.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace QuabeTro.Diagnostics
{
    [OptionText]
    public class AspNetAssertListener : TraceListener
    {
        private const int MB_DEFAULT_DESKTOP_ONLY = 0x00020000;
        private const int MB_ABORTRETRYIGNORE = 2;
        private const int MB_ICONHAND = 16;
        private const int MB_DEFBUTTON3 = 0x00000200;
        private const int IDOK = 1;
        private const int IDCANCEL = 2;
        private const int IDABORT = 3;
        private const int IDRETRY = 4;
        private const int IDIGNORE = 5;
        private const int IDYES = 6;
        private const int IDNO = 7;

        [DllImport("user32", EntryPoint = "MessageBox", SetLastError = true)]
        private static extern int MessageBox(IntPtr hwnd, string lpText, string lpCaption, int uType);

        public AspNetAssertListener() : base()
        {
        }

        /// <summary>
        /// Ordinary trace output is dropped; only Fail produces anything.
        /// </summary>
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }

        public override void Fail(string message, string detailMessage)
        {
            // Any exception while gathering or showing the assertion is swallowed, so a failed
            // assertion never throws back into the asserting code.
            try {
                // Both checks must pass, otherwise the failure is ignored without a dialog.
                if (!IsRequestFromLocalMachine()) {
                    return;

                }
                if (!Debugger.IsAttached) {
                    return;

                }

                string caption = "Assertion Failed: Abort=Quit, Retry=Debug, Ignore=Continue";
                var buffer = new StringBuilder();
                buffer.Append(message);
                // Strings.Len treats null as length zero, so a null or empty detail adds no extra
                // line.
                if (Strings.Len(detailMessage) > 0) {
                    buffer.Append(Environment.NewLine);
                    buffer.Append(detailMessage);

                }
                buffer.Append(Environment.NewLine);
                // The trace is taken here with file information, so its frame 0 is Fail itself,
                // which StackTraceToString skips.
                buffer.Append(StackTraceToString(new StackTrace(true)));
                if (DisplayAssertMessageBox(caption, buffer.ToString())) {
                    Debugger.Break();

                }
            } catch (Exception) {
            }
        }

        private bool IsRequestFromLocalMachine()
        {
            // Outside a request, such as on a background thread, there is no context and the
            // request is treated as not local.
            if (HttpContext.Current == null || HttpContext.Current.Request == null) {
                return false;

            }
            string localAddress;

            HttpRequest request = HttpContext.Current.Request;
            if (request.UserHostAddress.Equals("127.0.0.1")) {
                return true;

            }
            // The client is local when its address is the loopback literal above or equals the
            // address the server received the request on.
            localAddress = request.ServerVariables.Get("LOCAL_ADDR");

            return request.UserHostAddress.Equals(localAddress);
        }

        private bool DisplayAssertMessageBox(string caption, string prompt)
        {
            // Ignore, the third button, is the default, so pressing Enter continues.
            int type = MB_ABORTRETRYIGNORE | MB_ICONHAND | MB_DEFBUTTON3 | MB_DEFAULT_DESKTOP_ONLY;

            //-- pass pointer explicitly, to prevent p-invoke marshaling of a null string.
            int buttonId = MessageBox(IntPtr.Zero, prompt, caption, type);

            switch (buttonId) {
                case IDABORT: {            // User selected 'Abort'
                        // Abort ends the whole process with exit code 1.
                        Environment.Exit(1);
                        break;

                    }
                case IDRETRY: {            // User selected 'Retry'
                        // Retry makes Fail call Debugger.Break.
                        return true;

                    }
                case IDIGNORE: {            // User selected 'Ignore'
                        return false;

                    }
                // A zero result means the box could not be shown; like Ignore and any other
                // answer, it lets execution continue.
                case 0: {                // Call failed
                        buttonId = Marshal.GetLastWin32Error();
                        return false;

                    }
            }
            return false;
        }

        private string StackTraceToString(StackTrace trace)
        {
            StringBuilder buffer;
            bool inLogsCode;

            buffer = new StringBuilder();
            inLogsCode = false;
            // Example: frames Fail, System.Diagnostics.Debug.Assert, MyApp.Page.Load,
            // System.Web.UI.Control.OnLoad give output starting at MyApp.Page.Load and keeping the
            // later System.Web frame, because inLogsCode stays true after the first non-System
            // frame.
            for (int frameInd = 1; frameInd <= trace.FrameCount - 1; frameInd++) {
                // Move through the stack frame entries, but skip the leading System ones
                StackFrame frame;
                MethodBase method;

                frame = trace.GetFrame(frameInd);
                method = frame.GetMethod();
                if (inLogsCode || !method.DeclaringType.FullName.ToLower().StartsWith("system.")) {
                    AddStackFrameInfo(frame, method, buffer);
                    inLogsCode = true;
                }
            }
            buffer.Append(Environment.NewLine);
            return buffer.ToString();
        }

        private void AddStackFrameInfo(StackFrame frame, MethodBase method, StringBuilder buffer)
        {
            int lineNumber;

            // This formats the lines as Visual Studio stack trace, which I use to double click to the
            // code
            buffer.Append(Environment.NewLine + "    at ");

            // The type name carries no namespace, so a line reads like "    at Page.Load(Object
            // sender, EventArgs e)  Page.cs(42)".
            buffer.Append(method.ReflectedType.Name);

            buffer.Append(".");
            buffer.Append(method.Name);

            buffer.Append("(");

            ParameterInfo[] pars = method.GetParameters();
            for (int parInd = 0; parInd <= pars.Length - 1; parInd++) {
                ParameterInfo par = pars[parInd];
                if (parInd > 0) {
                    buffer.Append(", ");

                }
                buffer.Append(par.ParameterType.Name);
                buffer.Append(" ");
                buffer.Append(par.Name);
            }

            buffer.Append(")  ");

            buffer.Append(frame.GetFileName());
            lineNumber = frame.GetFileLineNumber();
            // Without symbol information the line number is 0, so the parenthesised number is left
            // out.
            if (lineNumber > 0) {
                buffer.Append("(");
                buffer.Append(lineNumber.ToString());
                buffer.Append(")");

            }
        }
    }
}

using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NWSSMSAddinApp
{
    /// <summary>
    /// This class wraps an EventLogTraceListener and is resiliant to failure
    /// if the EventLog.WriteEvent fails with a specific Win32Exception
    /// </summary>
    class SafeEventLogTraceListener : TraceListener
    {
        /// <summary>
        /// Every override forwards to this listener. It is never null after construction.
        /// </summary>
        EventLogTraceListener wrapped;

        /// <summary>
        /// Wraps an EventLogTraceListener
        /// </summary>
        public SafeEventLogTraceListener(EventLogTraceListener toWrap)
        {
            if (toWrap == null)
            {
                throw new ArgumentNullException();
            }

            wrapped = toWrap;
        }

        /// <summary>
        /// Calls Close() on the wrapped type
        /// </summary>
        public override void Close()
        {
            wrapped.Close();
        }

        /// <summary>
        /// Calls TraceData() on the wrapped type
        /// </summary>
        [ComVisible(false)]
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType severity, int id, object data)
        {
            try
            {
                // Only a Win32Exception that ShouldIgnore accepts is swallowed, and the entry is
                // then lost with no retry. Any other exception, or any other Win32 error,
                // propagates.
                wrapped.TraceData(eventCache, source, severity, id, data);
            }
            catch (Win32Exception e)
            {
                if (!ShouldIgnore(e))
                {
                    // "throw;" rather than "throw e;" keeps the original stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls TraceData() on the wrapped type
        /// </summary>
        [ComVisible(false)]
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType severity, int id, params object[] data)
        {
            try
            {
                wrapped.TraceData(eventCache, source, severity, id, data);
            }
            catch (Win32Exception e)
            {
                if (!ShouldIgnore(e))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls TraceEvent() on the wrapped type
        /// </summary>
        [ComVisible(false)]
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType severity, int id, string message)
        {
            try
            {
                wrapped.TraceEvent(eventCache, source, severity, id, message);
            }
            catch (Win32Exception e)
            {
                if (!ShouldIgnore(e))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls TraceEvent() on the wrapped type
        /// </summary>
        [ComVisible(false)]
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType severity, int id, string format, params object[] args)
        {
            try
            {
                wrapped.TraceEvent(eventCache, source, severity, id, format, args);
            }
            catch (Win32Exception e)
            {
                if (!ShouldIgnore(e))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls Write() on the wrapped type
        /// </summary>
        public override void Write(string message)
        {
            try
            {
                wrapped.Write(message);
            }
            catch (Win32Exception e)
            {
                if (!ShouldIgnore(e))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Calls WriteLine() on the wrapped type
        /// </summary>
        public override void WriteLine(string message)
        {
            try
            {
                wrapped.WriteLine(message);
            }
            catch (Win32Exception e)
            {
                if (!ShouldIgnore(e))
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns true if the exception thrown by WriteEvent() should be ignored
        /// </summary>
        private static bool ShouldIgnore(Win32Exception e)
        {
            // Both values must match. 1502 is the Win32 error for a full event log, and
            // -2147467259 (0x80004005, E_FAIL) is the HRESULT that Win32Exception reports. Any
            // other native code still throws.
            return (e.NativeErrorCode == 1502 && e.ErrorCode == -2147467259);
        }
    }
}

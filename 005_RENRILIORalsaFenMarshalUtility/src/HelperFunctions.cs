using System;
using System.IO;
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses;
using System.Runtime.InteropServices;

namespace RENRILIO.RalsaFen.MarshalUtility
{
	/// <summary>
	/// Summary description for HelperFunctions.
	/// </summary>
	public class HelperFunctions
	{
		public HelperFunctions ()
		{
		} // end of public Consctructor HelperFunctions

		/// <summary>
		/// Returns the "en" subfolder under the folder reported by the native side, ending in a
		/// separator.
		/// </summary>
		public static string NsrLocalePath()
		{
			IntPtr pString = MarshaledFunctions.FindNsrDir();
            if (pString == IntPtr.Zero)
			{
				throw new NullReferenceException("HelperFunctions.NsrLocalePath : pString is null");
			}// EndIfpString

            // The native directory string is copied and not freed here.
            string strNsrLocaleDir = HelperFunctions.Utf8ToString(pString);
			return strNsrLocaleDir + Path.DirectorySeparatorChar + "en" + Path.DirectorySeparatorChar;
		} // end of public static method NsrLocalePath

		/// <summary>
		/// Reads a null-terminated UTF-8 string and copies it into a managed string.
		/// </summary>
		public static string Utf8ToString(IntPtr pUtf8String)
		{
			if (pUtf8String == IntPtr.Zero)
			{
				throw new ArgumentNullException("pUtf8String", 
					"HelperFunctions.Utf8ToString() - pUtf8String is null");
			}// EndIfpUtf8String

			string strUnicodeString = null;

			UTF8Converter utf8Converter = new UTF8Converter();

			using (utf8Converter)
			{
			    utf8Converter.Utf8StringPointer = pUtf8String;
			
			    strUnicodeString = utf8Converter.UnicodeString;
			}

			return strUnicodeString;
		} // end of public static method Utf8ToString (only parameter passed)

        /// <summary>
        /// Reads a fixed byte count instead of searching for a terminator.
        /// </summary>
        public static string Utf8ToString(IntPtr pUtf8String, int nLength)
        {
			if (pUtf8String == IntPtr.Zero)
			{
				throw new ArgumentNullException("pUtf8String", 
					"HelperFunctions.Utf8ToString() - pUtf8String is null");
			}// EndIfpUtf8String            

			string strUnicodeString = null;

			using (UTF8Converter utf8Converter = new UTF8Converter(pUtf8String, nLength))
			{
				strUnicodeString = utf8Converter.UnicodeString;
			}


			return strUnicodeString;            
        } // End public static method Utf8ToString (both parameters passed)

		/// <summary>
		/// The native side returns a UTF-16 string allocated with the COM task allocator, so it is
		/// freed with FreeCoTaskMem after copying; a zero result leaves an empty string.
		/// </summary>
		public static void URLEncode(string in_str, out string out_str)
		{
			IntPtr pStrOut = IntPtr.Zero;
			out_str = string.Empty;  

			MarshaledFunctions.URLEncode(in_str, out pStrOut);

			if (IntPtr.Zero != pStrOut)
			{
				out_str = Marshal.PtrToStringUni(pStrOut);
				Marshal.FreeCoTaskMem(pStrOut);
			}// EndIfIntPtr.Zero
		}// End Method URLEncode

		public static void URLDecode(string in_str, out string out_str)
		{
			IntPtr pStrOut = IntPtr.Zero;
			out_str = string.Empty;  

			MarshaledFunctions.URLDecode(in_str, out pStrOut);

			if (IntPtr.Zero != pStrOut)
			{
				out_str = Marshal.PtrToStringUni(pStrOut);
				Marshal.FreeCoTaskMem(pStrOut);
			}// EndIfIntPtr.Zero
		}// End Method URLDecode

		/// <summary>
		/// The UTF-8 buffer is freed when the converter is disposed, so it is only valid during the
		/// native call.
		/// </summary>
		public static bool is_validhostname(string hostname)
		{
			bool retVal = false;

			using (UTF8Converter utf8Converter = new UTF8Converter())
			{
				IntPtr pStr = utf8Converter.StringToUtf8(hostname);
			
				retVal = MarshaledFunctions.IsValidHostName(pStr);
			}// EndUsingutf8Converter

			return retVal;
		} // end of public static method is_validhostname

		/// <summary>
		/// Returns the native error record pointer; pass it to NwErrInfo to read the result, where
		/// zero means the server check succeeded.
		/// </summary>
		public static IntPtr is_nw_server_running(string server)
		{
			IntPtr pErrInfo = IntPtr.Zero;

			using (UTF8Converter utf8Converter = new UTF8Converter())
			{
				IntPtr pStr = utf8Converter.StringToUtf8(server);

				pErrInfo = MarshaledFunctions.IsNwServerRunning(pStr);
			}// EndUsing utf8Converter

			return pErrInfo;
		} // end of method public static method is_nw_server_running

		/// <summary>
		/// client is filled in by the native call; the returned pointer is an error record as
		/// above.
		/// </summary>
		public static IntPtr nsrports_system(string system, ref IntPtr client)
		{
			IntPtr pErrInfo = IntPtr.Zero;

			using (UTF8Converter utf8Converter = new UTF8Converter())
			{
				IntPtr pStr = utf8Converter.StringToUtf8(system);
				
				pErrInfo = MarshaledFunctions.NsrPortsSystem(pStr, ref client);
			}// EndUsing utf8Converter

			return pErrInfo;
		} // end of method public static function nsrports_system

		public static bool is_ow_saveset(string ssname)
		{
			bool retVal = false;

			// The native check expects the save set name to end in a colon, so one is added when
			// absent; "C" becomes "C:". A null name throws here.
			if (!ssname.EndsWith(":"))
			{
				ssname += ":";
			}// EndIfssname

			using (UTF8Converter utf8Converter = new UTF8Converter())
			{
				IntPtr pStr = utf8Converter.StringToUtf8(ssname);

				retVal = MarshaledFunctions.IsOwSaveSet(pStr);
			}// EndUsingutf8Converter
			return retVal;
		} // end of method public static function is_ow_saveset

		public static bool is_sow_saveset(string ssname)
		{
			bool retVal = false;

			// Same colon rule as is_ow_saveset.
			if (!ssname.EndsWith(":"))
			{
				ssname += ":";
			}// EnDIfssname

			using (UTF8Converter utf8Converter = new UTF8Converter())
			{
				IntPtr pStr = utf8Converter.StringToUtf8(ssname);

				retVal = MarshaledFunctions.IsSowSaveSet(pStr);
			}// EndUsingutf8Converter

			return retVal;
		} // end of method public static function is_sow_saveset

		public static bool is_myname(string hostname)
		{
			bool retVal = false;

			using (UTF8Converter utf8Converter = new UTF8Converter())
			{
				IntPtr pStr = utf8Converter.StringToUtf8(hostname);

				retVal = MarshaledFunctions.IsMyName(pStr);
			}// EndUsingutf8Converter

			return retVal;
		} // end of method public static function is_myname

		/// <summary>
		/// The returned buffer belongs to the given converter and stays valid until that converter
		/// is disposed; null input or converter gives zero.
		/// </summary>
		public static IntPtr StringToUtf8(string in_str, 
                                          UTF8Converter utf8Converter)
        {
            IntPtr utf8Ptr = IntPtr.Zero;

			if (in_str != null && utf8Converter != null)
			{
				utf8Ptr = utf8Converter.StringToUtf8(in_str);
			}// EndIfin_str

            return utf8Ptr;
		} // end of method public static function StringToUtf8
	} // end of public class HelperFunctions
} // end of namespace RENRILIO.RalsaFen.MarshalUtility

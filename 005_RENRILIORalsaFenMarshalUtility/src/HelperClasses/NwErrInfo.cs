using System;
using System.Runtime.InteropServices;

namespace RENRILIO.RalsaFen.MarshalUtility.HelperClasses
{
	// RalsaFen Error Info class
	public class NwErrInfo
	{
		/// <summary>
		/// Instance fields, so each instance keeps its own error number and message.
		/// </summary>
		int m_errnum;
		string m_errstr;

		/// <summary>
		/// Default NwErrInfo Constructor
		/// </summary>
		public NwErrInfo() {}
        
		/// <summary>
		/// Constructor that passes an errinfo pointer to be converted. 
		/// </summary>
        /// <param name="errinfo_p">The RalsaFen errinfo pointer.</param>
		public NwErrInfo(IntPtr errinfo_p)
		{
			// A zero pointer counts as success and yields error number 0.
			Convert(errinfo_p);
		}
		/// <summary>
		/// Constructor that allows values to be passed. 
		/// </summary>
		/// <param name="errnum">The error number.</param>
		/// <param name="errstr">The error string.</param>
		public NwErrInfo (int errnum, string errstr)
		{
			this.m_errnum = errnum;
			this.m_errstr = errstr;
		}

		/// <summary>
		/// Retrieves the error number.
		/// </summary>
		/// <value>The error number.</value>
		public int Errnum
		{
			get
			{
				return this.m_errnum;
			}// EndGetAccessor
		}// End Errnum

		/// <summary>
		/// Retrieves the error string.
		/// </summary>
		/// <value>The error string.</value>
		public string Errstr
		{
			get
			{
				return this.m_errstr;
			}// EndGetAccessor
		}// End Errstr

		/// <summary>
		/// Retrieves the severity value from the error number.
		/// </summary>
		/// <value>The severity level as determined from the error number.</value>
		public int Severity
		{
			get
			{
				// The thousands digit of the error number; for example 23456 gives severity 3.
				return (m_errnum / 1000) % 10;
			}// EndGetAccessor
		}// End Severity

		/// <summary>
		/// Retrieves the type value from error number.
		/// </summary>
		/// <value>The type value determined from the error number.</value>
		public int Type
		{
			get
			{
				// Everything above the ten-thousands place; 23456 gives type 2.
				return (m_errnum / 10000);
			}// EndGetAccessor
		}// End Type

		/// <summary>
		/// Retrieves the error number from the error number.
		/// </summary>
		/// <value>The error number value as determined from the error number.</value>
		public int Number
		{
			get
			{
				// The last three digits; 23456 gives number 456.
				return (m_errnum % 1000);
			}// EndGetAccessor
		}// End Number

		/// <summary>
        /// Converts the incoming pointer into an Error Info object.
		/// </summary>
		/// <param name="errinfo_p">The incoming NW errinfo object</param>
		public void Convert(IntPtr errinfo_p)
		{
			// The native side returns a zero pointer when there is no error.
			if (IntPtr.Zero == errinfo_p)
			{
				this.m_errnum = 0;
				this.m_errstr = "The operation was successful";
				return;
			}// EndIfIntPtr.Zero

			DataTypes.errinfo errinfoData = new DataTypes.errinfo ();
			int errstrLength = 0;

			// Convert from unmanaged pointer to managed errinfo structure
			errinfoData = (DataTypes.errinfo) Marshal.PtrToStructure (errinfo_p, 
				typeof (DataTypes.errinfo));
			this.m_errnum = errinfoData.errnum;

			// A message of length zero is reported with a fixed text instead of being decoded.
			errstrLength = MarshaledFunctions.GetUnmanagedUtf8StringLength (errinfoData.errstr);

			if (errstrLength < 1)
			{
				this.m_errstr = "No error message available";
				return;
			}// EndIfutf8_errstr
            
			// Errorstring
			UTF8Converter utf8Converter = new UTF8Converter();
			// Disposing the converter frees nothing it did not allocate itself, so the native
			// message memory stays owned by the caller.
			using(utf8Converter)
			{
				utf8Converter.Utf8StringPointer = errinfoData.errstr;
				this.m_errstr = utf8Converter.UnicodeString;
			}
		}// EndfuncConvert
	}
}

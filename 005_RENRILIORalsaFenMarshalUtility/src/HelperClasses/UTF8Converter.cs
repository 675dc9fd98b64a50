/*
 * Converts between managed strings and UTF-8 text in unmanaged memory. StringToUtf8 allocates
 * zero-padded HGlobal copies and records each pointer, and those pointers stay valid until Dispose
 * or the finalizer runs Cleanup, which frees them all. The Utf8StringPointer setter and the
 * pointer-and-length constructor copy native bytes, decode them into UnicodeString and keep the
 * bytes for Utf8Bytes. Assigning a different UnicodeString drops those bytes, and Utf8Bytes
 * re-encodes on demand.
 */
using System;

namespace RENRILIO.RalsaFen.MarshalUtility.HelperClasses
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;

    public class UTF8Converter : IDisposable
    {
        /// <summary>
        /// Owns every block StringToUtf8 allocates; Cleanup frees and clears them, so callers must
        /// not free the returned pointers.
        /// </summary>
        List<IntPtr> m_utf8StrPtrList = new List<IntPtr>();

        [DllImport("Kernel32.dll", EntryPoint = "RtlZeroMemory")]
        internal static extern void ZeroMemory(IntPtr dest, int size);

        public UTF8Converter(string strUnicodeString)
        {
            UnicodeString = strUnicodeString;
        }

        public UTF8Converter()
        {
            UnicodeString = string.Empty;
        }

        public UTF8Converter(IntPtr pUtf8String, int nLength)
        {
			if (pUtf8String == IntPtr.Zero)
			{
				throw new ArgumentNullException("value", "UTF8Converter.Utf8String - value is null");
			}// EndIfpUtf8String            

			// A zero or negative length yields an empty string without reading memory, but a zero
			// pointer has already been rejected.
			if (nLength == 0 || nLength < 0)
			{
				m_strUnicodeString = string.Empty;
				return;
			}// EndIfnLength

            m_uft8EncodedBytes = new Byte[nLength];
            Marshal.Copy(pUtf8String, m_uft8EncodedBytes, 0, nLength);
            // Counts the characters first so the char array is sized exactly, then decodes into
            // it.
            int nGetCharCounter = s_Utf8Encoder.GetCharCount(m_uft8EncodedBytes, 0, m_uft8EncodedBytes.Length);
            char[] chRetVal = new char[nGetCharCounter];
            s_Utf8Encoder.GetChars(m_uft8EncodedBytes, 0, m_uft8EncodedBytes.Length, chRetVal, 0);
            m_strUnicodeString = new string(chRetVal);
        }    
    
        internal IntPtr StringToUtf8(String stringToConvert)
        {
            IntPtr tmpIntPtr = IntPtr.Zero;

			if (stringToConvert == null)
			{
				return tmpIntPtr;
			}// EndIfstringToConvert is null

            try
            {
				if (stringToConvert.Length > 0)
				{
					Byte[] utf8Bytes = s_Utf8Encoder.GetBytes(stringToConvert);
					// Two bytes beyond the encoded length are zeroed by the next call, so the copy
					// ends in a terminator; "abc" gets 3 + 2 = 5 bytes.
					Int32 iSize = Marshal.SizeOf(typeof(Byte)) * utf8Bytes.Length + 2;
					tmpIntPtr = Marshal.AllocHGlobal(iSize);
					ZeroMemory(tmpIntPtr, iSize);
					Marshal.Copy(utf8Bytes, 0, tmpIntPtr, utf8Bytes.Length);
					m_utf8StrPtrList.Add(tmpIntPtr);
				}// EndIfstringCheck
				else
				{
					// Empty String
					tmpIntPtr = Marshal.AllocHGlobal(2);

					// An empty string still gets a real zeroed two-byte block, so only null input
					// returns a zero pointer.
					ZeroMemory(tmpIntPtr, 2);

					m_utf8StrPtrList.Add(tmpIntPtr);
				}// EndElse StringCheck

            }
            catch(Exception ex)
            {
				throw new Exception("UTF8Converter.StringToUtf8 - exception caught: " + ex.Message);
            }// EndTryCatch

            return tmpIntPtr;
        }

        /// <summary>
        /// Decodes a string whose characters are the bytes of UTF-8 text (as marshaled from a
        /// native ANSI field). A string that is no such byte sequence is returned unchanged.
        /// </summary>
        public static string Utf8StringToUnicodeString(string utf8String)
        {
            if (utf8String == null)
            {
                return null;
            }
            byte[] bytes = new byte[utf8String.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                // A character above 0xFF cannot be one byte, so the text is not a byte-per-char
                // string and is returned as is.
                if (utf8String[i] > 0xFF)
                {
                    return utf8String;
                }
                bytes[i] = (byte)utf8String[i];
            }
            try
            {
                // Passing true makes invalid sequences throw, so non-UTF-8 input reaches the catch
                // and comes back unchanged; the two chars 0xC3 0xA9 decode to é.
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                return utf8String;
            }
        }

        public string UnicodeString
        {
            set
            {
                // Cached bytes are dropped only when the value changes, so reassigning the same
                // text keeps them.
                if (m_strUnicodeString == null || !m_strUnicodeString.Equals(value))
                {
                    m_strUnicodeString = value;
                    m_uft8EncodedBytes = null;
                }// EndIfm_strUnicodeString
            }// EndSetAccessor
            get
            {
                return m_strUnicodeString;
            }// EndGetAccessor
        }

        public IntPtr Utf8StringPointer
        {
            set
            {                
				if (value == IntPtr.Zero)
				{
					throw new ArgumentNullException("value", "UTF8Converter.Utf8String - value is null");
				}// EndIfpUtf8String            

                int iLength = MarshaledFunctions.GetUnmanagedUtf8StringLength(value);

				if (iLength == 0)
				{
					m_strUnicodeString = string.Empty;
					return;
				}// EndIfiLength

                // The copied bytes are kept, so Utf8Bytes then returns the original native bytes
                // rather than a re-encoding.
                m_uft8EncodedBytes = new Byte[iLength];
                Marshal.Copy(value, m_uft8EncodedBytes, 0, iLength);
                int nGetCharCounter = s_Utf8Encoder.GetCharCount(m_uft8EncodedBytes, 0, m_uft8EncodedBytes.Length);
                char[] chRetVal = new char[nGetCharCounter];
                s_Utf8Encoder.GetChars(m_uft8EncodedBytes, 0, m_uft8EncodedBytes.Length, chRetVal, 0);
                m_strUnicodeString = new string(chRetVal); 
            }// EndSetAccessor
        }// End Property Utf8StringPointer

        protected bool IsDisposed
        {
            get
            {
                lock (this)
                {
                    return m_isDisposed;
                } // end of lock(this) 
            } // end of get           
        } // end of public property IsDisposed

        public void Dispose()
        {
            lock (this)
            {
                // The flag makes a second Dispose do nothing, so blocks are not freed twice;
                // SuppressFinalize stops the finalizer from running Cleanup again.
                if (!m_isDisposed)
                {
                    Cleanup();
                    m_isDisposed = true;
                    GC.SuppressFinalize(this);
                } // end of if
            } // end of lock(this) 
        } // end of public method Dispose         

        protected virtual void Cleanup()
        {
            if (m_utf8StrPtrList.Count > 0)
            {
                foreach (IntPtr utf8StrPtr in m_utf8StrPtrList)
                {
                    Marshal.FreeHGlobal(utf8StrPtr);
                } // EndForeach
                m_utf8StrPtrList.Clear();
            }// EndIfm_utf8StrPtrList
        } // end of protected virtual method Cleanup

        public byte[] Utf8Bytes
        {
            get
            {
                // Lazily builds UTF-8 from the current string by converting its UTF-16 bytes, and
                // caches the result until UnicodeString changes.
                if (m_uft8EncodedBytes == null)
                {
                    Byte[] encodedBytes = Encoding.Unicode.GetBytes(m_strUnicodeString);

                    m_uft8EncodedBytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, encodedBytes);
                }// EndIfm_uft8EncodedBytes
                return m_uft8EncodedBytes;
            }// End GetAccessor
        }// End Property

        /// <summary>
        /// Frees the recorded blocks when Dispose was never called.
        /// </summary>
        ~UTF8Converter()
        {
            // Do not re-create Dispose clean-up code here.
            Cleanup();
        }

        /// <summary>
        /// Shared by all instances; this default encoder replaces invalid bytes instead of
        /// throwing.
        /// </summary>
        static UTF8Encoding s_Utf8Encoder = new UTF8Encoding();

        bool m_isDisposed;

		string m_strUnicodeString;

		byte[] m_uft8EncodedBytes;
    }
}

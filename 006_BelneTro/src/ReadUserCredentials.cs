using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using BelneTro.Properties;


namespace BelneTro
{
    /// <summary>
    /// Reads the stored service account from the registry under HKLM and decrypts its password with
    /// DPAPI.
    /// </summary>
    public static class ReadUserCredentials
    {
        public static Boolean GetUserDetails(out string userName, out string password)
        {
            userName = string.Empty;
            password = string.Empty;
            Boolean userMformatNeeded = true;
            RegistryKey key = null;
            RegistryKey userKey = null;
            Byte[] encPasswd = null;
            string registrypath = null;

            // The presence of this key only chooses which client path to read; the key is closed
            // at once and none of its values are used.
            key = Registry.LocalMachine.OpenSubKey(Resources.RegVssIsDDBMSS);
            if (key != null)
            {
                key.Close();
                registrypath = Resources.RegVssClientDDBMSS;
            }
            else
            {
                registrypath = Resources.RegVssClient;
            }
            userKey = Registry.LocalMachine.OpenSubKey(registrypath);
            if (null == userKey)
            {
                EventLog.WriteEntry(Resources.EventLogSource, "Registry key " + registrypath + " not found",
                    EventLogEntryType.Error);
                // A missing key, user name, password or domain each logs an error and then throws,
                // so no caller ever receives partly filled credentials.
                throw new Exception(Resources.Check_Registry);
            }

            // Read Authentication User
            var authenUserName = userKey.GetValue(Resources.Exchange_Username);
            if (null == authenUserName)
            {
                userKey.Close();
                EventLog.WriteEntry(Resources.EventLogSource, "User name not found at " + registrypath,
                    EventLogEntryType.Error);
                throw new Exception(Resources.Check_Registry);
            }

            // Read Authentication Password
            var authenPassword = userKey.GetValue(Resources.Exchange_Password);
            if (null == authenPassword)
            {
                userKey.Close();
                EventLog.WriteEntry(Resources.EventLogSource, "Password not found at " + registrypath,
                    EventLogEntryType.Error);
                throw new Exception(Resources.Check_Registry);
            }
            else
            {
                // The password value must be a binary registry value; any other type makes this
                // cast throw InvalidCastException, which is not logged.
                encPasswd = (byte[]) authenPassword;
            }

            // Read Domain
            var authenDomain = userKey.GetValue(Resources.Exchange_Domain);
            if (null == authenDomain)
            {
                userKey.Close();
                EventLog.WriteEntry(Resources.EventLogSource, "Domain not found at " + registrypath,
                    EventLogEntryType.Error);
                throw new Exception(Resources.Check_Registry);
            }

            userKey.Close();
            userName = authenDomain + @"\" + authenUserName;

            // Decrypt password
            password = DecryptVal.Decrypt(encPasswd);
            // Always true on return; every failure path throws instead.
            return userMformatNeeded;
        }

        /// <summary>
        /// Wraps CryptUnprotectData from crypt32.dll; all unmanaged buffers it allocates are freed
        /// in DecryptByte's finally block.
        /// </summary>
        private static class DecryptVal
        {
            [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            static extern bool CryptUnprotectData(ref DATA_BLOB dataInPtr,
                ref String dataDescrPtr, ref DATA_BLOB optionalEntropyPtr,
                IntPtr reservedPtr, ref CRYPTPROTECT_PROMPTSTRUCT promptStructPtr,
                int flags, ref DATA_BLOB dataOutPtr );

            /// <summary>
            /// Selects the machine-wide DPAPI scope, so the data must have been protected with the
            /// same flag on this machine.
            /// </summary>
            private const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;
            static IntPtr nullPtr = IntPtr.Zero;

            private static void InitializeBLOB(byte[] data,
                ref DATA_BLOB blob)
            {
                // A null input becomes an empty buffer, so the blob always gets a valid size and
                // allocation.
                if (data == null)
                {
                    data = new byte[0];
                }

                blob.DataBytePtr = Marshal.AllocHGlobal(data.Length);
                if (blob.DataBytePtr == IntPtr.Zero)
                {
                    throw new Exception(Resources.Failed_BLOB);
                }

                blob.DataByteSize = data.Length;
                Marshal.Copy(data, 0, blob.DataBytePtr, data.Length);
            }

            private static void InitializePrompt(ref CRYPTPROTECT_PROMPTSTRUCT cps)
            {
                // The API checks this size field, so it must match the marshalled layout of the
                // struct.
                cps.SizeOfStruct = Marshal.SizeOf(typeof(CRYPTPROTECT_PROMPTSTRUCT));
                cps.PromptFlags = 0;
                cps.AppHandle = nullPtr;
                cps.PromptText = null;
            }

            public static string Decrypt(byte[] cipheredText)
            {
                // Null characters are dropped after UTF-8 decoding, so a trailing terminator
                // stored with the password does not end up in the result.
                string sDecrypted = System.Text.Encoding.UTF8.GetString(DecryptByte(cipheredText));
                StringBuilder decryptedStringBuilder = new StringBuilder();
                foreach (char chr in sDecrypted)
                {
                    if (chr != '\0')
                        decryptedStringBuilder.Append(chr);
                }
                return (decryptedStringBuilder.ToString());
            }


            public static byte[] DecryptByte(byte[] cipheredText)
            {
                string dataDescription = string.Empty;
                string sEntropy = string.Empty;

                // Base64 decoding an empty string yields an empty array, so the entropy blob is
                // zero length here.
                byte[] entropyBytes = System.Convert.FromBase64String(sEntropy);

                DATA_BLOB dataIn = new DATA_BLOB();
                DATA_BLOB dataOut = new DATA_BLOB();
                DATA_BLOB entropy = new DATA_BLOB();

                CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();
                InitializePrompt(ref ps);

                try
                {
                    try
                    {
                        InitializeBLOB(cipheredText, ref dataIn);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(Resources.CipheredTextBlob_Failed, e);
                    }

                    try
                    {
                        InitializeBLOB(entropyBytes, ref entropy);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(Resources.OptionalEntropyBlob_Failed, e);
                    }
                    // Any Win32 failure is wrapped with its error code, then wrapped again by the
                    // outer catch, so callers see Decrypt_Failed with the cause nested two levels
                    // down.
                    int flags = CRYPTPROTECT_LOCAL_MACHINE;

                    bool fret = CryptUnprotectData(ref dataIn, ref dataDescription, ref entropy,
                                nullPtr, ref ps, flags, ref dataOut);
                    if (!fret)
                    {
                        int lastWin32Error = Marshal.GetLastWin32Error();
                        throw new Exception(Resources.CryptUnprotectData_Failed,
                            new Win32Exception(lastWin32Error));
                    }

                    byte[] clearText = new byte[dataOut.DataByteSize];
                    // Copied out before the finally block releases the buffer the API returned.
                    Marshal.Copy(dataOut.DataBytePtr, clearText, 0, dataOut.DataByteSize);

                    return clearText;
                }
                catch (Exception e)
                {
                    throw new Exception(Resources.Decrypt_Failed, e);
                }
                finally
                {
                    if (dataIn.DataBytePtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(dataIn.DataBytePtr);
                    }
                    if (entropy.DataBytePtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(entropy.DataBytePtr);
                    }
                    if (dataOut.DataBytePtr != IntPtr.Zero)
                    {
                        // Releases the output buffer with FreeHGlobal, which relies on it pointing
                        // to the same kind of allocation as the input buffers.
                        Marshal.FreeHGlobal(dataOut.DataBytePtr);
                    }
                }
            }

        }

        /// <summary>
        /// Field order and sequential layout must match the native blob layout: a byte count, then
        /// a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DATA_BLOB
        {
            public int DataByteSize;
            public IntPtr DataBytePtr;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CRYPTPROTECT_PROMPTSTRUCT
        {
            public int SizeOfStruct;
            public int PromptFlags;
            public IntPtr AppHandle;
            public string PromptText;
        }
    }
}

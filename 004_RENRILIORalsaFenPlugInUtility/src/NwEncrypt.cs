using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// Encrypts a secret for storing (for example in the registry) with crypt32's machine-wide
    /// data protection and no entropy, the form in which the product's agents and cmdlets
    /// (CryptUnprotectData with CRYPTPROTECT_LOCAL_MACHINE) read it back.
    /// </summary>
    public class NwEncrypt
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct DATA_BLOB
        {
            public int cbData;
            public IntPtr pbData;
        }

        private const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptProtectData(ref DATA_BLOB dataIn, string description, IntPtr entropy,
            IntPtr reserved, IntPtr prompt, int flags, ref DATA_BLOB dataOut);

        [DllImport("crypt32.dll", SetLastError = true)]
        private static extern bool CryptUnprotectData(ref DATA_BLOB dataIn, IntPtr description, IntPtr entropy,
            IntPtr reserved, IntPtr prompt, int flags, ref DATA_BLOB dataOut);

        public byte[] Encrypt(string text)
        {
            return Transform(Encoding.UTF8.GetBytes(text), true);
        }

        public string Decrypt(byte[] data)
        {
            return Encoding.UTF8.GetString(Transform(data, false));
        }

        private static byte[] Transform(byte[] data, bool protect)
        {
            DATA_BLOB dataIn = new DATA_BLOB { cbData = data.Length, pbData = Marshal.AllocHGlobal(data.Length) };
            DATA_BLOB dataOut = new DATA_BLOB();
            try
            {
                Marshal.Copy(data, 0, dataIn.pbData, data.Length);
                bool done = protect
                    ? CryptProtectData(ref dataIn, null, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, CRYPTPROTECT_LOCAL_MACHINE, ref dataOut)
                    : CryptUnprotectData(ref dataIn, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, CRYPTPROTECT_LOCAL_MACHINE, ref dataOut);
                if (!done)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                byte[] result = new byte[dataOut.cbData];
                Marshal.Copy(dataOut.pbData, result, 0, dataOut.cbData);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(dataIn.pbData);
                if (dataOut.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(dataOut.pbData);
                }
            }
        }
    }
}

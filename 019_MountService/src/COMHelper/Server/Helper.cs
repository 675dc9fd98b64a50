using System;
using Microsoft.Win32;

namespace COMHelper.Server
{
    /// <summary>
    /// Registration of a class as a COM local server, called from its [ComRegisterFunction].
    /// </summary>
    public static class Helper
    {
        public static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        public static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");

        /// <summary>
        /// HKCR\CLSID\{clsid}\LocalServer32 = the assembly's path, so COM starts it for clients.
        /// </summary>
        public static void RegasmRegisterLocalServer(Type t)
        {
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + t.GUID.ToString("B") + @"\LocalServer32"))
            {
                key.SetValue(null, t.Assembly.Location);
            }
        }

        public static void RegasmUnregisterLocalServer(Type t)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B"), false);
        }
    }
}

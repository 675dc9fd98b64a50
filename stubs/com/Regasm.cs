// Stands in for regasm.exe (net48 build, ComStandIn.exe): `mono ComStandIn.exe <assembly> [/u]`
// writes or removes HKCR\<ProgID>\CLSID for each class with a ProgId and calls the class's
// [ComRegisterFunction]/[ComUnregisterFunction] methods, as regasm does.
#if NETFRAMEWORK
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ComStandIn
{
    static class Regasm
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: ComStandIn.exe <assembly> [/u]");
                return 1;
            }
            bool unregister = args.Contains("/u");
            foreach (Type t in Assembly.LoadFrom(args[0]).GetTypes())
            {
                ProgIdAttribute p = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
                if (p == null) continue;
                Type fn = unregister ? typeof(ComUnregisterFunctionAttribute) : typeof(ComRegisterFunctionAttribute);
                if (unregister) Registry.ClassesRoot.DeleteSubKeyTree(p.Value, false);
                else using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(p.Value + "\\CLSID")) k.SetValue(null, t.GUID.ToString("B"));
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(fn, false)))
                    m.Invoke(null, new object[] { t });
                Console.WriteLine((unregister ? "Unregistered " : "Registered ") + p.Value + " " + t.GUID.ToString("B"));
            }
            return 0;
        }
    }
}
#endif

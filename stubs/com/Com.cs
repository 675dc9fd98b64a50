// Stands in for COM's local-server activation, which Linux lacks. A client's CreateInstance(ProgID)
// finds the CLSID under HKCR\<ProgID>\CLSID, connects to the server that registered that class
// object, or starts HKCR\CLSID\{clsid}\LocalServer32 with -Embedding (under Mono in a session of
// its own; under xvfb-run when there is no $DISPLAY, for the server's windows) and waits for it
// to register.
// A serving process's RegisterClassObject listens on a loopback port and publishes it in
// $COM_STANDIN_DIR (default: <temp>/com-standin-<user>) as a file named for the CLSID.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace ComStandIn
{
    public static class Com
    {
        public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
        public const int CO_E_SERVER_EXEC_FAILURE = unchecked((int)0x80080005);
        public const int RPC_E_DISCONNECTED = unchecked((int)0x80010108);

        static readonly Dictionary<int, ClassObject> registered = new Dictionary<int, ClassObject>();
        static int lastCookie;

        static string Dir
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("COM_STANDIN_DIR");
                if (String.IsNullOrEmpty(d)) d = Path.Combine(Path.GetTempPath(), "com-standin-" + Environment.UserName);
                Directory.CreateDirectory(d);
                return d;
            }
        }

        /// <summary>Type.GetTypeFromProgID + Activator.CreateInstance for a local server.</summary>
        public static ComObject CreateInstance(string progId)
        {
            string clsid = ReadClassesRoot(progId + "\\CLSID");
            if (clsid == null) throw new COMException("Class not registered: " + progId, REGDB_E_CLASSNOTREG);
            TcpClient c = Connect(clsid);
            if (c == null)
            {
                string exe = ReadClassesRoot("CLSID\\" + clsid + "\\LocalServer32");
                if (exe == null) throw new COMException("Class not registered: " + clsid, REGDB_E_CLASSNOTREG);
                // Detached from the client's console in a session of its own (so a console signal to
                // the client's session spares it); given a display of its own when the client has none.
                string x = String.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) ? "xvfb-run -a " : "";
                ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c \"exec setsid " + x + "mono '" + exe + "' -Embedding </dev/null >/dev/null 2>&1\"");
                psi.UseShellExecute = false;
                Process.Start(psi).Dispose();
                for (int i = 0; i < 300 && (c = Connect(clsid)) == null; i++) Thread.Sleep(100);
                if (c == null) throw new COMException("Server execution failed: " + exe, CO_E_SERVER_EXEC_FAILURE);
            }
            return new ComObject(c);
        }

        static TcpClient Connect(string clsid)
        {
            string file = Path.Combine(Dir, clsid.ToLowerInvariant());
            if (!File.Exists(file)) return null;
            try
            {
                return new TcpClient(IPAddress.Loopback.ToString(), int.Parse(File.ReadAllText(file).Trim()));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Default value of a key under HKEY_CLASSES_ROOT, or null.</summary>
        public static string ReadClassesRoot(string key)
        {
#if NETFRAMEWORK
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key))
            {
                return k == null ? null : k.GetValue(null) as string;
            }
#else
            // Mono's registry on disk ($MONO_REGISTRY_PATH, else the machine's then the user's store):
            // lower-cased key folders, values.xml holding the values.
            string path = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            foreach (string root in String.IsNullOrEmpty(path) ? new[] { "/etc/mono/registry", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mono/registry") } : new[] { path })
            {
                string f = Path.Combine(root, "ClassesRoot", key.Replace('\\', '/').ToLowerInvariant(), "values.xml");
                if (File.Exists(f))
                {
                    var v = System.Xml.Linq.XDocument.Load(f).Root.Elements("value").FirstOrDefault(e => (string)e.Attribute("name") == "");
                    if (v != null) return v.Value;
                }
            }
            return null;
#endif
        }

        /// <summary>CoRegisterClassObject: create makes one object per connecting client.</summary>
        public static int RegisterClassObject(Guid clsid, Func<object> create, bool suspended)
        {
            lock (registered)
            {
                ClassObject co = new ClassObject(clsid, create, Path.Combine(Dir, clsid.ToString("B")));
                registered[++lastCookie] = co;
                if (!suspended) co.Publish();
                return lastCookie;
            }
        }

        /// <summary>CoResumeClassObjects.</summary>
        public static void ResumeClassObjects()
        {
            lock (registered) foreach (ClassObject co in registered.Values) co.Publish();
        }

        /// <summary>CoRevokeClassObject.</summary>
        public static void RevokeClassObject(int cookie)
        {
            lock (registered)
            {
                ClassObject co;
                if (registered.TryGetValue(cookie, out co)) co.Revoke();
                registered.Remove(cookie);
            }
        }

        /// <summary>CoDisconnectObject: ends every client connection to obj.</summary>
        public static void DisconnectObject(object obj)
        {
            lock (registered) foreach (ClassObject co in registered.Values) co.Disconnect(obj);
        }
    }
}

// Stands in for Microsoft.Win32.Registry on .NET 10 under Linux, where the framework's registry
// is Windows-only: the hives are the folders of Mono's registry, so keys seeded under Mono (or
// with RegistryKey.SetValue here) read the same from both runtimes. Machine hive:
// $MONO_REGISTRY_PATH, else /etc/mono/registry; user hive: ~/.mono/registry.
using System;
using System.IO;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey(Path.Combine(
            Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? "/etc/mono/registry", "LocalMachine"));

        public static readonly RegistryKey CurrentUser = new RegistryKey(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mono", "registry", "CurrentUser"));

        // keyName is "HKEY_LOCAL_MACHINE\<path>": null when the key is missing, defaultValue when the value is.
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            RegistryKey key = LocalMachine.OpenSubKey(keyName.Substring(keyName.IndexOf('\\') + 1));
            return key == null ? null : key.GetValue(valueName, defaultValue);
        }
    }
}

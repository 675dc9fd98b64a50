// Stands in for the product's VFS server COM class (nwvfs.net.nwvfs_serverV3Class, served by the
// nwfs process): it answers only while a process named nwfs runs. Connecting records the server,
// client and save-set ids; creating storage finds those save sets in the local backup catalog
// (stubs/agents/Catalog.cs); mounting media copies their data into <target_path>/<ssid>/ (a new
// temporary folder when no path is given); unmounting and deleting the storage take them away.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace nwvfs.net
{
    public class nwvfs_serverV3Class
    {
        private string client;
        private string[] ssids;
        private string[] storage;
        private bool createdTarget;
        private int debugLevel;

        public string target_path { get; private set; } = "";

        public string last_error_message { get; private set; } = "";

        public nwvfs_serverV3Class()
        {
            Serve();
        }

        // A call fails the way a call to a server that has gone away does when no nwfs runs.
        private void Serve([CallerMemberName] string call = "")
        {
            if (debugLevel > 0)
                Console.Error.WriteLine("nwvfs: " + call);
            if (Process.GetProcessesByName("nwfs").Length == 0)
                Fail("The VFS server nwfs is not running");
        }

        private void Fail(string message)
        {
            last_error_message = message;
            throw new COMException(message, unchecked((int)0x80004005));
        }

        public bool is_driver_installed(string clientId)
        {
            Serve();
            return clientId.Length > 0;
        }

        public bool is_mount_notifier_installed(string clientId)
        {
            Serve();
            return clientId.Length > 0;
        }

        public void enable_debug_log(int level)
        {
            Serve();
            debugLevel = level;
        }

        public void disable_debug_log()
        {
            debugLevel = 0;
        }

        public void server_connect(string server, string client, ref object ssids, ref object passphrases, ref object options)
        {
            Serve();
            this.client = client;
            this.ssids = (string[])ssids;
        }

        public void server_disconnect()
        {
            Serve();
            client = null;
        }

        public void create_storage()
        {
            Serve();
            if (client == null)
                Fail("Not connected to a backup server");
            var records = Catalog.Load();
            foreach (string ssid in ssids)
                if (!records.Any(r => r["ssid"] == ssid && r["client"] == client))
                    Fail("Save set " + ssid + " of client " + client + " is not in the backup catalog");
            storage = ssids;
        }

        public void mount_media(string path, uint timeout)
        {
            Serve();
            if (storage == null)
                Fail("No storage to mount");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetTempPath(), "nwfs-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            createdTarget = !Directory.Exists(path);
            Directory.CreateDirectory(path);
            foreach (string ssid in storage)
                Catalog.CopyInto(Catalog.DataFolder(ssid), path);
            target_path = path;
        }

        public void unmount_media(string path)
        {
            Serve();
            foreach (string ssid in storage ?? new string[0])
                if (Directory.Exists(Path.Combine(path, ssid)))
                    Directory.Delete(Path.Combine(path, ssid), true);
            if (createdTarget && Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any())
                Directory.Delete(path);
            target_path = "";
        }

        public void delete_storage()
        {
            Serve();
            storage = null;
        }
    }
}

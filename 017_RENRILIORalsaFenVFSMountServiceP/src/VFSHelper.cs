/*
 * Wraps one COM object of type nwvfs_serverV3Class so that a single virtual disk can be mounted at
 * a time. Shared state is the object in vfsComObj plus the IsInit and IsVirtualDisk flags. Init
 * must run first: it creates the object lazily through GetComObject and checks that the driver and
 * mount notifier are installed, and CreateVirtualDisk refuses to run until it has.
 * CreateVirtualDisk calls server_connect, create_storage and mount_media in that order, and
 * DeleteVirtualDisk undoes them with server_disconnect, unmount_media and delete_storage. On a
 * failure the COM error text is copied into LastError before the object is released, so the next
 * call builds a fresh object. Most failures are logged and reported as a bool rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Logger;
using nwvfs.net;

namespace RENRILIO.RalsaFen.VFSMountServicePlugIn
{
    public class VFSHelper
    {
        /// <summary>
        /// Created on demand by GetComObject and set back to null by ReleaseComObject; a null here
        /// means the next COM call starts with a fresh object.
        /// </summary>
        private nwvfs_serverV3Class vfsComObj;
        /// <summary>
        /// Passed to Process.GetProcessesByName, so it holds a bare process name with no path or
        /// extension.
        /// </summary>
        private string sVfsProcessName = "nwfs";
        /// <summary>
        /// Set only after mount_media succeeds, and cleared by DeleteVirtualDisk or by any
        /// CreateVirtualDisk failure; while it is true a second CreateVirtualDisk call returns
        /// false, so this helper holds at most one disk.
        /// </summary>
        private bool IsVirtualDisk { get; set; }

        /// <summary>
        /// True only after Init has created the COM object and both install checks have returned
        /// true; CreateVirtualDisk refuses to run while it is false.
        /// </summary>
        public bool IsInit { get; set; }

        /// <summary>
        /// Holds the COM error text captured on the last failed create or delete; a later success
        /// does not clear it.
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        ///  Constructor
        /// </summary>
        public VFSHelper()
        {
            LogUtil.Debug("VFSHelper Constructor");
            IsInit = false;
            IsVirtualDisk = false;
        }

        /// <summary>
        /// Get the Mount Path that was used to mount the virtual media
        /// </summary>
        /// <returns> The Mount Path</returns>
        public string GetMountPath()
        {
            string MountPath = string.Empty;
            // Without a COM object the result is an empty string rather than null, so callers need
            // no null check.
            if (IsComObject())
            {
                MountPath = vfsComObj.target_path;
            }

            return MountPath;
        }

        /// <summary>
        /// Gets the last_error_message.
        /// </summary>
        /// <returns>string.Empty if no error.  Otherwise an error message.</returns>
        public string GetLastErrorMessageFromVfs()
        {
            string errorMessage = string.Empty;
            // The text comes from the COM object, so it must be read before ReleaseComObject; once
            // the object is released this returns an empty string.
            if (IsComObject())
            {
                errorMessage = vfsComObj.last_error_message;
            }
            return errorMessage;
        }

        /// <summary>
        ///  Gets the Last Error Message from Vfs and sends the Error Message to the log file.
        /// </summary>
        /// <returns>Error Message</returns>
        private string GetAndLogLastErrorMessageFromVfs()
        {
            // Only a non-empty message is logged, but the text is returned either way so callers
            // can store it in LastError.
            string errorMessage = GetLastErrorMessageFromVfs();
            if (!String.IsNullOrEmpty(errorMessage))
            {
                LogUtil.Error("VFS: " + errorMessage);
            }
            return errorMessage;
        }

        /// <summary>
        /// Is the object a com object
        /// </summary>
        /// <returns>True if the object was created else it will return false</returns>
        public bool IsComObject()
        {
            return (vfsComObj != null);
        }

        /// <summary>
        /// Create the VFS Com Object
        /// </summary>
        /// <returns>True if the Com Object was created, false otherwise</returns>
        public bool GetComObject()
        {
            // Lazy and idempotent: an existing object is reused, and a new one is built only when
            // none exists.
            if (vfsComObj == null)
            {
                // A failed construction is logged rather than thrown, which leaves vfsComObj null
                // so that the false result reports the failure.
                try
                {
                    vfsComObj = new nwvfs_serverV3Class();
                }
                catch (COMException comEx)
                {
                    LogUtil.Error("Create COM object Failed: " + comEx.Message);
                }
                catch (Exception ex)
                {
                    LogUtil.Error("Create COM object Failed, Exception: " + ex.Message);
                }
            }
            return (vfsComObj != null);
        }

        /// <summary>
        ///  Is the nwfs process running?
        /// </summary>
        /// <returns>True if running, false otherwise</returns>
        public bool IsVFSProcess()
        {
            // Counts any process on the machine with this name, not only one this helper started.
            return (Process.GetProcessesByName(sVfsProcessName).Length > 0);
        }

        /// <summary>
        /// Releases the Com Object
        /// </summary>
        /// <returns>True if the com object was able to be freed, false otherwise</returns>
        public bool ReleaseComObject()
        {
            bool bStatus = true;
            if (vfsComObj != null)
            {
                try
                {
                    Marshal.ReleaseComObject(vfsComObj);
                }
                catch (Exception comEx)
                {
                    LogUtil.Error("Release COM Object Failed:" + comEx.Message);
                    bStatus = false;
                }
                finally
                {
                    LogUtil.Info("COM Object Released");
                    // The reference is dropped in finally, so even a failed release lets the next
                    // GetComObject build a new object; the result is false only when
                    // Marshal.ReleaseComObject throws.
                    vfsComObj = null;
                } 
            }

            return bStatus;
        }

        /// <summary>
        ///  Initializes the Mount Plugin
        /// </summary>
        /// <returns>True if initialized, false otherwise.</returns>
        public bool Init()
        {
            LogUtil.Trace("Enter");
            // A successful Init is remembered, so later calls return true without repeating the
            // checks; a failed Init leaves IsInit false, so the next call runs every check again.
            if (!IsInit)
            {
                try
                {
                    // Sampled before the COM object is created, so the later check can tell
                    // whether a mount point already existed before this helper.
                    bool bIsProcessRunningBeforeINIT = IsVFSProcess();
                    if (bIsProcessRunningBeforeINIT && !IsComObject())
                    {
                        LogUtil.Info("VFS Process was previously running, before Init of VFS Plugin.");
                    }

                    if (!GetComObject())
                    {
                        throw new VfsException(Properties.Resources.Init + Properties.Resources.VFSNotRegistered);
                    }


                    IsInit = true;
                    LogUtil.Debug("Calling is_driver_installed and is_mount_notifier_installed on vfs");
                    // Each assignment inside a condition stores a check result in IsInit, so a
                    // false driver or notifier check both clears IsInit and throws a VfsException;
                    // the catch below then also releases the COM object.
                    if (IsInit = vfsComObj.is_driver_installed(Properties.Resources.VFSClientUniqueID))
                    {
                        if (!(IsInit = vfsComObj.is_mount_notifier_installed(Properties.Resources.VFSClientUniqueID)))
                        {
                            throw new VfsException(Properties.Resources.EldosMountCallbackError);
                        }
                    }
                    else
                    {
                        throw new VfsException(Properties.Resources.EldosCallbackDriverError);
                    }

                    // Runs only when the process was already up before Init; a non-empty
                    // target_path then means an earlier mount is still present, which is logged
                    // but does not fail Init.
                    if (bIsProcessRunningBeforeINIT && IsComObject() && !String.IsNullOrEmpty(vfsComObj.target_path))
                    {
                        LogUtil.Warn("There is a previous mount point at" + vfsComObj.target_path);
                        LogUtil.Error("This should not happen.  Could be an issue with nwvfs.  See nwvfs log file.  May need to dismountthis mountpoint manually.");
                    }


                }
                catch (Exception e)
                {
                    // Every failure, including the VfsExceptions thrown above, lands here: IsInit
                    // is forced false and the COM object is released so that a retry starts clean.
                    LogUtil.Error(e);
                    IsInit = false;
                    ReleaseComObject();
                }
            }
            return IsInit;
        }

        /// <summary>
        /// Create the virtual disk
        /// </summary>
        /// <param name="server">The name of the server</param>
        /// <param name="client">The name of the client</param>
        /// <param name="ssids">The ssid's of the backups</param>
        /// <param name="options">Options for recover (none at this point)</param>
        /// <param name="passphrases">PassPhrase that was used to encrypt the backup(s)</param>
        /// <param name="mountPaths">Where the backup(s) should be mounted</param>
        /// <returns>bool - successful or not</returns>
        public bool CreateVirtualDisk(string server, string client, string[] ssids, string[] options, string[] passphrases, string[] mountPaths)
        {
            LogUtil.Trace("Enter");
            // Only the first entry is used, and every backup is mounted under this one path.
            // mountPaths must be non-null and non-empty, because this index runs outside the try
            // and its exception reaches the caller.
            string mountPath = mountPaths[0];
            LogUtil.Debug("Mount Path:" + mountPath);
            // Returns false without touching LastError when a disk is already mounted.
            if (IsVirtualDisk)
            {
                LogUtil.Debug("Virtual Disk already exists.");
                return false;
            }

            try
            {
                // Init must have succeeded first; otherwise the outer catch records the failure.
                if (!IsInit)
                {
                    throw new VfsException(Properties.Resources.CreateVirtualDisk + Properties.Resources.VfsNotInitialized);
                }

                // An earlier failure may have released the object, so it is recreated here if
                // needed.
                if (!GetComObject())
                {
                    throw new VfsException(Properties.Resources.CreateVirtualDisk + Properties.Resources.VFSNotRegistered);
                }

                try
                {
                    // server_connect takes these arrays by ref as object, so each one is first
                    // assigned to an object local.
                    object o_ssids = ssids;
                    object o_passphrases = passphrases;
                    object o_options = options;
                    // options may be null and is then logged as empty, but ssids must not be null:
                    // string.Join would throw, and the catch below would report that as a connect
                    // failure.
                    LogUtil.Debug("VFS server_connect with params - server=" + server + ", client=" + client + ", ssids=" + string.Join(",", ssids) + "options=" + string.Join(",", options ?? new string[0]));
                    vfsComObj.server_connect(server, client, ref o_ssids, ref o_passphrases, ref o_options);
                }
                catch (COMException comEx)
                {
                    // Each COM step wraps its error in a VfsException with a message naming that
                    // step and rethrows it to the outer catch, so no later step runs after an
                    // earlier one fails.
                    LogUtil.Error(comEx);
                    throw new VfsException(Properties.Resources.VFSServerConnectFailed);
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                    throw new VfsException(Properties.Resources.VFSServerConnectFailed);
                }

                try
                {
                    LogUtil.Debug("VFS Create_Storage.");
                    vfsComObj.create_storage();
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                    throw new VfsException(Properties.Resources.FailedCreateStorage);
                }
                try
                {
                    LogUtil.Debug("VFS Mount_Media. To MountPath:" + mountPath);
                    vfsComObj.mount_media(mountPath, 30000u);
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                    throw new VfsException(Properties.Resources.FailedMountPoint);
                }
                // Reached only after connect, storage creation and mount have all succeeded.
                IsVirtualDisk = true;
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                // Read before ReleaseComObject, because the error text comes from the COM object
                // and would be empty once it is released.
                LastError = GetAndLogLastErrorMessageFromVfs();
                ReleaseComObject();
                // Reset so that a later call is not refused as a duplicate disk.
                IsVirtualDisk = false;
            }
            return IsVirtualDisk;
        }

        /// <summary>
        /// Delete the virtual disk
        /// </summary>
        /// <returns>bool - Successful or not</returns>
        public bool DeleteVirtualDisk()
        {
            LogUtil.Trace("Enter");
            // Deleting when no disk exists counts as success.
            if (!IsVirtualDisk)
            {
                LogUtil.Debug("Virtual Disk does not exist.  Nothing to delete");
                return true;
            }

            try
            {
                if (!GetComObject())
                {
                    throw new VfsException(Properties.Resources.DeleteVirtualDisk + Properties.Resources.VFSNotRegistered);
                }
                LogUtil.Debug("Calling server_disconnect, unmount_media and delete storage");
                // Teardown runs in the reverse order of creation. Unmount uses the target_path the
                // COM object reports, not the path given to CreateVirtualDisk, and the first call
                // that throws skips the remaining ones.
                vfsComObj.server_disconnect();
                vfsComObj.unmount_media(vfsComObj.target_path);
                vfsComObj.delete_storage();
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                // The error text is read before release, for the same reason as in
                // CreateVirtualDisk.
                LastError = GetAndLogLastErrorMessageFromVfs();
                ReleaseComObject();
            }
            // The flag is cleared and true is returned on every path, even after a failure, so
            // callers see errors only through LastError and the log.
            IsVirtualDisk = false;
            return true;
        }

        /// <summary>
        /// Sets the debug log level on nwfs
        /// </summary>
        /// <param name="bEnable">enable debugging</param>
        /// <param name="value">Level of debugging</param>
        public void SetDebugLogLevel(bool bEnable, int value)
        {

            // Needs no Init: the COM object is created here if it is missing, and every failure is
            // only logged.
            if (!GetComObject())
            {
                LogUtil.Error(Properties.Resources.VFSNotRegistered);
                return ;
            }

            try
            {
                if (bEnable)
                {
                    vfsComObj.enable_debug_log(value);
                }
                else
                {
                    vfsComObj.disable_debug_log();
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e);
                LogUtil.Error(Properties.Resources.VfsFailedSetDebugLevel);

            }

        }
    }
}

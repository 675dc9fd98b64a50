/*
 * Wraps the native libfspluginbrowse.dll, plus two user32 calls, for the add-in. Extern
 * declarations expose the native entry points. Managed wrappers turn C# strings into
 * zero-terminated UTF-8 byte arrays on the way in, and turn native string pointers, value lists
 * and linked structures into managed strings and lists on the way out. Many native calls report
 * failure through a returned error pointer, which a wrapper either hands back to its caller or
 * passes to Utilities.DispError. Strings that come back through out pointers are copied and then
 * released with Marshal.FreeCoTaskMem, and value lists are walked node by node and then released
 * once through their head. The class has only static members and no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;
using RENRILIO.RalsaFen.MarshalUtility;
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses;
using static RENRILIO.RalsaFen.MarshalUtility.DataTypes;
using static RENRILIO.RalsaFen.MarshalUtility.Constants;
using System.Runtime.Remoting.Messaging;
using NWSSMSAddinApp.Common.BusinessLogic;
using System.Security;

namespace NWSSMSAddinApp
{
    // This class contains miscellaneous data and operations
    //  It does NOT have an interop implicit class declaration.
    //
    public class NWInterop
    {
        // Constants
        //
        public const uint SC_CLOSE = 0xF060;
        /// <summary>
        /// MF_BYCOMMAND and MF_ENABLED are both zero, so OR-ing either into the flags changes
        /// nothing. With EnableMenuItem, SC_CLOSE is taken as a command id: MF_BYCOMMAND |
        /// MF_GRAYED greys and disables that item, and MF_ENABLED alone enables it again.
        /// </summary>
        public const uint MF_BYCOMMAND = 0x00000000;
        public const uint MF_ENABLED = 0x00000000;
        public const uint MF_GRAYED = 0x00000001;

        // This function will disable the close button in a window
        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        // This function retrieves the handle of a window's system menu
        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        #region DDBMAUtil data delegates.

        /// <summary>
        /// These imports use CharSet.Ansi with LPStr parameters, so each managed string reaches
        /// native code as a zero-terminated string in the system ANSI code page. That differs from
        /// the UTF-8 byte arrays the wrappers further down produce. Each of these returns an error
        /// pointer rather than a status code.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ddbm_store_lockbox_secrets_sql")]
        public static extern IntPtr ddbm_store_lockbox_secrets_sql([MarshalAs(UnmanagedType.LPStr)]string lockbox_dir, [MarshalAs(UnmanagedType.LPStr)]string device_host, [MarshalAs(UnmanagedType.LPStr)]string device_path, [MarshalAs(UnmanagedType.LPStr)]string ddboost_user, [MarshalAs(UnmanagedType.LPStr)]string ddboost_pwd);

        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ddbm_delete_lockbox_secrets_sql")]
        public static extern IntPtr ddbm_delete_lockbox_secrets_sql([MarshalAs(UnmanagedType.LPStr)]string lockbox_dir, [MarshalAs(UnmanagedType.LPStr)]string device_host, [MarshalAs(UnmanagedType.LPStr)]string device_path, [MarshalAs(UnmanagedType.LPStr)]string ddboost_user);

        /// <summary>
        /// Grant and revoke take only the lockbox directory and a host name, with no device or user
        /// arguments.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ddbm_grant_access_sql")]
        public static extern IntPtr ddbm_grant_access_sql([MarshalAs(UnmanagedType.LPStr)]string lockbox_dir, [MarshalAs(UnmanagedType.LPStr)]string host_name);

        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ddbm_revoke_access_sql")]
        public static extern IntPtr ddbm_revoke_access_sql([MarshalAs(UnmanagedType.LPStr)]string lockbox_dir, [MarshalAs(UnmanagedType.LPStr)]string host_name);

        /// <summary>
        /// ddboost_pwd is passed by reference. The marshaler sends a copy of the current value and,
        /// after the call, converts the string the native side leaves there back into the managed
        /// variable. is_replication_dd uses default bool marshaling, a four-byte value.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "ddbm_retrieve_lockbox_secrets_sql")]
        public static extern IntPtr ddbm_retrieve_lockbox_secrets_sql([MarshalAs(UnmanagedType.LPStr)]string lib_path,
                    [MarshalAs(UnmanagedType.LPStr)]string config_file,
                    [MarshalAs(UnmanagedType.LPStr)]ref string ddboost_pwd,
                    bool is_replication_dd);

        /// <summary>
        /// Unlike the ANSI imports above, this one marshals its strings as UTF-16. The answer comes
        /// back through the ref bool, while the returned pointer carries any error, so read the
        /// flag together with that pointer.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "rp_is_partial_rollback_supported")]
        public static extern IntPtr rp_is_partial_rollback_supported(string lib_path,
                string lockbox_dir,
                string device_host,
                string user_name,
                ref bool supported);

        /// <summary>
        /// Both strings are declared LPWStr, so they are converted from UTF-16 into managed strings
        /// before the delegate body runs. userData is the pointer given to the native call, and
        /// GetRecoverPointConsistencyGroups always sets it to IntPtr.Zero.
        /// </summary>
        public delegate bool RECOVERPOINT_CG_CALLBACK(
            [MarshalAs(UnmanagedType.LPWStr)] string file,
            [MarshalAs(UnmanagedType.LPWStr)] string cg,
            IntPtr userData);

        /// <summary>
        /// Being private, this import is reached only through GetRecoverPointConsistencyGroups,
        /// which supplies the library and lockbox paths. The string[] is marshaled as an array of
        /// UTF-16 pointers, and num_files tells the native side how many of them to read.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "get_recoverpoint_consistency_groups", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr get_recoverpoint_consistency_groups(string lib_path,
                string lockbox_dir,
                string device_host,
                string user_name,
                string[] files,
                int num_files,
                IntPtr userData,
                RECOVERPOINT_CG_CALLBACK cb);

        /// <summary>
        /// files must not be null, since its Length is read to build the call; an empty array sends
        /// num_files 0. The cb delegate is kept reachable by this method's own parameter only until
        /// the native call returns.
        /// </summary>
        public static bool GetRecoverPointConsistencyGroups(string deviceHost,
                                                            string userName,
                                                            string[] files,
                                                            RECOVERPOINT_CG_CALLBACK cb)
        {
            // Both paths are read from DDBMAUtil on every call rather than being passed in by the
            // caller.
            string libPath = DDBMAUtil.GetLBLibPath();
            string lockboxDir = DDBMAUtil.GetLBPath();
            IntPtr errInfo = get_recoverpoint_consistency_groups(libPath,
                            lockboxDir,
                            deviceHost,
                            userName,
                            files,
                            files.Length,
                            IntPtr.Zero,
                            cb);
            // The native error pointer is given to Utilities.DispError and its result is negated,
            // so true means DispError returned false for that pointer.
            return !Utilities.DispError(errInfo);
        }
        #endregion

        /// <summary>
        /// Reads the lockbox directory from native memory as a zero-terminated UTF-8 byte string.
        /// The import declares CharSet.Unicode, but it takes no strings and returns a raw pointer,
        /// so that setting has no effect here; the byte scan below decides the encoding.
        /// </summary>
        public static string msagent_find_lockboxDir()
        {
            IntPtr lockboxDirPtr = msagent_find_lockbox_dir();
            int len = 0;
            // Counts bytes up to the first zero. For the bytes 43 3A 5C 6C 62 00 the loop stops at
            // offset 5, so len is 5 and the terminator is not copied. A first byte of zero gives
            // len 0 and an empty string.
            while (Marshal.ReadByte(lockboxDirPtr, len) != 0) { ++len; }
            byte[] lockboxDirBytes = new byte[len];
            //Copy over the lockbox folder path
            Marshal.Copy(lockboxDirPtr, lockboxDirBytes, 0, len);
            // UTF-8 decoding keeps non-ASCII characters intact. A character such as é takes two of
            // the counted bytes but becomes one char in the result.
            return Encoding.UTF8.GetString(lockboxDirBytes, 0, len);
        }

        // This function uses a utf8 conversion function [idxbrowse_find_vss_attribute] to return
        // a unicode string [libfspluginbrowse.dll]. The found attribute is assuemd to be
        // a printable character string, which shoudl be true since the attributes originate from
        // the ASCII character set. Returns NULL if the attribute [name] is not found in
        // the collection of attributes for a given unit of application protection [uap].
        //
        public static string idxbrowse_find_vss_attribute(IntPtr uap, string name)
        {
            // The attribute name is passed as zero-terminated UTF-8 bytes instead of a string, so
            // the Unicode CharSet on the import does not widen it.
            byte[] _name_utf8 = Encoding.UTF8.GetBytes(name + "\0");
            // Resolves to the private byte[] overload declared with the other imports, not to this
            // wrapper, because the second argument is a byte[] and a third IntPtr argument is
            // supplied.
            IntPtr _val_utf8 = idxbrowse_find_vss_attribute(uap, _name_utf8, IntPtr.Zero);
            if (IntPtr.Zero == _val_utf8)
                return null;
            int len = 0;
            // Same zero-byte scan as msagent_find_lockboxDir. For a value stored as 31 2E 30 00,
            // the loop ends with len 3 and the decoded result has three characters.
            while (Marshal.ReadByte(_val_utf8, len) != 0) { ++len; }
            byte[] _val_utf8_trueSize = new byte[len];
            Marshal.Copy(_val_utf8, _val_utf8_trueSize, 0, len);
            return Encoding.UTF8.GetString(_val_utf8_trueSize, 0, len);
        }

        #region DDBMAUtil wrapper functions (with char * string -> byte[] conversions).
        // The following wrapper functions are necessary to convert the parameters if type 'string' to type 'byte[]' to accommodate the
        // libfsplughinbrowse.dll method signature requirements. Not doing so results in "PInvokeStackImbalance" and "CallingConventionMismatch"
        // exceptions. 
        //
        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_store_ddboost_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_store_ddboost_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] device, byte[] user, byte[] password);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_delete_ddboost_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_delete_ddboost_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] device, byte[] user);

        /// <summary>
        /// The vdisk pair takes a pool byte[] where the DDBoost pair takes a device. It is the only
        /// byte[] argument that the wrappers below may pass as null.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_store_vdisk_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_store_vdisk_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] pool, byte[] user, byte[] password);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_delete_vdisk_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_delete_vdisk_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] pool, byte[] user);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_store_recoverpoint_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_store_recoverpoint_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] user, byte[] password);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_delete_recoverpoint_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_delete_recoverpoint_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] user);

        /// <summary>
        /// The ECDM store is the only import in this group with a numeric argument, port, and it
        /// also takes a tenant.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_store_ecdmappliance_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_store_ecdmappliance_user(IntPtr logger, byte[] lockbox_dir, byte[] host, long port, byte[] user, byte[] password, byte[] tenant);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddbm_delete_ecdmappliance_user", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr ddbm_delete_ecdmappliance_user(IntPtr logger, byte[] lockbox_dir, byte[] host, byte[] user, byte[] tenant);

        /// <summary>
        /// Each argument gets a zero character appended before UTF-8 encoding, so the array ends in
        /// the terminator that a native char* expects. For example, host "dd01" becomes the five
        /// bytes 64 64 30 31 00. A null string concatenated with that zero character is just the
        /// zero character, so a null argument reaches native code as an empty string, not a null
        /// pointer.
        /// </summary>
        public static bool ddbm_store_ddboost_user(string lockbox_dir, string host, string device, string user, string password)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            byte[] _device = Encoding.UTF8.GetBytes(device + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            byte[] _password = Encoding.UTF8.GetBytes(password + "\0");
            // Every wrapper in this region passes IntPtr.Zero as the logger. The store result is
            // true only when Utilities.DispError returns false for the error pointer.
            IntPtr errInfo = ddbm_store_ddboost_user(IntPtr.Zero, _lockbox_dir, _host, _device, _user, _password);
            return !Utilities.DispError(errInfo);
        }

        /// <summary>
        /// Deletes lockbox secret for the DataDomains device
        /// </summary>
        /// <param name="lockbox_dir">Path of lockbox directory being cleaned</param>
        /// <param name="host">hostname of the DataDomain</param>
        /// <param name="device">Device path</param>
        /// <param name="user">DDBoost user name</param>
        public static void ddbm_delete_ddboost_user(string lockbox_dir, string host, string device, string user)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            byte[] _device = Encoding.UTF8.GetBytes(device + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            IntPtr errInfo = ddbm_delete_ddboost_user(IntPtr.Zero, _lockbox_dir, _host, _device, _user);
            // The DispError result is discarded and the method returns void, so callers of the
            // delete wrappers get no success value, unlike the store wrappers.
            Utilities.DispError(errInfo);
        }

        public static bool ddbm_store_vdisk_user(string lockbox_dir, string host, string pool, string user, string password)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            // pool is the one argument that can stay null. A null pool becomes a null byte[],
            // which marshals to a null pointer, while every other null argument becomes an empty
            // string as in ddbm_store_ddboost_user.
            byte[] _pool = (null == pool) ? null : Encoding.UTF8.GetBytes(pool + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            byte[] _password = Encoding.UTF8.GetBytes(password + "\0");
            IntPtr errInfo = ddbm_store_vdisk_user(IntPtr.Zero, _lockbox_dir, _host, _pool, _user, _password);
            return !Utilities.DispError(errInfo);
        }

        public static void ddbm_delete_vdisk_user(string lockbox_dir, string host, string pool, string user)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            // Uses the same null handling for pool as ddbm_store_vdisk_user, so a store and its
            // matching delete send the same pool value.
            byte[] _pool = (null == pool) ? null : Encoding.UTF8.GetBytes(pool + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            IntPtr errInfo = ddbm_delete_vdisk_user(IntPtr.Zero, _lockbox_dir, _host, _pool, _user);
            Utilities.DispError(errInfo);
        }

        /// <summary>
        /// The RecoverPoint pair takes only lockbox directory, host, user and, for the store, a
        /// password; there is no device or pool argument.
        /// </summary>
        public static bool ddbm_store_recoverpoint_user(string lockbox_dir,
                                                        string host,
                                                        string user,
                                                        string password)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            byte[] _password = Encoding.UTF8.GetBytes(password + "\0");

            // Arguments must follow the private import's order. _host and _user are both byte[],
            // so swapping them would still compile and would send the wrong values.
            IntPtr errInfo = ddbm_store_recoverpoint_user(IntPtr.Zero,
                                                            _lockbox_dir,
                                                            _host,
                                                            _user,
                                                            _password);
            return !Utilities.DispError(errInfo);
        }

        public static void ddbm_delete_recoverpoint_user(string lockbox_dir,
                                                         string host,
                                                         string user)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");

            IntPtr errInfo = ddbm_delete_recoverpoint_user(IntPtr.Zero,
                                                            _lockbox_dir,
                                                            _host,
                                                            _user);
            Utilities.DispError(errInfo);
        }

        /// <summary>
        /// port is passed through by value, unchanged and not encoded. tenant is encoded like the
        /// strings, so a null tenant reaches native code as an empty string.
        /// </summary>
        public static bool ddbm_store_ecdmappliance_user(string lockbox_dir, string host, long port, string user, string password, string tenant)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            byte[] _password = Encoding.UTF8.GetBytes(password + "\0");
            byte[] _tenant = Encoding.UTF8.GetBytes(tenant + "\0");

            IntPtr errInfo = ddbm_store_ecdmappliance_user(IntPtr.Zero,
                                                            _lockbox_dir,
                                                            _host,
                                                            port,
                                                            _user,
                                                            _password,
                                                            _tenant);
            return !Utilities.DispError(errInfo);
        }

        /// <summary>
        /// The delete receives the tenant but no port, matching the private import's signature.
        /// </summary>
        public static void ddbm_delete_ecdmappliance_user(string lockbox_dir,
                                                         string host,
                                                         string user,
                                                         string tenant)
        {
            byte[] _lockbox_dir = Encoding.UTF8.GetBytes(lockbox_dir + "\0");
            byte[] _host = Encoding.UTF8.GetBytes(host + "\0");
            byte[] _user = Encoding.UTF8.GetBytes(user + "\0");
            byte[] _tenant = Encoding.UTF8.GetBytes(tenant + "\0");

            IntPtr errInfo = ddbm_delete_ecdmappliance_user(IntPtr.Zero,
                                                            _lockbox_dir,
                                                            _host,
                                                            _user,
                                                            _tenant);
            Utilities.DispError(errInfo);
        }
        
        #endregion

        /// <summary>
        /// Retrieves list of hosts that are currently in the lockbox
        /// </summary>
        /// <param name="lockBoxDir">Lockbox directory</param>
        /// <param name="hosts">Hosts that are currently in the lockbox</param>
        /// <returns>Error message, if any</returns>
        public static IntPtr ddbm_list_lockbox_hosts_sql(string lockBoxDir, out List<string> hosts)
        {
            // hosts is created before any native call, so callers always receive a non-null list,
            // even when an error pointer is returned.
            hosts = new List<string>();
            IntPtr vallist = IntPtr.Zero;
            IntPtr errInfo = IntPtr.Zero;

            // On failure the error pointer is returned at once and hosts stays empty. The caller
            // receives the pointer and decides how to report or release it.
            errInfo = NWInteropInternal.ddbm_list_lockbox_hosts_sql(lockBoxDir, out vallist);
            if (IntPtr.Zero != errInfo)
                return errInfo;

            if (IntPtr.Zero != vallist)
            {
                IntPtr nextVal = vallist;
                // idxbrowse_get_next_value returns the following node and yields the current
                // node's value as a managed string, so the loop advances until the node pointer is
                // IntPtr.Zero. For a list of three hosts, the body runs three times.
                while (IntPtr.Zero != nextVal)
                {
                    string value = string.Empty;
                    nextVal = idxbrowse_get_next_value(nextVal, out value);

                    // Null or empty values are skipped, so an empty native entry never becomes an
                    // empty host name.
                    if (!String.IsNullOrEmpty(value))
                    {
                        hosts.Add(value);
                    }
                }//end while

                // The list is freed once through its head, vallist, not through nextVal, which is
                // IntPtr.Zero by now. The per-value strings were already freed inside
                // idxbrowse_get_next_value.
                idxbrowse_free_vl(vallist);
            }//end if-else

            return errInfo;
        }

        /// <summary>
        /// The bool comes straight from NWInteropInternal.agent_find_env_item. var_value is
        /// whatever string the returned pointer holds. If the pointer is IntPtr.Zero,
        /// PtrToStringUni gives null and FreeCoTaskMem does nothing.
        /// </summary>
        public static bool agent_find_env_item(IntPtr env_list, string find_name, out string var_value)
        {
            bool returnVal = false;
            IntPtr value = IntPtr.Zero;

            returnVal = NWInteropInternal.agent_find_env_item(env_list, find_name, out value);

            var_value = Marshal.PtrToStringUni(value);
            Marshal.FreeCoTaskMem(value);

            return returnVal;
        }

        /// <summary>
        /// Both name and value are copied to managed strings and released with FreeCoTaskMem before
        /// the error pointer is returned. The out values are therefore set even when the call
        /// reports an error, and a zero pointer becomes null.
        /// </summary>
        public static IntPtr agent_get_next_env_item(IntPtr env_list, out string name, out string value)
        {
            IntPtr errInfo = IntPtr.Zero;
            IntPtr temp2 = IntPtr.Zero;
            IntPtr temp3 = IntPtr.Zero;

            errInfo = NWInteropInternal.agent_get_next_env_item(env_list, out temp2, out temp3);

            name = Marshal.PtrToStringUni(temp2);
            Marshal.FreeCoTaskMem(temp2);
            value = Marshal.PtrToStringUni(temp3);
            Marshal.FreeCoTaskMem(temp3);

            return errInfo;
        }

        /// <summary>
        /// Same copy-then-free pattern for a single mount point string. The error pointer is
        /// returned unchanged for the caller to inspect.
        /// </summary>
        public static IntPtr agent_get_next_fstab_item(IntPtr fstab_list, out string mount_point)
        {
            IntPtr errinfo = IntPtr.Zero;
            IntPtr temp1 = IntPtr.Zero;

            errinfo = NWInteropInternal.agent_get_next_fstab_item(fstab_list, out temp1);

            mount_point = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);

            return errinfo;
        }

        /// <summary>
        /// file_name is null when the native call leaves the pointer at IntPtr.Zero, because
        /// PtrToStringUni returns null for a zero pointer.
        /// </summary>
        public static IntPtr agent_get_next_dirlist_item(IntPtr dir_list, out string file_name)
        {
            IntPtr errInfo = IntPtr.Zero;
            IntPtr temp = IntPtr.Zero;

            errInfo = NWInteropInternal.agent_get_next_dirlist_item(dir_list, out temp);

            file_name = Marshal.PtrToStringUni(temp);
            Marshal.FreeCoTaskMem(temp);

            return errInfo;
        }

        /// <summary>
        /// The native call's own result is not used. browse_time_str is null if no string pointer
        /// comes back, and time is passed down unchanged as a ulong.
        /// </summary>
        public static void idxbrowse_format_recover_time(ulong time, out string browse_time_str)
        {
            IntPtr temp1;

            NWInteropInternal.idxbrowse_format_recover_time(time, out temp1);

            browse_time_str = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }

        /// <summary>
        /// Unlike the other entry getters, a zero pointer yields String.Empty rather than null.
        /// Memory is freed only on the non-zero branch.
        /// </summary>
        public static void idxbrowse_get_entry_backup_level(IntPtr ep, out string backup_level)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_backup_level(ep, out temp1);
            if (IntPtr.Zero == temp1)
            {
                backup_level = String.Empty;
            }
            else
            {
                backup_level = Marshal.PtrToStringUni(temp1);
                Marshal.FreeCoTaskMem(temp1);
            }
        }

        /// <summary>
        /// Four strings come back as native pointers, and each is copied and freed in turn.
        /// is_container and is_pit are ref, so their incoming values are passed down and the native
        /// side can change them in place.
        /// </summary>
        public static void idxbrowse_get_entry_data(IntPtr ep, out string name, out string raw_name, out string size, out string backup_time, ref bool is_container, ref bool is_pit)
        {
            IntPtr temp1 = IntPtr.Zero;
            IntPtr temp2 = IntPtr.Zero;
            IntPtr temp3 = IntPtr.Zero;
            IntPtr temp4 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_data(ep, out temp1, out temp2, out temp3, out temp4, ref is_container, ref is_pit);

            name = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
            raw_name = Marshal.PtrToStringUni(temp2);
            Marshal.FreeCoTaskMem(temp2);
            size = Marshal.PtrToStringUni(temp3);
            Marshal.FreeCoTaskMem(temp3);
            backup_time = Marshal.PtrToStringUni(temp4);
            Marshal.FreeCoTaskMem(temp4);
        }
        /// <summary>
        /// The three index-path getters share one pattern: one out pointer, copied to a managed
        /// string and then freed. The decoded variant differs only in the native function it calls.
        /// </summary>
        public static void idxbrowse_get_entry_index_path(IntPtr ep, out string index_path)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_index_path(ep, out temp1);
            index_path = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }
        public static void idxbrowse_get_entry_file_index_path(IntPtr ep, out string file_index_path)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_file_index_path(ep, out temp1);
            file_index_path = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }
        public static void idxbrowse_get_entry_index_path_decoded(IntPtr ep, out string index_path)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_index_path_decoded(ep, out temp1);
            index_path = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }

        /// <summary>
        /// temp1 and temp2 have no initializer; C# accepts this because the out arguments are
        /// definitely assigned by the call.
        /// </summary>
        public static void idxbrowse_get_entry_name(IntPtr ep, out string name, out string raw_name)
        {
            IntPtr temp1;
            IntPtr temp2;

            NWInteropInternal.idxbrowse_get_entry_name(ep, out temp1, out temp2);
            name = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
            raw_name = Marshal.PtrToStringUni(temp2);
            Marshal.FreeCoTaskMem(temp2);
        }

        /// <summary>
        /// guid is returned as text, not as a System.Guid, so callers parse it themselves if they
        /// need the structured value.
        /// </summary>
        public static void idxbrowse_get_entry_writer_guid_string(IntPtr ep, out string guid)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_writer_guid_string(ep, out temp1);

            guid = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }

        /// <summary>
        /// This is the core step for the NWInteropInternal value-list loops in this class. It
        /// returns the next node pointer, IntPtr.Zero at the end, and hands out the current value
        /// as a managed string after freeing the native copy. The list itself is not freed here;
        /// callers free it once through its head with idxbrowse_free_vl.
        /// </summary>
        public static IntPtr idxbrowse_get_next_value(IntPtr vallist, out string value)
        {
            IntPtr next_val = IntPtr.Zero;
            IntPtr temp1 = IntPtr.Zero;

            next_val = NWInteropInternal.idxbrowse_get_next_value(vallist, out temp1);

            value = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);

            return next_val;
        }

        /// <summary>
        /// All four out parameters are plain pointers, so their order must match the native order;
        /// a swap would compile and mislabel the strings.
        /// </summary>
        public static void idxbrowse_get_dependents_info(IntPtr ep, out string writer_id, out string logical_path, out string component_name, out string dependency_logicalPath)
        {
            IntPtr temp1 = IntPtr.Zero;
            IntPtr temp2 = IntPtr.Zero;
            IntPtr temp3 = IntPtr.Zero;
            IntPtr temp4 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_dependents_info(ep, out temp1, out temp2, out temp3, out temp4);

            writer_id = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
            logical_path = Marshal.PtrToStringUni(temp2);
            Marshal.FreeCoTaskMem(temp2);
            component_name = Marshal.PtrToStringUni(temp3);
            Marshal.FreeCoTaskMem(temp3);
            dependency_logicalPath = Marshal.PtrToStringUni(temp4);
            Marshal.FreeCoTaskMem(temp4);
        }

        /// <summary>
        /// Returns a single attribute string. The idxbrowse_get_entry_app_attr_vallist import
        /// further down returns a value list handle for an attribute instead.
        /// </summary>
        public static void idxbrowse_get_entry_app_attr(IntPtr ep, string attr_name, out string attr_value)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_app_attr(ep, attr_name, out temp1);

            attr_value = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }

        /// <summary>
        /// ssid is copied and freed even when the error pointer is non-zero, so on failure it may
        /// be null; check the returned pointer first.
        /// </summary>
        public static IntPtr fsplugin_get_rollover_mmdb_ssid(string client, string saveset, UInt64 browse_time, out string ssid)
        {
            IntPtr errInfo = IntPtr.Zero;
            IntPtr temp1 = IntPtr.Zero;

            errInfo = NWInteropInternal.fsplugin_get_rollover_mmdb_ssid(client, saveset, browse_time, out temp1);

            ssid = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);

            return errInfo;
        }

        /// <summary>
        /// This wrapper calls NWInteropInternal.idxbrowse_display_client_names, not the public
        /// extern of the same name further down. C# picks between the two overloads by the out
        /// argument's type: List&lt;string&gt; here, IntPtr there.
        /// </summary>
        public static IntPtr ddindex_display_client_names(UInt32 app_domain, out List<string> clientList)
        {
            IntPtr errInfo = IntPtr.Zero;
            IntPtr vallist = IntPtr.Zero;

            string clientName = string.Empty;
            clientList = new List<string>();

            errInfo = NWInteropInternal.idxbrowse_display_client_names(app_domain, out vallist);

            // An early return on error leaves clientList empty but non-null.
            if (IntPtr.Zero != errInfo)
                return errInfo;

            if (IntPtr.Zero != vallist)
            {
                IntPtr nextVal = vallist;
                while (IntPtr.Zero != nextVal)
                {
                    // clientName is reused across passes. The out parameter overwrites it on every
                    // pass, so a skipped empty value never carries over to the next node.
                    nextVal = idxbrowse_get_next_value(nextVal, out clientName);

                    if (!String.IsNullOrEmpty(clientName))
                    {
                        clientList.Add(clientName);
                    }
                }//end while

                idxbrowse_free_vl(vallist);
            }//end if-else

            return errInfo;
        }

        /// <summary>
        /// Same shape as fsplugin_get_rollover_mmdb_ssid but calls the non-rollover lookup. client,
        /// saveset and browse_time are passed down unchanged.
        /// </summary>
        public static IntPtr fsplugin_get_mmdb_ssid(string client, string saveset, UInt64 browse_time, out string ssid)
        {
            IntPtr errInfo = IntPtr.Zero;
            IntPtr temp1 = IntPtr.Zero;

            errInfo = NWInteropInternal.fsplugin_get_mmdb_ssid(client, saveset, browse_time, out temp1);

            ssid = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);

            return errInfo;
        }

        /// <summary>
        /// Unlike idxbrowse_get_next_value, this returns an error pointer rather than the next
        /// node, so it cannot drive a list walk by itself.
        /// </summary>
        public static IntPtr fsplugin_get_vallist_value(IntPtr vallist, out string value)
        {
            IntPtr errInfo = IntPtr.Zero;
            IntPtr temp1 = IntPtr.Zero;

            errInfo = NWInteropInternal.fsplugin_get_vallist_value(vallist, out temp1);

            value = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);

            return errInfo;
        }

        /// <summary>
        /// isMounted is ref and is updated in place. snapid is copied and freed, and a zero pointer
        /// becomes null.
        /// </summary>
        public static void pit_get_info(IntPtr ep, ref bool isMounted, out string snapid)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.pit_get_info(ep, ref isMounted, out temp1);

            snapid = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }

        public static void idxbrowse_get_entry_component_name(IntPtr ep, out string component_name)
        {
            IntPtr temp1 = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_component_name(ep, out temp1);

            component_name = Marshal.PtrToStringUni(temp1);
            Marshal.FreeCoTaskMem(temp1);
        }

        /// <summary>
        /// NWInteropInternal already yields a managed string here, so this wrapper does no pointer
        /// conversion or FreeCoTaskMem.
        /// </summary>
        public static bool is_saveset_version_glr_compatible(string server, string ssid, out string compatible_message)
        {
            return NWInteropInternal.is_saveset_version_glr_compatible(server, ssid, out compatible_message);
        }

        /// <summary>
        /// No error value is returned. If the native call gives no list, cover_savetimes is simply
        /// left empty.
        /// </summary>
        public static void idxbrowse_get_entry_cover_savetimes(IntPtr ep, out List<string> cover_savetimes)
        {
            cover_savetimes = new List<string>();
            IntPtr vallist = IntPtr.Zero;

            NWInteropInternal.idxbrowse_get_entry_cover_savetimes(ep, out vallist);

            if (IntPtr.Zero != vallist)
            {
                IntPtr nextVal = vallist;
                while (IntPtr.Zero != nextVal)
                {
                    string value = string.Empty;
                    nextVal = idxbrowse_get_next_value(nextVal, out value);

                    if (!String.IsNullOrEmpty(value))
                    {
                        cover_savetimes.Add(value);
                    }
                }//end while

                idxbrowse_free_vl(vallist);
            }//end if-else
        }

        /// <summary>
        /// The SSID list is gathered whether the bool result is true or false, so incompatibleSSIDs
        /// is filled in either case; empty values are skipped.
        /// </summary>
        public static bool is_saveset_glr_compatible(IntPtr ep, string client, string server, string save_set, out List<string> incompatibleSSIDs)
        {
            IntPtr vallist = IntPtr.Zero;
            string value = string.Empty;
            incompatibleSSIDs = new List<string>();
            bool returnVal = NWInteropInternal.is_saveset_glr_compatible(ep, client, server, save_set, out vallist);

            if (IntPtr.Zero != vallist)
            {
                IntPtr nextVal = vallist;
                while (IntPtr.Zero != nextVal)
                {
                    nextVal = idxbrowse_get_next_value(nextVal, out value);

                    if (!String.IsNullOrEmpty(value))
                    {
                        incompatibleSSIDs.Add(value);
                    }
                }//end while

                idxbrowse_free_vl(vallist);
            }//end if-else

            return returnVal;
        }

        /// <summary>
        /// Copies a native linked list of BSMSQL_LfList nodes into managed structs, following each
        /// copy's m_pNext to reach the next node. After the list is freed below, the m_pNext values
        /// kept in the returned copies point to released memory and must not be followed.
        /// </summary>
        public static IntPtr idxbrowse_get_mssql_index_Lfile_list(IntPtr ep, out List<BSMSQL_LfList> fileList)
        {
            IntPtr errInfo = IntPtr.Zero;
            fileList = new List<BSMSQL_LfList>();
            IntPtr file_list = IntPtr.Zero;

            errInfo = NWInteropInternal.idxbrowse_get_mssql_index_Lfile_list(ep, out file_list);

            // On error nothing is walked or freed, and fileList stays empty.
            if (IntPtr.Zero != errInfo)
                return errInfo;

            IntPtr file_list_head = file_list;
            while (IntPtr.Zero != file_list)
            {
                // Each node is marshaled into a new managed struct according to BSMSQL_LfList's
                // declared layout. A list of three nodes yields three entries, in native order.
                BSMSQL_LfList fileInfo = (BSMSQL_LfList)Marshal.PtrToStructure(file_list, typeof(BSMSQL_LfList));
                fileList.Add(fileInfo);
                file_list = fileInfo.m_pNext;
            }

            // The whole list is freed from its head; the walk left file_list at IntPtr.Zero.
            idxbrowse_free_mssql_Lfile_list(file_list_head);

            return errInfo;
        }

        /// <summary>
        /// Same walk as idxbrowse_get_mssql_index_Lfile_list, but the list comes from an index path
        /// and a save time, and two name fields are converted before each copy is stored.
        /// </summary>
        public static IntPtr idxbrowse_get_mssql_index_Lfile_list2(string indexPath, uint saveTime, out List<BSMSQL_LfList> fileList)
        {
            IntPtr errInfo = IntPtr.Zero;
            fileList = new List<BSMSQL_LfList>();
            IntPtr file_list = IntPtr.Zero;

            errInfo = NWInteropInternal.idxbrowse_get_mssql_index_Lfile_list2(indexPath, saveTime, out file_list);

            if (IntPtr.Zero != errInfo)
                return errInfo;

            IntPtr file_list_head = file_list;
            while (IntPtr.Zero != file_list)
            {
                BSMSQL_LfList fileInfo = (BSMSQL_LfList)Marshal.PtrToStructure(file_list, typeof(BSMSQL_LfList));
                // Only these two strings go through UTF8Converter.Utf8StringToUnicodeString after
                // marshaling; the other fields are kept exactly as PtrToStructure produced them.
                // The first list reader applies no such conversion.
                fileInfo.m_szLFileName = UTF8Converter.Utf8StringToUnicodeString(fileInfo.m_szLFileName);
                fileInfo.m_szOsPath = UTF8Converter.Utf8StringToUnicodeString(fileInfo.m_szOsPath);
                fileList.Add(fileInfo);
                file_list = fileInfo.m_pNext;
            }

            // As in the first list reader, the whole list is freed from its head.
            idxbrowse_free_mssql_Lfile_list(file_list_head);

            return errInfo;
        }

        /// <summary>
        /// Walks the client list through MarshaledFunctions rather than NWInteropInternal and
        /// handles the native string pointers itself. A null, empty or whitespace server name
        /// returns an empty list without any native call.
        /// </summary>
        public static void getClientsOnServer(string serverName, out List<string> clientList)
        {
            clientList = new List<string>();
            IntPtr clientPtr, vallistHead, nextVal, clientNamePtr;
            if (string.IsNullOrWhiteSpace(serverName)) {
                return;
            }
            clientPtr = IntPtr.Zero;
            vallistHead = IntPtr.Zero;

            clientPtr = MarshaledFunctions.idxbrowse_get_client_list (serverName, ref vallistHead);
            // A zero return means success here. A non-zero return is released with
            // MarshaledFunctions.FreePointer, and the list is left empty.
            if (IntPtr.Zero == clientPtr) {
                nextVal = vallistHead;
                while (IntPtr.Zero != nextVal) {
                    nextVal = MarshaledFunctions.idxbrowse_get_next_value (nextVal, out clientNamePtr);
                    if (IntPtr.Zero != clientNamePtr) {
                        string clientName = Marshal.PtrToStringUni (clientNamePtr);
                        Marshal.FreeCoTaskMem (clientNamePtr);
                        // Whitespace-only names are dropped here, a stricter test than the
                        // IsNullOrEmpty used by the other list walkers.
                        if (!string.IsNullOrWhiteSpace (clientName)) {
                            clientList.Add (clientName);
                        }
                    } else {
                        MarshaledFunctions.idxbrowse_free_vl (clientNamePtr);
                    }
                }

                // The whole list is freed once through the head pointer after the walk.
                MarshaledFunctions.idxbrowse_free_vl (vallistHead);
            } else {
                MarshaledFunctions.FreePointer (clientPtr);
            }
        }

        public static IntPtr idxbrowse_get_dd_file_tag_from_xattr(long savetime, string subspace, out string filetag) {
            IntPtr returnVal = IntPtr.Zero;
            IntPtr value = IntPtr.Zero;

            returnVal = NWInteropInternal.idxbrowse_get_dd_file_tag_from_xattr (savetime, subspace, out value);

            // filetag is read even if returnVal reports an error; a zero pointer gives null.
            filetag = Marshal.PtrToStringUni(value);
            Marshal.FreeCoTaskMem(value);

            return returnVal;
        }

        /// <summary>
        /// instance_name starts as string.Empty and is filled only when error_info is IntPtr.Zero.
        /// On failure, callers get an empty string along with the error pointer, and the native
        /// output pointer is neither read nor freed.
        /// </summary>
        public static IntPtr idxbrowse_get_instance_name_for_aag(
            string aag_name,
            string client_name,
            string lib_path,
            string lockbox_dir,
            string device_host,
            string device_path,
            string ddboost_user,
            out string instance_name) {

            IntPtr error_info = IntPtr.Zero;
            instance_name = string.Empty;
            IntPtr ptr_instance_name = IntPtr.Zero;

            error_info = NWInteropInternal.idxbrowse_get_instance_name_for_aag (
                aag_name,
                client_name,
                lib_path,
                lockbox_dir,
                device_host,
                device_path,
                ddboost_user,
                out ptr_instance_name);
            if (error_info == IntPtr.Zero) {
                instance_name = Marshal.PtrToStringUni (ptr_instance_name);
                Marshal.FreeCoTaskMem (ptr_instance_name);
            }

            return error_info;
        }

        /// <summary>
        /// These are callback types for the version and file enumeration imports below. Parameters
        /// marked LPWStr are converted from UTF-16 before the delegate runs. VERSION_CALLBACK
        /// instead receives raw pointers for the level and saveset name, which the handler must
        /// convert itself. A delegate passed to native code stays alive only for the call it is
        /// passed in.
        /// </summary>
        public delegate void MSSQL_VERSION_CALLBACK(long saveTime, [MarshalAs(UnmanagedType.LPWStr)] string level, [MarshalAs(UnmanagedType.LPWStr)] string savesetName, [MarshalAs(UnmanagedType.LPWStr)] string savesetDesc, long expiryTime);
        public delegate void VSSFileFound([MarshalAs(UnmanagedType.LPWStr)] string file);
        public delegate void VERSION_CALLBACK(UInt64 VerTime, bool IsPit, IntPtr backup_level, IntPtr saveset_name);
        public delegate bool UIAddVersionsExProc(IntPtr srp, IntPtr uap, long saveTime, bool isPit, [MarshalAs(UnmanagedType.LPWStr)] string lavel, [MarshalAs(UnmanagedType.LPWStr)] string saveset_name, [MarshalAs(UnmanagedType.LPWStr)] string saveset_desc, Int64 expiryTime, IntPtr clientData);
        /// <summary>
        /// SetMsgLoggingCallback takes this type. If the library keeps the pointer after that call
        /// returns, the caller must hold a reference to the delegate until
        /// DisableMsgLoggingCallback, or the garbage collector may reclaim it.
        /// </summary>
        public delegate void LoggingCallback(string msg);

        #region IDX IDXNWLIBGEN data delegates.
        // Custom Wrapper Functions
        //
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "idxbrowse_get_entry_app_attr_vallist")]
        internal static extern void idxbrowse_get_entry_app_attr_vallist(IntPtr ep, string attr_name, out IntPtr attr_vallist);

        // IDX IDXNWLIBGEN Functions
        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_init", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_init(string target_server_name, string target_client_name, int debug_level);

        /// <summary>
        /// env_list is ref, so the native side can write a list handle into the caller's variable.
        /// That handle is the env_list argument the other env functions take.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_get_environ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_environ(ref IntPtr env_list);

        /// <summary>
        /// This public raw import returns the native string pointer unconverted. A direct caller
        /// must convert and free it, as the wrappers in this class do with FreeCoTaskMem.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_find_env_item", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool agent_find_env_item(IntPtr env_list, string find_name, out IntPtr var_value);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_get_next_env_item", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_next_env_item(IntPtr env_list, out IntPtr var_name, out IntPtr var_value);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_free_envlist", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_free_envlist(IntPtr env_list);

        /// <summary>
        /// The fstab calls follow the same get, walk and free pattern as the environment list: the
        /// handle written into fstab_list is what the next-item and free functions take.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_get_fstab", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_fstab(ref IntPtr fstab_list);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_get_next_fstab_item", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_next_fstab_item(IntPtr fstab_list, out IntPtr mount_point);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_free_fstab", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_free_fstab(IntPtr env_list);

        /// <summary>
        /// dir_name is sent as UTF-16. The handle written into dir_list feeds
        /// agent_get_next_dirlist_item and agent_free_dirlist.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_read_dirlist", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_read_dirlist(string dir_name, ref IntPtr dir_list);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_get_next_dirlist_item", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_next_dirlist_item(IntPtr dir_list, out IntPtr file_name);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_free_dirlist", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_free_dirlist(IntPtr dir_list);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "agent_end", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_end();

        [DllImport("libfspluginbrowse.dll", EntryPoint = "msagent_find_lockbox_dir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr msagent_find_lockbox_dir();

        /// <summary>
        /// The locale string is sent as ANSI, unlike the neighbouring Unicode imports. debugLevel
        /// is passed unchanged.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "SetMsgLoggingCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void SetMsgLoggingCallback(LoggingCallback callback, string locale, int debugLevel);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "DisableMsgLoggingCallback", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void DisableMsgLoggingCallback();

        /// <summary>
        /// root is ref, so the native side can return the root entry handle. browse_time is signed
        /// 64-bit here, while several other imports take times as UInt64.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_build_entry_root", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_build_entry_root(Int64 browse_time, ref IntPtr root);

        /// <summary>
        /// The instance and cluster flags are plain Int32 values, not marshaled bools.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_mssql_build_entry_root", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_mssql_build_entry_root(Int32 bIsNamedInstance, Int32 bClustered, string szSqlLogonHostName, string szSqlHostName, Int64 browse_time, ref IntPtr root);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_free_entries", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_free_entries();

        /// <summary>
        /// ddbm_list_lockbox_hosts_sql, ddindex_display_client_names,
        /// idxbrowse_get_entry_cover_savetimes and is_saveset_glr_compatible each call this once
        /// with the list head after walking the list.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_free_vl", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_free_vl(IntPtr vallist);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_client_list", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_client_list(string server, ref IntPtr client_list);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_children", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_children(IntPtr ep);

        /// <summary>
        /// Returns a count and also fills the two ref counters: the caller's values go in and the
        /// native values come back.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_children_count", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt64 idxbrowse_get_entry_children_count(IntPtr ep, ref UInt64 child_folders, ref UInt64 child_files);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_root", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_root();

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_savetime", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern UInt64 idxbrowse_get_entry_savetime(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_free_errinfo", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_free_errinfo(IntPtr err);

        /// <summary>
        /// Takes a VERSION_CALLBACK delegate directly, whereas idxbrowse_get_entry_versions below
        /// takes the callback as a raw IntPtr.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_versions_for_SP", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_versions_for_SP(IntPtr ep, VERSION_CALLBACK add_versions_callback_func);

        /// <summary>
        /// The callback is a raw pointer, so the caller must create it, for example with
        /// Marshal.GetFunctionPointerForDelegate, and keep the source delegate alive while native
        /// code may call it.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_versions", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_versions(IntPtr ep, IntPtr add_versions_callback_func);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_versions_for_ad", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr idxbrowse_get_entry_versions_for_ad(
            [MarshalAs(UnmanagedType.LPWStr)] string browse_root, IntPtr add_versions_callback_func);

        /// <summary>
        /// Because the return type is string, the marshaler copies the native UTF-16 result and
        /// releases the native buffer with CoTaskMemFree. The library's buffer must therefore come
        /// from that allocator. The same holds for the other string-returning imports below.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_dbname_for_mssql", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern string idxbrowse_get_dbname_for_mssql(string subspace, string sf_path);

        /// <summary>
        /// lookup_time and batch_cnt are passed unchanged. Each version is reported through
        /// MSSQL_VERSION_CALLBACK with its strings already converted to managed strings.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_versions_for_mssql", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_versions_for_mssql(
            string indexPath, MSSQL_VERSION_CALLBACK add_versions_callback_func, Int64 lookup_time, int batch_cnt);

        /// <summary>
        /// uap is passed down unchanged, and each file arrives through VSSFileFound as a managed
        /// string.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_vss_files", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_vss_files(
            IntPtr uap, VSSFileFound foundCallback);

        /// <summary>
        /// This private import is reached only through the public string overload above, which
        /// always passes IntPtr.Zero as the third argument.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_find_vss_attribute", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr idxbrowse_find_vss_attribute(
            IntPtr uap, byte[] name_utf8, IntPtr unused);

        /// <summary>
        /// The callback's strings arrive already converted from UTF-16, and its times are Int64,
        /// the same type as afterTime and beforeTime here.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_versions_for_time_range_ex", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_versions_for_time_range_ex(
            string indexPath, UIAddVersionsExProc callback, Int64 afterTime, Int64 beforeTime, int batchCount, bool limitToBatch, IntPtr userData);

        /// <summary>
        /// flags and entry_type are ref enums marshaled as their underlying integer, so each enum's
        /// underlying type must match the width the native side writes.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_vss_flags", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_vss_flags(
            IntPtr ep, ref VssFlags flags);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_vss_type", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_vss_type(
            IntPtr ep, ref VssType entry_type);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_parent", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_parent(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_sibling", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_entry_sibling(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_next_sibling", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_next_sibling(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_required_volumes", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_required_volumes(IntPtr ep, ref IntPtr volumes_vallist);

        /// <summary>
        /// SetLastError = true makes the runtime save the thread's last Win32 error right after the
        /// call, so Marshal.GetLastWin32Error can read it. Only some imports here set it.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_entry_expand", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr idxbrowse_entry_expand(
            IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_entry_expand_byname", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr idxbrowse_entry_expand_byname(
            [MarshalAs(UnmanagedType.LPWStr)]
            String path_name);

        /// <summary>
        /// The bool parameter uses default marshaling as a four-byte value; nw_namespace is a plain
        /// int.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_initialize", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_initialize(string application_name, string client_name,
                                            string server_name, bool initialize_pit, int nw_namespace);

        /// <summary>
        /// isFC and index_subspace are optional, defaulting to false and null. The _ex form below
        /// adds appId and moves isFC to the end, so arguments must be reordered when switching
        /// between the two.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_SI_initialize", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_SI_initialize(string lib_path, string lockbox_dir, string application_name, string client_name, string server_ip, string server_name,
                                                      string device_name, string user_name, bool initialize_pit, int nw_namespace, bool isFC=false, string index_subspace=null);
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_SI_initialize_ex", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_SI_initialize_ex(string lib_path, string lockbox_dir, string application_name, string client_name, string server_ip, string server_name,
                                                      string device_name, string user_name, bool initialize_pit, int nw_namespace, int appId, string index_subspace, bool isFC);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_is_entry_dir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool idxbrowse_is_entry_dir(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_is_entry_marked", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool idxbrowse_is_entry_marked(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_is_entry_mount_point", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool idxbrowse_is_entry_mount_point(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_is_entry_vss", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool idxbrowse_is_entry_vss(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_has_remote_dependency", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool idxbrowse_has_remote_dependency(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_is_nw_admin", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_is_nw_admin(string server, ref bool is_nw_admin);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_is_root_vss", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool idxbrowse_is_root_vss();

        /// <summary>
        /// The [In][Out] IntPtr arrays let native code fill pointer slots that the public wrapper
        /// then reads; size receives a count.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_mssql_top_dir_entries", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern IntPtr idxbrowse_get_mssql_top_dir_entries(
            [In]string client_name,
            [In][Out] IntPtr[] dirents,
            [In][Out] IntPtr[] direntsDec,
            out int size);

        // Mono does not copy strings back out of a string array, so the entries come back as
        // pointers, copied into the caller's arrays here and freed.
        public static IntPtr idxbrowse_get_mssql_top_dir_entries(string client_name, string[] dirents, string[] direntsDec, out int size)
        {
            // The temporary pointer arrays are sized from the caller's arrays, so the caller
            // decides the capacity. .NET zero-fills new arrays, so a slot that native code does
            // not fill stays IntPtr.Zero.
            IntPtr[] full = new IntPtr[dirents.Length], dec = new IntPtr[direntsDec.Length];
            IntPtr error = idxbrowse_get_mssql_top_dir_entries(client_name, full, dec, out size);
            // Every slot is converted and freed, not just the first size entries; a zero slot
            // yields null, and FreeCoTaskMem ignores it. With arrays of 4 where native code fills
            // two slots, slots 2 and 3 come back null.
            for (int i = 0; i < full.Length; i++)
            {
                dirents[i] = Marshal.PtrToStringUni(full[i]);
                direntsDec[i] = Marshal.PtrToStringUni(dec[i]);
                Marshal.FreeCoTaskMem(full[i]);
                Marshal.FreeCoTaskMem(dec[i]);
            }
            return error;
        }

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_set_entry_marking", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_set_entry_marking(IntPtr ep, MarkingState node_mark);

        /// <summary>
        /// uninitialize_pit is passed down as given, pairing with the initialize_pit flag of the
        /// initialize imports.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_uninitialize", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_uninitialize(bool uninitialize_pit);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_free_vallist", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void fsplugin_free_vallist(IntPtr vl);

        /// <summary>
        /// Both MSSQL list readers call this with the list head once they finish copying the nodes.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_free_mssql_Lfile_list", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_free_mssql_Lfile_list(IntPtr pFileList);

        /// <summary>
        /// is_tape_ss and is_pit_ss are ref and filled by the native call; the returned pointer
        /// reports errors.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_get_copytypes_for_savetime", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_copytypes_for_savetime(string server_name, string client_name, string saveset_name, UInt64 save_time, ref bool is_tape_ss, ref bool is_pit_ss);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_get_exch_vserver_list", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_exch_vserver_list(string node);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_get_sql_vserver_list", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_sql_vserver_list(string node);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_get_vserver_list", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_vserver_list(string node);

        /// <summary>
        /// save_time is ref, so the found time is written into the caller's variable.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_get_vss_savetime_for_ssid", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_vss_savetime_for_ssid(string client, string ssid_str, ref UInt64 save_time);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_get_vss_savetime_for_savetime", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_vss_savetime_for_savetime(
            string server_name, string client_name, UInt64 version_savetime, ref UInt64 vss_savetime);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_is_myname", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool fsplugin_is_myname(string host);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "pit_mount_volume", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr pit_mount_volume(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "pit_unmount_volume", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr pit_unmount_volume(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_MOSS_type", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern Int32 idxbrowse_get_entry_MOSS_type(IntPtr ep);

        /// <summary>
        /// attr_value and author_name come back as raw pointers, so the caller converts them;
        /// attr_len and node_size are ref and updated in place.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_MOSS_data", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_MOSS_data(IntPtr ep, ref UInt32 attr_len, out IntPtr attr_value, out IntPtr author_name, ref UInt32 node_size);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_savetime_string", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern string idxbrowse_get_entry_savetime_string(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "idxbrowse_get_entry_saveset_name", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern string idxbrowse_get_entry_saveset_name(IntPtr ep);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "get_last_backup_time_fullorIncr", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern string get_last_backup_time_fullorIncr(string strSavePath);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "fsplugin_can_remote_recover", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool fsplugin_can_remote_recover(IntPtr vallist);

        #endregion

        /// <summary>
        /// Returns an int status rather than an error pointer. enabled is an out bool marshaled as
        /// a four-byte value.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "bsCheckInstantInitialization", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int bsCheckInstantInitialization(IntPtr hConnection, int sqlPID, out bool enabled);

        /// <summary>
        /// All strings here, including dd_pwd, are sent as ANSI, like the lockbox secret imports at
        /// the top of the class.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "ping_device_host_and_verify_dev_path_sql", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr ping_device_host_and_verify_dev_path_sql([MarshalAs(UnmanagedType.LPStr)]string dev_host, [MarshalAs(UnmanagedType.LPStr)]string dev_path, [MarshalAs(UnmanagedType.LPStr)]string dev_fc_service, bool enable_fc, [MarshalAs(UnmanagedType.LPStr)]string ddboost_user, [MarshalAs(UnmanagedType.LPStr)]string dd_pwd);

        /// <summary>
        /// Raw counterpart of the ddindex_display_client_names wrapper above: the client_list
        /// handle is returned as is, neither walked nor freed.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", EntryPoint = "ddindex_display_client_names", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr ddindex_display_client_names(UInt32 app_domain, out IntPtr client_list);

        [DllImport("libfspluginbrowse.dll", EntryPoint = "appagent_url_encode", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern UInt32 appagent_url_encode(
            [MarshalAs(UnmanagedType.LPWStr)]string unencoded, [MarshalAs(UnmanagedType.LPWStr)] out string encoded);

        /// <summary>
        /// Turns any non-zero native result into an ApplicationException whose message carries both
        /// the input and the numeric code. On zero it returns the encoded string.
        /// </summary>
        public static string AppAgentUrlEncode(string unencoded)
        {
            string encoded;
            // The out string is marshaled from UTF-16, and the marshaler frees the native buffer
            // with CoTaskMemFree after copying it.
            UInt32 rslt = appagent_url_encode(unencoded, out encoded);
            if (rslt != 0)
            {
                throw new ApplicationException("Failed to perform a legacy URL encode of " + unencoded + ": " + rslt);
            }
            return encoded;
        }

        /// <summary>
        /// Decoding happens entirely in managed code rather than in the native library. A null
        /// argument throws at the Replace call.
        /// </summary>
        public static string AppAgentUrlDecode(string encoded)
        {
            // We must manually convert '+' to the string '%2B' because HttpUtility.UrlDecode doesn't do it by default.
            encoded = encoded.Replace("+", "%2B");
            // Worked example: "a+b%20c" becomes "a%2Bb%20c" after the replacement and then decodes
            // to "a+b c", keeping the plus as a literal character.
            return System.Web.HttpUtility.UrlDecode(encoded);
        }
    }//end class NWInterop

}//end namespace

using System;
using System.Runtime.InteropServices;

namespace NWSSMSAddinApp
{
    // The raw imports behind NWInterop's wrappers: strings the native side returns come back as
    // IntPtr and are copied and freed by the wrapper.
    //
    internal static class NWInteropInternal
    {
        private const string DLL = "libfspluginbrowse.dll";

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr ddbm_list_lockbox_hosts_sql(string lockbox_dir, out IntPtr vallist);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool agent_find_env_item(IntPtr env_list, string find_name, out IntPtr var_value);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_next_env_item(IntPtr env_list, out IntPtr var_name, out IntPtr var_value);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_next_fstab_item(IntPtr fstab_list, out IntPtr mount_point);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr agent_get_next_dirlist_item(IntPtr dir_list, out IntPtr file_name);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_format_recover_time(ulong time, out IntPtr browse_time_str);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_backup_level(IntPtr ep, out IntPtr backup_level);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_data(IntPtr ep, out IntPtr name, out IntPtr raw_name, out IntPtr size, out IntPtr backup_time, ref bool is_container, ref bool is_pit);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_index_path(IntPtr ep, out IntPtr index_path);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_file_index_path(IntPtr ep, out IntPtr file_index_path);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_index_path_decoded(IntPtr ep, out IntPtr index_path);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_name(IntPtr ep, out IntPtr name, out IntPtr raw_name);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_writer_guid_string(IntPtr ep, out IntPtr guid);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_next_value(IntPtr vallist, out IntPtr value);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_dependents_info(IntPtr ep, out IntPtr writer_id, out IntPtr logical_path, out IntPtr component_name, out IntPtr dependency_logicalPath);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_app_attr(IntPtr ep, string attr_name, out IntPtr attr_value);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_rollover_mmdb_ssid(string client, string saveset, UInt64 browse_time, out IntPtr ssid);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_display_client_names(UInt32 app_domain, out IntPtr client_list);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_mmdb_ssid(string client, string saveset, UInt64 browse_time, out IntPtr ssid);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr fsplugin_get_vallist_value(IntPtr vallist, out IntPtr value);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void pit_get_info(IntPtr ep, ref bool isMounted, out IntPtr snapid);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_component_name(IntPtr ep, out IntPtr component_name);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool is_saveset_version_glr_compatible(string server, string ssid, [MarshalAs(UnmanagedType.LPWStr)] out string compatible_message);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void idxbrowse_get_entry_cover_savetimes(IntPtr ep, out IntPtr cover_savetimes);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool is_saveset_glr_compatible(IntPtr ep, string client, string server, string save_set, out IntPtr incompatible_ssids);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_mssql_index_Lfile_list(IntPtr ep, out IntPtr file_list);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_mssql_index_Lfile_list2(string indexPath, uint saveTime, out IntPtr file_list);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_dd_file_tag_from_xattr(long savetime, string subspace, out IntPtr filetag);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_get_instance_name_for_aag(string aag_name, string client_name, string lib_path, string lockbox_dir,
            string device_host, string device_path, string ddboost_user, out IntPtr instance_name);

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr idxbrowse_is_cloud_tiered(long saveTime, ref bool cloudTiered);
    }
}

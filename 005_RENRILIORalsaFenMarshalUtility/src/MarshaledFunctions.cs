/*
 * Declares the managed entry points into three native libraries, so .NET code can reach host
 * checks, server and port lookups, backup index browsing, disk mounting and index search. The
 * class keeps no state. Each extern maps to one native export, and the attributes on it fix the
 * calling convention, the string encoding and whether the OS error code is kept. Many calls return
 * raw IntPtr values, which the caller must convert to managed data and hand back to the native
 * side for release. Search results are walked by passing a result pointer to the getMSR_
 * accessors, and search criteria are read through the getMSC_ accessors.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RENRILIO.RalsaFen.MarshalUtility
{
    /// <summary>
    /// This class is the interop layer that allows managed RalsaFen code to call
    /// unmanaged helper functions, most of which live in NativeMarshalHelpers.dll.
    /// </summary>
    public class MarshaledFunctions
    {
        /// <summary>
        /// Reads a bound from an opaque native criteria handle. The result is unsigned, so a large
        /// stored value stays positive here, but it may not fit a signed Int64 parameter.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static ulong getMSC_modificationDateLowerBound(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static ulong getMSC_modificationDateUpperBound(IntPtr searchCriteria);

        /// <summary>
        /// RalsaFen's search functions, such as the wildcard comparison function. The user
        /// provides their own implementation of the search functions and passes those functions
        /// to SearchIndex. 
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="name">The name to apply the wildcard search criteria against.</param>
        /// <returns>true if name matched the search criteria; false otherwise.</returns>
        public delegate bool WildcardComparisonCallback(string searchCriteria,
            string name);

        /// <summary>
        /// The value list is a native object. Only its pointer crosses the boundary, and managed
        /// code never reads its layout.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr idxbrowse_free_vl(IntPtr vallist);

        /// <summary>
        /// Each call returns the next entry through the out parameter. The returned IntPtr is kept
        /// apart from the value, so the caller checks both.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr idxbrowse_get_next_value(IntPtr vallist, out IntPtr value);

        /// <summary>
        /// The native side fills client_list. It is passed by ref so a caller-chosen starting
        /// value, such as IntPtr.Zero, reaches native code.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr idxbrowse_get_client_list(string server, ref IntPtr client_list);

        /// <summary>
        /// Both credentials come back as native string pointers, not managed strings. The caller
        /// has to copy them with Marshal.PtrToStringUni and handle their release.
        /// </summary>
        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static bool getUserNameandPassword(string server, string client, ref IntPtr username, ref IntPtr password);

        [DllImport("libfspluginbrowse.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public extern static bool isSamehost(string ptrHost1, string ptrHost2);

        /// <summary>
        /// MarshalAs LPStr sends both names as ANSI char pointers. The bool parameter and the bool
        /// return each marshal as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("libnmmpsmgmtsqlutility.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool isSQLAlwaysOnWrapper([MarshalAs(UnmanagedType.LPStr)] string strSQLServerName, [MarshalAs(UnmanagedType.LPStr)] string strDBName, bool bPrintMessage);

        /// <summary>
        /// Every member is static, so an instance carries no state.
        /// </summary>
        public MarshaledFunctions()
        {
        }

        private const int NT_NAMESPACE = 2;

        #region External Methods
        /// <summary>
        /// SetLastError lets a caller read the native error code afterwards through
        /// Marshal.GetLastWin32Error, before another interop call overwrites it.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public static extern void LgInit();

        /// <summary>
        /// The admin flag comes back through the ref Boolean, marshaled as a 4-byte BOOL. The
        /// IntPtr return is separate from that flag.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr IsUserNWAdmin(string strServer, ref Boolean isNwAdmin);

        [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern Boolean IsUserAdmin();

        /// <summary>
        /// No CharSet or CallingConvention is given, so the platform default convention applies.
        /// The hostname must already be a native string pointer, for example from
        /// Marshal.StringToHGlobalAnsi, and the caller frees it afterwards.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public static extern Boolean IsValidHostName(IntPtr hostname);

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public static extern Boolean IsWin2008Os();

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public static extern Boolean IsWin2008R2OsAndCSVSrvRunning();

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public static extern void VallistFree(IntPtr vlp);

        /// <summary>
        /// Internal, so only this assembly can query save-set names through these two checks. Each
        /// takes a native string pointer the caller allocates and frees.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl)]
        internal extern static bool IsOwSaveSet(IntPtr ssname);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl)]
        internal extern static bool IsSowSaveSet(IntPtr ssname);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl)]
        internal extern static Boolean IsMyName(IntPtr host);

        /// <summary>
        /// The native list arrives through ret, and the int return is the separate status or count
        /// value.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static int BuildServerList(ref IntPtr ret);

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        public extern static IntPtr IsNwServerRunning(IntPtr strServer);

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static IntPtr FindNsrDir();

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static IntPtr FindNsrTmpDir();

        /// <summary>
        /// The client is passed by ref so native code can both read the pointer given and replace
        /// it.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static IntPtr NsrPortsSystem(IntPtr system,
            ref IntPtr client);

        /// <summary>
        /// Returns the length of a native UTF-8 string. With it a caller can copy exactly that many
        /// bytes with Marshal.Copy and decode them with Encoding.UTF8.GetString.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static int GetUnmanagedUtf8StringLength(IntPtr str_ptr);

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static IntPtr GetLocalHost();

        /// <summary>
        /// A StringBuilder marshals as a writable buffer. Its Capacity must be set large enough
        /// before the call, because native code writes into it in place as ANSI text, the default
        /// here.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static IntPtr GetPorts(int nMode, StringBuilder sbPorts);

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static IntPtr SetPorts(int nMode,
            IntPtr pClient, String pchPortRange);

        /// <summary>
        /// Passes a pointer back to the native library so it can release it there, alongside
        /// FreeMsgPointer below. Managed code must not free such pointers with Marshal.FreeHGlobal
        /// or FreeCoTaskMem.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static void FreePointer(IntPtr p);

        [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
        public extern static void FreeMsgPointer(IntPtr p);

        /// <summary>
        /// With a string return type, the marshaler copies the native result into a managed string
        /// and then frees the native buffer with CoTaskMemFree. That frees the memory the native
        /// function returned.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public extern static string GetRalsaFenServer(String strClient);

        /// <summary>
        /// The encoded result is left as a native pointer in the out parameter. The caller decodes
        /// it with Marshal.PtrToStringUni and passes it on for release. URLDecode below works the
        /// same way.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static void URLEncode(String in_str, out IntPtr encoded);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static void URLDecode(String in_str, out IntPtr decoded);

        /// <summary>
        /// The canonical name comes back through the out parameter. The returned IntPtr is a
        /// separate result the caller checks.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr getcanonical_client_name(String server, String client, out IntPtr canonical_name);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr bbbglr_DetachVirtualDisk(String path);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr bbbglr_GetVirtualDiskPhysicalDiskIndex(String path, out int physicalDiskIndex);

        /// <summary>
        /// The siOptions array marshals as an array of wide-string pointers with no length
        /// attached, so siOptionsLen must equal siOptions.Length. For example, an array of two
        /// options needs 2. The opaquedata filled in here is what bbbglr_unmount takes later.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr bbbglr_mount(String server, String client, String ssids, Boolean isGLR, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] String[] siOptions, Int32 siOptionsLen, out IntPtr mountPath, ref IntPtr opaquedata);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr bbbglr_unmount(IntPtr opaquedata);

        /// <summary>
        /// mounted_count reports how many volumes were mounted, apart from the IntPtr return.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr bbbglr_MountVolumes(String physical_path, String mount_path_root, out Int32 mounted_count);

        /// <summary>
        /// All text goes across as UTF-16. The two callbacks are raw function pointers, so the
        /// delegates behind them must outlive the call. The Int64 bounds are passed exactly as
        /// given, and the two Boolean flags marshal as 4-byte BOOLs.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr SearchIndex(
            string ralsafen_server,
            string ralsafen_client,
            string search_string,
            int search_type,
            int object_type,
            string document_author,
            string document_title,
            Int64 document_size,
            string document_path,
            Boolean include_creation_date_in_search_results,
            Boolean include_modification_date_in_search_results,
            Int64 backup_time_lower_bound,
            Int64 backup_time_upper_bound,
            Int64 creation_date_lower_bound,
            Int64 creation_date_upper_bound,
            Int64 modification_date_lower_bound,
            Int64 modification_date_upper_bound,
            IntPtr search_results_callback,
            IntPtr wildcard_comparison_callback);

        /// <summary>
        /// The marshaler frees the returned buffer with CoTaskMemFree after copying it, just as for
        /// GetRalsaFenServer.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static string getTopSearchResult();

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static Int32 getSearchResultsCount();

        /// <summary>
        /// Returns a native result handle for the given index. The getMSR_ accessors below take
        /// such a handle.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr getSearchResultPtrByIndex(Int32 search_result_index);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static Boolean deleteSearchResult(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static Boolean deleteTopSearchResult();

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static void beginSearchResultRetrieval();

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static void endSearchResultRetrieval();

        /// <summary>
        /// Each getMSR_ accessor reads one field of a native search result. The IntPtr variants
        /// return native strings, which the caller converts with Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr getMSR_nodeName(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr getMSR_nodePath(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static Boolean getMSR_isContainer(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr getMSR_filename(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static Int32 getMSR_objectType(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr getMSR_saveTime(IntPtr searchResults);

        /// <summary>
        /// Returns the save time as a plain 64-bit integer, so no pointer handling is needed,
        /// unlike getMSR_saveTime.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static Int64 getMSR_unixTime(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static IntPtr getMSR_Title(IntPtr searchResults);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static void stopSearchInProgress();

        /// <summary>
        /// The getMSC_ string accessors marshal their returns as managed strings, so the marshaler
        /// copies each result and frees the native copy. The date bounds below are returned as
        /// unsigned 64-bit values.
        /// </summary>
        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static string getMSC_searchString(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static string getMSC_objectType(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static string getMSC_Author(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static string getMSC_Title(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static string getMSC_Size(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static UInt64 getMSC_creationDateLowerBound(IntPtr searchCriteria);

        [DllImport("NativeMarshalHelpers.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public extern static UInt64 getMSC_creationDateUpperBound(IntPtr searchCriteria);
        #endregion External Methods
    }
}

/*
 * Declares managed mirrors of native data: a sequential list node, combinable flag bits, a
 * type-code enum and an error record that NwErrInfo reads with Marshal.PtrToStructure.
 */
using System;
using System.Runtime.InteropServices;

namespace RENRILIO.RalsaFen.MarshalUtility
{
    public class DataTypes
    {
        [StructLayout(LayoutKind.Sequential)]
        public class vallist
        {
            public IntPtr next;
            public IntPtr chValue;
        };

        /// <summary>
        /// Bits combine, so backup-selectable and visible together is 1 | 4 = 5.
        /// </summary>
        [Flags()]
        public enum VssFlags
        {
            E_VSS_SELECTBACKUP = 1,
            E_VSS_SELECTRESTORE = 2,
            E_VSS_VISIBLE = 4
        };

        public enum VssType
        {
            E_VSS_UNKNOWN = -1,
            E_VSS_ROOT = 0,
            E_VSS_WRITER = 2,
            E_VSS_COMPONENT = 3,  //the old "database"
            E_VSS_WRITER_GROUP = 4,
            E_VSS_COMPONENT_FILE = 5,
            E_VSS_VOLUME = 6,
            E_VSS_VOLUME_REPARSE_POINT = 7,
        };

        public struct errinfo
        {
            public int errnum;
            public IntPtr errstr;
        };
    }
}

using System;
using System.Runtime.InteropServices;
namespace RENRILIO.RalsaFen.PlugInUtility {
    /// <summary>
    /// This class is a representation of several items from the http://msdn.microsoft.com
    /// website.
    /// 
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/shell/programmersguide/shell_adv/iconhandler.asp
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/shell/reference/structures/shfileinfo.asp
    /// Icon extraction
    /// </summary>
    public class ShellInterop 
    {
        /// <summary>
        /// P/Invoke wrappers for the Win32 shell icon API.
        /// </summary>
        public class Win32 
        {
            #region structures

            /// <summary>
            /// The field layout and the fixed string sizes must match the native SHFILEINFO,
            /// because SHGetFileInfo writes into it by size.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct SHFILEINFO 
            {
                public IntPtr hIcon;
                public IntPtr iIcon;
                public uint dwAttributes;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
                public string szDisplayName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
                public string szTypeName; 
            };

            #endregion
            #region enum

            /// <summary>
            /// Flag values passed to SHGetFileInfo. They combine by bitwise OR, and SHGFI_LARGEICON
            /// is 0, the default.
            /// </summary>
            public enum SHGFI 
            {
                SHGFI_ICON              = 0x000000100,     // get icon
                SHGFI_DISPLAYNAME       = 0x000000200,     // get display name
                SHGFI_TYPENAME          = 0x000000400,     // get type name
                SHGFI_ATTRIBUTES        = 0x000000800,     // get attributes
                SHGFI_ICONLOCATION      = 0x000001000,     // get icon location
                SHGFI_EXETYPE           = 0x000002000,     // return exe type
                SHGFI_SYSICONINDEX      = 0x000004000,     // get system icon index
                SHGFI_LINKOVERLAY       = 0x000008000,     // put a link overlay on icon
                SHGFI_SELECTED          = 0x000010000,     // show icon in selected state
                SHGFI_ATTR_SPECIFIED    = 0x000020000,     // get only specified attributes
                SHGFI_LARGEICON         = 0x000000000,     // get large icon
                SHGFI_SMALLICON         = 0x000000001,     // get small icon
                SHGFI_OPENICON          = 0x000000002,     // get open icon
                SHGFI_SHELLICONSIZE     = 0x000000004,     // get shell size icon
                SHGFI_PIDL              = 0x000000008,     // pszPath is a pidl
                SHGFI_USEFILEATTRIBUTES = 0x000000010      // use passed dwFileAttribute
            };

            public const uint SHGFI_ICON              = 0x000000100;     // get icon
            public const uint SHGFI_LARGEICON         = 0x000000000;     // get large icon
            public const uint SHGFI_SMALLICON         = 0x000000001;     // get small icon

            #endregion
            #region flags

            #endregion

            [DllImport("shell32.dll")]
            public static extern IntPtr SHGetFileInfo(
                string pszPath,
                uint dwFileAttributes,
                ref SHFILEINFO psfi,
                uint cbSizeFileInfo,
                SHGFI uFlags
                );

            [DllImport("user32")]
            public static extern int DestroyIcon(IntPtr hIcon);

            /// <summary>
            /// Returns a small icon, the open variant when bSelected is true. Returns null when the
            /// shell call fails. The caller owns and disposes the result.
            /// </summary>
            public static System.Drawing.Icon GetIcon(string pszPath, bool bSelected) 
            {
                SHFILEINFO shellInfo = new SHFILEINFO();

                // load the icon we are interested in
                SHGFI flags = (bSelected ? (SHGFI)(SHGFI_ICON|SHGFI_SMALLICON|(uint)SHGFI.SHGFI_OPENICON) : (SHGFI)(SHGFI_ICON|SHGFI_SMALLICON));

                // Without SHGFI_SYSICONINDEX, a zero return means failure, and hIcon is then not
                // valid.
                IntPtr hImg = SHGetFileInfo(pszPath, 0, ref shellInfo, (uint)Marshal.SizeOf(shellInfo), flags);
                if (hImg == IntPtr.Zero) return null;

                // load the icon from the icon handle
                System.Drawing.Icon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(shellInfo.hIcon).Clone();

                //........From MSDN...................................
                // DestroyIcon is required so that the icon (a unmanaged resource) can be freed.
                // After DestroyIcon is called, the icon becomes unusable.
                // As a consequence, the destruction of this instance needs to occur after the source
                // is converted.
                //....................................................
                DestroyIcon(shellInfo.hIcon);

                return icon;
            }

            /// <summary>
            /// Uses the system directory as a sample folder to get the generic folder icon.
            /// </summary>
            public static System.Drawing.Icon GetSystemDirectoryIcon(bool bSelected)
            {
                return GetIcon(Environment.SystemDirectory, bSelected);
            }
        }
    }
}

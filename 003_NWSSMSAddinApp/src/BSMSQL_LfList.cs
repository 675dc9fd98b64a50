using System;
using System.Runtime.InteropServices;

namespace NWSSMSAddinApp
{
    /// <summary>
    /// One node of the native list of a database's logical files.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct BSMSQL_LfList
    {
        public IntPtr m_pNext;
        public string m_szLFileName;
        public string m_szFileGroupName;
        public string m_szOsPath;
        public UInt64 m_nSize;
    }
}

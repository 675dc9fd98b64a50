/*
 * Bit flags that EseUtil.Execute tests to add command-line switches.
 */
namespace EseUtilsHelper
{
    public enum EseUtilOptions
    {
        DumpDatabaseHeader = 2,
        DumpLogFileHeader = 4,
        SuppressLogo = 8,
    }
}

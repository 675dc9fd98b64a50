/*
 * Supplies the process's raw command line and its executable name separately.
 */
namespace LannoNex.BrandSelector.Domain.Abstract
{
    public interface ICmdLineProvider
    {
        string GetFullCommandLine();
        string GetExeName();
    }
}

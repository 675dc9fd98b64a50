// Stand-in for SSMS's ServiceCache: the shell's automation model and service provider, which SSMS
// sets when it loads its packages; whoever plays the host here sets them.
using System;
using EnvDTE80;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    public static class ServiceCache
    {
        public static DTE2 ExtensibilityModel { get; set; }
        public static IServiceProvider ServiceProvider { get; set; }
    }
}

using System.Reflection;
using MountService.Common;

namespace RENRILIO.RalsaFen.VFSMountServicePlugIn
{
    public class VFSPluginAppModule : BaseAppModule
    {

        /// <summary>
        /// The module is named after this assembly's simple name, and that name is also passed on
        /// as the plugin name.
        /// </summary>
        public VFSPluginAppModule() : base(Assembly.GetExecutingAssembly().GetName().Name) { }

        /// <summary>
        /// Get the plugin info
        /// </summary>
        /// <returns></returns>
        public override IPluginInfo GetPluginInfo()
        {
            // Each call builds a new plugin instance, but all of them share the static helper.
            return new VFSMountPlugin(base.Name);
        }

        /// <summary>
        /// Is the module loadable
        /// </summary>
        /// <returns></returns>
        public override bool IsLoadable()
        {
            return true;
        }
    }
}

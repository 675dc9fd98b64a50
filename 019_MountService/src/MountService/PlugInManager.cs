using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MountService.Common;

namespace MountService
{
    /// <summary>
    /// Finds the mount plug-ins: every IAppModule in the assemblies beside the service whose
    /// IsLoadable is true gives one plug-in, kept by the mount type it serves.
    /// </summary>
    public class PlugInManager
    {
        public static readonly PlugInManager Instance = new PlugInManager();

        private readonly Dictionary<string, IMountPlugin> mPlugIns = new Dictionary<string, IMountPlugin>();

        public IEnumerable<IMountPlugin> PlugIns
        {
            get { return mPlugIns.Values; }
        }

        /// <summary>
        /// False when no plug-in was found.
        /// </summary>
        public bool LoadPlugIns()
        {
            Logger.LogUtil.Trace("Enter");
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    foreach (Type t in Assembly.LoadFrom(file).GetTypes().Where(t => !t.IsAbstract && typeof(IAppModule).IsAssignableFrom(t)))
                    {
                        IAppModule module = (IAppModule)Activator.CreateInstance(t);
                        BaseMountPlugin plugin = module.IsLoadable() ? module.GetPluginInfo() as BaseMountPlugin : null;
                        if (plugin != null)
                        {
                            Logger.LogUtil.Info("PlugIn " + plugin.Name + " serves mount type " + plugin.MountType);
                            mPlugIns[plugin.MountType] = plugin;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Not an assembly, or one whose types cannot be loaded here.
                    Logger.LogUtil.Debug(file + ": " + e.Message);
                }
            }
            Logger.LogUtil.Trace("Exit. PlugIns=" + mPlugIns.Count);
            return mPlugIns.Count > 0;
        }

        public bool IsMountType(string mountType)
        {
            return mountType != null && mPlugIns.ContainsKey(mountType);
        }

        /// <summary>
        /// The plug-in for mountType, initialized; false when there is none or it fails to initialize.
        /// </summary>
        public bool GetAndInitPlugin(string mountType, ref IMountPlugin plugin)
        {
            if (!IsMountType(mountType))
            {
                return false;
            }
            plugin = mPlugIns[mountType];
            return plugin.Initialize();
        }
    }
}

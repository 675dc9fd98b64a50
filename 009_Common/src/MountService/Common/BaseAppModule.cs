namespace MountService.Common
{
    /// <summary>
    /// Base of a plug-in assembly's entry class, which the service finds and asks for the plug-in.
    /// </summary>
    public abstract class BaseAppModule : IAppModule
    {
        protected BaseAppModule(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }

        public abstract IPluginInfo GetPluginInfo();

        public abstract bool IsLoadable();
    }
}

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// The "APPLICATIONS" node of a client tree, under which the application writers are listed.
    /// </summary>
    public abstract class RestoreWriterGroupBase : ParentNode
    {
        public RestoreWriterGroupBase(string name, string rawName, ParentNode parent, RootNode root)
            : base(name, rawName, parent, root)
        {
        }
    }
}

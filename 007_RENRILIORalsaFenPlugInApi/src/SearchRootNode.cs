namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Root of the search results: one child subtree per backup time (BackupTime), each holding
    /// the hits of that backup under their original paths.
    /// </summary>
    public abstract class SearchRootNode : RootNode
    {
        public SearchRootNode(string name, string rawName, TaskSession session)
            : base(name, rawName, session)
        {
        }
    }
}

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Top of a session's tree. It has no parent and is its own root, so every node reaches the
    /// session through Root.Session.
    /// </summary>
    public abstract class RootNode : ParentNode
    {
        private TaskSession session;

        public RootNode(string name, string rawName, TaskSession session)
            : base(name, rawName, null, null)
        {
            this.session = session;
            nodeRoot = this;
        }

        public TaskSession Session { get { return session; } }
    }
}

namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// The part a node plays in the exclusion tree: it only connects its children, or it
    /// includes or excludes its subtree.
    /// </summary>
    public enum NodeType
    {
        Connecting,
        Inclusive,
        Exclusive,
        type_standard = Connecting
    }
}

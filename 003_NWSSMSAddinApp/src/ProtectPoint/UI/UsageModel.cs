namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// Simple: versions come from the snapshot list alone. Hybrid: streamed (VDI) versions are loaded as well.
    /// </summary>
    public enum UsageModel
    {
        Simple,
        Hybrid
    }
}

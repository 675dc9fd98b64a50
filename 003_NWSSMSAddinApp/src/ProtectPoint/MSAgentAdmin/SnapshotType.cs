namespace NWSSMSAddinApp.ProtectPoint.MSAgentAdmin
{
    /// <summary>
    /// The snapshot types msagentadmin list prints on a VERSION_SNAPSHOT_TYPES line, by their printed names.
    /// </summary>
    public enum SnapshotType
    {
        VMAX,
        DataDomain,
        RecoverPoint,
        VMDirect
    }
}

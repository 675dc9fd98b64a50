namespace NWSSMSAddinApp.ProtectPoint
{
    public enum PPRestoreType
    {
        Regular,
        Mount,
        LiveMount
    }
}

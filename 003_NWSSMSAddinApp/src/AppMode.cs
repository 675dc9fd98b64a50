namespace NWSSMSAddinApp
{
    public enum AppMode
    {
        DD,
        ProtectPoint,
        VM
    }
}

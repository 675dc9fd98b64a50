namespace NWSSMSAddinApp.Common.Model
{
    public enum LoadStatus
    {
        New,
        Cached,
        Loading,
        Loaded
    }
}

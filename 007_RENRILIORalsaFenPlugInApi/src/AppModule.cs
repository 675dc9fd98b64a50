namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// The plug-in module a session belongs to; the session only keeps it (TaskSession.Module).
    /// </summary>
    public class AppModule
    {
    }
}

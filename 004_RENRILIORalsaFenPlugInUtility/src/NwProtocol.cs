namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// Names of the attribute value types, indexed by type code (6 is a string).
    /// </summary>
    public static class NwProtocol
    {
        public const int TYPE_BOOL = 1;
        public const int TYPE_INT = 2;
        public const int TYPE_TIME = 4;
        public const int TYPE_STRING = 6;

        public static readonly string[] typeNames = { "none", "bool", "int", "long", "time", "list", "string" };
    }
}

namespace SQLUtilNS
{
    /// <summary>
    /// An instance's default folders for new data and log files.
    /// </summary>
    public class SQLDefaultPath
    {
        public string data;
        public string log;
    }
}

namespace SQLUtilNS
{
    /// <summary>
    /// A database's name, size and creation date as sp_helpdb reports them.
    /// </summary>
    public class SQLDB
    {
        public string name;
        public string size;
        public string creationTime;
    }
}

using System;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.Common.UI
{
    public class NWSqlDatabaseEventArgs : EventArgs
    {
        public NWSqlDatabaseEventArgs(NWSqlDatabase database)
        {
            Database = database;
        }

        public NWSqlDatabase Database { get; private set; }
    }
}

/*
 * Holds the attributes gathered by an import as settable properties and prints them to the console
 * in one fixed order. The three DataDomain arrays are joined with commas. Of the six flags, only
 * BackupViaBlockBasedBackup always prints; the other five print only when true, so a false value
 * leaves no line at all.
 */
using System;
using System.IO.Pipes;
using System.Management.Automation;
using System.Xml.XPath;
using System.Xml.Serialization;
using BelneTro.BackupData;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.SQLite;

namespace BelneTro.ImportData
{
    public class ImportJobOutput
    {
        /// <summary>
        /// PrintSummary passes these three arrays to string.Join, which throws
        /// ArgumentNullException on a null array, so all three must be assigned before it is
        /// called.
        /// </summary>
        public string[] DataDomainUser { get; set; }
        public string[] DataDomainHost { get; set; }
        public string[] DataDomainHostPath { get; set; }
        public string ServerOrderList { get; set; }
        public bool BackupViaBlockBasedBackup { get; set; }
        public bool BackupPreferred { get; set; }
        public bool BackupPassive { get; set; }
        public bool BackupActive { get; set; }
        public bool RestoreFromDataDomain { get; set; }
        public bool IncludeStandaloneDatabases { get; set; }
        public string ClientName { get; set; }
        public string DebugLevel { get; set; }
        public string LockBoxPath { get; set; }
        public string DataDomainFibreChannelHost { get; set; }
        public int DeleteDebugLogsInDays { get; set; }
        public string Retention { get; set; }

		public void PrintSummary()
        {
            // The leading and trailing newlines frame the block, and the Retention line adds one
            // more newline to close it.
            Console.WriteLine("\nSummary of imported attributes : \n");

            // An array of "a" and "b" prints as "DataDomainUser = a,b", and an empty array prints
            // nothing after the equals sign.
            Console.WriteLine("DataDomainUser = " + string.Join(",", DataDomainUser));
            Console.WriteLine("DataDomainHost = " + string.Join(",", DataDomainHost));
            Console.WriteLine("DataDomainHostPath = " + string.Join(",", DataDomainHostPath));
            Console.WriteLine("ServerOrderList = " + ServerOrderList);
            Console.WriteLine("BackupViaBlockBasedBackup = " + BackupViaBlockBasedBackup.ToString());
            // These flags can only ever print as "= True", whereas BackupViaBlockBasedBackup
            // prints either True or False.
            if (BackupPreferred) Console.WriteLine("BackupPreferred = " + BackupPreferred.ToString());
            if (BackupPassive) Console.WriteLine("BackupPassive = " + BackupPassive.ToString());
            if (BackupActive) Console.WriteLine("BackupActive = " + BackupActive.ToString());
            if (RestoreFromDataDomain) Console.WriteLine("RestoreFromDataDomain = " + RestoreFromDataDomain.ToString());
            if (IncludeStandaloneDatabases) Console.WriteLine("IncludeStandaloneDatabases = " + IncludeStandaloneDatabases.ToString());
            Console.WriteLine("ClientName = " + ClientName);
            Console.WriteLine("DebugLevel = " + DebugLevel);
            Console.WriteLine("LockBoxPath = " + LockBoxPath);
            Console.WriteLine("DataDomainFibreChannelHost = " + DataDomainFibreChannelHost);
            Console.WriteLine("DeleteDebugLogsInDays = " + DeleteDebugLogsInDays);
            Console.WriteLine("Retention = " + Retention + "\n");
        }
    }
}

/*
 * Copies four properties of a PowerShell object into typed properties in the constructor; the
 * private setters keep them fixed after that.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace BelneTro
{
    /// <summary>
    ///  Exchange Database info class contains databse metadata information from cmdlet "GET-MailboxDatabase -Status:$true".
    /// </summary>
    public class DatabaseInformation
    {
        /// <summary>
        /// Each property is looked up by name and cast directly. A value of another type throws
        /// InvalidCastException, and a null Guid value throws on unboxing, while a null string is
        /// accepted.
        /// </summary>
        public DatabaseInformation(PSObject obj)
        {
            Guid=(Guid)obj.Properties["Guid"].Value;
			Identity=(String)obj.Properties["Identity"].Value;
			EdbFilePath=(String)obj.Properties["EdbFilePath"].Value;
			LogFolderPath=(String)obj.Properties["LogFolderPath"].Value;
        }

        #region <Public Properties>

        public Guid Guid { get; private set; }

        public string Identity { get; private set; }

        public string EdbFilePath { get; private set; }

        public string LogFolderPath { get; private set; }

        #endregion
    }
}

/*
 * Declares the storage host, path and user parameters shared by the storage cmdlets, and checks
 * them before a job runs. The host, path and user arrays are matched by index. The validation
 * method turns a single path or user into one entry per host, or ends the command when the counts
 * cannot be matched. The backup cmdlet calls that validation in EndProcessing before
 * ProcessCommand. ProcessCommand fills in a client name from the local machine when none was
 * given, then passes the job to the base implementation.
 */
using System;
using System.Management.Automation;
using BelneTro.Properties;
using System.Net.NetworkInformation;

namespace BelneTro
{
    public abstract class CommonDDCmdlet : CommonCmdlet 
    {        
        /// <summary>
        /// Each entry is one storage host. After validation, DataDomainHostPath and DataDomainUser
        /// hold exactly one entry per host at the same index.
        /// </summary>
        [AliasAttribute("S", "SH", "DDHost", "StorageHost")]
        [ParameterAttribute(Mandatory = true, HelpMessageResourceId = "StorageHostHelpMessage", ValueFromPipelineByPropertyName = true, HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public string[] DataDomainHost { get; set; }
        
        [AliasAttribute("DevicePath", "StoragePath", "StorageHostPath", "DataDomainPath")]
        [ParameterAttribute(Mandatory = true, HelpMessageResourceId = "StorageHostPathHelpMessage", ValueFromPipelineByPropertyName = true, HelpMessageBaseName = "BelneTro.Properties.Resources")]        
        public string[] DataDomainHostPath { get; set; }
        
        [AliasAttribute("DDUser", "StorageUser")]
        [ParameterAttribute(Mandatory = true, HelpMessageResourceId = "StorageUserHelpMessage", ValueFromPipelineByPropertyName = true, HelpMessageBaseName = "BelneTro.Properties.Resources")]        
        public string[] DataDomainUser { get; set; }

        [AliasAttribute("LB", "LBPath")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string LockBoxPath { get; set;}

        /// <summary>
        /// Virtual and abstract members are supplied by derived cmdlets; the backup cmdlet
        /// overrides the last two to add parameter attributes such as a range check and a mandatory
        /// flag.
        /// </summary>
        public virtual SwitchParameter ExcludeClientNameResolution { get; set; }

        public virtual int DeleteDebugLogsInDays { get; set; }

        public abstract string ClientName { get; set; }

        //Fill an array with a common values
        private string[] FillArray(string value, int count)
        {
            // Repeats one value count times; for example, value "p" with count 3 gives
            // ["p","p","p"]. A count of zero gives an empty array. It is only called with the host
            // count, which is at least one by that point.
            string[] array = new string[count];
            for (int index = 0; index < count; index++)
            {
                array[index] = value;
            }

            return array;
        }

        /// <summary>
        /// Validates the DataDomain parameters, if the values passed in
        /// are valid
        /// </summary>
        protected void ValidateDataDomainParameters()
        {
            // ThrowTerminatingError throws, so the padding logic below only runs when all three
            // arrays are non-null and non-empty.
            if (DataDomainHost == null || DataDomainHost.Length == 0)
            {
                ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.EmptyDataDomainHostList),
                    "ExchangeFailure-EmptyDataDomainHostList",
                    ErrorCategory.InvalidArgument, this));
            }

            if (DataDomainHostPath == null || DataDomainHostPath.Length == 0)
            {
                ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.EmptyDataDomainHostList),
                    "ExchangeFailure-EmptyDataDomainHostPathList",
                    ErrorCategory.InvalidArgument, this));
            }

            if (DataDomainUser == null || DataDomainUser.Length == 0)
            {
                ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.EmptyDataDomainUserList),
                    "ExchangeFailure-EmptyDataDomainUserPathList",
                    ErrorCategory.InvalidArgument, this));
            }

            //The parameters can have same DD host, but different paths and same user
            //or same host with different paths and users, or combination
            //If we have multiple hosts but single value for path or user, the
            //array needs to be padded with hte same single value so the code
            //can assume an array of correct length
            if (DataDomainHost.Length != DataDomainHostPath.Length)
            {
                // A single path is shared by every host: hosts [h1,h2] with paths [p] become paths
                // [p,p]. Any other mismatch, such as two hosts with three paths, ends the command.
                if (DataDomainHostPath.Length == 1)
                {
                    DataDomainHostPath = FillArray(DataDomainHostPath[0], DataDomainHost.Length);
                }
                else
                {
                    ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.MismatchedDataDomainHostPathList),
                        "ExchangeFailureMismatchedDataDomainHostPathList",
                        ErrorCategory.InvalidArgument, this));
                }
            }

            // The same rule applies to users, again compared against the host count. One user is
            // repeated per host, while a different non-matching count ends the command.
            if (DataDomainHost.Length != DataDomainUser.Length)
            {
                if (DataDomainUser.Length == 1)
                {
                    DataDomainUser = FillArray(DataDomainUser[0], DataDomainHost.Length);
                }
                else
                {
                    ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.MismatchedDataDomainUserList),
                        "ExchangeFailureMismatchedDataDomainUserList",
                        ErrorCategory.InvalidArgument, this));
                }
            }    
        }

        protected override void ProcessCommand(BaseJob job)
        {
            //If user didnt provide client only then find it
            if (ClientName == null)
            {
                // The name is built as host.domain from the local machine's IP properties and
                // lowercased; for example, host "MBX01" and domain "corp.local" give
                // "mbx01.corp.local".
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string hostName = IPGlobalProperties.GetIPGlobalProperties().HostName;

                string exchangeClientName = hostName + "." + domainName;
                ClientName = exchangeClientName.ToLowerInvariant();
                WriteVerbose("Using client host name " + ClientName);
            }

            // The base implementation runs only after ClientName is set, whether it was supplied
            // or derived here.
            base.ProcessCommand(job);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Text;
using BelneTro.Properties;
using System.Linq;
using System.Net.NetworkInformation;

using System.Data.SQLite;


using BelneTro.BackupData;

namespace BelneTro.Backup
{
    /// <summary>
    /// The backup cmdlet converges all of the C# code
    /// to perform an exchange backup.
    /// </summary>
    [OutputTypeAttribute(typeof(ExchangeBackup))]
    [Cmdlet("Backup", "Exchange")]
    public class BackupCmdlet : CommonBackupRestoreCmdlet 
    {
        #region Parameters

        /// <summary>
        /// Is this a block based backup?
        /// </summary>
        [AliasAttribute("BBB", "BlockBasedBackup")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true, Mandatory = true,
            ParameterSetName = "BlockBasedBackup",
            HelpMessageResourceId = "BlockBasedBackupHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public SwitchParameter BackupViaBlockBasedBackup { get; set; }


        /// <summary>
        /// Identity property of the backup.  If it is not specified, backup all,
        /// else backup the ones specified by the Identity.
        /// </summary>
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string[] Identity { get; set; }

        /// <summary>
        /// This is the client and DDR host parameter,
        /// use the Exchange Server FQDN.
        /// </summary>
        [AliasAttribute("C", "CN")]
        [ParameterAttribute(Mandatory = true,
            HelpMessageResourceId = "ClientNameHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources",
            ValueFromPipelineByPropertyName = true)]        
        public override string ClientName { get; set; }

        /// <summary>
        /// Tells if the backup is Full or Incremental
        /// </summary>
        [ParameterAttribute(ParameterSetName = "BlockBasedBackup")]
        public SwitchParameter Incremental { get; set; }
        
        /// <summary>
        /// Used only in the block-based parameter set.
        /// </summary>
        [AliasAttribute("FibreChannelHost", "FCHost", "DDFCHost")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true, ParameterSetName = "BlockBasedBackup")]
        public string DataDomainFibreChannelHost { get; set; }

        /// <summary>
        /// Tells how many parallel streams the backup should use.
        /// </summary>
        [AliasAttribute("Pl")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public int Parallelism { get; set; }

        /// <summary>
        /// Tells whether to enable encryption over wire or not.
        /// </summary>
        [AliasAttribute("Eow")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter EncryptionOverWire { get; set; }

        /// <summary>
        /// Tell the encryption level to use inorder to encrypt
        /// over wire.
        /// </summary>
        [AliasAttribute("El")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string EncryptionLevel { get; set; }

        /// <summary>
        /// Trace info to use for any logging and debugging traces.
        /// </summary>
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string TraceContext { get; set; }

        /// <summary>
        /// Retention is accepted only with block-based backup.
        /// </summary>
        [ParameterAttribute(ValueFromPipelineByPropertyName = true, ParameterSetName = "BlockBasedBackup",
            HelpMessageResourceId = "RetentionHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public string Retention { get; set; }

         /// <summary>
        /// Include only the preferred DAG databases for backup.
        /// </summary>
        [AliasAttribute("Preferred")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter BackupPreferred { get; set; }

        /// <summary>
        /// Include only the passive DAG databases for backup.
        /// </summary>
        [AliasAttribute("Passive")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter BackupPassive { get; set; }

        /// <summary>
        /// Include only the active DAG databases for backup.
        /// </summary>
        [AliasAttribute("Active")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter BackupActive { get; set; }

        /// <summary>
        /// include standalone databasews with Exchange 2007 SCC/CCR or with just HUB/CAS/MBX roles
        /// </summary>
        [AliasAttribute("IncludeNonDAGDB")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter IncludeStandaloneDatabases { get; set; }

        /// <summary>
        /// An ordered list of exchange server names which can be used to determine the backup preference
        /// during DAG Pas/Act backup. Only the first server in the list will be chosen for backup.
        /// Will be used in conjunction with BackupPreference values.
        /// Example : if the preferences were [Passive, Active], and the preferred servers were 
        /// [ SERVER1, SERVER2, SERVER3, SERVER4 ], then a passive copy on SERVER1 will be backed up.
        /// </summary>
        [AliasAttribute("ServerList")]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String[] ServerOrderList { get; set; }

        /// <summary>
        /// Remove the debug logs older than DebugLogsForDays days.
        /// </summary>
        [AliasAttribute("DeleteDebugLogs", "DeleteLogs")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true), ValidateRange(1, short.MaxValue)]        
        public override int DeleteDebugLogsInDays { get; set; }

        /// <summary>
        /// Exclude databases from backup.
        /// </summary>
        public List<String> ExcludedDatabase = new List<String>();

        /// <summary>
        /// Entries are copied into ExcludedDatabase in ProcessRecord. Null or empty entries are
        /// skipped with a warning.
        /// </summary>
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string[] ExcludeComponent { get; set; }

        /// <summary>
        /// Specify a file containing an index of databases to backup 
        /// </summary>
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string InputFile { get; set; }

        /// <summary>
        /// Corruption check option
        /// </summary>
        [AliasAttribute("CC")]
        [ParameterAttribute(ValueFromPipelineByPropertyName = true)]
        public string ConsistencyCheck {get;set;}
  
        #endregion

        #region Cmdlet Overrides
        /// <summary>
        /// The checks here run once before any pipeline input is read. Maintenance mode or a
        /// missing agent exe stops the cmdlet before any record is handled.
        /// </summary>
        protected override void BeginProcessing()
        {
            ExchangePushUpgrade exchangePushUpgradeObj = new ExchangePushUpgrade();
            if(exchangePushUpgradeObj.CheckIsMaintancesModeEnabled())
            {
                // This message is fixed text and is not localised.
                string message = string.Format("Push upgrade enabled maintenance mode. Hence not proceeding with Import-configFile");
                ThrowTerminatingError(new ErrorRecord(GetTerminatingException(message),
                  errorCategoryPrefix,
                  ErrorCategory.ResourceUnavailable, this));
            }

            // Exchange details are loaded before the agent path is resolved.
            GetExchangeDetails();

            // An explicit ExeFileName overrides the default install location, but it must still
            // exist on disk.
            if (ExeFileName == null)
            {
                // Use the default save agent install location            
                ExeFileName = GetDDBMSSInstallDirectory() + "\\bin\\msagentsv.exe";
            }

            // verify that the save agent exe exists
            if (!File.Exists(ExeFileName))
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.SaveAgentNotFound),
                    "ExchangeFailure-MissingMSAgentSV",
                    ErrorCategory.ResourceUnavailable, this));
            }         
                                      
        }

        /// <summary>
        /// Called once per pipeline object, so the identity, exclusion and server lists build up
        /// across all piped records. Validation and the job itself are deferred to EndProcessing.
        /// </summary>
        protected override void ProcessRecord()
        {
            if (Identity != null)
            {
                foreach (String id in Identity)
                {
                    // A null element here would throw. Only empty strings are skipped with a
                    // warning.
                    if (id.Length != 0)
                    {
                        DatabaseIdentities.Add(id);
                    }
                    else
                    {
                        WriteWarning(Resources.EmptyIdentityIgnored);
                    }
                }
            }
            if (ExcludeComponent != null)
            {
                // Unlike Identity and ServerOrderList, this check also skips null entries.
                foreach (String id in ExcludeComponent)
                {
                    if (!String.IsNullOrEmpty(id))
                    {
                        ExcludedDatabase.Add(id);
                    }
                    else
                    {
                        WriteWarning(Resources.EmptyExcludeComponentIgnored);
                    }
                }
            }

            if (ServerOrderList != null)
            {
                // Input order is kept because the first matching server in the list wins.
                foreach (String id in ServerOrderList)
                {
                    if (id.Length != 0)
                    {
                        PreferredServerOrderList.Add(id);
                    }
                    else
                    {
                        WriteWarning(Resources.EmptyServerOrderListIgnored);
                    }
                }
            }

            // At most one of preferred, passive or active may be set. Setting none is allowed.
            var includeOptions = new SwitchParameter[] { BackupPreferred, BackupPassive, BackupActive };
            if (includeOptions.Count(b => b == true) > 1)
            {
                ThrowTerminatingError(new ErrorRecord(new BackupFailureException(Resources.MultipleBackupPreference),
                "ExchangeFailure-MultipleBackupPreference", ErrorCategory.InvalidArgument, this));
            }
        }

        protected override void EndProcessing()
        {
            // Validation runs here, after all pipeline records, because the host, path and user
            // arrays may be bound from piped properties. It may pad those arrays before the job
            // reads them.
            ValidateDataDomainParameters();
            
            // The whole backup runs as one job built from the state gathered above.
            ProcessCommand(new BackupJob(this));
           
        }

        /// <summary>
        /// Routes every base-class terminating error through BackupFailureException so it carries
        /// the backup-specific message.
        /// </summary>
        protected override Exception GetTerminatingException(string message)
        {
            return new BackupFailureException(message);
        }

        protected override string GetFailureMessage()
        {
            return Resources.BackupExitFailure;
        }

        #endregion

        /// <summary>
        /// These lists are filled in ProcessRecord and read by the backup job through the cmdlet
        /// instance.
        /// </summary>
        public List<String> DatabaseIdentities = new List<String>();
        public List<String> PreferredServerOrderList = new List<String>();
    }

    /// <summary>
    /// Custom exception for reflecting failures
    /// pertaining to backup. This is so the base message can be changed
    /// as required.
    /// </summary>
    [global::System.Serializable]
    public class BackupFailureException : System.Exception
    {
        private string failureMessage;
        /// <summary>
        /// The base constructor is called without a message. The text is kept separately and
        /// returned through the Message override.
        /// </summary>
        public BackupFailureException(string message)
        {
            failureMessage = message;
        }

        //To define Serialization constructor
        protected BackupFailureException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // failureMessage must be written in GetObjectData under the same key, or
            // deserialization fails.
            failureMessage = info.GetString("failureMessage");
        }

        //To define GetObjectData override        
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("failureMessage", this.failureMessage);
        }

        public override string Message
        {
            get
            {
                // A null failureMessage falls back to the default message of Exception.
                if (failureMessage == null)
                    return base.Message;
                else
                    return failureMessage;
            }
        }
    }
}

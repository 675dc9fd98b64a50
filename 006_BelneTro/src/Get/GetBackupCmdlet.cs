using System;
using System.Management.Automation;
using System.IO;

namespace BelneTro.Get
{
    /// <summary>
    /// Lists the Exchange backups held for a client
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "ExchangeBackup")]
    [OutputType(typeof(BackupData.ExchangeBackup[]))]
    public class GetBackupCmdlet : CommonDDCmdlet
    {
        /// <summary>
        /// Both bounds are stored with a non-Unspecified kind so converting to a Unix timestamp has
        /// a defined time zone.
        /// </summary>
        private DateTime? beforeTime = null;
        private DateTime? afterTime = null;

        /// <summary>
        /// Restricts the list to block based backups
        /// </summary>
        [Parameter(ParameterSetName = "BlockBasedBackup", ValueFromPipelineByPropertyName = true, Mandatory = false, HelpMessageResourceId = "BlockBasedBackupHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources")]
        [Alias("BBB", "BlockBasedBackup")]
        public SwitchParameter BackupViaBlockBasedBackup { get; set; }


        /// <summary>
        /// Only list backups taken before this time (unspecified kinds are taken as local time)
        /// </summary>
        [Parameter]
        public DateTime? Before
        {
            get
            {
                return beforeTime;
            }
            set
            {
                // Kind is only set, not shifted: an unspecified 10:00 becomes 10:00 local time,
                // and UTC or local values pass through unchanged.
                if ((null == value) || (value.Value.Kind != DateTimeKind.Unspecified))
                    beforeTime = value;
                else
                    beforeTime = DateTime.SpecifyKind(value.Value, DateTimeKind.Local);
            }
        }

        /// <summary>
        /// Only list backups taken after this time (unspecified kinds are taken as local time)
        /// </summary>
        [Parameter]
        public DateTime? After
        {
            get
            {
                return afterTime;
            }
            set
            {
                if ((null == value) || (value.Value.Kind != DateTimeKind.Unspecified))
                    afterTime = value;
                else
                    afterTime = DateTime.SpecifyKind(value.Value, DateTimeKind.Local);
            }
        }

        /// <summary>
        /// Maximum number of entries to list
        /// </summary>
        [Parameter]
        public Int32 Limit { get; set; }

        /// <summary>
        /// The name of the Exchange client to search for in the backup catalog
        /// </summary>
        [Parameter(Mandatory = true, HelpMessageResourceId = "ClientNameHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources", ValueFromPipelineByPropertyName = true)]
        [Alias("C", "CN")]
        public override string ClientName { get; set; }

        /// <summary>
        /// Specifies whether ClientName should be kept or not.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("ExcludeCNResolution")]
        public override SwitchParameter ExcludeClientNameResolution { get; set; }

        /// <summary>
        /// Converts a message into an exception that the subclass can return as a PowerShell terminating error
        /// </summary>
        /// <param name="message">message to use in the exception</param>
        /// <returns>Implementation of the subclass exception</returns>
        protected override Exception GetTerminatingException(string message)
        {
            return new GetFailureException(message);
        }

        /// <summary>
        /// Provides debug data for this cmdlet to include in the standard debug file
        /// </summary>
        /// <returns>A failure specific message</returns>
        protected override String GetFailureMessage()
        {
            return BelneTro.Properties.Resources.GetFailureMessage;
        }

        protected override void BeginProcessing()
        {
            ExchangePushUpgrade pushUpgrade = new ExchangePushUpgrade();

            // Refuses to list backups while maintenance mode is on, before the executable is even
            // looked up.
            if (pushUpgrade.CheckIsMaintancesModeEnabled())
            {
                 string message = String.Format("Push upgrade enabled maintenance mode. Hence not proceeding with GetExchangeBackup.");
                 ThrowTerminatingError(new ErrorRecord(GetTerminatingException(message), errorCategoryPrefix, ErrorCategory.ResourceUnavailable, this));
            }

            if (ExeFileName == null)
                ExeFileName = GetDDBMSSInstallDirectory() + @"\bin\msagentadmin.exe";
            // Fails early here so a missing agent does not surface as a process start failure in
            // EndProcessing.
            if (!File.Exists(ExeFileName))
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(BelneTro.Properties.Resources.ListAgentNotFound),
                    "ExchangeFailure-MissingMSAgentLS", ErrorCategory.ResourceUnavailable, this));
        }

        /// <summary>
        /// Perform processing in the pipeline - store each instance until the pipeline closes
        /// </summary>
        protected override void ProcessRecord()
        {
        }
        
        /// <summary>
        /// Perform processing after pipeline closes . . . begin asynchronous operation
        /// </summary>
        protected override void EndProcessing()
        {
            ValidateDataDomainParameters();
            ProcessCommand(new GetBackupJob(this));
        }
    }
}

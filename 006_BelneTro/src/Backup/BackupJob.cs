/*
 * Runs an Exchange backup by building a command line for an agent program, running it, and turning
 * the agent's parsed status messages into PowerShell progress records and a single ExchangeBackup
 * result. DoOperation picks the backup ID prefix, adds the options and creates the result, then
 * calls RunProcess; BuildAOptionList adds further name=value settings. ProcessJobStatus sends each
 * message by type to the metadata, step and exit handlers. These fill the result, the per-database
 * entries in backupSets and the per-host counters. Federated messages name a client host, and the
 * host's position in remoteHosts shifts its progress activity IDs away from the local ones. After
 * the process ends, DoOperation sorts the collected databases, fills in the backup time and ID,
 * and writes the result.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Resources;
using System.Text;

using BelneTro.Properties;
using BelneTro.BackupData;

namespace BelneTro.Backup
{
    /// <summary>
    /// Class <c>BackupJob</c> overrides the abstract methods
    /// of the <c>BaseJob</c> class to provide the backup specific
    /// versions of those methods.
    /// The BaseJob class uses those routines while running the 
    /// backup job in a background thread.
    /// </summary>
    /// \sa BaseJob and ExchangeBackup
    /// 
    public class BackupJob : CommonBackupRestoreJob    
    {
        private BackupCmdlet backupCmdlet;
        /// <summary>
        /// Set once any save step reports a completion status other than succeeded, and never
        /// cleared; ProcessExitMessage uses it to turn a succeeded exit into a failure.
        /// </summary>
        private bool anyStepFailed = false;
        /// <summary>
        /// Either msapp_bbb or msapp_pp, chosen in DoOperation; it is joined with ':' in front of
        /// every save set id to form backup IDs, e.g. msapp_pp:12345.
        /// </summary>
        private string applicationTypePrefix;
        /// <summary>
        /// Created in DoOperation before RunProcess; the status handlers write its BackupID,
        /// bookmarks, static images, success flag and expiry time into it.
        /// </summary>
        private ExchangeBackup result;

        // backup data keyed by database name
        // this keeps track of database specific data until
        // the data gets written to the backup client
        private Dictionary<string, ExchangeBackupDatabase> backupSets = new Dictionary<string, ExchangeBackupDatabase>();
        /// <summary>
        /// Total files per client host, as announced by SAVEDATA messages; the key is an empty
        /// string for non-federated messages.
        /// </summary>
        private Dictionary<string, int> backupFileCount = new Dictionary<string, int>();
        /// <summary>
        /// Running sums per client host of files and bytes from finished save steps; together with
        /// backupFileCount they give the SAVEDATA percentage.
        /// </summary>
        private Dictionary<string, int> completedBackupFileCount = new Dictionary<string, int>();
        private Dictionary<string, ulong> completedBackupDataSize = new Dictionary<string, ulong>();

        // Constants for progress reporting
        private static int RootProgressActivityID = 1;
        /// <summary>
        /// A host's progress IDs are these base IDs plus 10 times its offset, so local messages use
        /// 1 and 2, the first host 11 and 12, the second host 21 and 22.
        /// </summary>
        private static int DetailProgressActivityID = 2;
        private static int DAGClientProgressActivityMultiplier = 10;
        /// <summary>
        /// remoteHostCount comes from the starting RUNJOBS message; completedRemoteHosts counts
        /// exit messages from federated hosts, and the two give the overall percentage.
        /// </summary>
        private int remoteHostCount = 0;
        private int completedRemoteHosts = 0;
        /// <summary>
        /// Hosts in order of first appearance in ReportProgress; a host's index fixes its progress
        /// ID offset for the rest of the job.
        /// </summary>
        private List<string> remoteHosts = new List<string>();

        public BackupJob(BackupCmdlet cmdlet)
            : base(cmdlet)
        {
            this.backupCmdlet = cmdlet;
        }

        #region BaseJob overrides

        /// <summary>Backup override of the BaseJob.DoOperation method()</summary>
        ///
        /// <remarks>
        /// Creates a PSObject of type <c>ExchangeBackup</c> and adds
        /// that to the output queue.
        /// </remarks>
        protected override void DoOperation()
        {
            // The prefix must be chosen before RunProcess, because every backup ID built from the
            // status messages starts with it.
            if (backupCmdlet.BackupViaBlockBasedBackup)
            {
                applicationTypePrefix = "msapp_bbb";
            }
            else
            {
                applicationTypePrefix = "msapp_pp";
            }

            // -- Create command line arguments --
            BuildCommonCommandLineArgs();

            // -- Retention Time --
            if (!String.IsNullOrEmpty(backupCmdlet.Retention))
            {
                AddCommandOption("-y", backupCmdlet.Retention);
            }
            else
            {
                // Without a Retention value the -y option is still passed, with +0d.
                AddCommandOption("-y", "+0d");
            }

            // -- Incremental Backup --
            if (backupCmdlet.Incremental)
            {
                AddCommandOption("-l", "incr");
            }

            // -- additional options --
            AddCommandOption("-A", "@-");

            // -- excluded database options --
            if (backupCmdlet.ExcludedDatabase != null && backupCmdlet.ExcludedDatabase.Count > 0)
            {
                // Excluded names are joined with commas into a single NSR_EXCLUDE_COMPONENTS
                // value, e.g. DB1,DB2.
                string param = string.Join(",", backupCmdlet.ExcludedDatabase.ToArray());
                AddCommandOption("-A", "NSR_EXCLUDE_COMPONENTS=" + param);
            }

            // -- paralellism --
            if (backupCmdlet.Parallelism != 0)
            {
                AddCommandOption("-A", "PARALLELISM=" + backupCmdlet.Parallelism);
            }

            // -- encryption over wire --
            if (backupCmdlet.EncryptionOverWire)
            {
                // The bool is concatenated, so the value sent is ENCRYPTION_OVER_WIRE=True; a
                // false value adds nothing.
                AddCommandOption("-A", "ENCRYPTION_OVER_WIRE=" + backupCmdlet.EncryptionOverWire);
            }

            // -- encryption level --
            if (!string.IsNullOrEmpty(backupCmdlet.EncryptionLevel))
            {
                AddCommandOption("-A", "ENCRYPTION_LEVEL=" + backupCmdlet.EncryptionLevel);
            }

            // -- trace context --
            if (!string.IsNullOrEmpty(backupCmdlet.TraceContext))
            {
                AddCommandOption("-A", "TRACE_CONTEXT=" + backupCmdlet.TraceContext);
            }

            // -- Additional options --
            // add progress reporting
            AddCommandOption("-W", PipeName);

            // -- specific databases --
            if (backupCmdlet.InputFile != null)
            {
                // An input file takes precedence, and the database identities are then ignored.
                AddCommandOption("-I", backupCmdlet.InputFile);
            }
            else if (backupCmdlet.DatabaseIdentities == null || backupCmdlet.DatabaseIdentities.Count == 0)
            {
                // No specific database identities chosen, backup everything by specifying the
                // product root
                AddCommandOption("APPLICATIONS:\\Microsoft Exchange " + backupCmdlet.ExchangeVersion);
            }
            else
            {
                foreach (string DbIdentity in backupCmdlet.DatabaseIdentities)
                {
                    // Adds one save set path per identity, under the same Exchange version root
                    // that a full backup uses.
                    AddCommandOption("APPLICATIONS:\\Microsoft Exchange " + backupCmdlet.ExchangeVersion + "\\" + DbIdentity);
                }
            }

            // -- ExchangeBackup data object --
            result =
                new ExchangeBackup(
                backupCmdlet.ClientName,
                backupCmdlet.DataDomainHost,
                backupCmdlet.DataDomainHostPath,
                backupCmdlet.ExchangeVersion);

            // Initialize the backup success to false, this gets
            // updated later when there is an indication success status
            // in the message from the agent.
            result.Successful = false;

            // finally! - invoke the commnd line process
            RunProcess(backupCmdlet.ExeFileName);

            // add the database backupsets collected during the backup to the output
            if (this.backupSets.Count > 0)
            {
                // Orders the databases by the date taken from the save time in each BackupID, then
                // reverses the order, so the most recent backup set comes first and is used below.
                result.BackupDatabases = this.backupSets.Values.OrderBy(key => UnixTimestampToDate(new BaseJob.BackupIdentifier(key.BackupID).BackupSaveTime
                    )).Reverse().ToArray(); 
            }

            // Copy some fields over from database data if it wasn't set
            if (result.BackupID != null && result.BackupID.Length > 0)
            {
                // A BackupID set by the SAVEROOTINDEX step wins as the source of the backup time.
                result.BackupDateTimeUTC = UnixTimestampToDate(new BaseJob.BackupIdentifier(result.BackupID).BackupSaveTime);
            }
            else if (result.BackupDatabases != null && result.BackupDatabases.Length > 0)
            {
                // Otherwise the newest database, which is first after the sort above, supplies
                // both the time and the BackupID.
                result.BackupDateTimeUTC = UnixTimestampToDate(new BaseJob.BackupIdentifier(result.BackupDatabases[0].BackupID).BackupSaveTime);
                result.BackupID = result.BackupDatabases[0].BackupID;
            }
            else
            {
                // No save set ID arrived at all, so the current UTC time is used and BackupID
                // stays unset.
                result.BackupDateTimeUTC = DateTime.UtcNow;
            }

            // The level follows the Incremental switch only, not anything the agent reports.
            result.Level = backupCmdlet.Incremental ? "incr" : "full";

            // Only one object is emitted per run, after all status messages have been applied to
            // it.
            Output.Add(new PSObject(result));
            Output.Complete();

            // clean up the progress pane for the activity performed on the thread
            ProgressRecord record =
                new ProgressRecord(
                    RootProgressActivityID,
                    Resources.BackupEntryMessageTitle,
                    Resources.SAVEDATA_Message);
            // Only root ID 1 is completed here; host-specific records are completed in
            // ProcessExitMessage and ProcessSaveDataMessage.
            record.RecordType = ProgressRecordType.Completed;
            WriteProgress(record);
        }

        /// <summary>Backup override of the BaseJob.HandleMessage method</summary>
        ///
        protected override bool HandleMessage(string message)
        {
            // Returns false for every message without inspecting it.
            return false;
        }

        /// <summary>
        /// Extends the base list of name=value entries with Exchange settings taken from the
        /// cmdlet.
        /// </summary>
        protected override List<string> BuildAOptionList()
        {
            List<string> optionList = base.BuildAOptionList();

            if (backupCmdlet.BackupViaBlockBasedBackup)
            {
                optionList.Add(BuildAOption("NSR_BBB_TRANSPORT", "Yes"));
            }

            // BackupPreferred, BackupPassive and BackupActive are checked independently, so
            // setting more than one adds several NSR_EXCH_BACKUP entries in that order.
            if (backupCmdlet.BackupPreferred)
            {
                optionList.Add(BuildAOption("NSR_EXCH_BACKUP", "preferred"));
            }

            if (backupCmdlet.BackupPassive)
            {
                optionList.Add(BuildAOption("NSR_EXCH_BACKUP", "passive"));
            }

            if (backupCmdlet.BackupActive)
            {
                optionList.Add(BuildAOption("NSR_EXCH_BACKUP", "active"));
            }

            if ((backupCmdlet.PreferredServerOrderList != null) && (backupCmdlet.PreferredServerOrderList.Count > 0))
            {
                // Server names are joined with commas into a single NSR_FEDERATED_PSOL value.
                optionList.Add(BuildAOption("NSR_FEDERATED_PSOL", string.Join(",", backupCmdlet.PreferredServerOrderList.ToArray())));
            }

            // Always passed, as TRUE or FALSE, along with the fixed NSR_APP_TYPE of EXCH.
            optionList.Add(BuildAOption("NSR_EXCH_INCL_SA", backupCmdlet.IncludeStandaloneDatabases ? "TRUE" : "FALSE"));
            optionList.Add(BuildAOption("NSR_APP_TYPE", "EXCH"));

            // pass the consistency check mode
            if (!string.IsNullOrEmpty(backupCmdlet.ConsistencyCheck))
            {
                optionList.Add(BuildAOption("ESE_CC_METHOD", backupCmdlet.ConsistencyCheck));
            }

            // pass the fibre channel host name if specified
            if (!string.IsNullOrEmpty(backupCmdlet.DataDomainFibreChannelHost))
            {
                optionList.Add(BuildAOption("NSR_FC_HOSTNAME", backupCmdlet.DataDomainFibreChannelHost));
            }

            return optionList;
        }

        #endregion

        #region Job Status Processing Methods

        /// <summary>
        /// Process status messages from the msagentsv.exe process.
        /// </summary>
        protected override void ProcessJobStatus(Dictionary<string, List<string>> jobStatus)
        {
            if (jobStatus.ContainsKey(BackupJobMessages.JOB_TYPE_KEY))
            {
                // Single requires exactly one <TYPE> value. ATTRS messages and unknown types fall
                // through the switch with no effect.
                string jobType = jobStatus[BackupJobMessages.JOB_TYPE_KEY].Single();
                switch (jobType)
                {
                    case BackupJobMessages.JOB_TYPE_ATTRS:
                        break;
                    case BackupJobMessages.JOB_TYPE_META_ATTRS :
                        {
                            // Metadata messages add every RP_BOOKMARKS value to the result and
                            // replace StaticImages with one entry per DD_STATIC_IMAGES value.
                            if (jobStatus.ContainsKey("RP_BOOKMARKS"))
                            {
                                foreach (string bookmark in jobStatus["RP_BOOKMARKS"])
                                {
                                    result.Bookmarks.Add(bookmark);
                                }
                            }

                            if (jobStatus.ContainsKey("DD_STATIC_IMAGES"))
                            {
                                List<string> staticImages = jobStatus["DD_STATIC_IMAGES"];
                                result.StaticImages = new ExchangeBackupDDStaticImage[staticImages.Count];

                                int i = 0;
                                foreach (string staticImage in staticImages)
                                {
                                     // Each value is split on tab characters, and the fields are
                                     // passed to the static image constructor.
                                     result.StaticImages[i] = new ExchangeBackupDDStaticImage(staticImage.Split(new char[] {'\t'}));
                                     i++;
                                }
                            }
                            break;
                        }
                    case BackupJobMessages.JOB_TYPE_STEP:
                        this.ProcessStepMessage(jobStatus);
                        break;
                    case BackupJobMessages.JOB_TYPE_EXIT:
                        this.ProcessExitMessage(jobStatus);
                        break;
                }
            }
            else
            {
                backupCmdlet.WriteDebug("NO <TYPE> key in message from msagentsv");
            }
        }

        /// <summary>
        /// Process the exit message in the job status.  This routine determines if any individual step failed 
        /// (by examining the class bool anyStepFailed), which is a better indication of the outcome of the backup
        /// than the exit status provided i.e. the msagentsv process may return 0 (success) even if the backup
        /// failed in a step like 'SAVEDATA'.  
        /// </summary>
        private void ProcessExitMessage(Dictionary<string, List<string>> jobStatus)
        {
            // Success needs all three: no failed save step so far, a completion status key, and
            // that status equal to succeeded. A succeeded exit still gives false if a step failed
            // earlier.
            result.Successful = !anyStepFailed
                                            // check to see if the backup's complete status is good
                                            && jobStatus.ContainsKey(BackupJobMessages.JOBATTR_COMPLETION_STATUS)
                                            && BackupJobMessages.JOBATTR_COMPLETION_STATUS_SUCCEEDED
                                                .Equals(jobStatus[BackupJobMessages.JOBATTR_COMPLETION_STATUS].Single());

            // Expiry is recorded only for successful backups that report a retention time.
            if (result.Successful
                    && jobStatus.ContainsKey(BackupJobMessages.JOBATTR_RETENTION_TIME))
            {
                // extract the retention time
                result.BackupExpiryDateTimeUTC = UnixTimestampToDate(jobStatus[BackupJobMessages.JOBATTR_RETENTION_TIME].Single());
            }

            // report the outcome of the backup
            String completeMessage = string.Format(Resources.BackupExitMessageFormat,
                result.Successful
                    ? Resources.BackupExitMessageSuccessInsert : Resources.BackupExitMessageFailureInsert);

            // For non-federated messages clientHost is empty, so the exit is shown on root
            // activity 1.
            string clientHost = GetFederatedBackupClientHost(jobStatus);
            ReportProgress(clientHost, true, GetProgressTitle("BackupExitMessageTitle", clientHost), completeMessage, null);

            if (!string.IsNullOrEmpty(clientHost))
            {
                // remove the detailed parallel status
                int index = remoteHosts.IndexOf(clientHost);
                if (index >= 0)
                {
                    // The ID matches the root ID that ReportProgress used for this host, e.g.
                    // index 0 gives 1 * 10 + 1 = 11, so that host's activity is closed.
                    ProgressRecord record =
                        new ProgressRecord(
                            ((index + 1) * DAGClientProgressActivityMultiplier) + RootProgressActivityID,
                            Resources.BackupEntryMessageTitle,
                            Resources.BackupExitMessageTitle);
                    record.RecordType = ProgressRecordType.Completed;
                    WriteProgress(record);
                }

                // Each federated exit advances the overall RUNJOBS bar, e.g. 2 of 3 hosts gives
                // 200 / 3 = 66 percent by integer division. Without a host count, nothing is
                // reported here.
                if (remoteHostCount > 0)
                {
                    completedRemoteHosts++;
                    int percent = (completedRemoteHosts * 100 / remoteHostCount);
                    ReportProgress(string.Empty, true, Resources.RUNJOBS_Title, Resources.RUNJOBS_Message, null, percent);
                }
            }
        }

        /// <summary>
        /// Process the step messages from the msagentsv process.
        /// </summary>
        ///
        /// <remarks>
        /// This routine also writes the progress messages for the steps
        /// it processes
        /// </remarks>
        private void ProcessStepMessage(Dictionary<string, List<string>> jobStatus)
        {
            // A missing type gives an empty string, which reaches the generic handler. Any state
            // other than starting, including a missing one, is treated as the end of the step.
            String jobType = jobStatus.ContainsKey(BackupJobMessages.RAPATTR_TYPE) ?
                jobStatus[BackupJobMessages.RAPATTR_TYPE].Single() : "";
            bool isStarting = jobStatus.ContainsKey(BackupJobMessages.JOBATTR_JOB_STATE) &&
                BackupJobMessages.JOBATTR_JOB_STATE_STARTING.Equals(
                jobStatus[BackupJobMessages.JOBATTR_JOB_STATE].Single());

            switch (jobType)
            {
                case BackupJobMessages.RAPATTR_TYPE_SAVEUNITINDEX:
                case BackupJobMessages.RAPATTR_TYPE_SAVEROOTINDEX:
                case BackupJobMessages.RAPATTR_TYPE_SAVEUNIT:
                    this.ProcessSaveMessage(jobType, isStarting, jobStatus);
                    break;

                case BackupJobMessages.RAPATTR_TYPE_SAVEDATA:
                    this.ProcessSaveDataMessage(jobType, isStarting, jobStatus);
                    break;

                case BackupJobMessages.RAPATTR_TYPE_RUNJOBS:
                    this.ProcessRunJobsMessage(jobType, isStarting, jobStatus);
                    break;

                default:
                    this.WriteGenericJobStatus(jobType, isStarting, jobStatus);
                    break;
            }
        }

        /// <summary>
        /// On the step's end it completes the host's detail record, stores the announced total file
        /// count for later percentages, and reports the step at 0 percent when starting and 100
        /// otherwise.
        /// </summary>
        private void ProcessSaveDataMessage(string type, bool isStarting, Dictionary<string, List<string>> jobStatus)
        {
            string clientHost = GetFederatedBackupClientHost(jobStatus);
            if (!isStarting)
            {
                // make the hosting progress complete; starting progress remains active
                int parallelBaseId = 0;
                if (!String.IsNullOrEmpty(clientHost))
                {
                    // A host not yet in remoteHosts gives IndexOf -1, so the offset is 0 and local
                    // detail ID 2 is completed.
                    parallelBaseId = remoteHosts.IndexOf(clientHost) + 1;
                }

                ProgressRecord detailRecord =
                    new ProgressRecord(
                        DetailProgressActivityID + parallelBaseId * DAGClientProgressActivityMultiplier,
                        GetProgressTitle("BackupIndexingTitleInsert", clientHost),
                        Resources.SAVEDATA_Message);
                detailRecord.ParentActivityId = RootProgressActivityID;
                detailRecord.RecordType = ProgressRecordType.Completed;
                WriteProgress(detailRecord);
            }

            string title = GetProgressTitle(type + TITLE_SUFFIX, clientHost);
            string message = Resources.ResourceManager.GetString(type + MESSAGE_SUFFIX);
            string endMessage = Resources.ResourceManager.GetString(type + ENDMESSAGE_SUFFIX);

            // Shown as ? when the agent sends no file count; a count that is not a number is shown
            // but not stored.
            string fileCount = "?";
            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_FILE_COUNT))
            {
                fileCount = jobStatus[BackupJobMessages.JOBATTR_FILE_COUNT].Single();

                int totalFileCount;
                if (int.TryParse(fileCount, out totalFileCount))
                {
                    backupFileCount[clientHost] = totalFileCount;
                }
            }

            if (title != null && message != null)
            {
                // The end message is formatted only if its resource exists; otherwise null is
                // passed, and an ending step then writes no record.
                this.ReportProgress(clientHost, isStarting, title, string.Format(message, fileCount), endMessage != null ? string.Format(endMessage, fileCount) : null, isStarting ? 0 : 100);
            }
        }

        private void ProcessRunJobsMessage(string type, bool isStarting, Dictionary<string, List<string>> jobStatus)
        {
            if (isStarting && jobStatus.ContainsKey(BackupJobMessages.JOBATTR_FILE_COUNT))
            {
                // TryParse sets remoteHostCount to 0 on input that is not a number, which turns
                // the percentages off.
                int.TryParse(jobStatus[BackupJobMessages.JOBATTR_FILE_COUNT].Single(), out remoteHostCount);
            }

            string clientHost = GetFederatedBackupClientHost(jobStatus);
            string title = Resources.RUNJOBS_Title;
            string message = Resources.RUNJOBS_Message;
            // -1 suppresses the percentage while the host count is unknown.
            this.ReportProgress(clientHost, isStarting, title, message, null, remoteHostCount > 0 ? 0 : -1);
        }

        /// <summary>
        /// Steps without their own handler are shown with resource strings named by the step type
        /// plus the title, message and end message suffixes. If the title or the message is
        /// missing, only a trace line is written.
        /// </summary>
        private void WriteGenericJobStatus(string type, bool isStarting, Dictionary<string, List<string>> jobStatus)
        {
            string clientHost = GetFederatedBackupClientHost(jobStatus);
            string title = GetProgressTitle(type + TITLE_SUFFIX, clientHost);
            string message = Resources.ResourceManager.GetString(type + MESSAGE_SUFFIX);
            string endMessage = Resources.ResourceManager.GetString(type + ENDMESSAGE_SUFFIX);

            // just display the step as is
            if (title != null && message != null)
            {
                this.ReportProgress(clientHost, isStarting, title, message, endMessage);
            }
            else
            {
                Trace.WriteLine("Did not find message and/or title for " + type);
            }
        }

        /// <summary>
        /// Processes the step message associated with a save.
        /// </summary>
        private void ProcessSaveMessage(string type, bool isStarting, Dictionary<string, List<string>> jobStatus)
        {
            // parse the values in the status message
            string title;
            string message;
            string saveSetName = null;
            string saveSetId = null;
            // fileCount stays -1 when absent, and TryParse sets it to 0 for a value that is not a
            // number; in both cases the running totals below are skipped.
            int fileCount = -1;
            ulong dataSize = 0;
            string dbguid = null;
            string firstfile = null;

            string clientHost = GetFederatedBackupClientHost(jobStatus);
            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_SAVESET_NAME))
            {
                saveSetName = jobStatus[BackupJobMessages.JOBATTR_SAVESET_NAME].Single();
            }

            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_FILE_COUNT))
            {

                int.TryParse(jobStatus[BackupJobMessages.JOBATTR_FILE_COUNT].Single(), out fileCount);

            }

            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_DATA_SIZE))
            {
                ulong.TryParse(jobStatus[BackupJobMessages.JOBATTR_DATA_SIZE].Single(), out dataSize);
            }

            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_COMPLETION_STATUS))
            {
                string completionStatus = jobStatus[BackupJobMessages.JOBATTR_COMPLETION_STATUS].Single();
                // Failure is sticky: once one step reports anything but succeeded, anyStepFailed
                // stays true.
                this.anyStepFailed = anyStepFailed || completionStatus != BackupJobMessages.JOBATTR_COMPLETION_STATUS_SUCCEEDED;
            }

            if (jobStatus.ContainsKey(BackupJobMessages.NSR_EXCHANGE_SOURCE_DB_GUID))
            {
                dbguid = jobStatus[BackupJobMessages.NSR_EXCHANGE_SOURCE_DB_GUID].Single();
            }

            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_SAVESET_ID))
            {
                saveSetId = jobStatus[BackupJobMessages.JOBATTR_SAVESET_ID].Single();
            }

            if (jobStatus.ContainsKey(BackupJobMessages.JOBATTR_FILES))
            {
                // Only the first listed file is used; UpdateBackupSet turns it into the database
                // file path or the log folder.
                firstfile = jobStatus[BackupJobMessages.JOBATTR_FILES].First();
            }


            switch (type)
            {
                case BackupJobMessages.RAPATTR_TYPE_SAVEROOTINDEX:
                    if (saveSetId != null)
                    {
                        // The root index save set gives the job-level BackupID, e.g.
                        // msapp_pp:12345.
                        this.result.BackupID = this.applicationTypePrefix + ":" + saveSetId;
                    }
                    title = Resources.BackupRootIndexingMessageTitle;
                    message = Resources.BackupRootIndexingMessageInsert;
                    break;

                case BackupJobMessages.RAPATTR_TYPE_SAVEUNITINDEX:
                    // Unit index and unit save messages both update the per-database entry; only
                    // the title and message differ.
                    this.UpdateBackupSet(saveSetName, dbguid, saveSetId, firstfile);
                    title = Resources.BackupIndexingTitleInsert;
                    message = Resources.BackupIndexingMessageInsert;
                    break;

                default:
                    this.UpdateBackupSet(saveSetName, dbguid, saveSetId, firstfile);
                    title = Resources.BackupEntryMessageTitle;
                    message = Resources.BackupEntryMessageInsert;
                    break;
            }

            // NOTE: for now just ignore errors in the data size collection logic
            // for purposes of reporting data transfer rate

            // for legacy image saves the status updates that 
            // show up get interleaved with database message 
            if (!isStarting && fileCount > 0)
            {
                // Counters for a host first seen here start at zero. backupFileCount stays 0 if no
                // SAVEDATA total arrived, which leaves the percentage at -1.
                if (!this.completedBackupDataSize.ContainsKey(clientHost))
                {
                    this.completedBackupDataSize[clientHost] = 0;
                }
                if (!this.completedBackupFileCount.ContainsKey(clientHost))
                {
                    this.completedBackupFileCount[clientHost] = 0;
                }
                if (!this.backupFileCount.ContainsKey(clientHost))
                {
                    this.backupFileCount[clientHost] = 0;
                }

                this.completedBackupFileCount[clientHost] = this.completedBackupFileCount[clientHost] + fileCount;
                this.completedBackupDataSize[clientHost] = this.completedBackupDataSize[clientHost] + dataSize;

                string bytesProcessed = this.FormatDataSize(this.completedBackupDataSize[clientHost]);

                string progress =
                    string.Format(Resources.SAVEDATA_ProgressMessage,
                        this.completedBackupFileCount[clientHost], this.backupFileCount[clientHost],
                        bytesProcessed);

                string progressTitle = GetProgressTitle("SAVEDATA_Title", clientHost);

                int percentComplete = -1;
                if (this.backupFileCount[clientHost] != 0)
                {
                    // E.g. 30 of 120 files done gives 3000 / 120 = 25 percent.
                    percentComplete = this.completedBackupFileCount[clientHost] * 100 / this.backupFileCount[clientHost];
                }

                ReportProgress(clientHost, true, progressTitle, progress, null, percentComplete);
            }

            String bytes = this.FormatDataSize(dataSize);
            string startMessage;
            // Start and end messages take the same arguments: the step message, the save set name,
            // the file count (-1 if unknown) and the formatted size.
            if (isStarting)
            {
                startMessage = string.Format(
                    Resources.BackupEntryStartMessageFormat,
                    message, saveSetName, fileCount, bytes);
            }
            else
            {
                startMessage = string.Format(
                    Resources.BackupEntryEndMessageFormat,
                    message, saveSetName, fileCount, bytes);
            }

            // Write sub-activity for backup of an individual database
            ReportProgress(clientHost, DetailProgressActivityID, RootProgressActivityID, isStarting, title,
                startMessage,
                startMessage, -1);
        }

        /// <summary>
        /// Maps an Exchange save set name to an entry in backupSets and records its GUID, file
        /// paths and backup IDs. The literal is used only for its length, 38 characters, so the
        /// identity starts after the prefix, four more characters and a backslash. E.g. the prefix,
        /// four version characters, then \DB01\LogFiles gives identity DB01 with logFileBackup set.
        /// Names that don't start with the prefix, or are no longer than the literal, are ignored.
        /// </summary>
        private void UpdateBackupSet(string saveSetName, string guid, string saveSetId, string firstFile)
        {
            if (saveSetName != null
                 && saveSetName.StartsWith("APPLICATIONS:\\Microsoft Exchange ")
                 && saveSetName.Length > "APPLICATIONS:\\Microsoft Exchange xxxx\\".Length)
            {
                string databaseIdentity = saveSetName.Substring("APPLICATIONS:\\Microsoft Exchange xxxx\\".Length);
                bool logFileBackup = false;
                bool databaseFileBackup = false;

                // LogFiles is stripped before DatabaseFiles, so a name ending in
                // DatabaseFiles\LogFiles sets both flags.
                if (databaseIdentity.EndsWith("\\LogFiles"))
                {
                    databaseIdentity = databaseIdentity.Substring(0, databaseIdentity.Length - "\\LogFiles".Length);
                    logFileBackup = true;
                }
                if (databaseIdentity.EndsWith("\\DatabaseFiles"))
                {
                    databaseIdentity = databaseIdentity.Substring(0, databaseIdentity.Length - "\\DatabaseFiles".Length);
                    databaseFileBackup = true;
                }

                // First see if we already have a backupset created corresponding to this one
                ExchangeBackupDatabase db;
                // Log and database save sets of the same database share one entry, keyed by the
                // stripped identity.
                if (!this.backupSets.TryGetValue(databaseIdentity, out db))
                {
                    db = new ExchangeBackupDatabase();
                    db.Identity = databaseIdentity;
                    this.backupSets[databaseIdentity] = db; 
                }

                if (guid != null)
                {
                    // The Guid constructor throws on a string that is not in a GUID format.
                    db.Guid = new Guid(guid);
                }
                if (firstFile != null)
                {
                    if (databaseFileBackup)
                    {
                        db.EdbFilePath = firstFile;
                    }
                    else if (logFileBackup)
                    {
                        // For log saves only the folder of the first file is kept.
                        db.LogFolderPath = Path.GetDirectoryName(firstFile);
                    }
                }
                if (saveSetId != null)
                {
                    if (databaseFileBackup)
                    {
                        db.DatabaseFileBackupID = this.applicationTypePrefix + ":" + saveSetId;
                    } 
                    else if (logFileBackup)
                    {
                        db.LogFilesBackupID = this.applicationTypePrefix + ":" + saveSetId;
                    }
              
                    // if both are backed up, ensure that the backupid gets set
                    if (db.BackupID == null || !databaseFileBackup || !logFileBackup)
                    {
                        db.BackupID = this.applicationTypePrefix + ":" + saveSetId;
                        if (db.DatabaseFileBackupID == null)
                        {
                            db.DatabaseFileBackupID = this.applicationTypePrefix + ":" + saveSetId;
                        }
                        if (db.LogFilesBackupID == null)
                        {
                            db.LogFilesBackupID = this.applicationTypePrefix + ":" + saveSetId;   
                        } 
                    }
                }
            }
        }

        #endregion

        private void ReportProgress(string clientHost, bool isStarting, string activity, string startMessage, string endMessage)
        {
            // These short overloads report on root activity 1 with no parent; the host offset is
            // still applied.
            ReportProgress(clientHost, RootProgressActivityID, -1, isStarting, activity, startMessage, endMessage, -1);
        }
        private void ReportProgress(string clientHost, bool isStarting, string activity, string startMessage, string endMessage, int percentComplete)
        {
            this.ReportProgress(clientHost, RootProgressActivityID, -1, isStarting, activity, startMessage, endMessage, percentComplete);
        }

        private void ReportProgress(string clientHost, int activityID, int parentId, bool isStarting, string activity, string startMessage, string endMessage, int percentComplete)
        {
            int parallelBaseId = 0;
            if (!String.IsNullOrEmpty(clientHost))
            {
                // New hosts are appended, so the first distinct host gets offset 1 and the next
                // gets 2; an empty host keeps offset 0.
                parallelBaseId = remoteHosts.IndexOf(clientHost);
                if (parallelBaseId < 0)
                {
                    parallelBaseId = remoteHosts.Count;
                    remoteHosts.Add(clientHost);
                }

                parallelBaseId++;
            }

            // only write if starting or we have an SAVEUNIT message
            if (isStarting || (endMessage != null))
            {
                // E.g. detail ID 2 for the second host becomes 2 + 2 * 10 = 22.
                ProgressRecord record =
                    new ProgressRecord(activityID + (parallelBaseId * DAGClientProgressActivityMultiplier),
                        activity,
                        isStarting ? startMessage : endMessage);

                if (parentId != -1)
                {
                    // An explicit parent is shifted by the same offset, so a host's detail record
                    // nests under that host's root record.
                    record.ParentActivityId = parentId + (parallelBaseId * DAGClientProgressActivityMultiplier);
                }
                else if (parallelBaseId != 0)
                {
                    // Host records without an explicit parent go under the local root activity 1.
                    record.ParentActivityId = RootProgressActivityID;
                }

                // if you don't pass -1 the progress pane will show "-1% complete"
                if (percentComplete != -1)
                {
                    record.PercentComplete = percentComplete;
                }

                WriteProgress(record);
            }
        }

        /// <summary>
        /// Returns an empty string unless NSR_FEDERATED_BACKUP is true, ignoring case. In that case
        /// it returns the NSR_BACKUP_CLIENT value, or null if that key is absent.
        /// </summary>
        private string GetFederatedBackupClientHost(Dictionary<string, List<string>> jobStatus)
        {
            string clientHost = "";
            string isFederated = jobStatus.ContainsKey("NSR_FEDERATED_BACKUP") ?
                jobStatus["NSR_FEDERATED_BACKUP"].Single() : null;
            if ("true".Equals(isFederated, StringComparison.InvariantCultureIgnoreCase))
            {
                clientHost = jobStatus.ContainsKey("NSR_BACKUP_CLIENT") ?
                    jobStatus["NSR_BACKUP_CLIENT"].Single() : null;
            }

            return clientHost;
        }

        /// <summary>
        /// Prefers the host-specific resource named key plus DAG_SUFFIX, formatted with the host
        /// name. It falls back to the plain key and returns null if neither resource exists.
        /// </summary>
        private string GetProgressTitle(string key, string clientHost)
        {
            string progressTitle = null;

            if (!string.IsNullOrEmpty(clientHost))
            {
                progressTitle = Resources.ResourceManager.GetString(key + DAG_SUFFIX);
                if (progressTitle != null)
                {
                    progressTitle = string.Format(progressTitle, clientHost);
                }
            }

            if (progressTitle == null)
            {
                progressTitle = Resources.ResourceManager.GetString(key);
            }

            return progressTitle;
        }
    }
}

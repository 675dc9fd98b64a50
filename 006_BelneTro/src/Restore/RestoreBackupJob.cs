/*
 * Builds and runs the external restore command for a RestoreBackupCmdlet that has already been
 * validated. DoOperation adds the common arguments, a server name, -A settings and the application
 * path, then starts the executable. BuildAOptionList adds the snapshot, mount and mode-dependent
 * settings. WriteStdin sends one save-set line for each queued database, or a single line for a
 * whole backup. All values come from the cmdlet's parameters and from the list and id collected in
 * ProcessRecord.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using BelneTro.BackupData;
using BelneTro.Properties;

namespace BelneTro.Restore
{
    /// <summary>
    /// Created only in EndProcessing, after VerifyParameters has checked the cmdlet.
    /// </summary>
    class RestoreBackupJob : CommonMountRestoreJob
    {
        private RestoreBackupCmdlet restoreCmdlet;

        public RestoreBackupJob(RestoreBackupCmdlet cmdlet)
            : base(cmdlet)
        {
            this.restoreCmdlet = cmdlet;
        }
        
        protected override void DoOperation()
        {
            BuildCommonCommandLineArgs();

            if (restoreCmdlet.ClientName != null)
            {
                string exchangeServer = restoreCmdlet.ExchangeServer;
                // The server name defaults to the client name's first label in upper case:
                // "node1.lab" becomes "NODE1", and "node1" also becomes "NODE1". An explicit
                // ExchangeServer is used as given.
                if (exchangeServer == null)
                {
                    int index = restoreCmdlet.ClientName.IndexOf('.');
                    if (index < 0)
                    {
                        exchangeServer = restoreCmdlet.ClientName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                       exchangeServer = restoreCmdlet.ClientName.Substring(0, index).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                AddCommandOption("-R", exchangeServer);
            }

            // These two options are added on every run, ahead of the optional -A settings below.
            AddCommandOption("-A", "@-");
            AddCommandOption("-I", "-");

            if ((bool)restoreCmdlet.EncryptionOverWire)
            {
                // The switch is appended as text, so the setting is sent as
                // "ENCRYPTION_OVER_WIRE=True".
                AddCommandOption("-A", "ENCRYPTION_OVER_WIRE=" + restoreCmdlet.EncryptionOverWire);
            }
            // EncryptionLevel and TraceContext are sent whenever they are non-null, even when
            // empty; the settings after them require a non-empty value.
            if (restoreCmdlet.EncryptionLevel != null)
            {
                AddCommandOption("-A", "ENCRYPTION_LEVEL=" + restoreCmdlet.EncryptionLevel);
            }
            if (restoreCmdlet.TraceContext != null)
            {
                AddCommandOption("-A", "TRACE_CONTEXT=" + restoreCmdlet.TraceContext);
            }
            if (!String.IsNullOrEmpty(restoreCmdlet.SessionID))
            {
                AddCommandOption("-A", "PARENT_SESSION_ID=" + restoreCmdlet.SessionID);
            }
            if (!String.IsNullOrEmpty(restoreCmdlet.DdboostCompressedRestore))
            {
                AddCommandOption("-A", "DDBOOST_COMPRESSED_RESTORE=" + restoreCmdlet.DdboostCompressedRestore);
            }
            if (!String.IsNullOrEmpty(restoreCmdlet.DataDomainPassword))
            {
                AddCommandOption("-A", "NSR_DFA_SI_DD_PASSWORD=" + restoreCmdlet.DataDomainPassword);
            }
            if (!String.IsNullOrEmpty(restoreCmdlet.TaskToSaveSetMap))
            {
                AddCommandOption("-A", "TASK_MAPPINGS=" + restoreCmdlet.TaskToSaveSetMap);
            }
            if (!String.IsNullOrEmpty(restoreCmdlet.TaskSummary))
            {
                AddCommandOption("-A", "SUMMARY_FILE=" + restoreCmdlet.TaskSummary);
            }
            // ExchVersion is preferred; otherwise the cmdlet's ExchangeVersion supplies the
            // version in the application path.
            if (!String.IsNullOrEmpty(restoreCmdlet.ExchVersion))
            {
                AddCommandOption("APPLICATIONS:\\Microsoft Exchange " + restoreCmdlet.ExchVersion);
            }
            else
            {
                AddCommandOption("APPLICATIONS:\\Microsoft Exchange " + restoreCmdlet.ExchangeVersion);
            }
            
            RunProcess(restoreCmdlet.ExeFileName);            
        }

        /// <summary>
        /// Extends the base list with fixed snapshot and mount settings, plus settings chosen by
        /// restore mode and by the optional parameters.
        /// </summary>
        protected override List<String> BuildAOptionList()
        {
            List<String> aOptionList = base.BuildAOptionList();

            aOptionList.Add(BuildAOption("NSR_SNAP_TYPE", "vss"));
            aOptionList.Add(BuildAOption("NSR_MOUNT_DB", "ON"));
            aOptionList.Add(BuildAOption("NSR_MOUNT_RETRY_COUNT", "0"));
            // Rollback restores send no NSR_MOVE_TRANSLOGS. Other modes move logs only for
            // point-in-time, which EndProcessing turns on by default for normal restores.
            if ((bool)restoreCmdlet.RollbackRestore)
            {
                aOptionList.Add(BuildAOption("NSR_RESTORE_TYPE", "lunresync"));                
            }
            else
            {
                aOptionList.Add(BuildAOption("NSR_RESTORE_TYPE", "regular"));
                aOptionList.Add(BuildAOption("NSR_MOVE_TRANSLOGS", (bool)restoreCmdlet.PointInTime ? "on" : "off"));
            }
            aOptionList.Add(BuildAOption("NSR_REPLAY_TRANSLOGS", "on"));
            // Copy restores map RestoreTargetType to alternate_db or rdb, and any other enum value
            // adds no mode; all other restores use normal.
            if ((bool)restoreCmdlet.CopyRestore)
            {
                switch (restoreCmdlet.RestoreTargetType)
                {
                    case RestoreBackupCmdlet.CopyRestoreTargetTypes.Alternate:
                        aOptionList.Add(BuildAOption("NSR_EXCHANGE_RECOVER_MODE", "alternate_db"));
                        break;
                    case RestoreBackupCmdlet.CopyRestoreTargetTypes.Recovery:
                        aOptionList.Add(BuildAOption("NSR_EXCHANGE_RECOVER_MODE", "rdb"));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                aOptionList.Add(BuildAOption("NSR_EXCHANGE_RECOVER_MODE", "normal"));
            }
            if ((bool)restoreCmdlet.ExcludeClientNameResolution)
            {
                aOptionList.Add(BuildAOption("EXCLUDE_CLIENT_NAME_RESOLUTION", "TRUE"));
            }
            if (!String.IsNullOrEmpty(restoreCmdlet.DataDomainFibreChannelHost))
            {
                aOptionList.Add(BuildAOption("NSR_FC_HOSTNAME", restoreCmdlet.DataDomainFibreChannelHost));
            }
            return aOptionList;            
        }
        protected override void WriteStdin(StreamWriter stream)
        {
            // The base content goes first, then the save-set lines, then a blank line.
            base.WriteStdin(stream);

            // A whole-backup id with no listed databases becomes a single line with no database
            // identity and an empty target.
            if (restoreCmdlet.backupDatabasesToRestore.Count == 0 && restoreCmdlet.rootBackupID != null)
            {
                WriteSaveSetLine(stream, restoreCmdlet.rootBackupID, null, "", restoreCmdlet.ExchVersion);
            }
            else
            {
                int index = 0;
                foreach (BackupData.ExchangeBackupDatabase db in restoreCmdlet.backupDatabasesToRestore)
                {
                    string backupId;
                    // A rollback with a whole-backup id sends that id on every database line;
                    // otherwise each database keeps the id it was queued with.
                    if ((bool)restoreCmdlet.RollbackRestore && restoreCmdlet.rootBackupID != null)
                    {
                        backupId = restoreCmdlet.rootBackupID;
                    }
                    else
                    {
                        backupId = db.BackupID;
                    }
                    string target = "";
                    // Targets are taken by position in queue order: the first queued database gets
                    // RestoreDatabaseIdentity[0] and the second gets [1]. Any database beyond the
                    // end of the array gets an empty target.
                    if ((bool)restoreCmdlet.CopyRestore && restoreCmdlet.RestoreDatabaseIdentity != null && restoreCmdlet.RestoreDatabaseIdentity.Length > index)
                    {
                        target = restoreCmdlet.RestoreDatabaseIdentity[index];
                        index++;
                    }
                    WriteSaveSetLine(stream, backupId, db.Identity, target, restoreCmdlet.ExchVersion);
                }
            }
            WriteDebug("Completed sending restore information");
            stream.WriteLine();
        }
        protected override bool HandleMessage(String message)
        {
            // No agent message is handled here, so each one is written as verbose output.
            return false;
            
        }
    }
    /// <summary>
    /// The cmdlet uses this exception for terminating errors; its message text survives
    /// serialization under the failureMessage key.
    /// </summary>
    [Serializable]
    public class RestoreFailureException : Exception
    {
        string failureMessage;
        public RestoreFailureException(string message)
        {
            this.failureMessage = message;
        }
        protected RestoreFailureException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
            this.failureMessage = info.GetString("failureMessage");
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("failureMessage", failureMessage);
        }
        
        public override String Message
        {
            get
            {
                // Falls back to the base message when the exception was built or deserialized with
                // a null text.
                if (failureMessage == null)
                {
                    return base.Message;
                }
                return failureMessage;
            }
        }
    }
}

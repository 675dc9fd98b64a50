/*
 * Removes backups by grouping the requested ids by the text before their first colon and running
 * one external delete process for each group. Before each group it reads the distinct host and
 * device-path pairs from a local SQLite config database, and it skips the delete when the cmdlet's
 * first host and path match one of those pairs. Per group, DoOperation adds the command options,
 * sets backupsToRemove and then calls RunProcess. WriteStdin reads backupsToRemove, so that field
 * must be set before the process starts. The base job's operationFailed flag decides what
 * CloseCurrentBackupSet is told after each group.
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
using System.Data.SQLite;

namespace BelneTro.RemoveBackup
{
    /// <summary>
    /// Job driven by a RemoveBackupCmdlet; every path through DoOperation that does not throw ends
    /// with Output.Complete.
    /// </summary>
    class RemoveBackupJob : CommonGetRemoveBackupJob
    {
        /// <summary>
        /// These column names appear both in the SELECT text and in the reader lookups, so a rename
        /// has to change both places.
        /// </summary>
        String COLUMN_DDHOST = "ddHost";
        String COLUMN_DEVICEPATH = "devicePath";
        /// <summary>
        /// Used as the Version value in the SQLite connection string.
        /// </summary>
        String SQLITEVERSION = "3";

        /// <summary>
        /// Ids of the group currently being deleted, with the prefix stripped; reassigned before
        /// each RunProcess and written out by WriteStdin.
        /// </summary>
        private List<string> backupsToRemove;
        private RemoveBackupCmdlet removeCmdlet;

        public RemoveBackupJob(RemoveBackupCmdlet cmdlet)
            : base(cmdlet)
        {
            removeCmdlet = cmdlet;
        }

        /// <summary>
        /// Failures are wrapped in RemoveFailureException, whose Message returns this text unless
        /// it is null.
        /// </summary>
        protected override Exception GetException(string value)
        {
            return new RemoveFailureException(value);

        }
        protected override void DoOperation()
        {
           // With nothing to remove, the job reports success and completes without opening the
           // config database or starting a process.
           if (removeCmdlet.backupsToRemove.Count == 0)
            {
                this.operationFailed = false;
                Output.Complete();
                return;
            }
            if (removeCmdlet.backupsToRemove.Count > 0)
            {
                // Maps each prefix to its list of bare ids; ids without a usable prefix share the
                // empty-string key.
                Dictionary<string, List<string>> ssListMap = new Dictionary<string, List<string>>();
                foreach (string backupId in removeCmdlet.backupsToRemove)
                {
                    // For "app1:ss42" the index is 4, so the key is "app1" and "ss42" is stored.
                    // With no colon IndexOf returns -1: the key is "" and Substring(0) keeps the
                    // whole id. With a leading colon the index is 0: the key is "" and only the
                    // colon is dropped.
                    int index = backupId.IndexOf(':');
                    string app = index <= 0 ? "" : backupId.Substring(0, index);
                    List<string> ssList;
                    if (!ssListMap.TryGetValue(app, out ssList))
                    {
                        ssList = new List<string>();
                        ssListMap.Add(app, ssList);
                    }
                    ssList.Add(backupId.Substring(index + 1));
                }

                // The cmdlet supplies the path of the local config database through the out
                // parameter.
                string backupDbPath; removeCmdlet.GetConfigInfoDBPath(out backupDbPath);

                // FailIfMissing makes Open throw rather than create a new file; the concatenated
                // booleans appear as "True" in the string.
                string conn = "Data Source=" + backupDbPath + "; Version=" + SQLITEVERSION + "; FailIfMissing=" + true + "; ForiegnKeys=" + true;
                // Every distinct host and device-path pair recorded in configrecords is read.
                string query = "SELECT DISTINCT " + COLUMN_DDHOST + ", " + COLUMN_DEVICEPATH + " FROM configrecords;";

                // Each prefix group is handled on its own: the database check is repeated, and a
                // separate process runs for every group that is not skipped.
                foreach (KeyValuePair<string, List<string>> keyValuePair in ssListMap)
                {
                    bool skipProcessing = false;

                    // With no database file there is nothing to check, and the delete goes ahead.
                    if (File.Exists(backupDbPath))
                    {
                        using (SQLiteConnection con = new SQLiteConnection(conn))
                        {
                            con.Open();
                            using (SQLiteCommand cmd = new SQLiteCommand(query, con))
                            {
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        string ddpath = reader[COLUMN_DEVICEPATH].ToString();
                                        string ddhost = reader[COLUMN_DDHOST].ToString();

                                        // Only the first element of DataDomainHostPath and of
                                        // DataDomainHost is compared, using exact, case-sensitive
                                        // string equality.
                                        if (string.Equals(ddpath, removeCmdlet.DataDomainHostPath[0]) && string.Equals(ddhost, removeCmdlet.DataDomainHost[0]))
                                        {
                                            // The notice goes to the process console through
                                            // Console.WriteLine, not to a cmdlet output stream.
                                            Console.WriteLine("Write/delete operations to device " + ddhost + ":" + ddpath + " is not supported, because it is managed by PowerProtect Data Manager Server \n");
                                            skipProcessing = true;
                                            // A skipped group counts as success, so
                                            // CloseCurrentBackupSet below receives true unless the
                                            // flag changes before then.
                                            this.operationFailed = false;
                                            // One match is enough, so the remaining rows are not
                                            // read.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if(!skipProcessing)
                    {
                        // Options for one delete run. The host, path and user arrays are each
                        // joined with commas; for example, two hosts become "h1,h2".
                        AddCommandOption("delete");
                        if (removeCmdlet.DebugLevel > 0)
                        {
                            AddCommandOption("--debug", removeCmdlet.DebugLevel.ToString());
                        }
                        if (removeCmdlet.LockBoxPath != null)
                        {
                            AddCommandOption("--lockbox", removeCmdlet.LockBoxPath);
                        }
                        AddCommandOption("--ddhost", String.Join(",", removeCmdlet.DataDomainHost));
                        AddCommandOption("--ddpath", String.Join(",", removeCmdlet.DataDomainHostPath));
                        AddCommandOption("--dduser", String.Join(",", removeCmdlet.DataDomainUser));
                        AddCommandOption("--client", removeCmdlet.ClientName);
                        AddCommandOption("--format", "keyvalue");
                        AddCommandOption("--confirm");
                        // WriteStdin supplies the ids for this run.
                        AddCommandOption("--stdin");
                        // The empty-key group, made up of ids with no colon or a leading colon,
                        // runs without --appid.
                        if (!string.IsNullOrEmpty(keyValuePair.Key))
                        {
                            AddCommandOption("--appid", keyValuePair.Key);
                        }
                        if ((bool)removeCmdlet.IgnoreDeletionErrors)
                        {
                            AddCommandOption("--ignoreerrors");
                        }
                        if ((bool)removeCmdlet.SelfServiceDeleteEnable)
                        {
                            AddCommandOption("--SelfServiceDelete");
                        }
                        if (!String.IsNullOrEmpty(removeCmdlet.SessionID))
                        {
                            AddCommandOption("--ParentSessionID", removeCmdlet.SessionID);
                        }
                        if (!String.IsNullOrEmpty(removeCmdlet.TraceContextRemove))
                        {
                            AddCommandOption("--TraceContext", removeCmdlet.TraceContextRemove);
                        }
                        if (!String.IsNullOrEmpty(removeCmdlet.ZmqConfigFile))
                        {
                            AddCommandOption("--ZmqConfigFile", removeCmdlet.ZmqConfigFile);
                        }
                        // This must be assigned before RunProcess, because WriteStdin reads it to
                        // send only this group's ids.
                        this.backupsToRemove = keyValuePair.Value;
                        RunProcess(removeCmdlet.ExeFileName);
                        CloseSaveSet();
                    }
                    // This runs for skipped groups as well and passes the negation of
                    // operationFailed.
                    CloseCurrentBackupSet(!operationFailed);
                }
            }
            // Completes the output once, after all groups are done.
            Output.Complete();
        }
        protected override void WriteStdin(StreamWriter stream)
        {
            // Ids are written one per line in the order they were requested within the group,
            // followed by a blank line after the last one.
            foreach (String backupID in this.backupsToRemove)
            {
                stream.WriteLine(backupID);
            }
            stream.WriteLine();
        }
    }
    /// <summary>
    /// Exception produced by GetException. It keeps its own message text and carries that text
    /// through serialization.
    /// </summary>
    [Serializable]
    class RemoveFailureException : Exception
    {
        string failureMessage;
        public RemoveFailureException(string message)
        {
            this.failureMessage = message;
        }
        protected RemoveFailureException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
            // Reads back the value that GetObjectData stored under the same key.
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

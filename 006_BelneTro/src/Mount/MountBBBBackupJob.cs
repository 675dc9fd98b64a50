using System;
using System.Management.Automation;
using BelneTro.BackupData;
using BelneTro.Properties;
using System.IO;
using System.Collections.Generic;
using BelneTro.MountData;
using MountService.Common;
using System.Net;

namespace BelneTro.Mount
{
    /// <summary>
    /// Mounts block based backups through the mount service COM helper, one database at a time,
    /// with one mount path for the database files and one for the logs.
    /// </summary>
    class MountBBBBackupJob : BBBJob
    {
        private const string mountType = "BBB";
        /// <summary>
        /// 8 * 60 * 60 * 1000 = 28,800,000 ms, so each mount may wait up to eight hours.
        /// </summary>
        private const uint DefaultTimeoutMs = 8 * 60 * 60 * 1000; // 8 hrs
        private const string dbPrefix = "db";
        private const string logPrefix = "log";

        private MountBackupCmdlet mountCmdlet;
        public MountBBBBackupJob(MountBackupCmdlet cmdlet)
            : base(cmdlet)
        {
            mountCmdlet = cmdlet;
        }

        protected override void DoOperation()
        {

            base.BuildAOptionList();


            MountClientHelper helper = new MountClientHelper(mountType);
            cmdlet.WriteDebug(string.Format("Created MountClientHelper."));

	
			foreach (ExchangeBackupDatabase db in mountCmdlet.backupDatabasesToMount)
			{
				cmdlet.WriteDebug(String.Format("BackupDatabase is : " + db.Identity));
				string appId =new BackupIdentifier(db.BackupID).ApplicationType;
				cmdlet.WriteDebug(string.Format("AppId is : " + appId));

				//Backup info is db/log file prefix, db/log backup time
				List<MountBackupInfo> listBackups = new List<MountBackupInfo>();
				cmdlet.WriteDebug(string.Format("Creating Backup info list"));
				// The db entry comes first and the log entry second; this order lines up with the
				// mountPaths indices used below.
				listBackups.Add(new MountBackupInfo(
					dbPrefix,
					new BackupIdentifier(db.DatabaseFileBackupID).BackupSaveTime,
					mountCmdlet.rootBackupLevel,
					new BackupIdentifier(db.DatabaseFileBackupID).BackupSaveTime, //TimeStamp is same as backup time for now
					string.Empty));  //Copy ID will be empty until needed or used for data path and info logging

				listBackups.Add(new MountBackupInfo(
					logPrefix,
					new BackupIdentifier(db.LogFilesBackupID).BackupSaveTime,
					mountCmdlet.rootBackupLevel,
					new BackupIdentifier(db.LogFilesBackupID).BackupSaveTime,//TimeStamp is same as backup time for now
					string.Empty));

				string clientName = mountCmdlet.ClientName;

				// Resolution failure is non fatal; the name as given is used instead.
				try
				{
					if (mountCmdlet.ExcludeClientNameResolution!=true)
						clientName = Dns.GetHostEntry(clientName).HostName;
				}
				catch
				{
					cmdlet.WriteDebug(String.Format("Unable to find DNS entry for the client name '{0}'", clientName));
				}

				cmdlet.WriteDebug(String.Format("The client name to be used is '{0}'", clientName));

				MountInfo info = new MountInfo(
                    clientName,
                    mountCmdlet.DataDomainHost[0],
					db.Identity,  // Database Name
					BuildAOptionList().ToArray(),
					string.Empty, // comment
					listBackups);

				info.SetTypeInfo(mountType, mountType);

				string[] mountPaths = new string[listBackups.Count];
				bool requestStatus = false;

				if (helper.GetComObject())
				{
					//checks whether the db backup has already been mounted and returns true 
					//if mount exists, false otherwise
					if(helper.IsMount(db.Identity))
					{
						cmdlet.WriteDebug("The backup is already mounted. Exiting");        
						this.AddError(new ErrorRecord(
							new MountFailureException(Resources.MountBackupAlreadyExists), 
							"ExchangeFailure-Mount",
							ErrorCategory.LimitsExceeded,
							this));
						continue;
					}

					// Start mounting backup
					cmdlet.WriteDebug(String.Format("Performing Mount."));
					// The timeout is in milliseconds, and mountPaths is filled to match the order
					// of the backup info list.
					requestStatus = helper.MountPaths(info, DefaultTimeoutMs, true, ref mountPaths);
					cmdlet.WriteDebug(String.Format("Done with Mount. Status = {0}", requestStatus));

					if (requestStatus) // on success share information back to user
					{
						int iCount = 0;
						foreach (MountBackupInfo backup in info.BackupInfoList)
						{
							ExchangeMount exchangeMount = new ExchangeMount();
							//The values put in backupId are being used by bkup2mnt for start time of credential query.
							//Hence it needs to be same as msapp backupId. There may be some issues with multiple backupId.
							string bkupId = appId + ":" + backup.Time;
							exchangeMount.BackupID.Add(bkupId);

							exchangeMount.MountPath = mountPaths[iCount];
							cmdlet.WriteDebug( "Adding Output object with BackupId: " + bkupId + " Mount Path : " + exchangeMount.MountPath);                             
							this.Output.Add(new PSObject(exchangeMount));
							iCount++;
						}
                        // Cleared on any successful database, so an earlier failure in the loop
                        // does not mark the whole job as failed.
                        operationFailed = false;
					}
					else
					{
						this.AddError(new ErrorRecord(
							new MountFailureException(String.Format(Resources.MountExitFailure, ExitCode, helper.GetLastErrorMessage())), 
							"ExchangeFailure-Mount",
							ErrorCategory.LimitsExceeded,
							this));
					}

					// Cannot release the COM object until after the help operation finishes,
					// since MountPaths uses the User Interface to get the mount path...
				}
				else
				{
					this.AddError(new ErrorRecord(
						new MountFailureException(String.Format(Resources.MountExitFailure, ExitCode, helper.GetLastErrorMessage())), 
						"ExchangeFailure-Com",
						ErrorCategory.LimitsExceeded,
						this));
				}
			}

            // Release COM object because we are done with the complete mount db list.
            if (null != helper)
            {
                cmdlet.WriteDebug(String.Format("Releasing Com Object, as it is no longer needed."));
                // Released once after all databases, since MountPaths may still need the helper
                // until each mount finishes.
                helper.ReleaseComObject(false);
            }

            this.Output.Complete();
        }

    }
}

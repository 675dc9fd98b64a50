using System;
using System.Drawing.Design;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NWSSMSAddinApp.Common.Model
{
    /// <summary>
    /// Backup page preferences for the Data Domain path. Both values are serialized, and Reset
    /// restores the same defaults as the field initializers.
    /// </summary>
    [Serializable]
    public class PrefsDDBackupPage : BaseObjectModel
    {
        #region FIELDS

        /// <summary>
        /// <para>Debug levels tell RalsaFen how much information to include in the log file</para>
        /// </summary>
        private System.Int32                    m_DebugLevel = 0;

        /// <summary>
        /// Default retention of 30 for debug file cleanup; Reset sets the same value again.
        /// </summary>
        private System.Int32 m_DeleteDebugDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;

        #endregion FIELDS



        #region PROPERTIES

        /// <summary>
        /// <para>Debug levels tell RalsaFen how much information to include in the log file</para>
        /// </summary>
        public int DebugLevel
        {
            get { return m_DebugLevel; }
            set { m_DebugLevel = value; }
        }


        public int DeleteDebugDays
        {
            get { return m_DeleteDebugDays; }
            set { m_DeleteDebugDays = value; }
        }

        #endregion PROPERTIES



        #region OVERRIDES
        /// <summary>
        /// Restores the defaults, which must be kept in step with the field initializers.
        /// </summary>
        public override void Reset()
        {
            m_DebugLevel = 0;
            m_DeleteDebugDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
            base.Reset();
        }

        #endregion OVERRIDES
    }

    // Restore page preferences
    [Serializable]
    public class PrefsDDRestorePage : BaseObjectModel
    {
        #region FIELDS


        /// <summary>
        /// <para>Specifies the number of matching save sets to list</para>
        /// </summary>
        private int                             m_querySize = 50;

        /// <summary>
        /// <para>Indicates whether an existing SQL server database should be overwritten.</para>
        /// </summary>
        [NonSerialized]
        private Boolean                         m_OverwriteDB = false;

        /// <summary>
        /// <para>Indicates to close all existing DB connections to the database to be overwritten.</para>
        /// </summary>
        [NonSerialized]
        private Boolean m_CloseExistDbConn = false;

        /// <summary>
        /// <para>recovery state that the database will be left in after the restore operation</para>
        /// </summary>
        private String                          m_RecoveryState = string.Empty;

        /// <summary>
        /// <para>Specifies that the save set should be checked, but not restored</para>
        /// </summary>
        private Boolean                         m_VerifyOnly = false;

        /// <summary>
        /// <para>Specifies that the Data Deduplication Client should attempt to reduce overall bandwidth consumption at the expense of CPU utilization.</para>
        /// </summary>
        private Boolean                         m_UserDDCompression = false;

        /// <summary>
        /// <para>Debug levels tell RalsaFen how much information to include in the log file</para>
        /// </summary>
        private System.Int32                    m_DebugLevel = 0;

        /// <summary>
        /// Default of 30; Reset sets this value again.
        /// </summary>
        private System.Int32 m_DeleteDebugDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;


        /// <summary>
        /// <para>Start restoring point in time flag</para>
        /// </summary>
        private System.DateTime                 m_StartTimeForRestore = System.DateTime.MinValue;


        /// <summary>
        /// <para>Use this field to specify any RalsaFen Module for Microsoft SQL Server command line options that are not available in the GUI.
        /// These may include: exclude a client, compress using non-default methods, etc.</para>
        /// </summary>
        private String                          m_AdvancedOptions = string.Empty;


        /// <summary>
        /// <para>Take a tail-log backup on the active transaction log</para>
        /// </summary>
        [NonSerialized]
        private Boolean                         m_TailLogBackup = true;

        #endregion FIELDS



        #region PROPERTIES
        /// <summary>
        /// <para>Specifies the number of matching save sets to list</para>
        /// </summary>
        public int QuerySize
        {
            get { return m_querySize; }
            set { m_querySize = value; }
        }


        /// <summary>
        /// <para>Indicates whether an existing SQL server database should be overwritten.</para>
        /// </summary>
        [XmlIgnore]
        public Boolean OverwriteDB
        {
            get { return m_OverwriteDB; }
            set { m_OverwriteDB = value; }
        }

        /// <summary>
        /// <para>Indicates to close all existing DB connections to the database to be overwritten.</para>
        /// </summary>
        [XmlIgnore]
        public Boolean CloseExistDbConn
        {
            get { return m_CloseExistDbConn; }
            set { m_CloseExistDbConn = value; }
        }

        /// <summary>
        /// <para>recovery state that the database will be left in after the restore operation</para>
        /// </summary>
        public String RecoveryState
        {
            get { return m_RecoveryState; }
            set { m_RecoveryState = value; }
        }

        /// <summary>
        /// <para>Specifies that the save set should be checked, but not restored</para>
        /// </summary>
        public Boolean VerifyOnly
        {
            get { return m_VerifyOnly; }
            set { m_VerifyOnly = value; }
        }

        /// <summary>
        /// <para>Specifies that the Data Deduplication Client should attempt to reduce overall bandwidth consumption at the expense of CPU utilization.</para>
        /// </summary>
        public Boolean UseDDCompression
        {
            get { return m_UserDDCompression; }
            set { m_UserDDCompression = value; }
        }

        /// <summary>
        /// <para>Debug levels tell RalsaFen how much information to include in the log file</para>
        /// </summary>
        public int DebugLevel
        {
            get { return m_DebugLevel; }
            set { m_DebugLevel = value; }
        }

        /// <summary>
        /// <para>Start restoring point in time flag</para>
        /// </summary>
        public System.DateTime StartTimeForRestore
        {
            get { return m_StartTimeForRestore; }
            set { m_StartTimeForRestore = value; }
        }

        public int DeleteDebugDays
        {
            get { return m_DeleteDebugDays; }
            set { m_DeleteDebugDays = value; }
        }

        /// <summary>
        /// <para>Use this field to specify any RalsaFen Module for Microsoft SQL Server command line options that are not available in the GUI.
        /// These may include: exclude a client, compress using non-default methods, etc.</para>
        /// </summary>
        public String AdvancedOptions
        {
            get { return m_AdvancedOptions; }
            set { m_AdvancedOptions = value; }
        }

        /// <summary>
        /// <para>Take a tail-log backup on the active transaction log</para>
        /// </summary>
        [XmlIgnore]
        public Boolean TailLogBackup
        {
            get { return m_TailLogBackup; }
            set { m_TailLogBackup = value; }
        }
        #endregion PROPERTIES



        #region OVERRIDES
        /// <summary>
        /// Reset leaves CloseExistDbConn and StartTimeForRestore as they are. The NonSerialized
        /// fields are still reset here, although they do not persist anyway.
        /// </summary>
        public override void Reset()
        {
            m_querySize = 50;
            m_OverwriteDB = false;
            m_RecoveryState = string.Empty;
            m_VerifyOnly = false;
            m_UserDDCompression = false;
            m_DebugLevel = 0;
            m_DeleteDebugDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
            m_AdvancedOptions = string.Empty;
            m_TailLogBackup = true;
            base.Reset();
        }
        #endregion OVERRIDES

    }

    // Restore page preferences
    [Serializable]
    public class PrefsRestorePage : BaseObjectModel
    {
        #region FIELDS


        /// <summary>
        /// <para>Specifies the number of matching save sets to list</para>
        /// </summary>
        private int                             m_querySize = 50;

        /// <summary>
        /// <para>Indicates whether an existing SQL server database should be overwritten.</para>
        /// </summary>
        [NonSerialized]
        private Boolean                         m_OverwriteDB = false;

        /// <summary>
        /// <para>Indicates to close all existing DB connections to the database to be overwritten.</para>
        /// </summary>
        [NonSerialized]
        private Boolean m_CloseExistDbConn = false;

        /// <summary>
        /// <para>recovery state that the database will be left in after the restore operation</para>
        /// </summary>
        private String                          m_RecoveryState = string.Empty;

        /// <summary>
        /// <para>Debug levels tell RalsaFen how much information to include in the log file</para>
        /// </summary>
        private System.Int32                    m_DebugLevel = 0;

        /// <summary>
        /// <para>Specifies whether a User-Specified decryption passphrase will be used to decrypt save set data during recovery
        /// If false, a zero length passphrase will be specified causing the module to automatically use the passphrase stored
        /// in the crypt_recover_info database if it exists</para>
        /// </summary>
        private Boolean            m_SpecifyPassPhrase = false;

        /// <summary>
        /// <para>Specifies a user-specified decryption passphrase to be used by the RalsaFen Module for Microsoft SQL Server
        /// to decrypt save set data during recovery only if SpecifyPassPhase is true</para>
        /// </summary>
        [NonSerialized]
        private String                          m_DecryptionPassPhrase = string.Empty;

        /// <summary>
        /// <para>Start restoring point in time flag</para>
        /// </summary>
        private System.DateTime                 m_StartTimeForRestore = System.DateTime.MinValue;


        /// <summary>
        /// <para>Use this field to specify any RalsaFen Module for Microsoft SQL Server command line options that are not available in the GUI.
        /// These may include: exclude a client, compress using non-default methods, etc.</para>
        /// </summary>
        private String                          m_AdvancedOptions = string.Empty;


        /// <summary>
        /// <para>Specifies that the save set should be checked, but not restored</para>
        /// </summary>
        private Boolean                         m_VerifyOnly = false;

        /// <summary>
        /// <para>Restore using a non-default media pool.</para>
        /// </summary>
        private String                          m_RestorePool = string.Empty;

        /// <summary>
        /// <para>Take a tail-log backup on the active transaction log</para>
        /// </summary>
        [NonSerialized]
        private Boolean                         m_TailLogBackup = true;


        /// <summary>
        /// <para>Specifies a pool from which to allocate a file to receive the live log file during a move operation</para>
        /// </summary>
        private String                          m_LogFilePool = string.Empty;

        /// <summary>
        /// <para>Specifies timeout for mount read.</para>
        /// </summary>
        private int                             m_MountTimeOut = 0;


        /// <summary>
        /// <para>Debug levels to restore table save set.</para>
        /// </summary>
        private int                             m_TableDebugLevel = 0;


        /// <summary>
        /// <para>Specifies whether a User-Specified decryption passphrase will be used to decrypt saveset data during table save set 
        /// If false, a zero length passphrase will be specified causing the module to automatically use the passphrase stored
        /// in the crypt_recover_info database if it exists</para>
        /// </summary>
        private Boolean                         m_TableSpecifyPassPhrase = false;


        /// <summary>
        /// <para>Specifies a user-specified decryption passphrase to be used by the RalsaFen Module for Microsoft SQL Server
        /// to decrypt save set data during table save set recovery only if SpecifyPassPhase is true</para>
        /// </summary>
        [NonSerialized]
        private String                          m_TableDecryptionPassPhrase = string.Empty;

        /// <summary>
        /// <para>Restore using a non-default media pool for table save set.</para>
        /// </summary>
        private Boolean                         m_TableSelectRestorePool = false;


        /// <summary>
        /// <para>Restore table save set using a non-default media pool.</para>
        /// </summary>
        private String                          m_TableRestorePool = string.Empty;

        #endregion FIELDS



        #region PROPERTIES
        /// <summary>
        /// <para>Specifies the number of matching save sets to list</para>
        /// </summary>
        public int QuerySize
        {
            get { return m_querySize; }
            set { m_querySize = value; }
        }


        /// <summary>
        /// <para>Indicates whether an existing SQL server database should be overwritten.</para>
        /// </summary>
        [XmlIgnore]
        public Boolean OverwriteDB
        {
            get { return m_OverwriteDB; }
            set { m_OverwriteDB = value; }
        }

        /// <summary>
        /// <para>Indicates to close all existing DB connections to the database to be overwritten.</para>
        /// </summary>
        [XmlIgnore]
        public Boolean CloseExistDbConn
        {
            get { return m_CloseExistDbConn; }
            set { m_CloseExistDbConn = value; }
        }

        /// <summary>
        /// <para>recovery state that the database will be left in after the restore operation</para>
        /// </summary>
        public String RecoveryState
        {
            get { return m_RecoveryState; }
            set { m_RecoveryState = value; }
        }

        /// <summary>
        /// <para>Debug levels tell RalsaFen how much information to include in the log file</para>
        /// </summary>
        public int DebugLevel
        {
            get { return m_DebugLevel; }
            set { m_DebugLevel = value; }
        }

        /// <summary>
        /// <para>Specifies whether a User-Specified decryption passphrase will be used to decrypt save set data during recovery
        /// If false, a zero length passphrase will be specified causing the module to automatically use the passphrase stored
        /// in the crypt_recover_info database if it exists</para>
        /// </summary>
        public Boolean SpecifyPassPhrase
        {
            get { return m_SpecifyPassPhrase; }
            set { m_SpecifyPassPhrase = value; }
        }

        /// <summary>
        /// <para>Specifies a user-specified decryption passphrase to be used by the RalsaFen Module for Microsoft SQL Server
        /// to decrypt save set data during recovery only if SpecifyPassPhase is true</para>
        /// </summary>
        [XmlIgnore]
        public String DecryptionPassPhrase
        {
            get { return m_DecryptionPassPhrase; }
            set { m_DecryptionPassPhrase = value; }
        }

        /// <summary>
        /// <para>Start restoring point in time flag</para>
        /// </summary>
        public System.DateTime StartTimeForRestore
        {
            get { return m_StartTimeForRestore; }
            set { m_StartTimeForRestore = value; }
        }

        /// <summary>
        /// <para>Use this field to specify any RalsaFen Module for Microsoft SQL Server command line options that are not available in the GUI.
        /// These may include: exclude a client, compress using non-default methods, etc.</para>
        /// </summary>
        public String AdvancedOptions
        {
            get { return m_AdvancedOptions; }
            set { m_AdvancedOptions = value; }
        }

        /// <summary>
        /// <para>Specifies that the save set should be checked, but not restored</para>
        /// </summary>
        public Boolean VerifyOnly
        {
            get { return m_VerifyOnly; }
            set { m_VerifyOnly = value; }
        }

        /// <summary>
        /// <para>Restore using a non-default media pool.</para>
        /// </summary>
        public String RestorePool
        {
            get { return m_RestorePool; }
            set { m_RestorePool = value; }
        }

        /// <summary>
        /// <para>Take a tail-log backup on the active transaction log</para>
        /// </summary>
        [XmlIgnore]
        public Boolean TailLogBackup
        {
            get { return m_TailLogBackup; }
            set { m_TailLogBackup = value; }
        }


        /// <summary>
        /// <para>Specifies a pool from which to allocate a file to receive the live log file during a move operation</para>
        /// </summary>
        public String LogFilePool
        {
            get { return m_LogFilePool; }
            set { m_LogFilePool = value; }
        }

        /// <summary>
        /// <para>Specifies timeout for mount read.</para>
        /// </summary>
        public int MountTimeOut
        {
            get { return m_MountTimeOut; }
            set { m_MountTimeOut = value; }
        }

        /// <summary>
        /// <para>Debug levels to restore table save set.</para>
        /// </summary>
        public int TableDebugLevel
        {
            get { return m_TableDebugLevel; }
            set { m_TableDebugLevel = value; }
        }

        /// <summary>
        /// <para>Specifies whether a User-Specified decryption passphrase will be used to decrypt saveset data during table save set 
        /// If false, a zero length passphrase will be specified causing the module to automatically use the passphrase stored
        /// in the crypt_recover_info database if it exists</para>
        /// </summary>
        public Boolean TableSpecifyPassPhrase
        {
            get { return m_TableSpecifyPassPhrase; }
            set { m_TableSpecifyPassPhrase = value; }
        }

        /// <summary>
        /// <para>Specifies a user-specified decryption passphrase to be used by the RalsaFen Module for Microsoft SQL Server
        /// to decrypt save set data during table save set recovery only if SpecifyPassPhase is true</para>
        /// </summary>
        [XmlIgnore]
        public String TableDecryptionPassPhrase
        {
            get { return m_TableDecryptionPassPhrase; }
            set { m_TableDecryptionPassPhrase = value; }
        }

        /// <summary>
        /// <para>Restore using a non-default media pool for table save set.</para>
        /// </summary>
        public Boolean TableSelectRestorePool
        {
            get { return m_TableSelectRestorePool; }
            set { m_TableSelectRestorePool = value; }
        }

        /// <summary>
        /// <para>Restore table save set using a non-default media pool.</para>
        /// </summary>
        public String TableRestorePool
        {
            get { return m_TableRestorePool; }
            set { m_TableRestorePool = value; }
        }

        #endregion PROPERTIES



        #region OVERRIDES
        /// <summary>
        /// MountTimeOut is set to 8 here, while the field starts at 0, so a fresh object and a
        /// reset one differ. CloseExistDbConn and StartTimeForRestore are left as they are.
        /// </summary>
        public override void Reset()
        {
            m_querySize = 50;
            m_OverwriteDB = false;
            m_RecoveryState = string.Empty;
            m_SpecifyPassPhrase = false;
            m_DecryptionPassPhrase = string.Empty;
            m_AdvancedOptions = string.Empty;
            m_RestorePool = string.Empty;
            m_VerifyOnly = false;
            m_DebugLevel = 0;
            m_AdvancedOptions = string.Empty;
            m_TailLogBackup = true;
            m_LogFilePool = string.Empty;
            // Differs from the field initializer of 0; code that compares against the default must
            // allow for both values.
            m_MountTimeOut = 8;
            m_TableDebugLevel = 0;
            m_TableSpecifyPassPhrase = false;
            m_TableDecryptionPassPhrase = string.Empty;
            m_TableSelectRestorePool = false;
            m_TableRestorePool = string.Empty;
            base.Reset();
        }
        #endregion OVERRIDES

    }

}

using System;

namespace NmmConstants
{
	/// <summary>
	/// Shared setting names, message values and defaults. Values are matched as exact text by the
	/// code that reads them, so changing a value changes what is read or written even when the name
	/// stays the same.
	/// </summary>
	class common
	{
		/// <summary>
		/// Saveset name prefix built on the "APPLICATIONS:\" root; the backslash is escaped, so the
		/// runtime text has a single backslash.
		/// </summary>
		public const string HYPERV_SAVESET_NAME_LOCAL = "APPLICATIONS:\\Microsoft Hyper-V";
		// shared variables between author and gather
		public const string NMMSAVE = "nsrnmmsv";
		/// <summary>
		/// Variable names below are the keys passed between author and gather, so both sides must
		/// use the same spelling.
		/// </summary>
		public const string NSRSNAP_JOBID = "NSRSNAP_JOBID";
		public const string NSR_PARENT_JOBID = "NSR_PARENT_JOBID";
		/// <summary>
		/// Value written for an attribute that is switched on; readers compare against this exact
		/// text.
		/// </summary>
		public const string ATTR_PARAM_VAL = "yes";
		public const string SYNC_ATTRIBUTE = "SYNC_ATTRIBUTE";
		public const string NSR_FED_ROLLOVER = "NSR_FED_ROLLOVER";
		public const string NSR_FED_SNAPSHOT = "NSR_FED_SNAPSHOT";
		public const string NSR_FED_SECONDARY = "NSR_FED_SECONDARY";
		public const string NSR_FED_CONTROLLER = "NSR_FED_CONTROLLER";
		public const string NSR_EXCLUDE_COMPONENTS_VAR = "NSR_EXCLUDE_COMPONENTS";
		public const string NSR_MAX_CSV_PER_SNAPSHOT = "NSR_MAX_CSV_PER_SNAPSHOT";
		/// <summary>
		/// Separator used when a list is packed into a single variable value.
		/// </summary>
		public const string TOKEN_COMMA_SEP = ",";
		
		public const string SERIALIZE_FILE_NAME = "SERIALIZE_FILE_NAME";

		public const string SNAP_SHARE_PATH = "SNAP_SHARE_PATH";
		public const string SNAP_DIR_NAME = "SnapShare";
		public const string NSR_CSV_SNAPSHOT_SYMLINK = "NSR_CSV_SNAPSHOT_SYMLINK";
		
		
		public const string ADDITIONAL_RESTORES = "ADDITIONAL_RESTORES";
		public const string RENAME_TO = "RENAME_TO";
		public const string RELOCATE_TO = "RELOCATE_TO";
		public const string INSTANCE_TO = "INSTANCE_TO";
		public const string NSR_SHAREPOINT_PART = "NSR_SHAREPOINT_PART";

		public const string NSR_PRESNAP_SYNCH = "NSR_PRESNAP_SYNCH";

		public const string FED_MORE_SAVESET = "FED_MORE_SAVESET";

		public const string NSR_APP_TYPE = "NSR_APP_TYPE";
		public const string NSR_SECONDARY_JOBID = "NSR_SECONDARY_JOBID";
		
		public const string NSR_SNAP_BATCH_SIZE = "NSR_SNAP_BATCH_SIZE";

		/// <summary>
		/// Message text, not a variable name.
		/// </summary>
		public const string NSR_NMM_RECOVER = "Restore job started";

		// NMM requires that the message for success to start with "SUCCESS" 
		//and for failure to start with "FAIL", saveset class uses this to find out pass/fail
		public const string MSG_SUCCESS = "SUCCESS";
		/// <summary>
		/// Status checks test whether a message starts with these words, so any message text built
		/// from them must keep them at the very front.
		/// </summary>
		public const string MSG_FAIL = "FAIL";
		/// <summary>
		/// Third status word besides success and failure; kept as a prefix in the same way.
		/// </summary>
		public const string MSG_REBOOT = "REBOOT";
		public const string NSR_SEARCH_SERVICE = "NSR_SEARCH_SERVICE";
		public const string NSR_CLEAR_CONFIGURATION_CACHE = "NSR_CLEAR_CONFIGURATION_CACHE";
		public const string NSR_MERGE_CHECKPOINTS_THRESHOLD = "NSR_MERGE_CHECKPOINTS_THRESHOLD";
		public const string NSR_MERGE_STALE_CHECKPOINTS = "NSR_MERGE_STALE_CHECKPOINTS";
		public const string DELETE_DEBUG_LOGS_DAYS = "DELETE_DEBUG_LOGS_DAYS";

		/// <summary>
		/// Program name texts, not variable names.
		/// </summary>
		public const string DDBMCOM_STRG = "ddbmcon";
		public const string GATHER_INFO_STRG = "gatherInfo";
		public const string EXCLUDE_CLIENT_NAME_RESOLUTION = "EXCLUDE_CLIENT_NAME_RESOLUTION";
		//VMAX
		public const string VMAX_RESTORE_STORAGE_GROUP_DEFAULT = "NsrSnapSG";
		/// <summary>
		/// Name of the variable that switches instant restore on for this array type; the storage
		/// group default above is used when no group is given.
		/// </summary>
		public const string VMAX_INSTANT_RESTORE = "VMAX_INSTANT_RESTORE";
		public const string OVERRIDE_STATIC_IMAGE_POOL = "OVERRIDE_STATIC_IMAGE_POOL";
		public const string OVERRIDE_STATIC_IMAGE_GROUP= "OVERRIDE_STATIC_IMAGE_GROUP";
		public const string VMAX_METRO_BACKUP_ACTIVE = "VMAX_METRO_BACKUP_ACTIVE";
		//RP
		public const string RP_MGMT_HOST_VAR = "RP_MGMT_HOST";
		public const string RP_USER_VAR = "RP_USER";
		//VSS Data Interface Keys
		public const string VSSRP_DI_SOURCE_ARRAY = "SourceArray"; // for vmax
		public const string VSSRP_DI_SOURCE_DEVICE_ID = "SourceDeviceId"; // for vmax
		public const string VSSRP_DI_BOOKMARK_NAME = "BookmarkName";	
		public const string VSSRP_DI_STATIC_IMAGE_ID = "StaticImageGUID"; 
		public const string VSSRP_DI_STATIC_IMAGE_NAME = "StaticImageName"; 
		public const string VSSRP_DI_STATIC_IMAGE_GROUP = "StaticImageGroup"; //dd only
		public const string VSSRP_DI_STATIC_IMAGE_POOL = "StaticImagePool"; //dd only
		public const string VSSRP_DI_CLUSTER_ID = "ClusterUID"; //rp only
		public const string VSSRP_DI_COPY_ID = "CopyUID"; //rp only
		public const string VSSRP_DI_CONSISTENCY_GROUP_UID = "ConsistencyGroupUID"; //rp only
		public const string VSSRP_DI_SIZE_IN_SECTORS = "SizeInSectors"; //rp only
		//SNAPSHOT MSGS
		public const string SNAPSHOT_BEGIN_MSG = "Begin_Snapshot";
		public const string PRESNAP_START_MSG = "Begin_Presnap";
		public const string PRESNAP_COMPLETE_MSG = "Complete_Presnap";
		public const string BACKUP_SUCCESS_MSG = "Backup_Success";
		public const string BACKUP_FAILED_MSG = "Backup_Failed";
		public const string BACKUP_PARTIAL_MSG = "Backup_Partial";
		public const string BACKUP_MOVED_MSG = "Backup_Moved";
		public const string BACKUP_UNKNOWN_MSG = "Backup_Unknown";
		//VM Agent
		public const string APPVM_BACKUP_DESCRIPTION_FILE = "BackupDescription.json";
		public const string APPVM_SYSTEM_ID = "PPDM_SYSTEM_ID";
		public const string TRACE_ID_PARM = "TRACE_ID";
		public const string COLON_PARM = ":";


	}

	/// <summary>
	/// Program names, log file names and variable names for the application agent. NMM_PROGRAM_NAME
	/// and VM_AGENT_PROGRAM_NAME hold the same value, so code that tests the name cannot tell the
	/// two apart.
	/// </summary>
	class nmmcommon
	{
		public const string APP_AGENT_PROGRAM_NAME = "msappagent";
		public const string NMM_PROGRAM_NAME = "nsr";
		public const string VM_AGENT_PROGRAM_NAME = "nsr";
		public const string MICROSOFT_APP_AGENT_NAME = "Microsoft Application Agent";
		public const string NMM_SV_LOG_FILE = "nsrnmmsv.raw";
		public const string NMM_RC_LOG_FILE = "nsrnmmrc.raw";
		public const string DD_MA_SV_LOG_FILE = "msagentsv.log";
		public const string DD_MA_RC_LOG_FILE = "msagentrc.log";
		public const string VM_CAT_SNAP_LOG_FILE = "msvmcatsnap.log";
		public const string VM_CAT_SNAP_JOB_FILE = "msvmcatsnap.job.log";
		public const string VM_DISCOVER_LOG_FILE = "msvmagent_discovery.log";
		public const string VM_SNAP_RECOV_LOG_FILE = "msvmagent_snapshotrestore.log";
		public const string NSR_NMM_TEMP_FOLDER_NAME = "nmm";
		// For AA 3 saveset dds
		public const string NSR_WMD_FILES = "NSR_WMD_FILES";
		public const string NSR_BCD_FILES = "NSR_BCD_FILES";
		public const string NSR_BACKUP_DESCRIPTION_FILES = "NSR_BACKUP_DESCRIPTION";
		//For RP Bookmark DDS
		public const string RP_BOOKMARKS = "RP_BOOKMARKS";		
		
		public const string VSS_SNAPSHOTS = "VSS_SNAPSHOTS";	
		public const string DD_STATIC_IMAGES = "DD_STATIC_IMAGES";	
		
		public const string HARDWARE_SNAPSHOT_IDENTIFIERS = "HARDWARE_SNAPSHOT_IDENTIFIERS";

		/// <summary>
		/// Prefix added to bookmark attribute names, so a key is this prefix followed by one of the
		/// names below.
		/// </summary>
		public const string RP_BM_PREFIX = "RP_BM_";
		public const string RP_BM_COPYUID = "CopyUID";
		public const string RP_BM_CLUSTERUID = "ClusterUID";
		public const string RP_BM_CONSISTENCYGROUPUID = "ConsistencyGroupUID";
		/// <summary>
		/// Prefix added to VSS snapshot attribute names, combined with the names below in the same
		/// way.
		/// </summary>
		public const string VSS_SNAPSHOT_PREFIX = "VSS_SNP_";
		public const string VSS_SNP_VOLUMEPATHPREFIX = "VolumePathPrefix";
		public const string VSS_SNP_PARENTID = "ParentID";

		//NSR Group type configuration		
		public const string MSAPP_SNAPSHOTTYPE_NO_HW_PROVIDER = "software";	
		public const string MSAPP_SNAPSHOTTYPE_RP_SNAPSHOT = "RecoverPoint";	
		public const string MSAPP_SNAPSHOTTYPE_VMAX_SNAPSHOT = "VMAX";	

		// For AA
		public const string NSR_AA_BACKUP_GENERATIONID = "NSR_BACKUP_GENERATIONID";
		public const string NSR_SAVESET_COUNT = "NSR_SAVESET_COUNT";
		public const string NSR_SAVESET_INDEX = "NSR_SAVESET_INDEX";
		public const string NSR_SAVESET_INDEX_OFFSET = "NSR_SAVESET_INDEX_OFFSET";
		public const string NSR_SNAPSHOT_SESSIONID = "NSR_SNAPSHOT_SESSIONID";
		public const string NSR_BBB_TRANSPORT = "NSR_BBB_TRANSPORT";
		/// <summary>
		/// Leading '*' is part of the name; lookups must include it.
		/// </summary>
		public const string NSR_PRIMARY_VOLUME_ID = "*NSR_PRIMARY_VOLUME_ID";
		
		// For Retrieving
		public const string NSR_RESTORE_TYPE = "NSR_RESTORE_TYPE";
		/// <summary>
		/// Values accepted for NSR_RESTORE_TYPE; comparisons use these exact lowercase texts.
		/// </summary>
		public const string NSR_RESTORE_TYPE_LUNRESYNC = "lunresync";
		public const string NSR_RESTORE_TYPE_REGULAR = "regular";
		public const string NSR_RESTORE_TYPE_MOUNT = "mount";
		public const string NSR_RESTORE_TYPE_VMDK = "vmdk_mount";
		public const string NSR_RESTORE_TYPE_LIVEMOUNT = "live_mount";

		// For generating Job status & convenient to use at several place
		public const string MSSQL_SERVER_PRODUCT_NAME = "SQL Server";
		public const string EXCHANGE_SERVER_PRODUCT_NAME = "Exchange Server";

		public const string BAKER_VSS_REBOOT_EVENT = "VSS_RECOVER_REBOOT";

		// Attribute for the PowerShell session
		public const string PS_SNAPSESS_ATTR = "snap_sessionid";
		public const string PS_SNAPSESS_OPTYPE = "optype";

		// Attributes for the Federated
		public const string NSR_AUTHORITATIVE_KEYWORD = "AUTHORITATIVE";
		/// <summary>
		/// Each federated writer has its own variable for choosing the recovery mode; the keyword
		/// above is the value that requests an authoritative restore.
		/// </summary>
		public const string NSR_ADAM_AUTH_RESTORE = "NSR_VSS_ADAM_RECOV_MODE";
		public const string NSR_W8kCLUSTER_AUTH_RESTORE = "NSR_VSS_W8kCLUSTER_RECOV_MODE";
		public const string NSR_DFS_AUTH_RESTORE = "NSR_VSS_DFS_RECOV_MODE";
		public const string NSR_FRS_AUTH_RESTORE = "NSR_VSS_FRS_RECOV_MODE";
		public const string NSR_NTDS_AUTH_RESTORE = "NSR_VSS_NTDS_RECOV_MODE";
		public const string NSR_SNAP_TECH_VAR = "NSR_SNAP_TECH";
		/// <summary>
		/// Values accepted for NSR_SNAP_TECH.
		/// </summary>
		public const string NSR_SNAP_TECH_VSSDIFF_VAR = "VSS_DIFF";
		public const string NSR_SNAP_TECH_VSSPLEX_VAR = "VSS_PLEX";
		/// <summary>
		/// Two names for the same setting; keep both if either one is still read.
		/// </summary>
		public const string NSR_NODELETE_TMPFILES = "TMPBR_NODELETE_TMPFILES";
		public const string NSR_NODELETE_TMPFILES_VAR = "NSR_NODELETE_TMPFILES";

		// Virtual Exchange Server Attributes
		public const string NSR_VIRT_SERV = "NSR_VIRT_SERV";

        // Microsoft Exchange Server Up Program Present
        public const string NSR_EXCH2010_BACKUP = "NSR_EXCH2010_BACKUP";
        /// <summary>
        /// Generic names next to the Exchange 2010 specific ones; both forms exist, so a lookup may
        /// need to check each of them.
        /// </summary>
        public const string NSR_EXCH_BACKUP = "NSR_EXCH_BACKUP";

	// Microsoft Exchange Server Federation Mode
	public const string NSR_FEDERATED_PSOL = "NSR_FEDERATED_PSOL";

        // Microsoft Exchange Server Database mounted state
        public const string NSR_EXCH2010_DB_STATE = "NSR_EXCH2010_DB_STATE";
        public const string NSR_EXCH_DB_STATE = "NSR_EXCH_DB_STATE";

        // Microsoft Exchange Server DAG status
        public const string NSR_EXCH2010_DAG = "NSR_EXCH2010_DAG";
        public const string NSR_EXCH_DAG = "NSR_EXCH_DAG";

	// Which exchange component should be checked for before backing them up
	public const string NSR_EXCH_CHECK = "NSR_EXCH_CHECK";

       //Microsoft Exchange Server Circular Copy (Circular Logging) method to use
        public const string NSR_EXCH2010_BACKUP_CC = "NSR_EXCH2010_BACKUP_CC";

        //Microsoft Exchange Server ESE Utility service is to be launched as a separate process
        public const string NSR_RUN_ESE_UTIL = "RUN_ESE_UTIL";
        
        //Microsoft Exchange retain snapshots or just delete 
        public const string NSR_EXCH_RETAIN_SNAPSHOTS = "NSR_EXCH_RETAIN_SNAPSHOTS";

        //Microsoft Exchange for GLR
        public const string NSR_ENABLE_GLR = "NSR_ENABLE_GLR";
        //Microsoft Exchange for GLR - for ESE Promotion
        public const string CIRCULAR_PROMOTION_POLICY = "CIRCULAR_PROMOTION_POLICY";

		// For specifying whether System Attendant should be stopped and restarted,
		// before and after backing up the database
		public const string NSR_EXCH_INCL_SA = "NSR_EXCH_INCL_SA";

		// For specifying how many times should mounting the database be retried
		public const string NSR_MOUNT_RETRY_COUNT = "NSR_MOUNT_RETRY_COUNT";

		// Whether Transaction logs should be replayed into the database after its
		// restored
		public const string NSR_REPLAY_TRANSLOGS = "NSR_REPLAY_TRANSLOGS";

		// For specifying how many days of logs should BCD Recyle Create storing
		// during the restore process
		public const string NSR_BCD_SAVETIME = "NSR_BCD_SAVETIME";

		// Whether to enable Exclusion Backup, from the Exchange variable
		public const string NSR_FEDERATED_BACKUP_VAR = "NSR_FEDERATED_BACKUP";

		// Whether to use client resolution
		public const string NSR_BACKUP_CLIENT = "NSR_BACKUP_CLIENT";

		// Whether to skip the E2K7 Vol check
		public const string NSR_E2K7_VOL_CHECK = "NSR_E2K7_VOL_CHECK";

		// Whether to instruct BBB to use the Client selected by Xchg
		public const string NSR_USE_CLIENT_SN_LIST = "NSR_USE_CLIENT_SN_LIST";

		/// <summary>
		/// Signal text, not a variable name.
		/// </summary>
		public const string PRE_SNAP_SIGNAL = "Pre-Snap";
		
		// Exchange application type; parallelism is limited to 2 for it
		public const string NSR_MSAPP_EXCH = "EXCH";
		/// <summary>
		/// Application type tags; the Exchange value is the one checked for the parallelism limit
		/// noted above.
		/// </summary>
		public const string NSR_MSAPP_HYPERV = "HYPERV";
		public const string NSR_MSAPP_SQL = "SQL";
		public const string NSR_MSAPP_SHAREPOINT = "MOSS";
		public const string NSR_EXCLUSION_BACKUP = "NSR_EXCLUSION_BACKUP";
		public const string NSR_EXCLUSION_BACKUP_TRACE = "NSR_EXCLUSION_BACKUP_TRACE";

		public const string NSR_AES_ENCRYPTION ="NSR_AES_ENCRYPTION";
		public const string NSR_SNAP_TYPE ="NSR_SNAP_TYPE";
		public const string NSR_VSS_FORCE_SYSTEM_PROVIDER ="NSR_VSS_FORCE_SYSTEM_PROVIDER";

		public const string NSR_PS_DEBUG_LEVEL = "NSR_PS_DEBUG_LEVEL";

		public const string PROXY = "PROXY";

		// SPI and SPS
		public const string NSR_IS_SP_INDEX_BACKUP = "NSR_IS_SP_INDEX_BACKUP";

		// More control in parallelism limiting
		public const string NSR_EXCHANGE_LIMIT_SG = "NSR_EXCHANGE_LIMIT_SG";

		// Constants Set by the Restore UI of Snapshot Management and or
		// the Power Shell Agent

		// Whether the recovery should just put the Save Ids back into
		// the Recovery Catalog but do not update any on the software level
		public const string PS_DATAMOVER_ATTR = "NSR_DATA_MOVER";

		// Whether Exchange databases should be checked for Jet Errors
		public const string PS_EXCHANGE_JET_ERROR = "NSR_CHECK_JET_ERRORS";

		// Error Codes on which the database should be checked for recovery
		public const string PS_ALL_JET_ERRORS = "ALL";
		/// <summary>
		/// Values of NSR_CHECK_JET_ERRORS; the numeric codes below can be used in place of ALL or
		/// NONE.
		/// </summary>
		public const string PS_NO_JET_ERRORS = "NONE"; 

		public const string PS_1018_ERROR = "1018";
		public const string PS_1019_ERROR = "1019";
		public const string PS_1022_ERROR = "1022";
		public const string PS_447_ERROR = "447";
		public const string PS_448_ERROR = "448";

		// Whether ESEUtil should be run against the database files,
		// after doing a restore.
		public const string PS_RUN_ESEUTIL = "always";
		/// <summary>
		/// Values for running ESEUtil after a restore: the first means always run it, the second
		/// means never.
		/// </summary>
		public const string PS_DONT_RUN_ESEUTIL = "never";
		public const string PS_PIT_RECYCLE_INTERVAL = "pit_recycle_interval";
		public const string PS_PIT_BACKUP_POOL = "pit_backup_pool";

		// NSR_PS_SINGLE_SAVE_PER_SAVESET=1 will create Single savedir per saveset instead of one savedir per save group
		public const string PS_SINGLE_SAVE_PER_SAVESET = "NSR_PS_SINGLE_SAVE_PER_SAVESET";

		// NSR_PS_FIRST_SAVESET_SAVE=1 will lead PowerShell to save one saveset prior to parallelism
		public const string PS_FIRST_SAVESET_SAVE = "NSR_PS_FIRST_SAVESET_SAVE";

		//Number of saveset to be create in VSS prior to BACKUP/RESTORE. Default 2
		public const string PS_SAVE_PARALLELISM = "NSR_PS_SAVE_PARALLELISM";
		
		// Internal debug variable to overide VSS default component selection
		public const string PS_DEBUG_ID = "NSR_PS_DEBUG_ID";

		//if not set the asynchronous BACKUP is performed for Windows Sharepoint Services
		public const string PS_STRICT_SYNC = "NSR_STRICT_SYNC";

		// Some Exchange Dag Active backups may be synchronous (for OEM python) variable for that
		public const string NSR_ESE_UTIL_THREADED = "NSR_ESE_UTIL_SEQUENTIAL";
		//NSR_ESE_UTIL_THROTTLE threshold values will be local preset
		// during backup - although it can be overiden by variables NSR_ESE_THROTTLE_IOS & NSR_ESE_THROTTLE_DURATION
		public const string NSR_ESE_UTIL_THROTTLE = "NSR_ESE_UTIL_THROTTLE";
		/// <summary>
		/// These override the locally preset throttle values.
		/// </summary>
		public const string NSR_ESE_THROTTLE_IOS = "NSR_ESE_THROTTLE_IOS";
		public const string NSR_ESE_THROTTLE_DURATION = "NSR_ESE_THROTTLE_DURATION";

		public const string ESE_CC_METHOD = "ESE_CC_METHOD";
		/// <summary>
		/// Values of ESE_CC_METHOD that say what data was stored.
		/// </summary>
		public const string ESE_DB_ONLY = "db_only"; //data stored is Exchange DB's only
		public const string ESE_LOGS_ONLY = "logs_only"; //data stored is Exchange DB logs only
		public const string ESE_DB_AND_LOGS = "db_and_logs"; //data stored is Exchange DB's & Logs only
		public const string ESE_NONE = "none"; //No information is stored

		public const string NSR_ASR_MODE = "NSR_ASR_RECOVER_MODE";

		// Attributes for Exchange PowerShell Plug-in
		public const string PS_EXCHANGE_ESEUTIL_ATTR = "BR_APPCK_RUN";
		public const string PS_EXCHANGE_MOUNT_DB = "NSR_MOUNT_DB";
		public const string PS_EXCHANGE_MOVE_TRANSLOGS = "NSR_MOVE_TRANSLOGS";

		// Attributes for alternate server setting
		public const string PS_DATAMOVER_PORT = "NSR_DM_PORT";
		public const string PS_RM_ALT_MOUNT_PATH = "NSR_ALT_PATH";

		public const string NSR_EXCH_RECOVER_MODE = "NSR_EXCHANGE_RECOVER_MODE";

		// Attribute of eight four number physical exchange mode node
		public const string EXCH_PHYSICAL_NODE = "ExchangePhysicalNode";

		// Attribute defined for value of latest logfilenumber for particular storage group
		public const string SG_LATEST_LOGFILE = "ExchangeLatestLogFileNum";

		//The attribute defined to define the last meta-data path and database path used
		public const string EXCH_LAST_LOG_PATH = "ExchangeLastLogPath";
		public const string EXCH_LAST_DB_PATH = "ExchangeLastDBPath";


		// For Session ID
		public const string PARENT_SESSION_ID = "PARENT_SESSION_ID";

		// For Trace context
		public const string TRACE_CONTEXT = "TRACE_CONTEXT";

		// Provider sub-type variable (sub-types of generic microsoft system provider)
		public const string PROVIDER_SUB_TYPE_STR = "PROVIDER_SUB_TYPE";

		/// <summary>
		/// Different name from NSR_W8kCLUSTER_AUTH_RESTORE above, which ends in RECOV_MODE; the two
		/// are separate keys.
		/// </summary>
		public const string NSR_W8KCLUSTER_AUTH_RESTORE = "NSR_W8kCLUSTER_AUTH_RESTORE";

		//max parallelism variable
		public const string PARALLELISM_VAR = "PARALLELISM";

		//configuration cache
		public const string ZMQ_CONFIG_FILE = "ZMQ_CONFIG_FILE";

		//not elligible
		public const string NSRVAL_NOT_ELIGIBLE ="NOT_ELIGIBLE";

		public const string ENCRYPTION_OVER_WIRE_VAR = "ENCRYPTION_OVER_WIRE";
		public const string ENCRYPTION_LEVEL = "ENCRYPTION_LEVEL";

		public const string NSR_SQL_RECOVER_MODE = "NSR_SQL_RECOVER_MODE";
		public const string ALT_LOCATION_RECOV = "alt_location";
		public const string NSR_SQL_TARGET_DIR = "NSR_SQL_TARGET_DIR";
		public const string NSR_SQL_TARGET_ORIG = "NSR_SQL_TARGET_ORIG";

		public const string NSR_SAVESET_LIST = "NSR_SAVESET_LIST";

		//HYPERV constant declaration
		public const string NSR_VM_CONFIG_FILE = "HypervVMConfigFile";
		public const string NSR_VM_CONFIG_DIR = "HypervVMConfigDir";
		public const string NSR_VM_VHD_FILES = "HypervVMVHDFiles";
		public const string NSR_VM_SNAPSHOT_FILE = "HypervVMSnapshotConfigFile";
		public const string NSR_VM_SNAPSHOT_DIR = "HypervVMSnapshotDir";
		public const string NSR_VM_SNAPSHOT_AVHD_FILES = "HypervVMSnapshotAVHDFiles";
		public const string LIST_OF_VHDS_ATTR = "ListOfVHDs";

		// Attribute for the Relocation
		public const string NSR_HVM_RECOVER_MODE = "NSR_HVM_RECOVER_MODE";
		public const string NSR_HVM_NORMAL_RECOVER = "normal";
		public const string NSR_HVM_DIRECTED_RECOVER = "directed";
		public const string NSR_HVM_INITIALSTORE_RECOVER = "initial_store";
		public const string HVM_BASE_RELODIR = "HVM_BASE_RELODIR";
		public const string HVM_VIRTUAL_MACHINES_DIR = "\\Virtual Machines";
		public const string HVM_VIRTUAL_HARD_DISKS_DIR = "\\Virtual Hard Disks";
		public const string HVM_AVHDX = ".avhdx";
		public const string HVM_AVHD = ".avhd";
		public const string HVM_VHD = ".vhd";
		public const string HVM_VHDX = ".vhdx";
		public const string HVM_SNAPSHOT_DIR = "\\Snapshots";
		public const string HVM_DEFAULT_LOCATION = "\\Microsoft\\Windows\\Hyper-V\\Virtual Machines\\";
		public const string HVHD = "HVHD";

		// Whether the recovery should be done in the new device access method. If chosen this will
		// have device exclusively attached to UMP vs iSCSI presented LUN method:
		public const string NSR_DIRECT_ACCESS_VAR = "NSR_DIRECT_ACCESS";
		public const string NSR_DEVICE_INTERFACE_VAR = "NSR_DEVICE_INTERFACE";
		public const string NSRVAL_DATA_DOMAIN = "DATA_DOMAIN";
		//NSR_VIRT_SERV, defined under Virtual Machine section
		public const string VM_DIRECT_VAR = "VM_DIRECT";


		// For System state user variable setting
		public const string NSR_SYS_WRITER_WIN32_SERVCOMP_USER = "NSR_SYS_WRITER_WIN32_SERVCOMP_USER";

		//For enable full backup of VSS applications
		public const string NSR_VSS_FULL_BACKUP_VAR = "NSR_VSS_FULL_BACKUP";

		//For allowing backup of volumes via a remote VSS service
		public const string NSR_REMOTE_SNAPSHOTS = "NSR_REMOTE_SNAPSHOTS";
		public const string NSR_SMB_FAILOVER_FILESERVERS = "NSR_FAILOVER_FILESERVERS";

		// For AVA Copy Backup ad Virtual Machine (backup from physical host)
		public const string COPY_TYPE_BACKUP_VAR = "CopyTypeBackup";
		public const string PHYSICAL_HOST_VAR = "PhysicalHost";
		public const string TRUE_VAR = "TRUE";

		//MSSQL
		public const string NSR_SQL_AG_NAME = "NSR_SQL_AG_NAME";
		public const string NSR_SQL_INSTANCE_NAME_VAR = "NSR_SQL_INSTANCE_NAME";
		public const string NSR_SQL_BACKUP_LSN_VAR = "NSR_SQL_BACKUP_LSN";
		public const string NSR_SQL_DEPENDENT_LSN_VAR = "NSR_SQL_DEPENDENT_LSN";

		//Sharepoint
		public const string MICROSOFT_APP_ROOT_SS = "APPLICATIONS:\\";
		public const string SP_CONFIG_DATA = "SharePoint Configuration Data";
		public const string SYSTEM_COMPONENTS_VOLUME = "SYSTEM COMPONENTS:";
		public const string STATUS_JSON_STR = "Status";
		public const string ERROR_MESSAGE_JSON_STR = "ErrorMessage";
		public const string APP_TYPE_JSON_STR = "AppType";
		public const string SYNC_TIMEOUT_JSON_STR = "SyncTimeout";
		public const string STATUS_FILE_JSON_STR = "StatusFile";
		public const string MESSAGE_JSON_STR = "Message";
		public const string TSDM_SNAPSHOT_REQUEST_STR = "TSDM_SNAPSHOT_REQUEST";
		public const string TSDM_SNAPSHOT_RESPONSE_STR = "TSDM_SNAPSHOT_RESPONSE";
		public const string TSDM_SYNC_PROGRESS_STR = "TSDM_SYNC_PROGRESS";
		public const string TSDM_SYNC_PROGRESS_ACK_STR = "TSDM_SYNC_ACKNOWLEDGMENT";
		public const string TSDM_INIT_SDM_PROXY_STR = "TSDM_INIT_SDM_PROXY";
		public const string TSDM_SNAPSHOT_QUIESCE_SUCCESS_STR = "TSDM_SNAPSHOT_QUIESCE_SUCCESS";
		public const string TSDM_SNAPSHOT_UNQUIESCE_STR = "TSDM_SNAPSHOT_UNQUIESCE";
		public const string TSDM_SNAPSHOT_UNQUIESCE_ACK_STR = "TSDM_SNAPSHOT_UNQUIESCE_ACK";
		public const string AGENTBUS_SERVER_PRIVATE_KEY_TEXT = "serverPrivateKey";
		public const string DDBOOST_LOCKBOX_PATH_PARM_STR = "LOCKBOX_PATH";
		public const string HWP_CONFIG_FILE_NAME = "vsspphwp.ini";
		/// <summary>
		/// Agent bus defaults: loopback address, ports and message frequency, kept as strings to
		/// write straight into config text.
		/// </summary>
		public const string AGENTBUS_IP_ADDRESS = "127.0.0.1";
		public const string AGENTBUS_WRITE_PORT = "9000";
		public const string AGENTBUS_READ_PORT = "9001";
		public const string AGENTBUS_MSG_FREQUENCY = "120";
		/// <summary>
		/// Line prefixes written into the config file; the trailing " = " is part of the match.
		/// </summary>
		public const string AGENTBUS_READ_PORT_STR = "AgentBusReadPort = ";
		public const string AGENTBUS_WRITE_PORT_STR = "AgentBusWritePort = ";
		/// <summary>
		/// Leading dot is part of the file name.
		/// </summary>
		public const string MSAPPAGENT_CONFIG_FILE_NAME_VAR = ".ddbmcon.msappagentconfig";
		
		public const string OP_TYPE_TAKE_SNAPSHOT = "TakeSnapshotRequest";
		public const string OP_TYPE_END_SDMPROXY = "endSDMProxy";
		
		public const string TSDM_SNAPSHOT_STATUS_FILE = "doSnapshotStatus.json";
		public const string TSDM_VSS_METADATA = "VssMetadata";
		
	}
}

/*
 * Defines one class made up only of string constants. Most values are upper-case,
 * underscore-separated key names; a few are lower-case or mixed-case, some are wrapped in double
 * underscores or start with an asterisk, and a handful are values rather than names. Several
 * fields with different names hold identical text, so they stand for one key. Comparisons made
 * with == or string.Equals without a comparer are ordinal and case-sensitive, so every letter,
 * underscore, hyphen and symbol in a value matters. Each const is copied into the referencing code
 * when it compiles, so a changed value reaches only code that is rebuilt.
 */
namespace NmmConstants
{
    /// <summary>
    /// Has no access modifier, so as a top-level class it is internal to its assembly. It has no
    /// instance state and is read only through its type name, as in parms_macros.CLIENT_PARM. Const
    /// strings can serve as switch case labels and attribute arguments, but two fields with the
    /// same text cannot both label cases in one switch, since the compiler rejects duplicate
    /// labels.
    /// </summary>
    class parms_macros
    {
        /// <summary>
        /// Pairs with ENDING_TIME_PARM lower down, and EXPIRE_TIME follows the same WORD_TIME
        /// shape. NSR_RECOVER_TIME, RECOVER_TIME and CHILD_RECOV_LB_TIME are separate strings, so a
        /// value stored under one key is never found under another.
        /// </summary>
        public const string BEGINNING_TIME_PARM = "BEGINNING_TIME";

        /// <summary>
        /// Every field here whose name ends in _SECONDARY holds its primary field's text with
        /// _SECONDARY appended. CLIENT becomes CLIENT_SECONDARY, DEVICE_POOL becomes
        /// DEVICE_POOL_SECONDARY, and VMAX_FASTX_RESTORE_SG becomes
        /// VMAX_FASTX_RESTORE_SG_SECONDARY. CLIENT, NSR_CLIENT and SOURCE_CLIENT are three
        /// different strings.
        /// </summary>
        public const string CLIENT_PARM = "CLIENT";

        public const string CLIENT_SECONDARY_PARM = "CLIENT_SECONDARY";

        public const string DDBOOST_AUTO_RECALL_PARM = "DDBOOST_AUTO_RECALL";

        /// <summary>
        /// The value is DDBOOST_AUTO_RECALL_DATA, not text ending in SS, so code or configuration
        /// that writes this key must use the DATA spelling.
        /// </summary>
        public const string DDBOOST_AUTO_RECALL_SS_PARM = "DDBOOST_AUTO_RECALL_DATA";

        public const string DDBOOST_FORCE_RECALL_PARM = "DDBOOST_FORCE_RECALL";

        /// <summary>
        /// Primary of a pair with DDBOOST_FC_SECONDARY. The USER and PASSWORD pairs below follow
        /// the same rule, so appending _SECONDARY to DDBOOST_USER yields exactly the text of
        /// DDBOOST_USER_SECONDARY_PARM.
        /// </summary>
        public const string DDBOOST_FC_PARM = "DDBOOST_FC";

        public const string DDBOOST_FC_SECONDARY_PARM = "DDBOOST_FC_SECONDARY";

        public const string DDBOOST_USER_PARM = "DDBOOST_USER";

        public const string DDBOOST_USER_SECONDARY_PARM = "DDBOOST_USER_SECONDARY";

        public const string DDBOOST_PASSWORD_PARM = "DDBOOST_PASSWORD";

        public const string DDBOOST_PASSWORD_SECONDARY_PARM = "DDBOOST_PASSWORD_SECONDARY";

        public const string DDBOOST_CERT_PARM = "DDBOOST_CERT";

        /// <summary>
        /// NSR_DFA_SI_DD_MAX_IDLE_CONNS is a counterpart with its own prefix. The two are distinct
        /// keys, and nothing in this class links a value under one to the other.
        /// </summary>
        public const string DDBOOST_MAX_IDLE_CONNS_PARM = "DDBOOST_MAX_IDLE_CONNS";

        public const string DDBOOST_COMPRESSED_RESTORE_PARM = "DDBOOST_COMPRESSED_RESTORE";

        /// <summary>
        /// DDBOOST_RETENTION, RETENTION_LOCK, RETENTION_PERIOD, NSR_SAVESET_RETENTION,
        /// NSR_DFA_SI_DD_RETENTION and NSR_ORACLE_RETENTION are all separate strings. Finding every
        /// use of retention settings means searching for each value in turn.
        /// </summary>
        public const string DDBOOST_RETENTION_PARM = "DDBOOST_RETENTION";

        public const string DDBORAASM_WORKFLOW_PARM = "DDBORAASM_WORKFLOW";

        public const string ALLOW_ORACLE_APP_DIRECT_BACKUPS_PARM = "ALLOW_ORACLE_APP_DIRECT_BACKUPS";

        public const string RETENTION_LOCK_PARM = "RETENTION_LOCK";

        public const string RETENTION_PERIOD_PARM = "RETENTION_PERIOD";

        /// <summary>
        /// The class holds four configuration-file keys with unrelated text. They are
        /// ZMQ_CONFIG_FILE here, CONFIG_FILE (held by DDBOOST_CONFIG_FILE_PARM), NSR_CONFIG_FILE
        /// and CONFIGURATION_FILE. Choose between them by value, not by the word CONFIG in the
        /// field name.
        /// </summary>
        public const string ZMQ_CONFIG_FILE_PARM = "ZMQ_CONFIG_FILE";

        public const string DDVDISK_USER_PARM = "DDVDISK_USER";

        /// <summary>
        /// The DDVDISK_ pool fields drop the DDVDISK prefix in their values. This one holds
        /// DEVICE_POOL, and the restore fields hold RESTORE_DEVICE_POOL and RESTORE_DEVICE_GROUP. A
        /// key written as DDVDISK_DEVICE_POOL does not match this constant.
        /// </summary>
        public const string DDVDISK_DEVICE_POOL_PARM = "DEVICE_POOL";

        public const string DDVDISK_DEVICE_RESTORE_POOL_PARM = "RESTORE_DEVICE_POOL";

        public const string DDVDISK_DEVICE_RESTORE_POOL_SECONDARY_PARM = "RESTORE_DEVICE_POOL_SECONDARY";

        /// <summary>
        /// RESTORE_DEVICE_GROUP has no _SECONDARY companion in this class, unlike the user,
        /// password and pool fields around it.
        /// </summary>
        public const string DDVDISK_DEVICE_RESTORE_GROUP_PARM = "RESTORE_DEVICE_GROUP";

        public const string DDVDISK_PASSWORD_PARM = "DDVDISK_PASSWORD";

        public const string DDVDISK_USER_SECONDARY_PARM = "DDVDISK_USER_SECONDARY";

        public const string DDVDISK_DEVICE_POOL_SECONDARY_PARM = "DEVICE_POOL_SECONDARY";

        public const string DDVDISK_PASSWORD_SECONDARY_PARM = "DDVDISK_PASSWORD_SECONDARY";

        /// <summary>
        /// The RP_ user, password and management-host keys share their first letters with
        /// RP_CLUSTER_1, held by APP_AGENT_RP_SECTION near the end of the class, but they are
        /// separate strings.
        /// </summary>
        public const string RP_USER_PARM = "RP_USER";

        public const string RP_PASSWORD_PARM = "RP_PASSWORD";

        public const string RP_MGMT_HOST_PARM = "RP_MGMT_HOST";

        public const string ENABLE_STIMG_TO_CLOUD_TIER_PARM = "ENABLE_STIMG_TO_CLOUD_TIER";

        /// <summary>
        /// Unlike its neighbours, this field holds the value FALSE rather than a key name.
        /// bool.Parse and bool.TryParse ignore case, so the text parses to false. An ordinal
        /// comparison with "false" does not match it, though, so compare by parsing or with
        /// StringComparison.OrdinalIgnoreCase.
        /// </summary>
        public const string DEFAULT_ENABLE_STIMG_TO_CLOUD_TIER_PARM = "FALSE";

        /// <summary>
        /// Each DM_ field from DM_HOST to DM_VM_BIOS holds its own name minus the _PARM suffix. The
        /// two DEFAULT_DM_ fields after them do not follow that rule.
        /// </summary>
        public const string DM_HOST_PARM = "DM_HOST";

        public const string DM_PORT_PARM = "DM_PORT";

        public const string DM_USER_PARM = "DM_USER";

        public const string DM_TENANT_PARM = "DM_TENANT";

        public const string DM_DOMAIN_PARM = "DM_DOMAIN";

        public const string DM_MOUNT_TIMEOUT_PARM = "DM_MOUNT_TIMEOUT";

        public const string DM_LOG_LEVEL_PARM = "DM_LOG_LEVEL";

        public const string DM_LOG_TAG_PARM = "DM_LOG_TAG";

        public const string DM_MOUNT_FORCE_PARM = "DM_MOUNT_FORCE";

        public const string DM_VM_BIOS_PARM = "DM_VM_BIOS";

        /// <summary>
        /// These two DEFAULT_DM_ fields hold values, not key names: TRACE and the mixed-case Gold.
        /// A case-sensitive comparison of Gold against GOLD or gold fails.
        /// </summary>
        public const string DEFAULT_DM_LOG_LEVEL_PARM = "TRACE";

        public const string DEFAULT_DM_LOG_TAG_PARM = "Gold";

        /// <summary>
        /// DEBUG_LEVEL is one of several debug-level keys with different text. The others are
        /// NSR_DEBUG_LEVEL, NSR_DB2SV_DEBUG_LEVEL, NSR_LIBNSRDB2_DEBUG_LEVEL,
        /// NSR_SAP_PS_DEBUG_LEVEL, and the PPDM_DEBUG_LEVEL_VALUE and PPDM_DEBUG_LEVEL_STR pair.
        /// Nothing here makes setting one set the others.
        /// </summary>
        public const string DEBUG_LEVEL_PARM = "DEBUG_LEVEL";

        public const string DELETE_DEBUG_LOGS_DAYS_PARM = "DELETE_DEBUG_LOGS_DAYS";

        /// <summary>
        /// DEVICE_HOST, DEVICE_FC_SERVICE and DEVICE_PATH each have a _SECONDARY twin right after
        /// them. NSR_DFA_SI_DD_HOST and NSR_DFA_SI_DEVICE_PATH later are different keys.
        /// </summary>
        public const string DEVICE_HOST_PARM = "DEVICE_HOST";

        public const string DEVICE_HOST_SECONDARY_PARM = "DEVICE_HOST_SECONDARY";

        public const string DEVICE_FC_SERVICE_PARM = "DEVICE_FC_SERVICE";

        public const string DEVICE_FC_SERVICE_SECONDARY_PARM = "DEVICE_FC_SERVICE_SECONDARY";

        public const string DEVICE_PATH_PARM = "DEVICE_PATH";

        public const string DEVICE_PATH_SECONDARY_PARM = "DEVICE_PATH_SECONDARY";

        /// <summary>
        /// These two DDBOOST_ fields hold short values without the DDBOOST prefix: LOCKBOX_PATH and
        /// CONFIG_FILE. Their NSR_DFA_SI_ counterparts keep the full prefix in the value, so the
        /// two sets never share a key.
        /// </summary>
        public const string DDBOOST_LOCKBOX_PATH_PARM = "LOCKBOX_PATH";

        public const string DDBOOST_CONFIG_FILE_PARM = "CONFIG_FILE";

        /// <summary>
        /// DIAGNOSTIC_DEST, DPRINTF and DELETE_INDIVIDUAL_SAVESET each have an NSR_-prefixed
        /// counterpart further down. The two forms are separate strings, so code that accepts both
        /// spellings must test for each.
        /// </summary>
        public const string DIAGNOSTIC_DEST_PARM = "DIAGNOSTIC_DEST";

        public const string DPRINTF_PARM = "DPRINTF";

        public const string DELETE_INDIVIDUAL_SAVESET_PARM = "DELETE_INDIVIDUAL_SAVESET";

        public const string ENDING_TIME_PARM = "ENDING_TIME";

        /// <summary>
        /// EXPIRE_TIME is distinct from NSR_DEBUG_EXPIRE_TIME, NSR_SAVESET_EXPIRATION and
        /// NSR_INCR_EXPIRATION defined later; each is its own key.
        /// </summary>
        public const string EXPIRE_TIME_PARM = "EXPIRE_TIME";

        /// <summary>
        /// PROXY_PFILE and NSR_PROXY_PFILE are unprefixed and NSR_-prefixed forms of the same
        /// words, as are XBSA_DEBUG and NSR_XBSA_DEBUG below. Only exact text equality links a key
        /// to one of these fields.
        /// </summary>
        public const string PROXY_PFILE_PARM = "PROXY_PFILE";

        public const string XBSA_DEBUG_PARM = "XBSA_DEBUG";

        public const string XBSA_MAX_INDEX_COUNT_PARM = "XBSA_MAX_INDEX_COUNT";

        /// <summary>
        /// SOURCE_DBNAME shares no text with the database-name keys of the groups below, such as
        /// DB2_DB_NAME, ORACLE_DBNAME and DB_NAME.
        /// </summary>
        public const string SOURCE_DBNAME_PARM = "SOURCE_DBNAME";

        public const string DB2LOGCACHE_DISABLED_PARM = "DB2LOGCACHE_DISABLED";

        public const string INDEX_DD_CACHE_ENABLED_PARM = "INDEX_DD_CACHE_ENABLED";

        /// <summary>
        /// VERBOSITY, NSR_VERBOSITY and NSR_VERBOSE are three separate keys. The last drops the ITY
        /// ending, so a search for the text VERBOSITY misses it.
        /// </summary>
        public const string VERBOSITY_PARM = "VERBOSITY";

        public const string INDEX_CLEANUP_PARM = "INDEX_CLEANUP";

        /// <summary>
        /// SAVESET_SAVETIME is separate from RECOVER_SAVETIME and from MYSQL_BACKUP_SAVE_TIME. The
        /// last writes SAVE and TIME as two words.
        /// </summary>
        public const string SAVESET_SAVETIME_PARM = "SAVESET_SAVETIME";

        public const string INDEX_OPERATION_PARM = "INDEX_OPERATION";

        public const string TIER_LOCATION_PARM = "TIER_LOCATION";

        public const string LIST_SAVESET_DESC_PARM = "LIST_SAVESET_DESC";

        public const string JOBID_PARM = "JOBID";

        /// <summary>
        /// BACKUP_LEVEL, NSR_BACKUP_LEVEL, NSR_LEVEL, NSR_LEVEL_FULL and NSR_SAP_BACKUP_LEVEL are
        /// all distinct strings. A level stored under one name is not visible under another.
        /// </summary>
        public const string BACKUP_LEVEL_PARM = "BACKUP_LEVEL";

        /// <summary>
        /// PARALLELISM, FILESPERSET, MAXOPENFILES, SECTION_SIZE and BLOCK_SIZE each appear twice in
        /// this class: here under _PARM names, and again further down under shorter names. Each
        /// pair holds identical text, so both names refer to one key.
        /// </summary>
        public const string PARALLELISM_PARM = "PARALLELISM";

        public const string FILESPERSET_PARM = "FILESPERSET";

        public const string MAXOPENFILES_PARM = "MAXOPENFILES";

        public const string SECTION_SIZE_PARM = "SECTION_SIZE";

        /// <summary>
        /// The twin of BLOCK_SIZE_PARM lower down is named BLOCKSIZE, with no underscore, yet its
        /// value is still BLOCK_SIZE. Match on the value, not the field name.
        /// </summary>
        public const string BLOCK_SIZE_PARM = "BLOCK_SIZE";

        /// <summary>
        /// DELETE_LOGS differs from DELETE_ARCHIVE_LOGS, LOGS_DEL and NSR_DELETE_AFTER_RESTORE; no
        /// two of these texts are equal.
        /// </summary>
        public const string DELETE_LOGS_PARM = "DELETE_LOGS";

        public const string BREADCRUMB_PARM = "BREADCRUMB";

        /// <summary>
        /// COMMON_TRACE_CONTEXT sits among the EXCH_ keys but has no EXCH_ prefix. It is also
        /// distinct from PPDM_TRACE_CONTEXT and PPDM_ASSET_TRACE_CONTEXT later.
        /// </summary>
        public const string EXCH_BROWNFIELD_PARM = "EXCH_BROWNFIELD";

        public const string EXCH_ZMQ_SAVE_KEYS_PARM = "EXCH_ZMQ_SAVE_KEYS";

        public const string COMMON_TRACE_CONTEXT_PARM = "COMMON_TRACE_CONTEXT";

        public const string EXCH_SESSION_ID_PARM = "EXCH_SESSION_ID";

        public const string EXCH_ZMQ_PRIVATE_KEY_PARM = "EXCH_ZMQ_PRIVATE_KEY";

        public const string EXCH_ZMQ_PUBLIC_KEY_PARM = "EXCH_ZMQ_PUBLIC_KEY";

        public const string EXCH_ZMQ_SERVER_KEY_PARM = "EXCH_ZMQ_SERVER_KEY";

        public const string RESTORE_TYPE_ORDER_PARM = "RESTORE_TYPE_ORDER";

        public const string SYMM_SNAP_REMOTE_PARM = "SYMM_SNAP_REMOTE";

        /// <summary>
        /// RESTORE_FROM_DD_ONLY and NSR_RESTORE_FROM_DD_ONLY are both defined. They differ only by
        /// the NSR_ prefix and are separate keys.
        /// </summary>
        public const string RESTORE_FROM_DD_ONLY_PARM = "RESTORE_FROM_DD_ONLY";

        /// <summary>
        /// This field and its secondary hold VMAX_FASTX_RESTORE_SG and
        /// VMAX_FASTX_RESTORE_SG_SECONDARY, text that shares nothing with the field names.
        /// SNAPSHOT_STORAGE_GROUP_PARM likewise holds NSM_SNAP_SG. Search by these values when
        /// tracing where the keys are read.
        /// </summary>
        public const string SNAPSG_NAME_PARM = "VMAX_FASTX_RESTORE_SG";

        public const string SNAPSG_NAME_SECONDARY_PARM = "VMAX_FASTX_RESTORE_SG_SECONDARY";

        public const string SNAPSHOT_STORAGE_GROUP_PARM = "NSM_SNAP_SG";

        public const string VMAX_METRO_BACKUP_ACTIVE_PARM = "VMAX_METRO_BACKUP_ACTIVE";

        /// <summary>
        /// Each MSAGENT_ field holds its own name without the _PARM suffix.
        /// </summary>
        public const string MSAGENT_GROUP_BY_PARM = "MSAGENT_GROUP_BY";

        public const string MSAGENT_LIMIT_PARM = "MSAGENT_LIMIT";

        public const string MSAGENT_CONFIRM_PARM = "MSAGENT_CONFIRM";

        public const string MSAGENT_FORMAT_PARM = "MSAGENT_FORMAT";

        public const string MSAGENT_SKIP_RP_PARM = "MSAGENT_SKIP_RP";

	    /// <summary>
	    /// The field name of NSR_APPS_PASS_THROUGH below lacks the _PARM suffix used by the others
	    /// in this run. Its value still repeats the name.
	    /// </summary>
	    public const string NSR_APP_TYPE_PARM = "NSR_APP_TYPE";       

	    public const string NSR_APPS_TMPDIR_PARM = "NSR_APPS_TMPDIR";     

	    public const string NSR_APPS_RESDIR_PARM = "NSR_APPS_RESDIR";     

	    public const string NSR_APPS_PASS_THROUGH = "NSR_APPS_PASS_THROUGH";

	    public const string NSR_CLIENT_PARM = "NSR_CLIENT";             

        public const string SOURCE_CLIENT_PARM = "SOURCE_CLIENT";       
        
	    public const string NSR_CONFIG_FILE_PARM = "NSR_CONFIG_FILE";     

	    /// <summary>
	    /// NSR_CRID, NSR_CRSEQ and NSR_CRMODE share the NSR_CR start, so a StartsWith test on
	    /// NSR_CR would match all three.
	    /// </summary>
	    public const string NSR_CRID_PARM = "NSR_CRID";           

	    public const string NSR_CRSEQ_PARM = "NSR_CRSEQ";               

	    public const string NSR_CRMODE_PARM = "NSR_CRMODE";             

	    public const string NSR_DEDUP_PROGRESS_MONITORING_PARM = "NSR_DEDUP_PROGRESS_MONITORING"; /* dedup client library only  */

	    public const string NSR_LIBDDBOOST_SUPPORTED_PARM = "NSR_LIBDDBOOST_SUPPORTED";         

	    /// <summary>
	    /// NSR_DEBUG is a prefix of NSR_DEBUG_FILE, NSR_DEBUG_LEVEL, NSR_DEBUG_DIR, NSR_DEBUG_MSG
	    /// and NSR_DEBUG_EXPIRE_TIME. A StartsWith test on NSR_DEBUG collects every one of them,
	    /// while an exact comparison selects only this key.
	    /// </summary>
	    public const string NSR_DEBUG_PARM = "NSR_DEBUG";               

	    public const string NSR_DEBUG_FILE_PARM = "NSR_DEBUG_FILE";     

	    public const string NSR_DIAGNOSTIC_DEST_PARM = "NSR_DIAGNOSTIC_DEST"; 

	    public const string NSR_DEBUG_LEVEL_PARM = "NSR_DEBUG_LEVEL";   

	    public const string NSR_DPRINTF_PARM = "NSR_DPRINTF";           

	    public const string NSR_DELETE_INDIVIDUAL_SAVESET_PARM = "NSR_DELETE_INDIVIDUAL_SAVESET";

	    public const string NSR_DRYRUN_PARM = "NSR_DRYRUN";                     

	    public const string NSR_FORCED_VOLLOC_PARM = "NSR_FORCED_VOLLOC";       

	    /// <summary>
	    /// The NSR_DFA_SI_ group covers host, device path, user, password, retention, lockbox path,
	    /// configuration file and idle-connection keys. Each of its values begins with the full
	    /// NSR_DFA_SI_ prefix. NSR_DFA_SI_USE_DD and NSR_DFA_SI_SSID have no DDBOOST_ counterpart.
	    /// </summary>
	    public const string NSR_DFA_SI_PARM = "NSR_DFA_SI";                     

	    public const string NSR_DFA_SI_USE_DD_PARM = "NSR_DFA_SI_USE_DD";       

	    public const string NSR_DFA_SI_SSID_PARM = "NSR_DFA_SI_SSID";           

	    public const string NSR_DFA_SI_DD_HOST_PARM = "NSR_DFA_SI_DD_HOST";     

	    public const string NSR_DFA_SI_DEVICE_PATH_PARM = "NSR_DFA_SI_DEVICE_PATH"; 

	    public const string NSR_DFA_SI_DD_USER_PARM = "NSR_DFA_SI_DD_USER";         

	    public const string NSR_DFA_SI_DD_PASSWORD_PARM = "NSR_DFA_SI_DD_PASSWORD"; 

	    public const string NSR_DFA_SI_DD_RETENTION_PARM = "NSR_DFA_SI_DD_RETENTION"; 

	    public const string NSR_DFA_SI_DD_LOCKBOX_PATH_PARM = "NSR_DFA_SI_DD_LOCKBOX_PATH"; 

	    public const string NSR_DFA_SI_DD_CONFIG_FILE_PARM = "NSR_DFA_SI_DD_CONFIG_FILE"; 

	    /// <summary>
	    /// NSR_ENABLE_FC and NSR_FC_HOSTNAME are separate from DDBOOST_FC and DEVICE_FC_SERVICE
	    /// near the top of the class.
	    /// </summary>
	    public const string NSR_ENABLE_FC_PARM = "NSR_ENABLE_FC"; 

	    public const string NSR_FC_HOSTNAME_PARM = "NSR_FC_HOSTNAME";             

	    public const string NSR_DD_CLIENT_INFO_PARM = "NSR_DD_CLIENT_INFO";       

	    public const string NSR_INDEX_DD_SUBSPACE_PARM = "NSR_INDEX_DD_SUBSPACE";       

	    public const string NSR_DFA_SI_DD_MAX_IDLE_CONNS_PARM = "NSR_DFA_SI_DD_MAX_IDLE_CONNS"; 

	    /// <summary>
	    /// The retry, busy and time keys hold only their names. A count or time is whatever text is
	    /// stored under the key, and no conversion happens in this class.
	    /// </summary>
	    public const string NSR_FXBUSY_RETRIES_PARM = "NSR_FXBUSY_RETRIES";       

	    public const string NSR_MMDB_RETRY_TIME_PARM = "NSR_MMDB_RETRY_TIME";     

	    public const string NSR_MAX_START_RETRIES_PARM = "NSR_MAX_START_RETRIES"; 

	    public const string NSR_NO_BUSY_ERRORS_PARM = "NSR_NO_BUSY_ERRORS";       

	    public const string NSR_NSRDASV_PID_PARM = "NSR_NSRDASV_PID";             

	    public const string NSR_NWPATH_PARM = "NSR_NWPATH";                       

	    public const string NSR_PARENT_JOBID_PARM = "NSR_PARENT_JOBID";           

	    public const string NSR_SERVER_PARM = "NSR_SERVER";                       

	    public const string NSR_SERVER_NIC_PARM = "NSR_SERVER_NIC";               

	    public const string NSR_VSS_OPTIONS_PARM = "NSR_VSS_OPTIONS";             

	    /// <summary>
	    /// PRECMD and POSTCMD differ only in the PRE and POST prefix.
	    /// </summary>
	    public const string PRECMD_PARM = "PRECMD";                     

	    public const string POSTCMD_PARM = "POSTCMD";                   

	    /// <summary>
	    /// PATH, LD_LIBRARY_PATH, LD_LIBRARY_PATH_64, LIBPATH and SHLIB_PATH are spelled exactly
	    /// like the search-path environment variable names used by common Unix-like systems. Each
	    /// is a distinct name.
	    /// </summary>
	    public const string PATH_PARM = "PATH";                         

	    public const string LD_LIBRARY_PATH_PARM = "LD_LIBRARY_PATH";   

	    public const string LD_LIBRARY_PATH_64_PARM = "LD_LIBRARY_PATH_64";      

	    public const string LIBPATH_PARM = "LIBPATH";                   

	    public const string SHLIB_PATH_PARM = "SHLIB_PATH";             

	    public const string NSR_INTERNAL_CLIENT_PARM = "NSR_INTERNAL_CLIENT";     

	    public const string NSR_WIZARD_VERSION_PARM = "NSR_WIZARD_VERSION";       

	    public const string NSR_CALLING_OS_USER_PARM = "NSR_CALLING_OS_USER";     

	    /// <summary>
	    /// NSR_AES_ENCRYPTION, NSR_ENCRYPTION, NSR_ENCRYPTION_PHRASES, ENCRYPTION_STRENGTH,
	    /// ENCRYPTION_AUTH_MODE and ENCRYPT_USING_DEFAULT_VALUES are six separate strings, and none
	    /// is built from another.
	    /// </summary>
	    public const string NSR_AES_ENCRYPTION_PARM = "NSR_AES_ENCRYPTION";       

	    public const string NSR_BACKUP_LEVEL_PARM = "NSR_BACKUP_LEVEL";           

	    public const string NSR_BRC_OPTS_PARM = "NSR_BRC_OPTS";                   

	    public const string NSR_CHECKSUM_PARM = "NSR_CHECKSUM";                   

	    public const string NSR_COMPRESSION_PARM = "NSR_COMPRESSION";             

	    public const string NSR_CROSS_MOUNT_POINTS_PARM = "NSR_CROSS_MOUNT_POINTS"; 

	    /// <summary>
	    /// NSR_DATA_VOLUME_POOL has numbered relatives further down. NSR_LOG_VOLUME_POOL and
	    /// NSR_RECOVER_POOL are separate keys again.
	    /// </summary>
	    public const string NSR_DATA_VOLUME_POOL_PARM = "NSR_DATA_VOLUME_POOL";   

	    /// <summary>
	    /// Each NSR_DEDUP_ field holds its own name without _PARM. NSR_DEDUP_EXCLUDE_ARCHIVE_RUN
	    /// and NSR_DEDUP_EXCLUDE_BACKUP_RUN near the end also begin with NSR_DEDUP_, so a
	    /// StartsWith test on that prefix includes them too.
	    /// </summary>
	    public const string NSR_DEDUP_BACKUP_PARM = "NSR_DEDUP_BACKUP";           

	    public const string NSR_DEDUP_CACHE_TAG_PARM = "NSR_DEDUP_CACHE_TAG";     

	    public const string NSR_DEDUP_CHUNK_SIZE_PARM = "NSR_DEDUP_CHUNK_SIZE";   

	    public const string NSR_DEDUP_CLIENT_PARM = "NSR_DEDUP_CLIENT";           

	    public const string NSR_DEDUP_CONFORMING_STREAM_PARM = "NSR_DEDUP_CONFORMING_STREAM"; 

	    public const string NSR_DEDUP_NODE_PARM = "NSR_DEDUP_NODE";               

	    public const string NSR_DEDUP_CACHE_ENABLED_PARM = "NSR_DEDUP_CACHE_ENABLED";  

	    public const string NSR_DEVICE_INTERFACE_PARM = "NSR_DEVICE_INTERFACE";   

	    public const string NSR_DIRECT_ACCESS_PARM = "NSR_DIRECT_ACCESS";         

	    public const string NSR_ENCRYPTION_PARM = "NSR_ENCRYPTION";               

	    public const string NSR_ENV_LIST_PARM = "NSR_ENV_LIST";                   

	    public const string NSR_GROUP_PARM = "NSR_GROUP";                         

	    public const string NSR_LOG_VOLUME_POOL_PARM = "NSR_LOG_VOLUME_POOL";     

	    public const string NSR_MASQUERADE_PARM = "NSR_MASQUERADE";               

	    public const string NSR_OUTPUT_WIDTH_PARM = "NSR_OUTPUT_WIDTH";           

	    public const string NSR_PHYSICAL_HOST_LICENSE_PARM = "NSR_PHYSICAL_HOST_LICENSE"; 

	    public const string NSR_PHYSICAL_BASE_LICENSE_PARM = "NSR_PHYSICAL_BASE_LICENSE"; 

	    /// <summary>
	    /// Holds USER_PSWD, the same text as PSWD_PARM further down, so the two names denote one
	    /// key.
	    /// </summary>
	    public const string NSR_PSWD_PARM = "USER_PSWD";                          

	    public const string NSR_SAVESET_BROWSE_PARM = "NSR_SAVESET_BROWSE";       

	    public const string NSR_SAVESET_NAME_PARM = "NSR_SAVESET_NAME";           

	    public const string NSR_SAVESET_RETENTION_PARM = "NSR_SAVESET_RETENTION"; 

	    /// <summary>
	    /// HANA_SQLITE_DB_PATH sits among the NSR_ fields without the NSR_ prefix, and it is
	    /// separate from the HANA_ fields grouped near the end.
	    /// </summary>
	    public const string HANA_SQLITE_DB_PATH_PARM = "HANA_SQLITE_DB_PATH"; 

	    /// <summary>
	    /// This value is plural, while the companion NSR_ENCRYPTION_PHRASE_SET is singular.
	    /// Appending _SET to this text therefore does not give that companion's value.
	    /// </summary>
	    public const string NSR_ENCRYPTION_PHRASES_PARM = "NSR_ENCRYPTION_PHRASES";

	    public const string NSR_RESTORE_FROM_DD_ONLY_PARM = "NSR_RESTORE_FROM_DD_ONLY";

	    public const string LOG_THRESHOLD_PARM = "LOG_THRESHOLD";

	    public const string CHANGE_THRESHOLD_PARM = "CHANGE_THRESHOLD";

	    public const string LOTUS_NSF_FILE_PARM = "LOTUS_NSF_FILE";

	    public const string NSR_PROMPT_PARM = "NSR_PROMPT";

	    public const string NSR_SNAPSHOT_STATUS_DELAY_PARM = "NSR_SNAPSHOT_STATUS_DELAY";

	    public const string NSR_PROXY_PFILE_PARM = "NSR_PROXY_PFILE";

	    public const string SNAPSHOT_STATUS_OBJ_PER_GROUP_PARM = "SNAPSHOT_STATUS_OBJ_PER_GROUP";

	    // Snapshot feature metadata pseudo-parameters		                   
	    //                                                                      
	    public const string SNAP_METADATA_AGENT_NAME_PARM =                     
	                "__AGENT-NAME__";                                              

	    /// <summary>
	    /// These snapshot metadata values, like __CONSISTENCY_TYPE__ below, start and end with two
	    /// underscores, unlike any plain key here. Inside they use hyphens between words, as in
	    /// __AGENT-VERSION__, so none of them can equal an ordinary key.
	    /// </summary>
	    public const string SNAP_METADATA_AGENT_VERSION_PARM =                  
	                "__AGENT-VERSION__";                                          

	    public const string SNAP_METADATA_APPLICATION_INFO_PARM =               
	                "__APPLICATION-INFO__";                                       

	    public const string SNAP_METADATA_APPLICATION_VERSION_PARM =            
	                "__APPLICATION-VERSION__";                                   

	    // DD_BOOST_CLUSTER_ENHANCEMENT                                         
	    public const string SNAP_METADATA_BOOST_DEVICE_PATH_PARM =  "__BOOST-DEVICE-PATH__";   

	    /// <summary>
	    /// Uses the same double-underscore wrapping as the agent and application metadata values
	    /// above it.
	    /// </summary>
	    public const string SNAP_METADATA_HYPERVISOR_PARM =  "__HYPERVISOR__";   

	    /// <summary>
	    /// Keeps the double-underscore wrapping but puts an underscore, not a hyphen, between its
	    /// words. Building it from the hyphenated pattern of the metadata values would give
	    /// different text.
	    /// </summary>
	    public const string DDV_KVM_KEY_CONSISTENCY_TYPE =   "__CONSISTENCY_TYPE__";   

	    /// <summary>
	    /// This value and crash-consistent are the only all-lower-case, hyphenated texts in the
	    /// class. Under an ordinal comparison, App-Consistent or APP-CONSISTENT matches neither of
	    /// them.
	    /// </summary>
	    public const string DDV_KVM_VALUE_APP_CONSISTENT =   "app-consistent";

	    public const string DDV_KVM_VALUE_CRASH_CONSISTENT = "crash-consistent";

        // DB2 Macro
        public const string CONFIGURATION_FILE_PARM = "CONFIGURATION_FILE";

        // SBSearch related macros
        public const string DB2_ACTION_PARM = "DB2_ACTION";

        /// <summary>
        /// The DB2_ fields in this block each hold their own name without _PARM. The one exception
        /// is DB2_ICC_IGNORE_FIPS_PARM at the end of the block, whose value lacks the DB2_ prefix.
        /// </summary>
        public const string DB2_ALIAS_PARM = "DB2_ALIAS";

        public const string DB2_APPLY_NW_LEVELS_PARM = "DB2_APPLY_NW_LEVELS";

        public const string DB2_BACKUP_TYPE_PARM = "DB2_BACKUP_TYPE";

        public const string DB2_BUFFER_SIZE_PARM = "DB2_BUFFER_SIZE";

        public const string DB2_DB_NAME_PARM = "DB2_DB_NAME";

        public const string DB2_INSTALL_PATH_PARM = "DB2_INSTALL_PATH";

        public const string DB2_LOCAL_BIN_DIR_PARM = "DB2_LOCAL_BIN_DIR";

        public const string DB2_NODE_NAME_PARM = "DB2_NODE_NAME";

        public const string DB2_NODE_NUM_PARM = "DB2_NODE_NUM";

        public const string DB2_NUM_BUFFERS_PARM = "DB2_NUM_BUFFERS";

        public const string DB2_OPTIONS_PARM = "DB2_OPTIONS";

        /// <summary>
        /// DB2_PARALLELISM is a separate key from PARALLELISM and NSR_PARALLELISM.
        /// </summary>
        public const string DB2_PARALLELISM_PARM = "DB2_PARALLELISM";

        public const string DB2_PARTITION_LIST_PARM = "DB2_PARTITION_LIST";

        public const string DB2_QUIESCE_PARM = "DB2_QUIESCE";

        public const string DB2_SKIP_HADR_STANDBY_PARM = "DB2_SKIP_HADR_STANDBY";

        /// <summary>
        /// DB2_SESSIONS and NSR_HARD_SESSION_LIMIT below are independent keys.
        /// </summary>
        public const string DB2_SESSIONS_PARM = "DB2_SESSIONS";

        public const string DB2_USER_PARM = "DB2_USER";

        public const string DB2_VENDOR_LIB_PATH_PARM = "DB2_VENDOR_LIB_PATH";

        // DB2 Shell Env. Vars set by nsrdasv.
        public const string DB2INSTANCE_PARM = "DB2INSTANCE";

        /// <summary>
        /// DB2INSTANCE, DB2CFG_OPT_INTERNAL and DB2PATH have no underscore after DB2, unlike the
        /// DB2_ fields. A search for the DB2_ prefix does not find them.
        /// </summary>
        public const string DB2CFG_OPT_INTERNAL_PARM = "DB2CFG_OPT_INTERNAL";

        public const string DB2PATH_PARM = "DB2PATH";

        /// <summary>
        /// INSTHOME carries no DB2 marker in its text at all, so it is found only by its exact
        /// value.
        /// </summary>
        public const string INSTHOME_PARM = "INSTHOME";

        //DB2 specific manadatory parameters
        public const string NSR_DB2_NW_TIME_PARM = "NSR_DB2_NW_TIME";

        /// <summary>
        /// The NSR_DB2 fields mix two spellings. NSR_DB2_NW_TIME and NSR_DB2_PREVIOUS_VERSION have
        /// an underscore after DB2, while the NSR_DB2LOG_ and NSR_DB2SV_ values do not.
        /// </summary>
        public const string NSR_DB2_PREVIOUS_VERSION_PARM = "NSR_DB2_PREVIOUS_VERSION";

        public const string NSR_DB2LOG_RESTORE_DBNAME_PARM = "NSR_DB2LOG_RESTORE_DBNAME";

        public const string NSR_DB2LOG_RESTORE_PATH_PARM = "NSR_DB2LOG_RESTORE_PATH";

        public const string NSR_DB2SV_DEBUG_FILE_PARM = "NSR_DB2SV_DEBUG_FILE";

        public const string NSR_DB2SV_DEBUG_LEVEL_PARM = "NSR_DB2SV_DEBUG_LEVEL";

        public const string NSR_HARD_SESSION_LIMIT_PARM = "NSR_HARD_SESSION_LIMIT";

        public const string NSR_LIBNSRDB2_DEBUG_FILE_PARM = "NSR_LIBNSRDB2_DEBUG_FILE";

        public const string NSR_LIBNSRDB2_DEBUG_LEVEL_PARM = "NSR_LIBNSRDB2_DEBUG_LEVEL";

        /// <summary>
        /// NSR_SAVESET_DELETE differs from NSR_DELETE_INDIVIDUAL_SAVESET and
        /// DELETE_INDIVIDUAL_SAVESET in word order as well as prefix.
        /// </summary>
        public const string NSR_SAVESET_DELETE_PARM = "NSR_SAVESET_DELETE";

        public const string DB2_ALTERNATIVE_RECOVERY_PARM = "DB2_ALTERNATIVE_RECOVERY";

        public const string DB2_BACKUP_TIMESTAMP_PARM = "DB2_BACKUP_TIMESTAMP";

        public const string DB2_DROP_DB_PARM = "DB2_DROP_DB";

        public const string DB2_LOG_EXTRACT_PATH_PARM = "DB2_LOG_EXTRACT_PATH";

        public const string DB2_RESTORE_LOGTARGET_PARM = "DB2_RESTORE_LOGTARGET";

        /// <summary>
        /// DB2_TARGET_ALIAS, DB2_TARGET_CONTAINER_PATH, DB2_TARGET_DBPATH and
        /// DB2_TARGET_STORAGE_PATHS share the DB2_TARGET_ prefix. DBPATH is one word, while
        /// CONTAINER_PATH and STORAGE_PATHS are split, and the last is plural.
        /// </summary>
        public const string DB2_TARGET_ALIAS_PARM = "DB2_TARGET_ALIAS";

        public const string DB2_TARGET_CONTAINER_PATH_PARM = "DB2_TARGET_CONTAINER_PATH";

        public const string DB2_TARGET_DBPATH_PARM = "DB2_TARGET_DBPATH";

        public const string DB2_NEW_LOG_PATH_PARM = "DB2_NEW_LOG_PATH";

        public const string DB2_TBS_LIST_PARM = "DB2_TBS_LIST";

        public const string DB2_TARGET_STORAGE_PATHS_PARM = "DB2_TARGET_STORAGE_PATHS";

        public const string DB2_OVERFLOW_LOG_PATH_PARM = "DB2_OVERFLOW_LOG_PATH";

        /// <summary>
        /// The three DB2_ROLLFORWARD_ keys share a prefix and differ only in their final words.
        /// </summary>
        public const string DB2_ROLLFORWARD_CONNECT_MODE_PARM = "DB2_ROLLFORWARD_CONNECT_MODE";

        public const string DB2_ROLLFORWARD_FLAGS_PARM = "DB2_ROLLFORWARD_FLAGS";

        public const string DB2_ROLLFORWARD_STOP_TIME_PARM = "DB2_ROLLFORWARD_STOP_TIME";

        // DB2 Local namespace.
        public const string NSR_DB2CAT_MODE_PARM = "NSR_DB2CAT_MODE";

        public const string NSR_DB2CAT_SKIP_HISTORY_PRUNE_PARM = "NSR_DB2CAT_SKIP_HISTORY_PRUNE";

        /// <summary>
        /// NSR_REMOVE_ON_FAILURE sits in the DB2 block but has no DB2 marker in its text.
        /// </summary>
        public const string NSR_REMOVE_ON_FAILURE_PARM = "NSR_REMOVE_ON_FAILURE";

        // DB2 Cluster environment (PureScale).
        public const string DB2_ACS_METADATA_DELETION_FORCE_PARM = "DB2_ACS_METADATA_DELETION_FORCE";

        /// <summary>
        /// Each DB2_ACS_ field holds its own name without _PARM.
        /// </summary>
        public const string DB2_ACS_MINS_SLEEP_BEFORE_RETURN_PARM = "DB2_ACS_MINS_SLEEP_BEFORE_RETURN";

        public const string DB2_ACS_PB_ERR_STATUS_IGNORED_PARM = "DB2_ACS_PB_ERR_STATUS_IGNORED";

        public const string DB2_ACS_LAYOUT_CHECK_PARM = "DB2_ACS_LAYOUT_CHECK";

        /// <summary>
        /// The value is ICC_IGNORE_FIPS, without the DB2_ that the field name carries. A key
        /// written as DB2_ICC_IGNORE_FIPS does not match.
        /// </summary>
        public const string DB2_ICC_IGNORE_FIPS_PARM = "ICC_IGNORE_FIPS";

        //LOTUS Macros
        public const string Notes_ExecDirectory_PARM = "Notes_ExecDirectory";

        /// <summary>
        /// Notes_ExecDirectory above is mixed-case, unlike the upper-case NSR_ keys that follow, so
        /// its exact capitalisation is needed for a match.
        /// </summary>
        public const string NSR_BACKUP_PATHS_PARM = "NSR_BACKUP_PATHS";

        /// <summary>
        /// NSR_RECOV_CHILD and NSR_SAVE_CHILD form a pair. NSR_CHILD_FLAG and
        /// NSR_NOTES_CHILD_OFFSET are separate keys.
        /// </summary>
        public const string NSR_RECOV_CHILD_PARM = "NSR_RECOV_CHILD";

        public const string NSR_SAVE_CHILD_PARM = "NSR_SAVE_CHILD";

        public const string NSR_NON_ASCII_ENG_NW_PARM = "NSR_NON_ASCII_ENG_NW";

        public const string NSR_NOTES_INI_PATH_PARM = "NSR_NOTES_INI_PATH";

        public const string NSR_NOTES_SHM_LIST_PARM = "NSR_NOTES_SHM_LIST";

        public const string NSR_NOTES_CHILD_OFFSET_PARM = "NSR_NOTES_CHILD_OFFSET";

        public const string NSR_XBSA_DEBUG_PARM = "NSR_XBSA_DEBUG";

        public const string NSR_NUMBER_OF_FILES_CACHED_PARM = "NSR_NUMBER_OF_FILES_CACHED";

        public const string  NSR_VERBOSITY_PARM = "NSR_VERBOSITY";

	    public const string NSR_DYNAMIC_NOTES_SESSION_PARM  = "NSR_DYNAMIC_NOTES_SESSION";          

	    public const string NSR_DAOS_CFG_PATH_PARM         = "NSR_DAOS_CFG_PATH";                      

	    public const string NSR_DAOS_BASE_DIR_PARM         = "NSR_DAOS_BASE_DIR";                      

	    public const string NSR_PARTITIONED_DOMINO_PARM    = "NSR_PARTITIONED_DOMINO";                 

	    public const string NSR_ALLOW_WRITE_TO_NONDB_DURING_BACKUP_PARM  = "NSR_ALLOW_WRITE_TO_NONDB_DURING_BACKUP"; 

	    public const string NSR_BACKUP_ALL_EXTENSIONS_PARM = "NSR_BACKUP_ALL_EXTENSIONS";              			  	

	    public const string NSR_BACKUP_LOTUS_DIR_PARM      = "NSR_BACKUP_LOTUS_DIR";                   

	    public const string NSR_BACKUP_LOGS_MODE_PARM      = "NSR_BACKUP_LOGS_MODE";                   

	    public const string NSR_INCR_BACKUP_LOGS_MODE_PARM = "NSR_INCR_BACKUP_LOGS_MODE";                 	

	    /// <summary>
	    /// Holds NSR_CATALOGFILE, written as one word, not the CATFILE of its field name.
	    /// </summary>
	    public const string NSR_CATFILE_PARM               = "NSR_CATALOGFILE";               

	    public const string NSR_COMFORT_SPAN_PARM          = "NSR_COMFORT_SPAN";                       

	    public const string NSR_FOLLOW_LINKS_PARM          = "NSR_FOLLOW_LINKS";                       

	    public const string NSR_EXCLUDE_FILE_PARM          = "NSR_EXCLUDE_FILE";                       

	    public const string NSR_NOTES_CONNECT_TIMEOUT_PARM = "NSR_NOTES_CONNECT_TIMEOUT";             

	    public const string NSR_LOTUS_DATA_DIR_PARM        = "NSR_LOTUS_DATA_DIR";                     

	    /// <summary>
	    /// NSR_PARALLELISM is separate from PARALLELISM and DB2_PARALLELISM.
	    /// </summary>
	    public const string NSR_PARALLELISM_PARM           = "NSR_PARALLELISM";                       

	    public const string NSR_SCHEDULED_BACKUP_PARM      = "NSR_SCHEDULED_BACKUP";                   

	    public const string NSR_SKIPPARTIALLOG_PARM        = "NSR_SKIPPARTIALLOG";                     

	    public const string NSR_WORK_LIST_FILE_PARM        = "NSR_WORK_LIST_FILE";                     

	    public const string NSR_RESOURCE_DIR_PARM          = "NSR_RESOURCE_DIR";                       

	    public const string NSR_CATALOG_DATA_ENCODING_PARM = "NSR_CATALOG_DATA_ENCODING";             

	    /// <summary>
	    /// NSR_RETAIN_NUM_LOGS, NSR_NUMBER_LOGS, NSR_MAX_TXN_LOGS, LOGS_NUM and MAX_LOG_COUNT are
	    /// distinct log-count keys.
	    /// </summary>
	    public const string NSR_RETAIN_NUM_LOGS_PARM       = "NSR_RETAIN_NUM_LOGS";

	    /// <summary>
	    /// NSR_EXCLUDE_LIST is separate from NSR_EXCLUDE_FILE above and from the PS_EXCLUDE_ keys
	    /// near the end.
	    /// </summary>
	    public const string NSR_EXCLUDE_LIST_PARM          = "NSR_EXCLUDE_LIST";

	    public const string NSR_MAX_TXN_LOGS_PARM          = "NSR_MAX_TXN_LOGS";

	    public const string NSR_REGEXP_PARM                = "NSR_REGEXP";

	    /// <summary>
	    /// The three NSR_BROWSELIST_ keys share a prefix and differ only in their last words.
	    /// </summary>
	    public const string NSR_BROWSELIST_CACHE_DEST_PARM = "NSR_BROWSELIST_CACHE_DEST";

	    public const string NSR_BROWSELIST_CACHE_SIZE_PARM = "NSR_BROWSELIST_CACHE_SIZE";

	    public const string NSR_BROWSELIST_EXPIRE_AGE_PARM = "NSR_BROWSELIST_EXPIRE_AGE";

	    /// <summary>
	    /// REMOVE_COMMON_PATH has no NSR_ prefix, although it sits among NSR_ fields.
	    /// </summary>
	    public const string REMOVE_COMMON_PATH_PARM        = "REMOVE_COMMON_PATH";

	    public const string NSR_AUTO_RESTORE_PARM          = "NSR_AUTO_RESTORE";

	    public const string NSR_APPLY_LOGS_PARM            = "NSR_APPLY_LOGS";               

	    public const string NSR_LOG_DIR_PARM               = "NSR_LOG_DIR";                       

	    public const string NSR_DBIID_PARM                 = "NSR_DBIID";                         

	    public const string NSR_NO_NOTES_INIT_PARM         = "NSR_NO_NOTES_INIT";                 

	    public const string NSR_NUMBER_LOGS_PARM           = "NSR_NUMBER_LOGS";                   

	    public const string NSR_PREFETCH_LOGS_PARM         = "NSR_PREFETCH_LOGS";                 

	    public const string NSR_QUIET_PARM                 = "NSR_QUIET";                         

	    public const string NSR_RECOV_INTERACT_PARM        = "NSR_RECOV_INTERACT";                

	    /// <summary>
	    /// NSR_RECOVER_TIME, RECOVER_TIME, RECOVER_UNTIL and config_recovertime are all distinct.
	    /// The last is lower case with recovertime written as one word.
	    /// </summary>
	    public const string NSR_RECOVER_TIME_PARM          = "NSR_RECOVER_TIME";                  

	    public const string NSR_RECOV_LIST_FILE_PARM       = "NSR_RECOV_LIST_FILE";               

	    public const string NSR_RECOVER_OPTIONS_PARM       = "NSR_RECOVER_OPTIONS";               

	    /// <summary>
	    /// NSR_RELOCATION_DEST and RELOCATION_DEST differ only by the prefix. NSR_NO_RELOCATION is
	    /// another key again.
	    /// </summary>
	    public const string NSR_RELOCATION_DEST_PARM       = "NSR_RELOCATION_DEST";    

	    public const string NSR_TEMP_DIR_PARM              = "NSR_TEMP_DIR";                      

	    public const string NSR_TXN_LOG_RECOV_PARM         = "NSR_TXN_LOG_RECOV";                 

	    public const string NSR_PROCESS_ENVIRON_PARM       = "NSR_PROCESS_ENVIRON";               

	    public const string NSRNML_RECOVCMD_PARM           = "NSRNML_RECOVCMD";                   

	    public const string NSR_ADMIN_INTERACT_PARM        = "NSR_ADMIN_INTERACT";                

	    public const string RESTORE_MISSING_DAOS_PARM      = "RESTORE_MISSING_DAOS";              

	    public const string SYNC_DAOS_REPOSITORY_PARM      = "SYNC_DAOS_REPOSITORY";               

	    public const string NSR_RESTORED_LIST_FILE_PARM    = "NSR_RESTORED_LIST_FILE"; 

	    //Child Streams
	    public const string CHILD_RECOV_LB_TIME_PARM       = "CHILD_RECOV_LB_TIME";  
            
	    /// <summary>
	    /// CHILD_RECOV_LB_TIME and CHILD_RECOV_UB_TIME differ only in LB versus UB. Using one in
	    /// place of the other still compiles, since both are plain strings.
	    /// </summary>
	    public const string CHILD_RECOV_UB_TIME_PARM       = "CHILD_RECOV_UB_TIME";  
        
	    /// <summary>
	    /// The CHILD_RECOV_STREAM_SHMEM_ and CHILD_RECOV_ITEM_SHMEM_ keys come in NAME and SIZE
	    /// pairs that differ only in the last word.
	    /// </summary>
	    public const string CHILD_RECOV_STREAM_SHMEM_NAME_PARM = "CHILD_RECOV_STREAM_SHMEM_NAME";          
	    public const string CHILD_RECOV_STREAM_SHMEM_SIZE_PARM = "CHILD_RECOV_STREAM_SHMEM_SIZE"; 
            
	    public const string CHILD_RECOV_ITEM_SHMEM_NAME_PARM   = "CHILD_RECOV_ITEM_SHMEM_NAME";     
	    public const string CHILD_RECOV_ITEM_SHMEM_SIZE_PARM   = "CHILD_RECOV_ITEM_SHMEM_SIZE";   
	    public const string CHILD_RECOV_DB2_PARM               = "CHILD_RECOV_DB2";        


	    public const string NSR_DELETE_AFTER_RESTORE_PARM = "NSR_DELETE_AFTER_RESTORE"; 
          
	    public const string NSR_ADMIN_OPTION_PARM = "NSR_ADMIN_OPTION";    

	    public const string NSR_BACKUP_PIECE_FILE_PARM = "NSR_BACKUP_PIECE_FILE";     

	    public const string NSR_GETCONF_DEST_PARM = "NSR_GETCONF_DEST";      
            
	    public const string NSR_NWORAPC_ND_RESTORE_PARM = "NSR_NWORAPC_ND_RESTORE";  
        
	    /// <summary>
	    /// Holds NSR_NO_RELOCATION. The NWORAPC part of the field name does not appear in the
	    /// value.
	    /// </summary>
	    public const string NSR_NWORAPC_NO_RELOCATION_PARM = "NSR_NO_RELOCATION";  
        
	    public const string NSR_STREAM_TYPE_PARM = "NSR_STREAM_TYPE";       
            
	    public const string NSR_RECOVER_POOL_PARM = "NSR_RECOVER_POOL";              
        
	    /// <summary>
	    /// savegrp_snapshot is lower case, unlike the keys around it, so an ordinal comparison
	    /// against SAVEGRP_SNAPSHOT fails.
	    /// </summary>
	    public const string NWORA_SAVEGRP_SNAPSHOT_PARM    = "savegrp_snapshot";
         
	    public const string NSR_PLATFORM_NAMESPACE_PARM     = "NSR_PLATFORM_NAMESPACE";        
	    public const string APPLICATION_MODE_PARM          = "APPLICATION_MODE";       
	    public const string NSR_PB_SERVICE_PARM            = "NSR_PB_SERVICE";       
	    public const string NSR_END_ERROR_IGNORE_PARM      = "NSR_END_ERROR_IGNORE";   
	    public const string ORACLE_DATABASE_VERSION_PARM   = "ORACLE_DATABASE_VERSION"; 


	    /// <summary>
	    /// ORACLE_DBID, ORACLE_INSTANCE and BACKUP_STRATEGY hold their names without _PARM. The
	    /// script and running-host fields that follow do not.
	    /// </summary>
	    public const string ORACLE_DBID_PARM               =  "ORACLE_DBID";               
	    public const string ORACLE_INSTANCE_PARM           =  "ORACLE_INSTANCE";           
	    public const string BACKUP_STRATEGY_PARM           =  "BACKUP_STRATEGY";          
                                                                                 
	    /// <summary>
	    /// These three hold lower-case values unrelated to their field names: rman_edit_area,
	    /// rman_shutdown_script and run_host. A key derived from the field name or written in upper
	    /// case will not match.
	    /// </summary>
	    public const string ORACLE_RMAN_SCRIPT_PARM        =  "rman_edit_area";          
	    public const string ORACLE_RMAN_PRE_SCRIPT_PARM    =  "rman_shutdown_script";      
	    public const string ORACLE_RA_RUNNING_HOST_PARM    =  "run_host";                  
	    public const string ORACLE_SPFILE_NAME_PARM        =  "SPFILE_NAME";  
	    public const string ORACLE_BACKUP_PREFIX_PARM      =  "ORACLE_BACKUP_PREFIX"; 	
	    public const string SESSION_ID_PARM                =  "SESSION_ID"; 		
	    public const string ORACLE_BACKUP_TAG_PARM         =  "ORACLE_BACKUP_TAG";     
	    public const string ENABLE_BROWNFIELD_DISCOVERY_PARM = "ENABLE_BROWNFIELD_DISCOVERY"; 
	    /// <summary>
	    /// Holds the lower-case oracle_dbunique_name, in which dbunique is one word. Neither the
	    /// field name nor an upper-case form matches it.
	    /// </summary>
	    public const string ORACLE_DATABASE_UNIQUENAME_PARM = "oracle_dbunique_name";                      
	    public const string CROSSCHECK_PARM                = "CROSSCHECK";                                    
	    public const string DBCCOPT_PARM                   = "DBCCOPT"; 
	    public const string    NSR_ASE_PASSWORD_PARM                = "NSR_ASE_PASSWORD";                        
	    public const string DATABASE_ONLINE_PARM           =  "DATABASE_ONLINE";                              
	    public const string NSR_DUMP_LOG_OPT_PARM          =  "NSR_DUMP_LOG_OPT";                             
	    public const string NSR_DUMP_DATA_OPT_PARM         =  "NSR_DUMP_DATA_OPT";                            
	    public const string NSR_PROMOTE_FULL_PARM          =  "NSR_PROMOTE_FULL";                              
	    public const string NSR_TMPDIR_PARM                =  "NSR_TMPDIR";                                   
	    public const string NSR_TRUNCATE_PARM              =  "NSR_TRUNCATE";                                 
	    public const string NSR_ASE_VERIFY_PARM            =  "NSR_ASE_VERIFY";                                
	    public const string RECOVER_UNTIL_PARM             =  "RECOVER_UNTIL";                                
	    public const string RECOVER_LISTONLY_PARM          =  "RECOVER_LISTONLY";                              
	    public const string RECOVER_SAVETIME_PARM          =  "RECOVER_SAVETIME";                              
	    /// <summary>
	    /// The OCS_LIB_ values join LIB to the next word with no underscore. OCS_LIB_INTL_PARM
	    /// holds OCS_LIBINTL, and the COMN, TCL, CS and CT fields follow the same pattern.
	    /// </summary>
	    public const string OCS_LIB_INTL_PARM              =  "OCS_LIBINTL";                                   
	    public const string OCS_LIB_COMN_PARM              =  "OCS_LIBCOMN";                                   
	    public const string OCS_LIB_TCL_PARM               =  "OCS_LIBTCL"; 
	    public const string OCS_LIB_CS_PARM                =  "OCS_LIBCS"; 
	    public const string OCS_LIB_CT_PARM                =  "OCS_LIBCT"; 
	    public const string SYBASE_USER_PARM               =  "SYBASE_USER"; 
	    public const string UNENCRYPTED_PSWD_PARM          =  "UNENCRYPTED_PSWD";                              
	    public const string USE_CONSISTENCY_CHECK_PARM     =  "USE_CONSISTENCY_CHECK";                         
	    public const string NSR_LOCALE_PARM                =  "NSR_LOCALE"; 
	    public const string USE_CUMULATIVE_PARM            =  "USE_CUMULATIVE"; 
	    /// <summary>
	    /// Holds the bare FORCE_BACKUP, without the SYBASE_ of its field name.
	    /// </summary>
	    public const string SYBASE_FORCE_BACKUP_PARM       =  "FORCE_BACKUP";                                 
	    /// <summary>
	    /// USER_PSWD_SET and NSR_ASE_PASSWORD_SET are their base keys USER_PSWD and
	    /// NSR_ASE_PASSWORD with _SET appended.
	    /// </summary>
	    public const string NSR_PSWD_SET_PARM              =  "USER_PSWD_SET";                                 
	    public const string NSR_ASE_PASSWORD_SET_PARM      =  "NSR_ASE_PASSWORD_SET";                          
	    public const string NSR_ENCRYPTION_PHRASE_SET_PARM =  "NSR_ENCRYPTION_PHRASE_SET";                    
	    public const string NSR_CONCURRENCY_MODE_PARM      =  "NSR_CONCURRENCY_MODE";    
	    /// <summary>
	    /// Holds ENCRYPT_USING_DEFAULT_VALUES, text unrelated to the field name.
	    /// ENCRYPTION_STRENGTH and ENCRYPTION_AUTH_MODE after it repeat their names.
	    /// </summary>
	    public const string ENABLE_DD_ENCR_PARM             =  "ENCRYPT_USING_DEFAULT_VALUES";  
	    public const string ENCRYPTION_STRENGTH_PARM        =  "ENCRYPTION_STRENGTH";          
	    public const string ENCRYPTION_AUTH_MODE_PARM       =  "ENCRYPTION_AUTH_MODE";         

	    public const string NSR_DMO_BENCHMARK_1_PARM       =  "NSR_DMO_BENCHMARK_1";                      

	    /// <summary>
	    /// NSR_RESTORE_STDIO is a prefix of NSR_RESTORE_STDIO_PATH. A StartsWith test on it also
	    /// matches the path key, so only an exact comparison tells them apart.
	    /// </summary>
	    public const string NSR_RESTORE_STDIO_PARM         =  "NSR_RESTORE_STDIO";                     

	    public const string NSR_RESTORE_STDIO_PATH_PARM    =  "NSR_RESTORE_STDIO_PATH";                                  

	    public const string ORACLE_BACKUP_TYPE_PARM        =  "ORACLE_BACKUP_TYPE"; 

	    /// <summary>
	    /// NSR_DATA_VOLUME_POOL1 to NSR_DATA_VOLUME_POOL3 append a digit straight onto
	    /// NSR_DATA_VOLUME_POOL, so a StartsWith test on that base text matches all four.
	    /// </summary>
	    public const string NSR_DATA_VOLUME_POOL1_PARM     =  "NSR_DATA_VOLUME_POOL1"; 

	    public const string NSR_DATA_VOLUME_POOL2_PARM     =  "NSR_DATA_VOLUME_POOL2"; 

	    public const string NSR_DATA_VOLUME_POOL3_PARM     =  "NSR_DATA_VOLUME_POOL3"; 

	    /// <summary>
	    /// ORACLE_RETENTION_PARM further down holds this same text, so the two names denote one
	    /// key.
	    /// </summary>
	    public const string NSR_ORACLE_RETENTION_PARM      =  "NSR_ORACLE_RETENTION"; 

	    /// <summary>
	    /// NSR_RETENTION_DISABLED is a prefix of NSR_RETENTION_DISABLED_SUPPORTED; only an exact
	    /// comparison separates them.
	    /// </summary>
	    public const string NSR_RETENTION_DISABLED_PARM    =  "NSR_RETENTION_DISABLED"; 

	    public const string NSR_RETENTION_DISABLED_SUPPORTED_PARM = "NSR_RETENTION_DISABLED_SUPPORTED"; 

	    public const string NSR_NMSAP_PARM                 =  "NSR_NMSAP";                           

	    public const string NSR_NO_MULTIPLEX_PARM          =  "NSR_NO_MULTIPLEX";                     

	    public const string NSR_PARALLELMEDIARESTORE_PARM  =  "NSR_PARALLELMEDIARESTORE";             

	    public const string NSR_SEND_PARM                  =  "NSR_SEND";                             

	    public const string NSR_VOLUMES_INFO_PARM          =  "NSR_VOLUMES_INFO"; 

	    /// <summary>
	    /// NSR_CATALOG_SYNCH is a prefix of NSR_CATALOG_SYNCH_FILE. NSR_CATALOG_DATA_ENCODING is
	    /// unrelated despite the shared NSR_CATALOG start.
	    /// </summary>
	    public const string NSR_CATALOG_SYNCH_PARM         =  "NSR_CATALOG_SYNCH"; 

	    public const string NSR_CATALOG_SYNCH_FILE_PARM    =  "NSR_CATALOG_SYNCH_FILE"; 

	    public const string NSR_INCR_EXPIRATION_PARM       =  "NSR_INCR_EXPIRATION";     

	    public const string NSR_ORACLE_CONNECT_FILE_PARM   =  "NSR_ORACLE_CONNECT_FILE"; 

	    public const string NSR_BUNDLING_PARM              =  "NSR_BUNDLING"; 

	    /// <summary>
	    /// The ORACLE_ protocol, NFS and relative-directory fields have no _PARM suffix, but each
	    /// still holds its name as its value.
	    /// </summary>
	    public const string ORACLE_PROTECTION_PROTOCOL     = "ORACLE_PROTECTION_PROTOCOL";             
        
	    public const string ORACLE_NFS_VERSION             = "ORACLE_NFS_VERSION";                     

	    public const string ORACLE_NFS_SHARE_NAME          = "ORACLE_NFS_SHARE_NAME";                  
        
	    public const string ORACLE_RELATIVE_WORKING_DIR    = "ORACLE_RELATIVE_WORKING_DIR";            
        
	    public const string ORACLE_RELATIVE_EXPORT_DIR     = "ORACLE_RELATIVE_EXPORT_DIR";             

	    public const string NLS_LANG_PARM                  = "NLS_LANG"; 

	    /// <summary>
	    /// The value is NSR_SB_DEBUGING, exactly as written. It shares the NSR_SB_DEBUG start with
	    /// NSR_SB_DEBUG_FILE at the end of the class, so a StartsWith test on NSR_SB_DEBUG matches
	    /// both.
	    /// </summary>
	    public const string NSR_SB_DEBUGING_PARM                  = "NSR_SB_DEBUGING"; 

	    /// <summary>
	    /// NSR_RMAN_ARGUMENTS, NSR_RMAN_OUTPUT and NSR_RMAN_SCRIPT all start with NSR_RMAN_. The
	    /// RMAN_ fields lower down lack the NSR_ prefix and are separate keys.
	    /// </summary>
	    public const string NSR_RMAN_ARGUMENTS_PARM                  = "NSR_RMAN_ARGUMENTS"; 

	    public const string NSR_RMAN_OUTPUT_PARM                  = "NSR_RMAN_OUTPUT";                        

	    public const string ORACLE_HOME_PARM                  = "ORACLE_HOME";                            

	    public const string ORACLE_SERVICE_PARM                  = "ORACLE_SERVICE";                         

	    public const string ORACLE_SID_PARM                  = "ORACLE_SID";                          

	    public const string ORACLE_DBNAME_PARM        =    "ORACLE_DBNAME";    

	    public const string ORACLE_DBVER_PARM         =    "ORACLE_DBVER";     

	    public const string ORACLE_RETENTION_PARM     =    "NSR_ORACLE_RETENTION";      

	    public const string TNS_ADMIN_PARM            =    "TNS_ADMIN";       

	    /// <summary>
	    /// These five repeat the texts held by the _PARM fields of the same words near the top.
	    /// Either name works, but changing the text of only one in a pair would split one key into
	    /// two.
	    /// </summary>
	    public const string PARALLELISM               =    "PARALLELISM";     

	    public const string FILESPERSET               =    "FILESPERSET";     

	    public const string MAXOPENFILES              =    "MAXOPENFILES";    

	    public const string SECTION_SIZE              =    "SECTION_SIZE";    

	    public const string BLOCKSIZE                 =    "BLOCK_SIZE";      

	    public const string RAC_BACKUP_NODE_IP        =    "RAC_BACKUP_NODE_IP";

	    public const string DELETE_ARCHIVE_LOGS       =    "DELETE_ARCHIVE_LOGS";

	    public const string RELEASE_CHANNELS          =    "RELEASE_CHANNELS";

	    public const string IS_CLONE_DBID_CHECK       =    "IS_CLONE_DBID_CHECK";

	    /// <summary>
	    /// The three LAST_ keys share that prefix and differ only in their last word.
	    /// </summary>
	    public const string LAST_COMPLETION_TIME_PARM =    "LAST_COMPLETION_TIME";

	    public const string LAST_INCARNATION_PARM     =    "LAST_INCARNATION";

	    public const string LAST_SEQUENCE_NUMBER_PARM =    "LAST_SEQUENCE_NUMBER";

	    /// <summary>
	    /// ORACLE_USER here differs from ORACLE_USR further down. ORACLE_OS_USER_PARM holds
	    /// OS_USER, while the text ORACLE_OS_USER belongs to RMAN_RUNNER_PARM, and OS_USR is yet
	    /// another key. Pick these by value, because the field names and values do not line up.
	    /// </summary>
	    public const string ORACLE_USER_PARM          =    "ORACLE_USER";     

	    public const string ORACLE_OS_USER_PARM       =    "OS_USER";         

	    public const string ORACLE_PASSWORD_PARM      =    "ORACLE_PASSWORD"; 

	    /// <summary>
	    /// PROBE_CONFIG, PROBE_STATE and PROBE_CHILD share a prefix and differ only in the last
	    /// word.
	    /// </summary>
	    public const string PROBE_CONFIG_PARM         =    "PROBE_CONFIG";      

	    public const string PROBE_STATE_PARM          =    "PROBE_STATE";       

	    public const string PROBE_CHILD_PARM          =    "PROBE_CHILD";       

	    public const string DBA_DISK_BACKUP_PARM      =    "DBA_DISK_BACKUP";    
	    public const string CONNECT_FILE_PATH_PARM    =    "CONNECT_FILE_PATH";  
	    public const string RESOURCE_KEY_PARM         =    "RESOURCE_KEY";       

	    public const string TNS_PATH_PARM             =    "TNS_PATH";             
	    public const string NSR_ASOF_PARM             =    "NSR_ASOF";             
	    public const string NSR_DATE_FILE_PARM        =    "NSR_DATE_FILE";        
	    public const string NSR_FAKE_PARM             =    "NSR_FAKE";             
	    public const string NSR_LEVEL_PARM            =    "NSR_LEVEL";            
	    public const string NSR_RMAN_SCRIPT_PARM      =    "NSR_RMAN_SCRIPT";    

	    /// <summary>
	    /// GRID_OS_USER and GRID_USER below are separate keys, as are GRID_PASSWORD and GRID_SID.
	    /// </summary>
	    public const string GRID_OS_USER_PARM         =    "GRID_OS_USER";       
	    public const string GRID_HOME_PARM            =    "GRID_HOME";          
	    public const string GRID_PASSWORD_PARM        =    "GRID_PASSWORD";      
	    public const string GRID_SID_PARM             =    "GRID_SID";           
	    /// <summary>
	    /// RMAN_OCI_AUTH_MODE holds RMAN_SCRIPT_AUTH_MODE, and RMAN_RUNNER_PARM holds
	    /// ORACLE_OS_USER; neither value repeats its field name.
	    /// </summary>
	    public const string RMAN_OCI_AUTH_MODE        =    "RMAN_SCRIPT_AUTH_MODE";    
	    public const string RMAN_RUNNER_PARM          =    "ORACLE_OS_USER";           
	    public const string RMAN_PERSIST_SCRIPT_PARM  =    "RMAN_PERSIST_SCRIPT";      
	    /// <summary>
	    /// The RMAN_CATALOG_ user, password and service keys differ only in their last word.
	    /// </summary>
	    public const string RMAN_CATALOG_USER_PARM    =    "RMAN_CATALOG_USER";      
	    public const string RMAN_CATALOG_PASSWORD_PARM=    "RMAN_CATALOG_PASSWORD";  
	    public const string RMAN_CATALOG_SERVICE_PARM =    "RMAN_CATALOG_SERVICE";   

	    public const string GRID_USER_PARM            =    "GRID_USER";

		//PowerProtect data manager NMM -> RMAN parms
        public const string PPDM_ENCRYPTDATA_PARM    =	"ENCRYPTDATA";  
	    /// <summary>
	    /// Like ENCRYPTDATA above, ENCRYPTIONLEVEL drops the PPDM_ prefix of its field name.
	    /// RETENTIONSECS and ENABLERETENTION do the same, and their values spell RETENTION where
	    /// the field names spell RETENSION. From PPDM_ENABLE_DEBUG on, the values keep the PPDM_
	    /// prefix.
	    /// </summary>
	    public const string PPDM_ENCRYPTIONLEVEL_PARM=	"ENCRYPTIONLEVEL";  
	    public const string PPDM_RETENSIONSECS_PARM  =	"RETENTIONSECS";  
	    public const string PPDM_ENABLERETENSION_PARM=	"ENABLERETENTION";  
		public const string PPDM_ENABLE_DEBUG_PARM   = 	"PPDM_ENABLE_DEBUG";
		public const string PPDM_MANAGED_PARM        = 	"PPDM_MANAGED";
        public const string PPDM_DEBUG_LEVEL_VALUE_PARM= "PPDM_DEBUG_LEVEL_VALUE";
        public const string PPDM_DEBUG_LEVEL_STR_PARM=   "PPDM_DEBUG_LEVEL_STR";
		public const string PPDM_TASKID_PARM         =	"PPDM_TASKID";
		public const string PPDM_DBOSUSER_PARM       = 	"PPDM_DBOSUSER";
		public const string PPDM_ISSYSTEMDB_PARM     =	"PPDM_ISSYSTEMDB";
        /// <summary>
        /// PPDM_PARENT_SESSION_ID is distinct from SESSION_ID and EXCH_SESSION_ID.
        /// </summary>
        public const string PPDM_PARENT_SESSION_ID_PARM = "PPDM_PARENT_SESSION_ID";
        public const string PPDM_TRACE_CONTEXT_PARM =	"PPDM_TRACE_CONTEXT";
        public const string PPDM_ASSET_TRACE_CONTEXT_PARM =	"PPDM_ASSET_TRACE_CONTEXT";
	    public const string PPDM_AGENT_BUS_PARM =	"PPDM_AGENT_BUS";
        public const string INFORMIXDIR_PARM        = "INFORMIXDIR";                      
	    public const string INFORMIXSERVER_PARM     = "INFORMIXSERVER";                   
	    /// <summary>
	    /// INFORMIXSQLHOSTS is an upper-case key, distinct from the lower-case sqlhosts held by
	    /// SQLHOSTS_DEFAULT_PARM below.
	    /// </summary>
	    public const string INFORMIXSQLHOSTS_PARM   = "INFORMIXSQLHOSTS";                 
	    public const string ONCONFIG_PARM           = "ONCONFIG";                        
	    /// <summary>
	    /// sm_versions, together with ixbar, oncfg_ and sqlhosts below, is a lower-case value whose
	    /// field name ends in DEFAULT_PARM. An ordinal comparison with an upper-case form does not
	    /// match any of them.
	    /// </summary>
	    public const string SMVERSIONS_DEFAULT_PARM = "sm_versions";                     

	    public const string EMERGENCYBOOT_DEFAULT_PARM = "ixbar";                          
	    /// <summary>
	    /// oncfg_ is the only value here ending in an underscore. Concatenating text onto it adds
	    /// no separator, so oncfg_ + "x" gives oncfg_x.
	    /// </summary>
	    public const string ONCFG_DEFAULT_PARM         = "oncfg_";                         

	    public const string ONBAR_CMD_PARM             = "ONBAR_CMD";                       

	    public const string SQLHOSTS_DEFAULT_PARM      = "sqlhosts";                        

	    /// <summary>
	    /// DB_LOCALE, SERVER_LOCALE and CLIENT_LOCALE share the _LOCALE ending. NSR_LOCALE and
	    /// DBLANG are separate keys.
	    /// </summary>
	    public const string DB_LOCALE_PARM             = "DB_LOCALE";                      

	    public const string DBLANG_PARM                = "DBLANG";                         

	    public const string SERVER_LOCALE_PARM         = "SERVER_LOCALE";                   

	    public const string CLIENT_LOCALE_PARM         = "CLIENT_LOCALE";                  

	    /// <summary>
	    /// NSR_DR_BACKUP_INFO and NSR_DR_FILE_LIST share the NSR_DR_ prefix and nothing more.
	    /// </summary>
	    public const string NSR_DR_BACKUP_INFO_PARM    = "NSR_DR_BACKUP_INFO";                   
	    public const string NSR_DR_FILE_LIST_PARM      = "NSR_DR_FILE_LIST";                

        /// <summary>
        /// Most MYSQL_ fields in this block hold their own name without _PARM.
        /// </summary>
        public const string MYSQL_BACKUP_DIR_PARM	    = "MYSQL_BACKUP_DIR";	
	    public const string MYSQL_BACKUP_NAME_PARM	= "MYSQL_BACKUP_NAME";
	    public const string MYSQL_CFG_FILE_PARM	    = "MYSQL_CFG_FILE";
	    public const string MYSQL_DATADIR_PARM	    = "MYSQL_DATADIR";
	    /// <summary>
	    /// MYSQL_INCR_DIR, MYSQL_INCR_OPTIONS and MYSQL_INCR all start with MYSQL_INCR, so a
	    /// StartsWith test on MYSQL_INCR matches all three.
	    /// </summary>
	    public const string MYSQL_INCR_DIR_PARM	    = "MYSQL_INCR_DIR";
	    public const string MYSQL_LIB_PATH_PARM	= "MYSQL_LIB_PATH";
	    public const string MYSQL_MEB_PATH_PARM	= "MYSQL_MEB_PATH";
	    public const string MYSQL_MEB_OPTIONS_PARM	= "MYSQL_MEB_OPTIONS";
	    public const string MYSQL_PORT_PARM	        = "MYSQL_PORT";
	    public const string MYSQL_OTHER_CMDS_PARM	= "MYSQL_OTHER_CMDS";
	    public const string MYSQL_SBT_LIB_PATH_PARM	= "MYSQL_SBT_LIB_PATH";
	    public const string MYSQL_USER_PARM	        = "MYSQL_USER";

		public const string MYSQL_BACKUP_SCOPE_PARM	        = "MYSQL_BACKUP_SCOPE";
	    public const string MYSQL_CLEAN_UP_PARM	            = "MYSQL_CLEAN_UP";
	    /// <summary>
	    /// MYSQL_DATABASES is a prefix of MYSQL_DATABASES_LIST_FILE, the value of
	    /// MYSQL_DATABASES_LIST_PARM, so only an exact comparison separates the two.
	    /// </summary>
	    public const string MYSQL_DATABASES_PARM	        = "MYSQL_DATABASES";
	    public const string MYSQL_INCLUDE_PARM	            = "MYSQL_INCLUDE";
	    public const string MYSQL_INCR_OPTIONS_PARM	        = "MYSQL_INCR_OPTIONS";
	    public const string MYSQL_LOG_OPTIONS_PARM	        = "MYSQL_LOG_OPTIONS";
	    public const string MYSQL_ONLY_INNODB_OPTIONS_PARM  = "MYSQL_ONLY_INNODB_OPTIONS";
	    /// <summary>
	    /// These three values drop both the MYSQL_ prefix and the OPT part of their field names.
	    /// They are INCLUDE_LOGS, LOGS_ONLY_BACKUP and PURGE_LOGS.
	    /// </summary>
	    public const string MYSQL_INCLUDE_LOGS_OPT_PARM     = "INCLUDE_LOGS";
	    public const string MYSQL_LOGS_ONLY_BACKUP_OPT_PARM = "LOGS_ONLY_BACKUP";
	    public const string MYSQL_PURGE_LOGS_OPT_PARM       = "PURGE_LOGS"; 
	    public const string MYSQL_DEST_HOST_PARM            = "MYSQL_DEST_HOST";
	    /// <summary>
	    /// MYSQL_BINLOG is a prefix of MYSQL_BINLOG_RANGE, MYSQL_BINLOG_IN_BACKUP and both
	    /// MYSQL_BINLOG_POS_ values, so a StartsWith test on MYSQL_BINLOG matches all of them.
	    /// </summary>
	    public const string MYSQL_BINLOG_PARM               = "MYSQL_BINLOG";
	    public const string MYSQL_BINLOG_RANGE_PARM         = "MYSQL_BINLOG_RANGE";
	    public const string MYSQL_DST_ENTRY_PARM            = "MYSQL_DST_ENTRY";
	    public const string MYSQL_EXTRACT_PATHS_PARM        = "MYSQL_EXTRACT_PATHS";
	    public const string MYSQL_OS_USER_PARM              = "MYSQL_OS_USER";
	    public const string MYSQL_PIT_PARM                  = "MYSQL_PIT";
	    /// <summary>
	    /// Holds MYSQL_RESTORE_OPERATION; RC_OP from the field name does not appear in the value.
	    /// </summary>
	    public const string MYSQL_RC_OP_PARM                = "MYSQL_RESTORE_OPERATION";
	    public const string MYSQL_SRC_ENTRY_PARM            = "MYSQL_SRC_ENTRY";
	    public const string MYSQL_TTYRECOV_OVERWRITE_PARM   = "MYSQL_TTYRECOV_OVERWRITE";
        public const string MYSQL_BASEDIR_PARM              = "MYSQL_BASEDIR";
        public const string MYSQL_LOG_BIN_PARM              = "MYSQL_LOG_BIN";
        public const string MYSQL_MAX_BINLOG_SIZE_PARM      = "MYSQL_MAX_BINLOG_SIZE";
        public const string MYSQL_DATABASES_LIST_PARM       = "MYSQL_DATABASES_LIST_FILE";
	    /// <summary>
	    /// MYSQL_ONLY_INNODB is a prefix of MYSQL_ONLY_INNODB_OPTIONS above.
	    /// </summary>
	    public const string MYSQL_ONLY_INNODB_PARM          = "MYSQL_ONLY_INNODB";
		public const string MYSQL_COMPRESS_PARM	            = "MYSQL_COMPRESS";
	    /// <summary>
	    /// MYSQL_COMPRESS is a prefix of MYSQL_COMPRESS_LEVEL.
	    /// </summary>
	    public const string MYSQL_COMPRESS_LEVEL_PARM	    = "MYSQL_COMPRESS_LEVEL";

		// Incremental backup/restore propoerties
		public const string MYSQL_INCR_PARM         = "MYSQL_INCR";
	    public const string MYSQL_START_LSN_PARM    = "MYSQL_START_LSN";

		//incremental backup relative properties
		public const string MYSQL_INNODB_LOG_FILES_IN_GROUP_PARM    = "MYSQL_INNODB_LOG_FILES_IN_GROUP";
	    public const string MYSQL_INNODB_LOG_FILE_SIZE_PARM         = "MYSQL_INNODB_LOG_FILE_SIZE";

		// properties used in online restore
		public const string MYSQL_LOG_BASENAME_PARM =  "*MYSQL_LOG_BASENAME";
	    /// <summary>
	    /// These values, with MYSQL_LOG_BASENAME just above, are the only ones in the class that
	    /// begin with an asterisk. A key spelled MYSQL_LOG_START without it does not match.
	    /// </summary>
	    public const string MYSQL_LOG_START_PARM    =  "*MYSQL_LOG_START";
	    public const string MYSQL_LOG_END_PARM      =  "*MYSQL_LOG_END";

		/// <summary>
		/// MYSQL_PREPARE_OPERATION and MYSQL_COPYBACK_OPERATION share the _OPERATION ending with
		/// MYSQL_RESTORE_OPERATION.
		/// </summary>
		public const string MYSQL_PREPARE_OPERATION_PARM			= "MYSQL_PREPARE_OPERATION";
		public const string MYSQL_COPYBACK_OPERATION_PARM			= "MYSQL_COPYBACK_OPERATION";
		public const string MYSQL_RESTORE_BINLOG_ONLY_PARM			= "MYSQL_RESTORE_BINLOG_ONLY";
		public const string MYSQL_TARGET_BINLOG_PATH_PARM			= "MYSQL_TARGET_BINLOG_PATH";
	    /// <summary>
	    /// MYSQL_USE_PIT and MYSQL_PIT are separate keys. MYSQL_PIT is also a prefix of
	    /// MYSQL_PIT_TXN_FILE.
	    /// </summary>
	    public const string MYSQL_USE_PIT_PARM				        = "MYSQL_USE_PIT";

		/// <summary>
		/// The field name ends in _PRAM, not _PARM, and must be referenced with that spelling. Its
		/// value is MYSQL_BACKUP_SAVE_TIME.
		/// </summary>
		public const string MYSQL_BACKUP_SAVE_TIME_PRAM				= "MYSQL_BACKUP_SAVE_TIME";
		/// <summary>
		/// The start and end fields hold MYSQL_FIRST_BINLOG_IN_BACKUP and
		/// MYSQL_LAST_BINLOG_IN_BACKUP. The words START and END in the field names do not appear in
		/// the values.
		/// </summary>
		public const string MYSQL_BINLOG_RESTORE_START_PARM			= "MYSQL_FIRST_BINLOG_IN_BACKUP";
		public const string MYSQL_BINLOG_RESTORE_END_PARM			= "MYSQL_LAST_BINLOG_IN_BACKUP";
		public const string MYSQL_BINLOG_IN_BACKUP_PARM				= "MYSQL_BINLOG_IN_BACKUP";

		public const string MYSQL_START_COMMAND_PARM				= "MYSQL_START_COMMAND";

		// PIT (Point in Time) recovery related properties
		public const string MYSQL_PIT_TXN_FILE_PARM				    = "MYSQL_PIT_TXN_FILE";
		/// <summary>
		/// Holds MYSQL_REPLY_TXN, which lacks the A of the field name. A match needs the text
		/// written exactly that way.
		/// </summary>
		public const string MYSQL_REPLAY_TXN_PARM				    = "MYSQL_REPLY_TXN";

		// General MySQL Utility option
		public const string MYSQL_OVERWRITE_EXISTING_FILES_PARM		= "MYSQL_OVERWRITE_EXISTING_FILES";
		/// <summary>
		/// The BEFORE and AFTER position keys differ only in that word.
		/// </summary>
		public const string MYSQL_BINLOG_POS_BEFORE_PIT_PARM		= "MYSQL_BINLOG_POS_BEFORE_PIT";
		public const string MYSQL_BINLOG_POS_AFTER_PIT_PARM		    = "MYSQL_BINLOG_POS_AFTER_PIT";
		public const string MYSQL_EXISTING_BINLOG_PATH_PARM			= "MYSQL_EXISTING_BINLOG_PATH";

		/// <summary>
		/// The IQ_ fields hold their names without _PARM. UTILDB_USER and UTILDB_PSWD form a user
		/// and password pair.
		/// </summary>
		public const string IQ_USER_PARM	                        = "IQ_USER";
		public const string UTILDB_USER_PARM	                    = "UTILDB_USER";
		public const string UTILDB_PSWD_PARM	                    = "UTILDB_PSWD";
		public const string IQ_SELECTIVE_TYPE_PARM	                = "IQ_SELECTIVE_TYPE";
		public const string IQ_READONLY_DBSPACES_PARM	            = "IQ_READONLY_DBSPACES";
		public const string IQ_READONLY_DBFILES_PARM	            = "IQ_READONLY_DBFILES";
		public const string IQ_OVERWRITE_EXISTING_PARM	            = "IQ_OVERWRITE_EXISTING";
		public const string IQ_OCS_PATH_PARM	                    = "IQ_OCS_PATH";
        /// <summary>
        /// This is the second field holding USER_PSWD. Changing only one of the two would make them
        /// name different keys.
        /// </summary>
        public const string PSWD_PARM	                            = "USER_PSWD";

        /// <summary>
        /// SAVESET_NAME, RECOVER_TIME and RELOCATION_DEST have NSR_-prefixed counterparts higher
        /// up. The unprefixed and prefixed forms are separate keys.
        /// </summary>
        public const string SAVESET_NAME_PARM	                    = "SAVESET_NAME";
        public const string RECOVER_TIME_PARM	                    = "RECOVER_TIME";
        public const string RELOCATION_DEST_PARM	                = "RELOCATION_DEST";
        /// <summary>
        /// DB_USER and DB_NAME are distinct from the user and name keys of the DB2_, ORACLE_ and
        /// MYSQL_ groups.
        /// </summary>
        public const string DB_USER_PARM	                        = "DB_USER";
        public const string DB_NAME_PARM	                        = "DB_NAME";

        public const string BACKUP_CHAIN_PARM						= "BACKUP_CHAIN";
        public const string BOOSTFS_DISABLE_DIRECT_IO_PARM			= "BOOSTFS_DISABLE_DIRECT_IO";
        public const string CONFIG_RECOVERTIME_PARM					= "config_recovertime";

        //Configuration parameters that are added to nwsapbbackparm file
        public const string BACKINT_LOG_PARM						= "BACKINT_LOG";
        /// <summary>
        /// BACKINT_LOG, BACKINT_TMPDIR and BACKINT_ARCH_LOG share the BACKINT_ prefix with
        /// BACKINT_PARENT_LOG_TIMESTAMP further down.
        /// </summary>
        public const string BACKINT_TMPDIR_PARM						= "BACKINT_TMPDIR";
        public const string BACKINT_ARCH_LOG_PARM					= "BACKINT_ARCH_LOG";
        /// <summary>
        /// The four BI_ keys share that short prefix and differ only in their last word.
        /// </summary>
        public const string BI_BACKUP_PARM							= "BI_BACKUP";
        public const string BI_CALLER_PARM							= "BI_CALLER";
        public const string BI_REQUEST_PARM							= "BI_REQUEST";
        public const string BI_RUN_PARM								= "BI_RUN";
        public const string BR_EXEC_PARM							= "BR_EXEC";
        public const string HOMEDRIVE_PARM							= "HOMEDRIVE";
        public const string MAX_LOG_COUNT_PARM						= "MAX_LOG_COUNT";
        public const string MNTENT_FP2_PARM							= "MNTENT_FP2";
        public const string NSR_ARCH_LOGS_SEQUENTIAL_PARM			= "NSR_ARCH_LOGS_SEQUENTIAL";
        public const string NSR_BACKINT_FUNC_PARM					= "NSR_BACKINT_FUNC";
        public const string NSR_BRTOOLS_SECURE_PASSWORD_PARM		= "NSR_BRTOOLS_SECURE_PASSWORD";
        public const string NSR_BRTOOLS_SECURE_ROLE_PARM			= "NSR_BRTOOLS_SECURE_ROLE";
        public const string NSR_CHILD_FLAG_PARM						= "NSR_CHILD_FLAG";
        public const string NSR_DEBUG_DIR_PARM						= "NSR_DEBUG_DIR";
        public const string NSR_DEBUG_EXPIRE_TIME_PARM				= "NSR_DEBUG_EXPIRE_TIME";
        public const string NSR_DEBUG_MSG_PARM						= "NSR_DEBUG_MSG";
        public const string NSR_LEVEL_FULL_PARM						= "NSR_LEVEL_FULL";
        /// <summary>
        /// The four NSR_NOTIFY_ keys differ only in their last word: DONE, ERROR, START and
        /// SUCCESS.
        /// </summary>
        public const string NSR_NOTIFY_DONE_PARM					= "NSR_NOTIFY_DONE";
        public const string NSR_NOTIFY_ERROR_PARM					= "NSR_NOTIFY_ERROR";
        public const string NSR_NOTIFY_START_PARM					= "NSR_NOTIFY_START";
        public const string NSR_NOTIFY_SUCCESS_PARM					= "NSR_NOTIFY_SUCCESS";
        public const string NSR_ORACLE_SID_N_PARM					= "NSR_ORACLE_SID_N";
        public const string NSR_OUTPUT_FILE_PARM					= "NSR_OUTPUT_FILE";
        public const string NSR_QUERY_INDEX_PARM					= "NSR_QUERY_INDEX";
        public const string NSR_RAW_DEVICE_SKIP_BYTES_PARM			= "NSR_RAW_DEVICE_SKIP_BYTES";
        public const string NSR_RETRY_COUNT_PARM					= "NSR_RETRY_COUNT";
        public const string NSR_SAP_BACKUP_LEVEL_PARM				= "NSR_SAP_BACKUP_LEVEL";
        /// <summary>
        /// These two differ from the general NSR_RETRY_COUNT above. The SECS and MINS endings here
        /// and in NSR_SAP_TIMEOUT_MINS exist only in the key text; nothing in this class converts
        /// between units.
        /// </summary>
        public const string NSR_SAP_RESTORE_RETRY_COUNT_PARM		= "NSR_SAP_RESTORE_RETRY_COUNT";
        public const string NSR_SAP_RESTORE_RETRY_DELAY_SECS_PARM	= "NSR_SAP_RESTORE_RETRY_DELAY_SECS";
        public const string NSR_SAP_SECURE_RUN_PARM					= "NSR_SAP_SECURE_RUN";
        public const string NSR_SAP_TIMEOUT_MINS_PARM				= "NSR_SAP_TIMEOUT_MINS";
        public const string NSR_SAVESET_EXPIRATION_PARM				= "NSR_SAVESET_EXPIRATION";
        public const string NSR_SAP_FUNC_TYPE_PARM					= "NSR_SAP_FUNC_TYPE";
        public const string SINGLE_SAVESET_SIZE_THRESHOLD_PARM		= "SINGLE_SAVESET_SIZE_THRESHOLD";
        public const string NSR_SAVESET_NUM_PARM					= "NSR_SAVESET_NUM";
        public const string NSR_SS_FORMAT_PARM						= "NSR_SS_FORMAT";
        public const string NSR_VERBOSE_PARM						= "NSR_VERBOSE";
        public const string NSRSAPSV_JOBID_PARM						= "NSRSAPSV_JOBID";
        public const string ORACLE_BIN_PARM							= "ORACLE_BIN";
        /// <summary>
        /// ORACLE_USR and ORACLE_USR_PASSWD use USR, unlike ORACLE_USER and ORACLE_PASSWORD
        /// earlier; the two spellings are separate keys.
        /// </summary>
        public const string ORACLE_USR_PARM							= "ORACLE_USR";
        public const string ORACLE_USR_PASSWD_PARM					= "ORACLE_USR_PASSWD";
        public const string OS_USR_PARM								= "OS_USR";
        public const string OS_USR_PASSWD_PARM						= "OS_USR_PASSWD";
        /// <summary>
        /// Holds OS_USR_PASSWD_USED, which is OS_USR_PASSWD with _USED appended. A StartsWith test
        /// on OS_USR_PASSWD matches both.
        /// </summary>
        public const string OS_PASSWD_USED_PARM						= "OS_USR_PASSWD_USED";
        public const string PREV_BK_RESTORE_PARM					= "PREV_BK_RESTORE";
        public const string RAW_DIR_PARM							= "RAW_DIR";
        /// <summary>
        /// SAPARCH is a prefix of SAPARCHIVE, so only an exact comparison separates them.
        /// </summary>
        public const string SAPARCH_PARM							= "SAPARCH";
        public const string SAPARCHIVE_PARM							= "SAPARCHIVE";
        public const string SAPBACKUP_PARM							= "SAPBACKUP";
        public const string SAPSWITCH_PARM							= "SAPSWITCH";
        public const string SAP_BIN_PARM							= "SAP_BIN";
        public const string SAPEXE_PARM								= "SAPEXE";
        public const string SAPREORG_PARM							= "SAPREORG";
        public const string SAP_SEM_TIMEOUT_PARM					= "SAP_SEM_TIMEOUT";
        public const string SAPDATA_HOME_PARM						= "SAPDATA_HOME";
        public const string SS_GROUP_BY_FS_PARM						= "SS_GROUP_BY_FS";
        public const string SS_SIZE_MAX_PARM						= "SS_SIZE_MAX";
        public const string TRIAL_RUN_PARM							= "TRIAL_RUN";
        public const string NSR_SAP_ORACLE_FXAPP_PARM               = "NSR_SAP_ORACLE_FXAPP";
        public const string BACKINT_PARENT_LOG_TIMESTAMP_PARM		= "BACKINT_PARENT_LOG_TIMESTAMP";
        /// <summary>
        /// The field name NSR_BACKUP_ID has no _PARM suffix; its value still repeats that name.
        /// </summary>
        public const string NSR_BACKUP_ID                           = "NSR_BACKUP_ID";

        // for PS
        public const string NSR_SAP_PRE_PB_XXX_DUMP_OBJ_LIST_PARM	= "NSR_SAP_PRE_PB_XXX_DUMP_OBJ_LIST";
        public const string NSR_SAP_PS_ALLOW_FORCED_ROLLBACK_PARM	= "NSR_SAP_PS_ALLOW_FORCED_ROLLBACK";
        public const string SNAPSHOT_OBJECTS_PARM					= "SNAPSHOT_OBJECTS";
        /// <summary>
        /// Each PS_ field holds its own name. PS_EXCLUDE_ARCHIVE_PATHS and PS_EXCLUDE_ARCH_BI both
        /// start with PS_EXCLUDE_ARCH, so a StartsWith test on that text matches both.
        /// </summary>
        public const string PS_ARCHIVE_MODE_PARM					= "PS_ARCHIVE_MODE";
        public const string PS_BACKUP_MODE_PARM						= "PS_BACKUP_MODE";
        public const string PS_BEFORE_NON_PS_PARM					= "PS_BEFORE_NON_PS";
        public const string PS_EXCLUDE_ARCHIVE_PATHS_PARM			= "PS_EXCLUDE_ARCHIVE_PATHS";
        public const string PS_EXCLUDE_BACKUP_PATHS_PARM			= "PS_EXCLUDE_BACKUP_PATHS";
        public const string PS_EXCLUDE_ARCH_BI_PARM					= "PS_EXCLUDE_ARCH_BI";
        public const string PS_EXCLUDE_BACK_BI_PARM					= "PS_EXCLUDE_BACK_BI";
        public const string PS_GROUP_OBJS_PARM						= "PS_GROUP_OBJS";
        public const string PS_INQUIRE_MODE_PARM					= "PS_INQUIRE_MODE";
        public const string PS_RESTORE_MODE_PARM					= "PS_RESTORE_MODE";
        public const string PS_OPAQUE_PARM							= "PS_OPAQUE";

        // additional for debugging	
        public const string NSR_SAP_CORES_DIR_PARM					= "NSR_SAP_CORES_DIR";
        public const string NSR_SAP_NO_PB_INQUIRY_RESTORE_PARM		= "NSR_SAP_NO_PB_INQUIRY_RESTORE";
        public const string NSR_SAP_PS_ALLOW_ROLLBACK_RELOCATE_PARM = "NSR_SAP_PS_ALLOW_ROLLBACK_RELOCATE";
        /// <summary>
        /// The debug and delay keys share the NSR_SAP_PS_ prefix with
        /// NSR_SAP_PS_ALLOW_FORCED_ROLLBACK and NSR_SAP_PS_ALLOW_ROLLBACK_RELOCATE.
        /// </summary>
        public const string NSR_SAP_PS_DEBUG_LEVEL_PARM				= "NSR_SAP_PS_DEBUG_LEVEL";
        public const string NSR_SAP_PS_DEBUGGER_DELAY_PARM			= "NSR_SAP_PS_DEBUGGER_DELAY";
        public const string NSR_SAP_PS_NO_CVRSET_PARM				= "NSR_SAP_PS_NO_CVRSET";
        public const string NSR_SAP_PS_TMS_DELAY_SECS_PARM			= "NSR_SAP_PS_TMS_DELAY_SECS";
        public const string USE_DATABASE_AUTH						= "USE_DATABASE_AUTH";
        /// <summary>
        /// This field and the next hold SAP_BRT_COMMAND and SAP_BRT_COMMAND_OPTIONS, so the first
        /// value is a prefix of the second and neither repeats its field name.
        /// </summary>
        public const string SAP_BRTOOLS_COMMAND						= "SAP_BRT_COMMAND";
        public const string SAP_BRROOLS_COMMAND_OPTIONS				= "SAP_BRT_COMMAND_OPTIONS";
        public const string SAP_RESTORE_CONTENTS						= "SAP_RESTORE_CONTENTS";

		//SAP HANA Configuration Parameters
		public const string HANA_USR_PARM			                = "HANA_USR";		
		/// <summary>
		/// HANA_USR, HANA_BIN, HANA_INSTANCE and HANA_SID repeat their names. HANA_USR is a prefix
		/// of HANA_USR_KEY and HANA_USR_PASSWD below.
		/// </summary>
		public const string HANA_BIN_PARM			                = "HANA_BIN";		
		public const string HANA_INSTANCE_PARM		                = "HANA_INSTANCE";	
		public const string HANA_SID_PARM			                = "HANA_SID";		

		//SAP HANA pseudo Configuration Parameters
		public const string HANA_PREFIX_PARM		                = "HANA_BACKUP_PREFIX";
		/// <summary>
		/// HANA_PREFIX_PARM above holds HANA_BACKUP_PREFIX, not HANA_PREFIX. HANA_DYNAMIC_PREFIX
		/// and HANA_SUFFIX are separate keys.
		/// </summary>
		public const string HANA_DYNAMIC_PREFIX_PARM                = "HANA_DYNAMIC_PREFIX";
		public const string HANA_USR_KEY_PARM		                = "HANA_USR_KEY";
		public const string HANA_MDC_PARM 			                = "HANA_MDC"; 
		/// <summary>
		/// TENANT_ADMIN and DATABASES carry no HANA_ prefix. DATABASES is distinct from
		/// MYSQL_DATABASES.
		/// </summary>
		public const string TENANT_ADMIN_PARM                       = "TENANT_ADMIN";
		public const string DATABASES_PARM                          = "DATABASES";
        public const string HANA_OS_USR_PARM			            = "HANA_OS_USR";
        public const string HANA_USR_PASSWD_PARM		            = "HANA_USR_PASSWD";
        public const string HANA_SUFFIX_PARM                        = "HANA_SUFFIX";
        public const string HANA_TEMP_UTL_PATH_PARM                 = "HANA_TEMP_UTL_PATH";
        public const string HANA_DATABASE_VERSION_PARM               = "HANA_DATABASE_VERSION";
        /// <summary>
        /// SAP_RAP_BACKUP_CONFIG and HANA_RAP_BACKUP_CONFIG differ only in their first word.
        /// SAP_CONFIG is a separate, shorter key.
        /// </summary>
        public const string SAP_RAP_BACKUP_CONFIG_PARM              = "SAP_RAP_BACKUP_CONFIG";
        public const string HANA_RAP_BACKUP_CONFIG_PARM             = "HANA_RAP_BACKUP_CONFIG";
        public const string SAP_CONFIG_PARM                         = "SAP_CONFIG";
        //SAP save params 
		public const string BKUP_OBJECTS_PARM		                = "BKUP_OBJECTS";

		//SAP BR*Tools Parameters
		public const string TABLESPACE_PARM			                = "TABLESPACE";	        
		/// <summary>
		/// DATAFILE, LOGS_NUM and LOGS_DEL, like TABLESPACE above, carry no SAP marker in their
		/// text. LOGS_NUM and LOGS_DEL differ only in the last word.
		/// </summary>
		public const string DATAFILE_PARM			                = "DATAFILE";	        
		public const string LOGS_NUM_PARM			                = "LOGS_NUM";	        
		public const string LOGS_DEL_PARM			                = "LOGS_DEL";	        
		/// <summary>
		/// BRARCHIVE_CLI and BRBACKUP_CLI form a pair. BKUP_TYPE shares the BKUP_ spelling with
		/// BKUP_OBJECTS above, not the word BACKUP.
		/// </summary>
		public const string BRARCHIVE_CLI_PARM                      = "BRARCHIVE_CLI";
		public const string BRBACKUP_CLI_PARM                       = "BRBACKUP_CLI";
		public const string BKUP_TYPE_PARM                          = "BKUP_TYPE";
        public const string SAPCHECK_PARM                           = "SAPCHECK";
		public const string SAPTRACE_PARM                           = "SAPTRACE";
		public const string SAP_RAP_UTL_DEBUG_MODE_PARM             = "SAP_RAP_UTL_DEBUG_MODE";
		public const string NSR_TMP_UTL_FILE_DIR_PARM				= "NSR_TMP_UTL_FILE_DIR";
		public const string NSR_DEDUP_EXCLUDE_ARCHIVE_RUN_PARM      = "NSR_DEDUP_EXCLUDE_ARCHIVE_RUN";
		public const string NSR_DEDUP_EXCLUDE_BACKUP_RUN_PARM       = "NSR_DEDUP_EXCLUDE_BACKUP_RUN";
        public const string NSR_JOBD_CONNECTION_TIMEOUT_PARM		= "NSR_JOBD_CONNECTION_TIMEOUT";
        
        /// <summary>
        /// These four end in _SECTION rather than _PARM and hold GENERAL, PRIMARY_SYSTEM,
        /// SECONDARY_SYSTEM and RP_CLUSTER_1. The secondary one puts SECONDARY first, unlike the
        /// _SECONDARY suffix of the key fields.
        /// </summary>
        public const string APP_AGENT_GENERAL_SECTION				= "GENERAL";
        public const string APP_AGENT_PRIMARY_DD_SECTION            = "PRIMARY_SYSTEM";
        public const string APP_AGENT_SECONDARY_DD_SECTION          = "SECONDARY_SYSTEM";
        public const string APP_AGENT_RP_SECTION                    = "RP_CLUSTER_1";
		// RManAgent PpM parms
        public const string RMANAGENT_PPDM_EXCLUDE_SID						= "EXCLUDE_SID";                          
		/// <summary>
		/// The RMANAGENT_PPDM_ fields hold only the part of their name after RMANAGENT_PPDM_, as
		/// EXCLUDE_SID above does. For example, RMANAGENT_PPDM_RMAN_TRACE_LEVEL holds
		/// RMAN_TRACE_LEVEL.
		/// </summary>
		public const string RMANAGENT_PPDM_SUB_TECHNOLOGY					= "SUB_TECHNOLOGY";                          
		public const string RMANAGENT_PPDM_IGNORE_ORATAB_INACTIVE_SID		= "IGNORE_ORATAB_INACTIVE_SID";                          
		public const string RMANAGENT_PPDM_ORACLE_AUDIT_TRAIL_FILE_RETENTION= "ORACLE_AUDIT_TRAIL_FILE_RETENTION";                          
		public const string RMANAGENT_PPDM_DATABASE_MINIMUM_WORKINGSETSIZE	= "DATABASE_MINIMUM_WORKINGSETSIZE";
		public const string RMANAGENT_PPDM_RMAN_TRACE_LEVEL = "RMAN_TRACE_LEVEL";
        
        /// <summary>
        /// DO_BOOTFILE_BACKUPS begins with DO_, so a StartsWith test on BOOTFILE finds only
        /// BOOTFILE_LIST.
        /// </summary>
        public const string BOOTFILE_LIST_PARM			        = "BOOTFILE_LIST";                         
	    public const string DO_BOOTFILE_BACKUPS_PARM			= "DO_BOOTFILE_BACKUPS";

	    public const string BACKUP_OPT_PARM = "BACKUP_OPT";                         
        /// <summary>
        /// NSR_SB_DEBUG_FILE differs from NSR_DEBUG_FILE, NSR_DB2SV_DEBUG_FILE and
        /// NSR_LIBNSRDB2_DEBUG_FILE; each is its own key.
        /// </summary>
        public const string NSR_SB_DEBUG_FILE_PARM = "NSR_SB_DEBUG_FILE";
    }

}

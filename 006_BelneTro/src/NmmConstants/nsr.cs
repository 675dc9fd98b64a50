/*
 * Gathers public const strings in one internal class with no state and no methods, so there is no
 * call order to keep. Most are names of setting keys. The rest are fixed values for such keys,
 * status-message fragments, path prefixes and regular expressions for log file names. At run time
 * only the quoted text exists, and several texts differ from their constants' names, so search for
 * a key by its quoted value.
 */
namespace NmmConstants
{
    /// <summary>
    /// Being const, these values can serve as switch case labels and attribute arguments, and they
    /// are fixed into referring code when it is compiled.
    /// </summary>
    internal class nsr
    {
        /// <summary>
        /// SS_PSEUDO and ROOT are plain values rather than key names. ROOT is a single forward
        /// slash, unlike DR_SYSTEM_DISK_LABEL at the end of the class, which is a drive root with a
        /// backslash.
        /// </summary>
        public const string SS_PSEUDO = "pseudo_saveset";
        public const string ROOT = "/";
        public const string NSR_BACKUP_LEVEL_VAR = "NSR_BACKUP_LEVEL";
        public const string NSR_CHECKSUM_VAR = "NSR_CHECKSUM";
        public const string NSR_CLIENT_VAR = "NSR_CLIENT";
        public const string NSR_INDEX_CLIENT_VAR = "NSR_INDEX_CLIENT";
        public const string NSR_COMPRESSION_VAR = "NSR_COMPRESSION";
        public const string NSR_CRID_VAR = "NSR_CRID";
        public const string NSR_CRSEQ_VAR = "NSR_CRSEQ";
        public const string NSR_CRMODE_VAR = "NSR_CRMODE";
        public const string NSR_DEBUG_FILE_VAR = "NSR_DEBUG_FILE";
        public const string NSR_DEBUG_LEVEL_VAR = "NSR_DEBUG_LEVEL";
        /// <summary>
        /// Key prefixes do not follow one scheme. This key begins XBSA_, and further down plain
        /// names such as BACKUP_LEVEL sit next to NSR_ ones, so BACKUP_LEVEL_VAR and
        /// NSR_BACKUP_LEVEL_VAR are two distinct keys.
        /// </summary>
        public const string XBSA_MAX_INDEX_COUNT_VAR = "XBSA_MAX_INDEX_COUNT";
        public const string NSR_AES_ENCRYPTION_VAR = "NSR_AES_ENCRYPTION";
        public const string NSR_ENCRYPTION_VAR = "NSR_ENCRYPTION";
        public const string NSR_ENCRYPTION_KEY_VAR = "NSR_ENCRYPTION_KEY";
        public const string NSR_ENCRYPTION_PHRASES_VAR = "NSR_ENCRYPTION_PHRASES";
        public const string NSR_GROUP_VAR = "NSR_GROUP";
        public const string NSR_NO_BUSY_ERRORS_VAR = "NSR_NO_BUSY_ERRORS";
        public const string NSR_PROCESS_ENVIRON_VAR = "NSR_PROCESS_ENVIRON";
        public const string NSR_PHYSICAL_HOST_LICENSE_VAR = "NSR_PHYSICAL_HOST_LICENSE";
        public const string NSR_PHYSICAL_BASE_LICENSE_VAR = "NSR_PHYSICAL_BASE_LICENSE";
        public const string NSR_READ_SIZE_VAR = "NSR_READ_SIZE";
        public const string NSR_RECOVER_POOL_VAR = "NSR_RECOVER_POOL";
        public const string NSR_SAVESET_BROWSE_VAR = "NSR_SAVESET_BROWSE";
        public const string NSR_SAVESET_EXPIRATION_VAR = "NSR_SAVESET_EXPIRATION";
        public const string NSR_BROWSE_VAR = "NSR_BROWSE";
        public const string NSR_SAVESET_NAME_VAR = "NSR_SAVESET_NAME";
        /// <summary>
        /// This constant is a value rather than a key name; its suffix is _DEFAULT, not _VAR.
        /// </summary>
        public const string NSR_SAVESET_NAME_DEFAULT = "AUTO";
        public const string NSR_SERVER_VAR = "NSR_SERVER";
        public const string NSR_DATA_VOLUME_POOL_VAR = "NSR_DATA_VOLUME_POOL";
        public const string NSR_LOG_VOLUME_POOL_VAR = "NSR_LOG_VOLUME_POOL";
        public const string NSR_STARTSIZE_VAR = "NSR_STARTSIZE";
        public const string NSR_PB_SERVICE_VAR = "NSR_PB_SERVICE";
        public const string NSR_CATALOG_SYNCH_VAR = "NSR_CATALOG_SYNCH";
        public const string NSR_CATALOG_SYNCH_FILE_VAR = "NSR_CATALOG_SYNCH_FILE";
        public const string NSR_PS_ALIAS_BACKUP = "NSR_PS_ALIAS_BACKUP";
        /// <summary>
        /// This has the same text as NSR_EXCH2010_DAG further down, and NSR_EXCH_DAG and
        /// NSR_EXCH_DAG_VAR below also share one text. Each pair is two separate constants, so
        /// editing one text leaves its twin unchanged and the two would then name different keys.
        /// </summary>
        public const string NSR_EXCH2010_DAG_VAR = "NSR_EXCH2010_DAG";
        public const string NSR_EXCH_DAG = "NSR_EXCH_DAG";
        public const string NSR_EXCH_DAG_VAR = "NSR_EXCH_DAG";
        public const string NSR_EXCH_CHECK_VAR = "NSR_EXCH_CHECK";
        public const string NSR_DEDUP_BACKUP_VAR = "NSR_DEDUP_BACKUP";
        public const string NSR_DEDUP_NODE_VAR = "NSR_DEDUP_NODE";
        public const string NSR_DEDUP_CACHE_TAG_VAR = "NSR_DEDUP_CACHE_TAG";
        /// <summary>
        /// The text here is the same as NSR_DEDUP_CACHE_ENABLED_VAR later in the class; the two
        /// constants name one key only while both texts agree.
        /// </summary>
        public const string NSR_DEDUP_USE_CACHE_VAR = "NSR_DEDUP_CACHE_ENABLED";
        public const string NSR_DEVICE_INTERFACE_VAR = "NSR_DEVICE_INTERFACE";
        public const string NSR_DATA_DOMAIN_INTERFACE_VAR = "NSR_DATA_DOMAIN_INTERFACE";
        public const string NSR_DIRECT_ACCESS_VAR = "NSR_DIRECT_ACCESS";
        public const string NSR_LIBDDBOOST_SUPPORTED_VAR = "NSR_LIBDDBOOST_SUPPORTED";
        public const string NSR_MIN_DDBOOST_VERSION_VAR = "NSR_MIN_DDBOOST_VERSION";
        public const string NSR_APPS_PASS_THROUGH_VAR = "NSR_APPS_PASS_THROUGH";
        public const string SQL_LOGIN_PWD_VAR = "SQL_LOGIN_PWD";
        public const string SQL_LOGIN_USER_VAR = "SQL_LOGIN_USER";
        public const string RESTORE_JOB_ID_VAR = "RESTORE_JOB_ID";
        public const string BACKUP_LEVEL_VAR = "BACKUP_LEVEL";
        public const string QUERY_BACKUP_INFO_VAR = "QUERY_BACKUP_INFO";
        public const string APP_DIRECT_VAR = "APP_DIRECT";
        public const string TAILLOG_RECOVERY_OPTION_VAR = "TAILLOG_RECOVERY_OPTION";
        /// <summary>
        /// Unlike its neighbours, this key is in camel case, so any case-sensitive comparison needs
        /// exactly this spelling.
        /// </summary>
        public const string AGENT_BUS_CONFIG_PATH_VAR = "agentBusConfigPath";
        public const string TASK_MAPPINGS_VAR = "TASK_MAPPINGS";
        public const string SUMMARY_FILE_VAR = "SUMMARY_FILE";
        public const string TASK_ID_VAR = "TASK_ID";
        public const string PROGRESS_INFO_VAR = "PROGRESS_INFO";
        public const string NSR_COPY_ONLY = "NSR_COPY_ONLY";
        public const string NSR_ADDITIONAL_LOGS_PATH_VAR = "NSR_ADDITIONAL_LOGS_PATH";
        public const string PROCESS_MODE_VAR = "PROCESS_MODE";
        public const string DFA_SI_VAR = "DFA_SI";
        public const string DFA_SI_DEVICE_PATH_VAR = "DFA_SI_DEVICE_PATH";
        public const string DFA_SI_DD_LOCKBOX_PATH_VAR = "DFA_SI_DD_LOCKBOX_PATH";
        public const string DFA_SI_SSID_VAR = "DFA_SI_SSID";
        public const string DFA_SI_USE_DD_VAR = "DFA_SI_USE_DD";
        public const string DFA_SI_USE_CLOUD_VAR = "DFA_SI_USE_CLOUD";
        public const string DFA_SI_CLOUD_REGION_VAR = "DFA_SI_CLOUD_REGION";
        public const string DFA_SI_CLOUD_BUCKET_VAR = "DFA_SI_CLOUD_BUCKET";
        public const string DFA_SI_CLOUD_CERT_VAR = "DFA_SI_CLOUD_CERT";
        public const string DFA_SI_CLOUD_PROVIDER_VAR = "DFA_SI_CLOUD_PROVIDER";
        public const string DFA_SI_CLOUD_CONNECTION_PATH_VAR = "DFA_SI_CLOUD_CONNECTION_PATH";
        public const string DFA_SI_CLOUD_STORAGE_CLASS_VAR = "DFA_SI_CLOUD_STORAGE_CLASS";
        public const string DFA_SI_CLOUD_ENDPOINT_VAR = "DFA_SI_CLOUD_ENDPOINT";
        public const string DFA_SI_CLOUD_PROXYHOST_VAR = "DFA_SI_CLOUD_PROXYHOST";
        public const string DFA_SI_CLOUD_PROXYPORT_VAR = "DFA_SI_CLOUD_PROXYPORT";
        public const string DFA_SI_CLOUD_PROXYUSER_VAR = "DFA_SI_CLOUD_PROXYUSERT";
        public const string DFA_SI_CLOUD_PROXYPASSWORD_VAR = "DFA_SI_CLOUD_PROXYPASSWORD";
        public const string DFA_SI_CLOUD_BUFFER_VAR = "DFA_SI_CLOUD_BUFFER";
        public const string DFA_SI_DD_HOST_VAR = "DFA_SI_DD_HOST";
        public const string DFA_SI_DD_USER_VAR = "DFA_SI_DD_USER";
        public const string DFA_SI_DD_PASSWORD_VAR = "DFA_SI_DD_PASSWORD";
        public const string DFA_SI_DD_CERT_VAR = "DFA_SI_DD_CERT";
        public const string DFA_SI_DD_CERT_LOC_VAR = "DFA_SI_DD_CERT_LOC";
        /// <summary>
        /// Several DFA_SI_ constants from here to DFA_SI_DR_INJECT_DRIVERS lack the _VAR suffix yet
        /// hold upper-case names in the same form as the _VAR constants, so the suffix alone does
        /// not tell keys from values.
        /// </summary>
        public const string DFA_SI_TECHNOLOGY = "DFA_SI_TECHNOLOGY";
        public const string DDBOOST_COMPRESSED_RESTORE_VAR = "DDBOOST_COMPRESSED_RESTORE";
        /// <summary>
        /// Unlike most constants here, these two keep _VAR inside the quoted text, so the key
        /// itself ends in _VAR.
        /// </summary>
        public const string DR_CRITICAL_VOLUMES_VAR = "DR_CRITICAL_VOLUMES_VAR";
        public const string DR_MDATAFILE_VAR = "DR_MDATAFILE_VAR";
        public const string DFA_SI_DDTAG_VAR = "DFA_SI_DDTAG";
        public const string DFA_SI_CONTAINER_SIZE = "DFA_SI_CONTAINER_SIZE";
        public const string DFA_SI_RETAIN_METAREC = "DFA_SI_RETAIN_METAREC";
        public const string DFA_SI_CONTAINER_MIN_THRESHOLD = "DFA_SI_CONTAINER_MIN_THRESHOLD";
        public const string DFA_SI_THREAD_NUM = "DFA_SI_THREAD_NUM";
        public const string DFA_SI_STREAM_NUM = "DFA_SI_STREAM_NUM";
        public const string DFA_SI_CATALOG = "DFA_SI_CATALOG";
        public const string DFA_SI_TRACE_CONTEXT = "DFA_SI_TRACE_CONTEXT";
        public const string DFA_SI_EXCLUDE_NON_CRITICAL_DYNAMIC_DISK = "DFA_SI_EXCLUDE_NON_CRITICAL_DYNAMIC_DISK";
        public const string DFA_SI_IGNORE_MISSING_VSS_FILES = "DFA_SI_IGNORE_MISSING_VSS_FILES";
        public const string DFA_SI_DR_IGNORE_THIRD_PARTY_SERVICES = "DFA_SI_DR_IGNORE_THIRD_PARTY_SERVICES";
        public const string DFA_SI_DR_SSRONLY = "DFA_SI_DR_SSRONLY";
        public const string DFA_SI_DR_P2V = "DFA_SI_DR_P2V";
        public const string DFA_SI_DR_PATCH_REG_PATH = "DFA_SI_DR_PATCH_REG_PATH";
        public const string DFA_SI_DR_INJECT_DRIVERS = "DFA_SI_DR_INJECT_DRIVERS";
        public const string DFA_SI_NAS_CL = "DFA_NAS_CL";
        public const string SELF_SERVICE_MONITORING_CONFIG_JSON_VAR = "SELF_SERVICE_MONITORING_CONFIG_JSON";
        /// <summary>
        /// Where a key has both a DFA_SI_ and an NSR_DFA_SI_ form, the second is the first with
        /// NSR_ in front; for example, DFA_SI_SSID becomes NSR_DFA_SI_SSID. The dynamic-disk key is
        /// the exception: its NSR_ form adds DR_. The cloud keys have no NSR_ form, and the cancel
        /// list, app type, retention, idle connection, vdisk and RP keys have no plain form.
        /// </summary>
        public const string NSR_DFA_SI_DR_SSRONLY_VAR = "NSR_DFA_SI_DR_SSRONLY";
        public const string NSR_DFA_SI_DR_EXCLUDE_NON_CRITICAL_DYNAMIC_DISK_VAR = "NSR_DFA_SI_DR_EXCLUDE_NON_CRITICAL_DYNAMIC_DISK";
        public const string NSR_DFA_SI_DR_P2V_VAR = "NSR_DFA_SI_DR_P2V";
        public const string NSR_DFA_SI_DR_PATCH_REG_PATH_VAR = "NSR_DFA_SI_DR_PATCH_REG_PATH";
        public const string NSR_DFA_SI_DR_INJECT_DRIVERS_VAR = "NSR_DFA_SI_DR_INJECT_DRIVERS";
        public const string NSR_DFA_SI_VAR = "NSR_DFA_SI";
        public const string NSR_DFA_SI_DEVICE_PATH_VAR = "NSR_DFA_SI_DEVICE_PATH";
        public const string NSR_DFA_SI_DD_LOCKBOX_PATH_VAR = "NSR_DFA_SI_DD_LOCKBOX_PATH";
        public const string NSR_DFA_SI_SSID_VAR = "NSR_DFA_SI_SSID";
        public const string NSR_DFA_SI_USE_DD_VAR = "NSR_DFA_SI_USE_DD";
        public const string NSR_DFA_SI_DD_HOST_VAR = "NSR_DFA_SI_DD_HOST";
        public const string NSR_DFA_SI_DD_USER_VAR = "NSR_DFA_SI_DD_USER";
        public const string NSR_DFA_SI_DD_PASSWORD_VAR = "NSR_DFA_SI_DD_PASSWORD";
        public const string NSR_DFA_SI_DD_CERT_LOC_VAR = "NSR_DFA_SI_DD_CERT_LOC";
        public const string NSR_DFA_SI_CANCEL_LIST = "NSR_DFA_SI_CANCEL_LIST";
        public const string NSR_DFA_SI_DDTAG_VAR = "NSR_DFA_SI_DDTAG";
        public const string NSR_DFA_SI_APP_TYPE_VAR = "NSR_DFA_SI_APP_TYPE";
        public const string NSR_DFA_SI_DD_RETENTION_VAR = "NSR_DFA_SI_DD_RETENTION";
        public const string NSR_DFA_SI_DD_MAX_IDLE_CONNS_VAR = "NSR_DFA_SI_DD_MAX_IDLE_CONNS";
        public const string NSR_DFA_SI_DD_VDISK_POOLNAME_VAR = "NSR_DFA_SI_DD_VDISK_POOLNAME";
        public const string NSR_DFA_SI_DD_VDISK_USER_VAR = "NSR_DFA_SI_DD_VDISK_USER";
        public const string NSR_DFA_SI_DD_VDISK_PASSWORD_VAR = "NSR_DFA_SI_DD_VDISK_PASSWORD";
        public const string NSR_DFA_SI_RP_USER_VAR = "NSR_DFA_SI_RP_USER";
        /// <summary>
        /// These three constant names carry NSR_, but the keys themselves begin with
        /// RESTORE_DEST_AAG, without that prefix.
        /// </summary>
        public const string NSR_RESTORE_DEST_AAG_VAR = "RESTORE_DEST_AAG";
        public const string NSR_RESTORE_DEST_AAG_TYPE_VAR = "RESTORE_DEST_AAG_TYPE";
        public const string NSR_RESTORE_DEST_AAG_NAME_VAR = "RESTORE_DEST_AAG_NAME";
        public const string NSR_DFA_SI_RP_PASSWORD_VAR = "NSR_DFA_SI_RP_PASSWORD";
        public const string NSR_DFA_SI_RP_MGMT_HOST_VAR = "NSR_DFA_SI_RP_MGMT_HOST";
        public const string NSR_DFA_SI_RP_RESTORE_POOL_VAR = "NSR_DFA_SI_RP_RESTORE_POOL";
        public const string NSR_DFA_SI_RP_RESTORE_POOL_SECONDARY_VAR = "NSR_DFA_SI_RP_RESTORE_POOL_SECONDARY";
        public const string NSR_AUTO_RECALL_VAR = "NSR_AUTO_RECALL";
        public const string NSR_AUTO_RECALL_SS_VAR = "NSR_AUTO_RECALL_DATA";
        public const string NSR_FORCE_RECALL_VAR = "NSR_FORCE_RECALL";
        /// <summary>
        /// The key text is NSR_DD_MMDB_CACHE_ENABLED; the NSRATTR and INDEX_ parts of the
        /// constant's name are not in it.
        /// </summary>
        public const string NSRATTR_INDEX_DD_MMDB_CACHE_ENABLED = "NSR_DD_MMDB_CACHE_ENABLED";
        public const string NSR_READ_ONLY_VAR = "NSR_READ_ONLY";
        public const string NSR_ENABLE_FC_VAR = "NSR_ENABLE_FC";
        public const string NSR_FC_HOSTNAME_VAR = "NSR_FC_HOSTNAME";
        public const string NSR_DD_CLIENT_INFO_VAR = "NSR_DD_CLIENT_INFO";
        public const string NSR_DD_FILE_TAG_VAR = "NSR_DD_FILE_TAG";
        public const string NSR_DD_FILE_TAG_VALUE_VAR = "NSR_DD_FILE_TAG_VALUE";
        public const string NSR_INDEX_DD_SUBSPACE_VAR = "NSR_INDEX_DD_SUBSPACE";
        public const string NSR_INDEX_DD_CACHE_DIR_NAME_VAR = "NSR_INDEX_DD_CACHE_DIR_NAME";
        public const string NSR_INDEX_DD_DB2_SKIP_SUBSPACE_LOOKUP_NESTED_VAR = "NSR_INDEX_DD_DB2_SKIP_SUBSPACE_LOOKUP_NESTED";
        public const string NSR_INDEX_DD_RECFILE_NAME_VAR = "NSR_INDEX_DD_RECFILE_NAME";
        public const string NSR_GENERATE_FLR_CATALOG = "NSR_GENERATE_FLR_CATALOG";
        public const string NSR_FLR_CATALOG_FILENAME = "NSR_FLR_CATALOG_FILENAME";
        public const string NSR_FLR_SERVER_BACKUP_TIME = "NSR_FLR_SERVER_BACKUP_TIME";
        public const string NSR_GENERATE_MONITOR_FILE = "NSR_GENERATE_MONITOR_FILE";
        public const string NSR_DFA_SI_EXTERNAL_ID_VAR = "NSR_DFA_SI_EXTERNAL_ID";
        public const string NSR_MONTITOR_FILENAME = "NSR_MONITOR_FILENAME";
        public const string DDBOOST_FC_SECONDARY_VAR = "DDBOOST_FC_SECONDARY";
        public const string DDBOOST_PASSWORD_SECONDARY_VAR = "DDBOOST_PASSWORD_SECONDARY";
        public const string DDBOOST_USER_SECONDARY_VAR = "DDBOOST_USER_SECONDARY";
        /// <summary>
        /// In this secondary-device group the texts drop the leading DD_ of the constant names, so
        /// DD_DEVICE_HOST_SECONDARY_VAR is the key DEVICE_HOST_SECONDARY.
        /// </summary>
        public const string DD_DEVICE_FC_SERVICE_SECONDARY_VAR = "DEVICE_FC_SERVICE_SECONDARY";
        public const string DD_DEVICE_HOST_SECONDARY_VAR = "DEVICE_HOST_SECONDARY";
        public const string DD_DEVICE_PATH_SECONDARY_VAR = "DEVICE_PATH_SECONDARY";
        public const string DDBOOST_FAILOVER_VAR = "DDBOOST_FAILOVER";
        public const string JOB_ID_VAR = "JOB_ID";
        public const string JOB_TYPE_VAR = "JOB_TYPE";
        /// <summary>
        /// RESTORE_STEP is a key name, while the three _STR constants after it are the plain words
        /// RESTORE, MOUNT and UNMOUNT.
        /// </summary>
        public const string CURR_RESTORE_STEP = "RESTORE_STEP";
        public const string NSR_RESTORE_STR = "RESTORE";
        public const string NSR_MOUNT_STR = "MOUNT";
        public const string NSR_UNMOUNT_STR = "UNMOUNT";
        public const string TRACE_CONTEXT_VAR = "TRACE_CONTEXT";
        public const string ASSET_TRACE_CONTEXT_VAR = "ASSET_TRACE_CONTEXT";
        public const string TRACE_ID_VAR = "TRACE_ID";
        /// <summary>
        /// SS_NAME_VAR's key is its own name including _VAR. SAVESET_NAME_VAR is the lower-case
        /// phrase "saveset name" with a space, so the two are unrelated strings, and both differ
        /// from NSR_SAVESET_NAME_VAR.
        /// </summary>
        public const string SS_NAME_VAR = "SS_NAME_VAR";
        public const string SAVESET_NAME_VAR = "saveset name";
        public const string SIZE_BYTE_VAR = "SIZE_BYTE";
        public const string BACKUP_PROMOTION_VAR = "BACKUP_PROMOTION";
        public const string ENABLE_FCOW_VAR = "ENABLE_FCOW";
        public const string ENABLE_FSS_VAR = "ENABLE_FSS";
        /// <summary>
        /// The key for NSR_ENABLE_DD_ENCR_VAR is ENCRYPT_USING_DEFAULT_VALUES, and the two
        /// encryption keys after it drop the NSR_ prefix of their constant names.
        /// </summary>
        public const string NSR_ENABLE_DD_ENCR_VAR = "ENCRYPT_USING_DEFAULT_VALUES";
        public const string NSR_ENCRYPTION_STRENGTH_VAR = "ENCRYPTION_STRENGTH";
        public const string NSR_ENCRYPTION_AUTH_MODE_VAR = "ENCRYPTION_AUTH_MODE";
        public const string SKIP_SIMPLE_DATABASE_VAR = "SKIP_SIMPLE_DATABASE";
        public const string SKIP_SYSTEM_DATABASE_VAR = "SKIP_SYSTEM_DATABASE";
        public const string NSR_SKIP_NON_BACKUPABLE_STATE_DB_VAR = "NSR_SKIP_NON_BACKUPABLE_STATE_DB";
        public const string CONTINUE_ON_ACCESS_DENIED_VAR = "CONTINUE_ON_ACCESS_DENIED";
        public const string CONTINUE_ON_ACLS_ACCESS_DENIED_VAR = "CONTINUE_ON_ACLS_ACCESS_DENIED";
        public const string CONTINUE_ON_FILENAME_LIMIT_EXCEED_VAR = "CONTINUE_ON_FILENAME_LIMIT_EXCEED_STR";
        public const string PERSITS_SKIP_ITEMS_FLAG_VAR = "PERSITS_SKIP_ITEMS_FLAG";
        public const string RETAIN_METAREC_FLAG_VAR = "RETAIN_METAREC_FLAG";
        public const string MAXPREFETCHERS_VAR = "MAXPREFETCHERS";
        public const string MAXPREFETCHERMB_VAR = "MAXPREFETCHERMB";
        public const string MAXPREFETCHFILESIZEKB_VAR = "MAXPREFETCHFILESIZEKB";
        public const string DDVDISK_PASSWORD_SECONDARY_VAR = "DDVDISK_PASSWORD_SECONDARY";
        public const string DDVDISK_USER_SECONDARY_VAR = "DDVDISK_USER_SECONDARY";
        /// <summary>
        /// The key is DDVDISK_POOL_SECONDARY, without the NAME in the constant's name, whereas
        /// NSR_DFA_SI_DD_VDISK_POOLNAME_VAR keeps POOLNAME in its key.
        /// </summary>
        public const string DDVDISK_POOLNAME_SECONDARY_VAR = "DDVDISK_POOL_SECONDARY";
        public const string DISK_MAP_FILE = "DISKMAP_FILE";
        public const string HYPERV_TEMP_PATH = "HYPERV_TEMP_PATH";
        public const string NSR_ENABLE_STIMG_TO_CLOUD_TIER_VAR = "NSR_ENABLE_STIMG_TO_CLOUD_TIER";
        public const string VM_BACKUP_ID = "VM_BACKUP_ID";
        /// <summary>
        /// This pattern matches an underscore and four digits, then two two-digit groups joined by
        /// underscores, a dot, three two-digit groups, another dot, one or more digits and .log.
        /// For example, _1234_56_78.90_12_34.5.log matches. It has no anchors, so it also finds
        /// such a tail inside a longer name.
        /// </summary>
        public const string STR_DEBUG_LOG_REGEX_OLD = "_[0-9]{4}_[0-9]{2}_[0-9]{2}\\.[0-9]{2}_[0-9]{2}_[0-9]{2}\\.[0-9]+\\.log";
        /// <summary>
        /// This pattern matches an underscore, four lower-case letters, an underscore, exactly
        /// fourteen digits, an underscore, a run of letters, digits, underscores or hyphens, and
        /// then _debug.log. For example, _abcd_12345678901234_job-1_debug.log matches, but
        /// upper-case letters or thirteen digits do not. The run may contain underscores, so
        /// several segments can come before _debug.
        /// </summary>
        public const string STR_DEBUG_LOG_REGEX = "_[a-z]{4}_[0-9]{14}_[a-zA-Z0-9_-]+_debug\\.log";
        /// <summary>
        /// This has the same shape as the debug pattern but ends in plain .log. The lookbehind
        /// rejects a .log that ends the input right after _debug, so _abcd_12345678901234_job-1.log
        /// matches and _abcd_12345678901234_job-1_debug.log does not. Because of the $ inside the
        /// lookbehind, a debug name followed by more text, such as a trailing .bak, is not
        /// excluded.
        /// </summary>
        public const string STR_OPERATIONAL_LOG_REGEX = "_[a-z]{4}_[0-9]{14}_[a-zA-Z0-9_-]+\\.log(?<!_debug\\.log$)";
        public const string DATA_DOMAIN_VAL = "DATA_DOMAIN";
        public const string DM_HOST_VAR = "DM_HOST";
        public const string DM_PORT_VAR = "DM_PORT";
        public const string DM_DOMAIN_VAR = "DM_DOMAIN";
        public const string DM_TENANT_VAR = "DM_TENANT";
        /// <summary>
        /// Despite its _VAR suffix, this is the text UnspecifiedTenant rather than a DM_ key name.
        /// </summary>
        public const string DM_TENANT_UNSPECIFIED_VAR = "UnspecifiedTenant";
        public const string DM_USER_VAR = "DM_USER";
        public const string DM_PASSWORD_VAR = "DM_PASSWORD";
        public const string DM_MOUNT_TIMEOUT_VAR = "DM_MOUNT_TIMEOUT";
        public const string DM_MOUNT_USE_REFRESH_TIMER_VAR = "DM_MOUNT_USE_REFRESH_TIMER";
        public const string DM_LOG_LEVEL_VAR = "DM_LOG_LEVEL";
        public const string DM_LOG_TAG_VAR = "DM_LOG_TAG";
        public const string DM_MOUNT_FORCE_VAR = "DM_MOUNT_FORCE";
        /// <summary>
        /// CERT_HOST, CERT_TYPE and CERT_VALUE are key names. The five lower-case _STR constants
        /// after them are values, and PPDM_CERT_TYPE_VAR is a separate lower-case key.
        /// </summary>
        public const string CERT_HOST_VAR = "CERT_HOST";
        public const string CERT_TYPE_VAR = "CERT_TYPE";
        public const string CERT_VALUE_VAR = "CERT_VALUE";
        public const string CERT_TYPE_PVT_KEY_STR = "privatekey";
        public const string CERT_TYPE_SIGN_STR = "signcert";
        public const string CERT_TYPE_ROOT_STR = "rootcert";
        public const string CERT_TYPE_VIRT_SVR_STR = "virtualserver";
        public const string CERT_TYPE_GLOBAL_STR = "globalcert";
        public const string PPDM_CERT_TYPE_VAR = "ppdmcerttype";
        /// <summary>
        /// This attribute name contains a space and is paired by name with the value Yes, so
        /// comparisons need its exact spacing and capitals.
        /// </summary>
        public const string NSRATTR_DEVICELESS_BACKUP_SSATTR = "Deviceless backup";
        public const string NSRVAL_DEVICELESS_BACKUP = "Yes";
        public const string NSR_DEDUP_CACHE_ENABLED_VAR = "NSR_DEDUP_CACHE_ENABLED";
        public const string NSR_DEDUP_CHUNK_SIZE_VAR = "NSR_DEDUP_CHUNK_SIZE";
        public const string NSR_NWPATH_VAR = "NSR_NWPATH";
        public const string NSR_DEDUP_PROGRESS_MONITORING_VAR = "NSR_DEDUP_PROGRESS_MONITORING";
        public const string NSR_DEDUP_CONFORMING_STREAM_VAR = "NSR_DEDUP_CONFORMING_STREAM";
        public const string NSR_DATA_DOMAIN_BACKUP_VAR = "NSR_DATA_DOMAIN_BACKUP";
        public const string NSR_MEDIA_DEVICE_VAR = "NSR_MEDICA_DEVICE";
        public const string NSR_CFI_USE_HINT_VAR = "NSR_CFI_USE_HINT";
        public const string NSR_MAX_START_RETRIES_VAR = "NSR_MAX_START_RETRIES";
        public const string NSR_VIRT_SERV = "NSR_VIRT_SERV";
        public const string NSR_EXCH2010_DAG = "NSR_EXCH2010_DAG";
        public const string NSR_DEDUP_MAX_AVTAR_TIMEOUT_VAR = "NSR_DEDUP_MAX_AVTAR_TIMEOUT";
        public const string NSR_IGNORE_ADS_VAR = "NSR_IGNORE_ADS";
        public const string NSR_DO_INCREMENTAL_SQL_BKUP_VAR = "NSR_DO_INCREMENTAL_SQL_BKUP";
        public const string SNAP_COMPLETE = "snapComplete";
        /// <summary>
        /// The key is INTERNAL_ALTERNATE_CONNDIR_RESTORE; neither the NSR_ prefix nor the _VAR
        /// suffix appears in it.
        /// </summary>
        public const string NSR_ALT_CONNDIR_RESTORE_VAR = "INTERNAL_ALTERNATE_CONNDIR_RESTORE";
        public const string CR_EXT_PREFIX = "ext:";
        /// <summary>
        /// Each _SAVETIME_MSG is its _PREFIX, which ends in a space, followed by more text. The
        /// partial message appends SAVETIME_MSG, so a line holding it also contains SAVETIME_MSG
        /// and a test for SAVETIME_MSG alone matches it too. The summary message appends only
        /// savetime= and lacks "completed".
        /// </summary>
        public const string SAVETIME_MSG = "completed savetime=";
        public const string MBS_PARTIAL_PREFIX = "parallel save streams partial ";
        public const string MBS_PARTIAL_SAVETIME_MSG = "parallel save streams partial completed savetime=";
        public const string MBS_SUMMARY_PREFIX = "parallel save streams summary ";
        public const string MBS_SUMMARY_SAVETIME_MSG = "parallel save streams summary savetime=";
        public const string NSRENV_SG_PSS_MAX_SP_SPLIT = "NSR_SG_PSS_MAX_SP_SPLIT";
        public const string NSRENV_SG_PSS_STATIC_MODE = "NSR_SG_PSS_STATIC_MODE";
        public const string QC_INHIBIT_NATIVEPATH = "<*QC*>";
        /// <summary>
        /// In C# source each \\ is one backslash, so at run time these are DISASTER_RECOVERY:\ and
        /// C:\, each ending in a single backslash.
        /// </summary>
        public const string DR_TARGET_NAME = "DISASTER_RECOVERY:\\";
        public const string DR_SYSTEM_DISK_LABEL = "C:\\";
    }
}

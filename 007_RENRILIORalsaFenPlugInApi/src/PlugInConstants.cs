/*
 * Groups the plug-in's shared enums and string constants: task states and kinds, node change
 * actions, marking inclination and type, configuration categories, task context names, registry
 * key paths, wizard label text and option strings. The class holds only these definitions, with no
 * methods.
 */
using System;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class PlugInConstants
    {


        public enum TaskState
        {
            unknown,
            idle,
            running,
            runSucceeded,
            runFailed,
            searching,
            searchItemFound,
            searchSucceeded,
            searchFailed,
            runSucceededButKeepCurrentState,
            toolBarHandlerChange,
            searchReset,
            searchDisable
        }

        public const string TaskStateChangeWithResetRequired = "Reset Required";

        /// <summary>
        /// Recover has value 3, which LastEnum repeats. The explicit 5 on SQLVDIRecoverWizard
        /// leaves value 4 unnamed.
        /// </summary>
        public enum Task
        {
            NoCategory,
            Monitor,
            Backup,
            Recover,
            /// <summary>
            /// LastEnum and Recover share a value, so converting 3 to its name may give either of
            /// them.
            /// </summary>
            LastEnum = Recover,
            SQLVDIRecoverWizard = 5,
        }

        public const string SnapshotManagementTaskContextName = "Snapshot Management";
        public const string SQLVDIRecoveryWizardTaskContextName = "SQL Server VDI Recovery";
        public const string SQLVDINavItemClass = "SQLWizardPluginNavigationItem";
        public const string SQLVDIRecoverSessionTaskContextName = "SharePoint and SQL Server Recover Session";
        public const string SystemRecoverSessionTaskContextName = "System Recover Session";
        public const string DPMRecoverSessionTaskContextName = "DPM Recover Session";
        public const string ExchangeRecoverSessionTaskContextName = "Exchange Recover Session";
        public const string HyperVRecoverSessionTaskContextName = "Hyper-V Recover Session";
        public const string RALSAFEN_REGISTRY_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Legato\\RalsaFen";
        public const string NMM_REGISTRY_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Legato\\RalsaFen\\VSSClient";

        /// <summary>
        /// Passed to SendNodeUpdateEvent and RaiseNodeChangeEvent, and carried as the action in
        /// NodeChangeEventArgs; the visitors send mark after changing a node's marking state.
        /// </summary>
        public enum NodeStateChange
        {
            reload,
            refresh,
            remove,
            mark,
            removeChildren,
            insertChild,
            updateicon,
            update_state_image,
            updateName,
            expand,
            deselect
        }

        public enum MarkingInclination
        {
            unknown,
            positive_inclined,
            negative_inclined
        }

        /// <summary>
        /// Search visitors set MarkingState only on regular nodes, and also on
        /// markableByInheritance nodes when going down. Nomarking nodes get InternalMarkingState.
        /// Unmarkable and forcemarking nodes are left untouched.
        /// </summary>
        public enum MarkingType
        {
            regular,
            markableByInheritance,
            unmarkable,
            nomarking, /* this type is used for virtual instances, which do not allow marking */
            forcemarking
        }

        /// <summary>
        /// Values run from 0 to 3 for BackupServerName through ClientName, and Refresh and Version
        /// take 4 and 5.
        /// </summary>
        public enum ConfigurationCategory
        {
            BackupServerName,
            BrowseTime,
            Password,
            ClientName,
            Refresh,
            Version,
            /// <summary>
            /// This aliases ClientName at 3, so Refresh and Version lie beyond this marker even
            /// though they come earlier in the list.
            /// </summary>
            LastConfigurationCategory = ClientName,
            /// <summary>
            /// The explicit 6 matches what would follow Version anyway, and StartingRecovery
            /// becomes 7.
            /// </summary>
            PluginChange = 6,
            StartingRecovery
        }

        /// <summary>
        /// Both arrays hold four entries in the same order, so entry i of the headlines pairs with
        /// entry i of the texts. They are public static fields that are not readonly, so any code
        /// can replace them or their elements.
        /// </summary>
        public static string[] SQLVDIWizLabelHeadline = { "Specify Recovery Server and Client", "Recovery Options", "Select Data to Recover", "Summary of Restore" };
        public static string[] SQLVDIWizLabelTxt = {"Select RalsaFen Server and Client to Recover. The source Client will be queries to " +
    "determine the set of available SQL backups to recover.",
    "Configure options such as Backup Type, Recovery Type and Destination Client details incase" +
    " of Copy Restore.",
    "Browse Backup at the specific time and select the SQL Instance or Database for Recovery.",
    "Press Recover to start the recover now, User can view the summary of selected Recovery options" +
     " and press prev to change any settings."};


        /// <summary>
        /// The start_path is used to inform the testing plug-in that the start node's name is
        /// embedded in it.
        /// </summary>
        public static readonly String START_PATH = "Start path";
        /// <summary>
        /// These strings are static readonly rather than const, so callers read their values at run
        /// time instead of compiling them in.
        /// </summary>
        public static readonly String NODE_NAME = "Node name";
        public static readonly String DUMP_FILE = "Dump File";
        public static readonly String DIRECT_SEARCH = "Direct Search";

        public const string RALSAFEN_CORE_SERVER_REGISTRY_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Core Configurator";

        /// <summary>
        /// This holds the same path as NMM_REGISTRY_KEY, so both names refer to one registry key.
        /// </summary>
        public const string HYPERV_CONFIG_REGISTRY_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Legato\RalsaFen\VSSClient";

        /// <summary>
        /// Option values are compared as the lowercase strings yes and no.
        /// </summary>
        public static readonly String OPTION_YES = "yes";
        public static readonly String OPTION_NO = "no";

        public const String Exchange2010RecoverSessionTaskContextName = "Exchange 2010 Recover Session";
        public const String Exchange2013RecoverSessionTaskContextName = "Exchange 2013 Recover Session";
        public const String Exchange2016RecoverSessionTaskContextName = "Exchange 2016 Recover Session";
    }
}

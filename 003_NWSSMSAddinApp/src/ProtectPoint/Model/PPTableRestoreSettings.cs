/*
 * Holds table-restore options as get/set properties over private fields, each default coming from
 * its field initializer. Unlike PPInstantAccessSettings in this document, it has no base class and
 * no Reset. Its defaults therefore apply only when an instance is constructed, and a reused
 * instance keeps whatever was last set. Setters store values as given, with no range or null
 * checks.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.Model;

using SQLUtilNS;

namespace NWSSMSAddinApp.ProtectPoint.Model
{
	/// <summary>
	/// Summary description for PPTableRestoreSettings.
	/// </summary>

	[Serializable]
	public class PPTableRestoreSettings
	{
		/// <summary>
		/// Uses Program.LaunchAppMode as it stands during construction: 7 in AppMode.VM, 30 in any
		/// other mode. Nothing evaluates it again later.
		/// </summary>
		private int m_daysOfHistory = (Program.LaunchAppMode == AppMode.VM) ? 7 : 30;
        private string m_deviceGroup = string.Empty;
        private string m_devicePool = string.Empty;
		/// <summary>
		/// Starts as string.Empty, so a caller that reads MountFolder before setting it gets an
		/// empty string rather than null.
		/// </summary>
		private string m_mountFolder = string.Empty;
		private bool m_skipItemPoint = false;
		private bool m_skipDismount = false;
        /// <summary>
        /// Starts as null, so readers of ECDMAppliance must allow for no appliance having been
        /// chosen.
        /// </summary>
        private NWSSMSAddinApp.ProtectPoint.BusinessLogic.ECDMAppliance m_ecdmAppliance = null;
        private bool m_restoreFromDDOnly = false;
        private bool m_createDebugLog = false;
        private decimal m_debugLevel = 0;
        private bool m_DeleteDebugLog = false;
        private decimal m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
        /// <summary>
        /// Defaults to 4 here, while PPInstantAccessSettings starts its MountTimeout at 7. The two
        /// classes share no constant for this value.
        /// </summary>
        private decimal m_MountTimeout = 4;
        private bool m_excludeClientNameResolution = false;
        private string m_staticImagePool = string.Empty;
        private int m_selectedRestoreMethodIndex = 0;
        private string m_vmaxStorageGroup = string.Empty;

        public int DaysOfHistory
        {
            get { return m_daysOfHistory; }
            set { m_daysOfHistory = value; }
        }

        public string DeviceGroup
        {
            get { return m_deviceGroup; }
            set { m_deviceGroup = value; }
        }

        public string DevicePool
        {
            get { return m_devicePool; }
            set { m_devicePool = value; }
        }

        public string MountFolder
        {
            get { return m_mountFolder; }
            set { m_mountFolder = value; }
        }

        public bool SkipItemPoint
        {
            get { return m_skipItemPoint; }
            set { m_skipItemPoint = value; }
        }

		public bool SkipDismount
		{
			get { return m_skipDismount; }
			set { m_skipDismount = value; }
		}

        public BusinessLogic.ECDMAppliance ECDMAppliance
        {
            get { return m_ecdmAppliance; }
            set { m_ecdmAppliance = value; }
        }

        public bool RestoreFromDDOnly
        {
            get { return m_restoreFromDDOnly; }
            set { m_restoreFromDDOnly = value; }
        }

        public bool CreateDebugLog
        {
            get { return m_createDebugLog; }
            set { m_createDebugLog = value; }
        }

        public decimal DebugLevel
        {
            get { return m_debugLevel; }
            set { m_debugLevel = value; }
        }

        public bool DeleteDebugLog
        {
            get { return m_DeleteDebugLog; }
            set { m_DeleteDebugLog = value; }
        }

        public decimal DeleteDebugLogDays
        {
            get { return m_DeleteDebugLogDays; }
            set { m_DeleteDebugLogDays = value; }
        }

        public decimal MountTimeout
        {
            get { return m_MountTimeout; }
            set { m_MountTimeout = value; }
        }

        public bool ExcludeClientNameResolution
        {
            get { return m_excludeClientNameResolution; }
            set { m_excludeClientNameResolution = value; }
        }

        public string StaticImagePool
        {
            get { return m_staticImagePool; }
            set { m_staticImagePool = value; }
        }

        public int SelectedRestoreMethodIndex
        {
            get { return m_selectedRestoreMethodIndex; }
            set { m_selectedRestoreMethodIndex = value; }
        }

        public string VmaxStorageGroup
        {
            get { return m_vmaxStorageGroup; }
            set { m_vmaxStorageGroup = value; }
        }
	}
}

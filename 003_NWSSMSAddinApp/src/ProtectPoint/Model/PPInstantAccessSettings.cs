/*
 * Holds a group of instant-access restore options as plain get/set properties over private fields,
 * each starting from the default in its field initializer. The class is marked Serializable and
 * derives from BaseObjectModel, whose Reset it overrides to put most fields back to those defaults
 * before calling the base reset. No setter checks or converts its value, so callers own the range
 * of each setting. A string property can hold null once it is set to null, even though every
 * string field starts as string.Empty.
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
	/// Summary description for PPInstantAccessSettings.
	/// </summary>
	[Serializable]
	public class PPInstantAccessSettings : BaseObjectModel
	{
		private int m_selectedRecoveryStateIndex = 0;
		private bool m_useCompressedRestore = false;
        /// <summary>
        /// The default depends on Program.LaunchAppMode when the object is constructed: 7 when it
        /// is AppMode.VM, 30 otherwise. An instance built before the mode changes keeps the old
        /// default until Reset reads the mode again.
        /// </summary>
        private int m_daysOfHistory = (Program.LaunchAppMode == AppMode.VM) ? 7 : 30;
        private bool m_takeTailLogBackup = true;
        private string m_deviceGroup = string.Empty;
        private string m_devicePool = string.Empty;
        /// <summary>
        /// Starts as null, so readers of ECDMAppliance must allow for no appliance having been set.
        /// </summary>
        private NWSSMSAddinApp.ProtectPoint.BusinessLogic.ECDMAppliance m_ecdmAppliance = null;
        private bool m_restoreFromDDOnly = false;
        private bool m_excludeClientNameResolution = false;
        private string m_staticImagePool = string.Empty;
        private bool m_createDebugLog = false;
        private decimal m_debugLevel = 0;
        private bool m_DeleteDebugLog = false;
        private decimal m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
        private int m_selectedRestoreMethodIndex = 0;
        private string m_vmaxStorageGroup = string.Empty;
        /// <summary>
        /// Reset restores this value of 7 with its own literal, so changing the default means
        /// changing both places.
        /// </summary>
        private decimal m_MountTimeout = 7;
        private bool m_initiateVMotion = false;

        /// <summary>
        /// Every property below passes straight through to its field, with no validation,
        /// notification or other side effect.
        /// </summary>
        public int SelectedRecoveryStateIndex
        {
            get { return m_selectedRecoveryStateIndex; }
            set { m_selectedRecoveryStateIndex = value; }
        }

        public bool UseCompressedRestore
        {
            get { return m_useCompressedRestore; }
            set { m_useCompressedRestore = value; }
        }

        public int DaysOfHistory
        {
            get { return m_daysOfHistory; }
            set { m_daysOfHistory = value; }
        }

        public bool TakeTailLogBackup
        {
            get { return m_takeTailLogBackup; }
            set { m_takeTailLogBackup = value; }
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

        public decimal MountTimeout
        {
            get { return m_MountTimeout; }
            set { m_MountTimeout = value; }
        }

        public bool InitiateVMotion
        {
            get { return m_initiateVMotion; }
            set { m_initiateVMotion = value; }
        }

        /// <summary>
        /// Restores the defaults of every field except m_ecdmAppliance, m_vmaxStorageGroup and
        /// m_initiateVMotion, which keep their current values, and calls base.Reset only after all
        /// of them are assigned.
        /// </summary>
        public override void Reset()
        {
            this.m_selectedRecoveryStateIndex = 0;
            this.m_useCompressedRestore = false;
            // Reads the mode again instead of reusing the constructor's choice. For example, if
            // LaunchAppMode is AppMode.VM at reset time, DaysOfHistory becomes 7 even if the
            // object was built with 30.
            this.m_daysOfHistory = (Program.LaunchAppMode == AppMode.VM) ? 7 : 30;
            this.m_takeTailLogBackup = true;
            this.m_deviceGroup = String.Empty;
            this.m_devicePool = String.Empty;
            this.m_restoreFromDDOnly = false;
            this.m_excludeClientNameResolution = false;
            this.m_staticImagePool = String.Empty;
            this.m_createDebugLog = false;
            this.m_debugLevel = 0;
            this.m_DeleteDebugLog = false;
            this.m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
            this.m_selectedRestoreMethodIndex = 0;
            this.m_MountTimeout=7;

            base.Reset();
        }
	}
}

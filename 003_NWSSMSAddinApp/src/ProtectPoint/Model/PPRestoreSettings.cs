/*
 * Holds serializable restore options and defines RecoverPointServer, a server identified by its
 * IP. The options include selected indexes, a history window, the tail-log backup switch, device
 * and image pool names, an ECDM appliance, a VMAX storage group and debug-log settings. Each
 * option is a plain property over a private field with an initial value. DaysOfHistory is derived
 * from the launch mode both at construction and on Reset. RecoverPointServer bases equality and
 * hashing on the IP alone, so two entries with the same IP but different user names count as one.
 */
using System;
using TeltaLia;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.MSAgentAdmin;

namespace NWSSMSAddinApp.ProtectPoint.Model
{
    [Serializable]
	public class PPRestoreSettings : BaseObjectModel
	{
        private int m_selectedRecoveryStateIndex = 0;
        public int SelectedRecoveryStateIndex
        {
            get { return m_selectedRecoveryStateIndex; }
            set { m_selectedRecoveryStateIndex = value; }
        }

		private bool m_useCompressedRestore = false;
        public bool UseCompressedRestore
        {
            get { return m_useCompressedRestore; }
            set { m_useCompressedRestore = value; }
        }

		/// <summary>
		/// 7 when Program.LaunchAppMode is AppMode.VM, otherwise 30. It is read once at
		/// construction, so a later mode change shows only after Reset.
		/// </summary>
		private int m_daysOfHistory = Program.LaunchAppMode == AppMode.VM ? 7 : 30;
        public int DaysOfHistory
        {
            get { return m_daysOfHistory; }
            set { m_daysOfHistory = value; }
        }

		/// <summary>
		/// One of the few switches here that starts as true.
		/// </summary>
		private bool m_takeTailLogBackup = true;
        public bool TakeTailLogBackup
        {
            get { return m_takeTailLogBackup; }
            set { m_takeTailLogBackup = value; }
        }

		private string m_deviceGroup = string.Empty;
        public string DeviceGroup
        {
            get { return m_deviceGroup; }
            set { m_deviceGroup = value; }
        }

		private string m_devicePool = string.Empty;
        public string DevicePool
        {
            get { return m_devicePool; }
            set { m_devicePool = value; }
        }

		private ECDMAppliance m_ecdmAppliance = null;
        public ECDMAppliance ECDMAppliance
        {
            get { return m_ecdmAppliance; }
            set { m_ecdmAppliance = value; }
        }

		private bool m_restoreFromDDOnly = false;
        public bool RestoreFromDDOnly
        {
            get { return m_restoreFromDDOnly; }
            set { m_restoreFromDDOnly = value; }
        }

		private bool m_excludeClientNameResolution = false;
        public bool ExcludeClientNameResolution
        {
            get { return m_excludeClientNameResolution; }
            set { m_excludeClientNameResolution = value; }
        }

		private string m_staticImagePool = string.Empty;
        public string StaticImagePool
        {
            get { return m_staticImagePool; }
            set { m_staticImagePool = value; }
        }

		private bool m_createDebugLog = false;
        public bool CreateDebugLog
        {
            get { return m_createDebugLog; }
            set { m_createDebugLog = value; }
        }

		private decimal m_debugLevel = 0;
        public decimal DebugLevel
        {
            get { return m_debugLevel; }
            set { m_debugLevel = value; }
        }

		private bool m_DeleteDebugLog = false;
        public bool DeleteDebugLog
        {
            get { return m_DeleteDebugLog; }
            set { m_DeleteDebugLog = value; }
        }
		
		/// <summary>
		/// The default comes from a shared constant that Reset also uses.
		/// </summary>
		private decimal m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
        public decimal DeleteDebugLogDays
        {
            get { return m_DeleteDebugLogDays; }
            set { m_DeleteDebugLogDays = value; }
        }

		private int m_selectedRestoreMethodIndex = 0;
        public int SelectedRestoreMethodIndex
        {
            get { return m_selectedRestoreMethodIndex; }
            set { m_selectedRestoreMethodIndex = value; }
        }

		private string m_vmaxStorageGroup = string.Empty;
        public string VmaxStorageGroup
        {
            get { return m_vmaxStorageGroup; }
            set { m_vmaxStorageGroup = value; }
        }
        /// <summary>
        /// Recomputes DaysOfHistory from the current launch mode. ECDMAppliance and
        /// VmaxStorageGroup are not written here and keep their values across the call.
        /// </summary>
        public override void Reset() {
            m_selectedRecoveryStateIndex = 0;
            m_useCompressedRestore = false;
            m_daysOfHistory = Program.LaunchAppMode == AppMode.VM ? 7 : 30;
            m_takeTailLogBackup = true;
            m_deviceGroup = string.Empty;
            m_devicePool = string.Empty;
            m_restoreFromDDOnly = false;
            m_excludeClientNameResolution = false;
            m_staticImagePool = string.Empty;
            m_createDebugLog = false;
            m_debugLevel = 0;
            m_DeleteDebugLog = false;
            m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
            m_selectedRestoreMethodIndex = 0;
            base.Reset();
        }
    }

    /// <summary>
    /// USER_NAME plays no part in equality, hashing or the text form.
    /// </summary>
    [Serializable]
    public class RecoverPointServer {
        
        public string IP { get; set; }
        public string USER_NAME { get; set; }

        public RecoverPointServer(string ip, string userName) {
            this.IP = ip;
            this.USER_NAME = userName;
        }

        /// <summary>
        /// Leaves IP and USER_NAME null until they are set.
        /// </summary>
        public RecoverPointServer() { }

        /// <summary>
        /// Returns the IP, or null if it was never set.
        /// </summary>
        public override string ToString() {
            return this.IP;
        }

        /// <summary>
        /// Compares IPs with ordinal, case-sensitive string.Equals, which treats two null IPs as
        /// equal. Any argument that is not a RecoverPointServer, null included, gives false.
        /// </summary>
        public override bool Equals(object obj) {

            if (obj is RecoverPointServer)
                return string.Equals(this.IP, ((RecoverPointServer)obj).IP);

            return false;
        }

        /// <summary>
        /// Agrees with Equals by hashing the IP alone. A null IP, as left by the parameterless
        /// constructor, makes this throw NullReferenceException, also when the object is used as a
        /// hash key.
        /// </summary>
        public override int GetHashCode() {
            return this.IP.GetHashCode(); 
        }
    }
}

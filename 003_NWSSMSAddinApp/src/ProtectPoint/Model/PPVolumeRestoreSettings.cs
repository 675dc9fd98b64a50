/*
 * Holds serializable options for a volume restore: the RecoverPoint server, confirmation and
 * additional-restore switches, the VMAX storage group and restore-from-DD choice, client name
 * resolution and a static image pool, SRDF Metro, and debug-log settings. Each option is a plain
 * property over a private field with an initial value, and Reset writes a value back into every
 * field before calling the base Reset.
 */
using System;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint.Model
{
    [Serializable]
    public class PPVolumeRestoreSettings : BaseObjectModel
    {
        /// <summary>
        /// Used both as the initial value and as the reset value of VMAXStorageGroup. It is static
        /// readonly rather than const, so its value is read from this class at run time.
        /// </summary>
        public static readonly string DEFAULT_VMAX_STORAGE_GROUP = "NsrSnapSG";

        private RecoverPointServer m_recoverPoint = null;
        /// <summary>
        /// Exposed as RPServer over the m_recoverPoint field and cleared to null by Reset.
        /// </summary>
        public RecoverPointServer RPServer {
            get { return m_recoverPoint; }
            set { m_recoverPoint = value; }
        }

        private bool m_additionalRestores = false;
        public bool AdditionalRestores
        {
            get { return m_additionalRestores; }
            set { m_additionalRestores = value; }
        }

		/// <summary>
		/// Starts as true, and Reset sets it to true again.
		/// </summary>
		private bool m_confirmRestore = true;
        public bool ConfirmRestore
        {
            get { return m_confirmRestore; }
            set { m_confirmRestore = value; }
        }

		/// <summary>
		/// Starts from the default group name rather than empty, unlike the string options below.
		/// </summary>
		private string m_vmaxStorageGroup = DEFAULT_VMAX_STORAGE_GROUP;
        public string VMAXStorageGroup
        {
            get { return m_vmaxStorageGroup; }
            set { m_vmaxStorageGroup = value; }
        }

		private bool m_vmaxRestoreFromDD = false;
        public bool VMAXRestoreFromDD
        {
            get { return m_vmaxRestoreFromDD; }
            set { m_vmaxRestoreFromDD = value; }
        }

		private bool m_createDebugLog = false;
        public bool CreateDebugLog
        {
            get { return m_createDebugLog; }
            set { m_createDebugLog = value; }
        }

        private bool m_excludeClientNameResolution = false;
        public bool ExcludeClientNameResolution {
            get { return m_excludeClientNameResolution; }
            set { m_excludeClientNameResolution = value; }
        }

        private string m_staticImagePool  = string.Empty;
        public string StaticImagePool {
            get { return m_staticImagePool; }
            set { m_staticImagePool = value; }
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
		
		private decimal m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
        public decimal DeleteDebugLogDays
        {
            get { return m_DeleteDebugLogDays; }
            set { m_DeleteDebugLogDays = value; }
        }

		/// <summary>
		/// A new instance starts with false, but Reset sets true, so a fresh object and a reset one
		/// differ here.
		/// </summary>
		private bool m_enableSRDFMetro = false;
        public bool EnableSRDFMetro
        {
            get { return m_enableSRDFMetro; }
            set { m_enableSRDFMetro = value; }
        }

        /// <summary>
        /// Every field is written here. EnableSRDFMetro is the only one whose reset value differs
        /// from its initializer.
        /// </summary>
        public override void Reset() {
            m_recoverPoint = null;
            m_additionalRestores = false;
            m_confirmRestore = true;
            m_vmaxStorageGroup = DEFAULT_VMAX_STORAGE_GROUP;
            m_vmaxRestoreFromDD = false;
            m_excludeClientNameResolution = false;
            m_staticImagePool = string.Empty;
            m_createDebugLog = false;
            m_debugLevel = 0;
            m_DeleteDebugLog = false;
            m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
            m_enableSRDFMetro = true;
            base.Reset();
        }
    }
}

/*
 * Holds serializable backup options: the data domain and RecoverPoint servers, a RecoverPoint
 * cluster name, SRDF switches and debug-log settings. Each option is a plain property over a
 * private field that carries its default. Reset writes that same default back into every field and
 * then calls the base Reset.
 */
using System;
using TeltaLia;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint.Model
{
    /// <summary>
    /// For binary serialization, the types held in fields, DDRInfo and RecoverPointServer included,
    /// must also be serializable.
    /// </summary>
    [Serializable]
	public class PPBackupSettings : BaseObjectModel
	{
		private DDRInfo m_dataDomain = null;
        public DDRInfo DataDomain {
            get { return m_dataDomain; }
            set { m_dataDomain = value; }
        }

		private RecoverPointServer m_recoverPoint = null;
        public RecoverPointServer RecoverPoint
        {
            get { return m_recoverPoint; }
            set { m_recoverPoint = value; }
        }

		// RecoverPoint Cluster Name
		private bool m_useClusterName = false;
        public bool UseClusterName
        {
            get { return m_useClusterName; }
            set { m_useClusterName = value; }
        }

		/// <summary>
		/// Starts empty rather than null, and Reset restores it to empty.
		/// </summary>
		private string m_clusterName = string.Empty;
        public string ClusterName
        {
            get { return m_clusterName; }
            set { m_clusterName = value; }
        }

		private bool m_useSRDF = false;
        public bool UseSRDF
        {
            get { return m_useSRDF; }
            set { m_useSRDF = value; }
        }

		/// <summary>
		/// The only switch in this class that starts as true.
		/// </summary>
		private bool m_enableSRDFMetro = true;
        public bool EnableSRDFMetro
        {
            get { return m_enableSRDFMetro; }
            set { m_enableSRDFMetro = value; }
        }

		private bool m_createDebugLog = false;
        public bool CreateDebugLog
        {
            get { return m_createDebugLog; }
            set { m_createDebugLog = value; }
        }

		/// <summary>
		/// Starts at 0 and is reset to 0.
		/// </summary>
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
		/// The default comes from a shared constant that Reset also uses, so both stay in step.
		/// </summary>
		private decimal m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
        public decimal DeleteDebugLogDays
        {
            get { return m_DeleteDebugLogDays; }
            set { m_DeleteDebugLogDays = value; }
        }
        /// <summary>
        /// Each value here mirrors a field initializer above. A newly added field needs a matching
        /// line here, or its value survives a reset.
        /// </summary>
        public override void Reset() {
            m_dataDomain = null;
            m_recoverPoint = null;
            m_useClusterName = false;
            m_clusterName = string.Empty;
            m_useSRDF = false;
            m_enableSRDFMetro = true;
            m_createDebugLog = false;
            m_debugLevel = 0;
            m_DeleteDebugLog = false;
            m_DeleteDebugLogDays = Constants.DEFAULT_DELETE_DEBUG_LOGS_DAYS;
            base.Reset();
        }
    }
}

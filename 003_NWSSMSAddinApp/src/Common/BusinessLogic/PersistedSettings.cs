/*
 * Keeps the connection records for RecoverPoint servers, ECDM appliances and DDR servers in one
 * XML file in the lockbox directory. Passwords go to the native lockbox calls in NWInterop, and
 * the in-memory lists in UIPersistentStorage.Singleton are kept in step with the file. Each public
 * operation loads the whole document again, finds or edits child elements of the DataDomain root
 * by XPath built from the record's attributes, and saves the whole document back. The List methods
 * rebuild the shared lists from the file, while Add and Remove update the lockbox, the XML file
 * and the shared list together.
 */
namespace NWSSMSAddinApp.Common.BusinessLogic
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using NWSSMSAddinApp.Common.Model;
	using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
	using NWSSMSAddinApp.ProtectPoint.Model;
	using NWSSMSAddinApp.Properties;

    internal class PersistedSettings
	{
        #region XPath Queries

        // RecoverPointServers
        private const string RP_SERVERS_QUERY = "/DataDomain/RecoverPointInfo";
        /// <summary>
        /// The placeholders are filled with string.Format, so a node matches only when every listed
        /// attribute equals the record's value exactly.
        /// </summary>
        private const string RP_SERVER_QUERY = "/DataDomain/RecoverPointInfo[@IP='{0}'][@USER_NAME='{1}']";

        // ECDMAppliances
        private const string ECDM_APPLIANCES_QUERY = "/DataDomain/ECDMAppliance";
        private const string ECDM_APPLIANCE_QUERY = "/DataDomain/ECDMAppliance[@IP='{0}'][@USER_NAME='{1}'][@TENANT='{2}']";

        // DataDomainInfo & Associated Users
        private const string DD_SERVERS_QUERY = "/DataDomain/DDRInfo";
        /// <summary>
        /// A DDR record is identified by four attributes. The two queries below match on IP plus a
        /// single user name, and are used only to count how many records share one lockbox
        /// credential.
        /// </summary>
        private const string DD_SERVER_QUERY = "/DataDomain/DDRInfo[@STORAGE_UNIT='{0}'][@IP='{1}'][@FC_SERVICE_NAME='{2}'][@USER_NAME='{3}']";
        private const string DD_SERVER_DD_USERNAME_QUERY = "/DataDomain/DDRInfo[@IP='{0}'][@USER_NAME='{1}']";
        private const string DD_SERVER_VDISK_USERNAME_QUERY = "/DataDomain/DDRInfo[@IP='{0}'][@VDISK_USER_NAME='{1}']";

        #endregion

		public static string LockboxDir
		{
			get
			{
				return DDBMAUtil.GetLBPath();
			}
		}

		/// <summary>
		/// The path is built again on every read from the current lockbox path and the configured
		/// file name.
		/// </summary>
		public static string SettingsXml
		{
			get
			{
				return Path.Combine(DDBMAUtil.GetLBPath(), Settings.Default.PersistedSettingsFileName);
			}
		}
		
		/// <summary>
		/// Each RecoverPointInfo element becomes a model object, and the shared list is then made
		/// to match that set.
		/// </summary>
		public static List<RecoverPointServer> ListRecoverPointServers()
		{
			var settings = LoadPersistedSettings();
			var nlServers = settings.SelectNodes(RP_SERVERS_QUERY);
			return UpdatePersistentStorage<RecoverPointServer, RecoverPointServer>(UIPersistentStorage.Singleton.RecoverPointServers,
				nlServers.Cast<XmlNode>().Select<XmlNode, RecoverPointServer>(ModelExtensions.CreateRecoverPointServer).ToList());
		}

		public static List<ECDMAppliance> ListECDMAppliances()
		{
			var settings = LoadPersistedSettings();
			var nlAppliances = settings.SelectNodes(ECDM_APPLIANCES_QUERY);
			return UpdatePersistentStorage<ECDMAppliance, ECDMAppliance>(UIPersistentStorage.Singleton.ECDMAppliances,
				nlAppliances.Cast<XmlNode>().Select<XmlNode, ECDMAppliance>(ModelExtensions.CreateECDMAppliance).ToList());
		}

		/// <summary>
		/// Elements whose parsed USER_NAME is null or empty are left out before the shared Servers
		/// list is synced. A record with both a Boost and a vdisk user then hides every other
		/// record that shares either of those users.
		/// </summary>
		public static List<DDRInfo> ListDataDomainServers()
		{
			var settings = LoadPersistedSettings();
			var nlServers = settings.SelectNodes(DD_SERVERS_QUERY);
			var lServers = new List<DDRInfo>(nlServers.Count);
			foreach (XmlNode node in nlServers) {
				var server = node.CreateDDRInfo();
				if (string.IsNullOrEmpty(server.USER_NAME)) {
					continue;
				}
				
				lServers.Add(server);
			}

			var rtnValue = UpdatePersistentStorage<NWServer, DDRInfo>(UIPersistentStorage.Singleton.Servers, lServers);
			var boostAndVdisk = rtnValue.FindAll(r => r.HasBoostAndVdiskUsers());
			foreach (var fullRecord in boostAndVdisk)
			{
				if (!rtnValue.Any(r => ReferenceEquals(r, fullRecord))) {
					continue;
				}
				// Drops every other entry that shares this record's Boost user or its vdisk user,
				// so only the record holding both is listed. The list is rebuilt on each pass, and
				// a record already dropped is skipped in a later pass.
				var matchByBoost = rtnValue.FindAll(r => r != fullRecord && r.EqualsByBoost(fullRecord));
				var matchByVdisk = rtnValue.FindAll(r => r != fullRecord && r.EqualsByVdisk(fullRecord));
				rtnValue = rtnValue.Except(matchByBoost).Except(matchByVdisk).ToList();
			}

			return rtnValue;
		}

		/// <summary>
		/// Syncs toUpdate in place so it holds the same items as loaded, using the types' Contains
		/// equality. Items already present keep their instance and their place, and new ones are
		/// appended. For example, toUpdate [A,B] with loaded [B,C] becomes [A,B,C] after the first
		/// loop and [B,C] after the second. The result is a new list with each item cast to R, so
		/// an item that is not an R throws InvalidCastException.
		/// </summary>
		private static List<R> UpdatePersistentStorage<T, R>(List<T> toUpdate, IEnumerable<T> loaded)
			where R : T
		{
			foreach (var server in loaded) {
				if (!toUpdate.Contains(server)) {
					toUpdate.Add(server);
				}
			}

			// The loop walks backwards so that RemoveAt does not shift items the loop has not
			// visited yet.
			for (var i = toUpdate.Count - 1; i >= 0; i--) {
				var server = toUpdate[i];
				if (!loaded.Contains(server)) {
					toUpdate.RemoveAt(i);
				}
			}

			return (from x in toUpdate select (R)(object)x).ToList();
		}

		/// <summary>
		/// The lockbox and the file are touched only when the server was found in the shared list
		/// and removed from it. A server missing from the list changes nothing.
		/// </summary>
		public static void Remove(RecoverPointServer rpServer)
		{
			if (UIPersistentStorage.Singleton.RecoverPointServers.Remove(rpServer)) {
				NWInterop.ddbm_delete_recoverpoint_user(LockboxDir, rpServer.IP, rpServer.USER_NAME);

				var persisted = LoadPersistedSettings();
				var existing = persisted.SelectSingleNode(string.Format(RP_SERVER_QUERY, rpServer.IP, rpServer.USER_NAME));
				if (existing != null) {
					persisted.DocumentElement.RemoveChild(existing);
					SavePersistedSettings(persisted);
				}
			}
		}

		public static void Remove(ECDMAppliance appliance)
		{
			// In VM mode Add stores credentialed appliances under this fixed tenant, so the same
			// value is set here for the lockbox delete and the XPath lookup to match.
			if (Program.LaunchAppMode == AppMode.VM && !string.IsNullOrEmpty(appliance.USER_NAME)) {
				appliance.TENANT = "UnspecifiedTenant";
			}

			if (UIPersistentStorage.Singleton.ECDMAppliances.Remove(appliance)) {

				// Appliances without a user name never had a lockbox entry written, so only their
				// XML node is removed.
				if (!string.IsNullOrEmpty(appliance.USER_NAME)) {
					NWInterop.ddbm_delete_ecdmappliance_user(LockboxDir, appliance.IP, appliance.USER_NAME, appliance.TENANT);
				}

				var persisted = LoadPersistedSettings();
				var existing = persisted.SelectSingleNode(
					string.Format(ECDM_APPLIANCE_QUERY, appliance.IP, appliance.USER_NAME, appliance.TENANT));

				if (existing != null) {
					persisted.DocumentElement.RemoveChild(existing);
					SavePersistedSettings(persisted);
				}
			}
		}

		public static bool Add(RecoverPointServer rpServer, string password)
		{
			// The duplicate check runs before the credential goes into the lockbox, so a duplicate
			// throws without the lockbox being written.
			var persisted = LoadPersistedSettings();
			var existing = persisted.SelectSingleNode(
				string.Format(RP_SERVER_QUERY, rpServer.IP, rpServer.USER_NAME));
			if (existing != null)
				throw new ArgumentException(Resources.ExistingLockBoxError);

			// If the lockbox write fails, the method returns false and neither the file nor the
			// shared list is changed.
			if (!NWInterop.ddbm_store_recoverpoint_user(LockboxDir, rpServer.IP, rpServer.USER_NAME, password)) {
				return false;
			}

			var node = rpServer.ToXmlNode(persisted, "RecoverPointInfo");
			persisted.DocumentElement.AppendChild(node);
			SavePersistedSettings(persisted);
			UIPersistentStorage.Singleton.RecoverPointServers.Add(rpServer);
			return true;
		}

		/// <summary>
		/// In VM mode the lockbox is written, under the fixed tenant, only when both the user name
		/// and the password are non-empty. In every other mode it is always written. The duplicate
		/// check runs after the lockbox write, so a duplicate throws ArgumentException once the
		/// credential has already been stored.
		/// </summary>
		public static bool Add(ECDMAppliance appliance, string password)
		{
            if (Program.LaunchAppMode == AppMode.VM)
            {
                if (!string.IsNullOrEmpty(appliance.USER_NAME) && !string.IsNullOrEmpty(password))
                {
                    appliance.TENANT = "UnspecifiedTenant";
                    if (!NWInterop.ddbm_store_ecdmappliance_user(LockboxDir, appliance.IP, appliance.PORT, appliance.USER_NAME, password, appliance.TENANT))
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (!NWInterop.ddbm_store_ecdmappliance_user(LockboxDir, appliance.IP, appliance.PORT, appliance.USER_NAME, password, appliance.TENANT))
                {
                    return false;
                }
            }
            
			var persisted = LoadPersistedSettings();
			var existing = persisted.SelectSingleNode(
				string.Format(ECDM_APPLIANCE_QUERY, appliance.IP, appliance.USER_NAME, appliance.TENANT));
			if (existing != null)
				throw new ArgumentException(Resources.ExistingLockBoxError);
			var node = appliance.ToXmlNode(persisted, "ECDMAppliance");
			persisted.DocumentElement.AppendChild(node);
			SavePersistedSettings(persisted);
			UIPersistentStorage.Singleton.ECDMAppliances.Add(appliance);
			return true;
		}

        /// <summary>
        /// The steps run in order: verify the device path, store the Boost user, store the vdisk
        /// user if enabled, then check for a duplicate on the four-attribute key. Each failure
        /// returns false at its step, and anything stored in earlier steps stays stored.
        /// </summary>
        public static bool Add(DDRInfo ddrInfo, bool enableFC, string boostPassword, string vdiskPassword)
        {
            var err = NWInterop.ping_device_host_and_verify_dev_path_sql(ddrInfo.IP, ddrInfo.STORAGE_UNIT,
                                                                        ddrInfo.FC_SERVICE_NAME, enableFC,
                                                                        ddrInfo.USER_NAME, boostPassword);
            if (Utilities.DispError(err))
            {
                return false;
            }

            if (!NWInterop.ddbm_store_ddboost_user(LockboxDir, ddrInfo.IP, ddrInfo.STORAGE_UNIT, ddrInfo.USER_NAME, boostPassword))
            {
                return false;
            }
          
            var useVdisk = ddrInfo.VDISK_ENABLED;
            // The vdisk credential is keyed by IP and vdisk user only, with null passed for the
            // storage unit.
            if (useVdisk && !NWInterop.ddbm_store_vdisk_user(LockboxDir, ddrInfo.IP, null, ddrInfo.VDISK_USER_NAME, vdiskPassword))
            {
                return false;
            }
           
            var persisted = LoadPersistedSettings();
            var existing = persisted.SelectSingleNode(
                 string.Format(DD_SERVER_QUERY, ddrInfo.STORAGE_UNIT, ddrInfo.IP, ddrInfo.FC_SERVICE_NAME, ddrInfo.USER_NAME));
            if (existing == null)
            {
                var settingsNode = ddrInfo.ToXmlNode(persisted, "DDRInfo");
                persisted.DocumentElement.AppendChild(settingsNode);
                SavePersistedSettings(persisted);
                UIPersistentStorage.Singleton.Servers.Add(ddrInfo);
            }
            else
            {
                throw new ArgumentException(Resources.ExistingLockBoxError);
            }
            
            return true;
        }

        /// <summary>
        /// Lockbox credentials are keyed by IP and user, so several records can share one
        /// credential. The document is loaded before this record's node is removed, so the record
        /// counts itself. With two records for the same IP and Boost user the count is 2 and the
        /// credential is kept; with only this record the count is 1 and it is deleted.
        /// </summary>
        public static void Remove(DDRInfo ddServer)
        {
            var persisted = LoadPersistedSettings();
            var existingBoost = DuplicateXMLEntryFound(persisted, string.Format(DD_SERVER_DD_USERNAME_QUERY, ddServer.IP, ddServer.USER_NAME));
            if (!existingBoost)
            {
                NWInterop.ddbm_delete_ddboost_user(LockboxDir, ddServer.IP, ddServer.STORAGE_UNIT,
                                              ddServer.USER_NAME);
            }

            var vdiskEnabled = ddServer.VDISK_ENABLED;
            if (vdiskEnabled)
            {
                var existingVdisk = DuplicateXMLEntryFound(persisted, string.Format(DD_SERVER_VDISK_USERNAME_QUERY, ddServer.IP, ddServer.VDISK_USER_NAME));
                if(!existingVdisk)
                {
                    NWInterop.ddbm_delete_vdisk_user(LockboxDir, ddServer.IP, null,
                                                      ddServer.VDISK_USER_NAME);
                }

            }

			var existing = persisted.SelectSingleNode(
				string.Format(DD_SERVER_QUERY, ddServer.STORAGE_UNIT, ddServer.IP, ddServer.FC_SERVICE_NAME, ddServer.USER_NAME));
			if (existing != null) {
				persisted.DocumentElement.RemoveChild(existing);
				SavePersistedSettings(persisted);
			}

			// The shared list entry is removed even when no XML node matched.
			if (UIPersistentStorage.Singleton.Servers.Contains(ddServer)) {
				UIPersistentStorage.Singleton.Servers.Remove(ddServer);
			}
		}

		/// <summary>
		/// Returns true only when two or more nodes match. Zero or one match gives false.
		/// </summary>
		private static bool DuplicateXMLEntryFound(XmlDocument xmlDoc, string queryStr)
		{
			XmlNodeList nodesFound = xmlDoc.SelectNodes(queryStr);
			if (nodesFound.Count > 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// When the file is missing, a document with an empty DataDomain root is returned and not
		/// written to disk. Nothing is saved until SavePersistedSettings is called.
		/// </summary>
		private static XmlDocument LoadPersistedSettings()
		{
			if (!File.Exists(SettingsXml)) {
				var doc = new XmlDocument();
				var node = doc.CreateElement("DataDomain");
				doc.AppendChild(node);
				return doc;
			}

			var rtnValue = new XmlDocument();
			rtnValue.Load(SettingsXml);
			return rtnValue;
		}

		/// <summary>
		/// Creates the lockbox directory if needed, then overwrites the whole file with the
		/// document.
		/// </summary>
		private static void SavePersistedSettings(XmlDocument persisted)
		{
			var directoryName = Path.GetDirectoryName(SettingsXml);
			if (!Directory.Exists(directoryName)) {
				Directory.CreateDirectory(directoryName);
			}
			persisted.Save(SettingsXml);
		}
		
		private static void AddNode(XmlDocument doc, XmlNode parent, string name, RecoverPointServer value)
		{
			if (value != null)
				parent.AppendChild(value.ToXmlNode(doc, name));
		}

		private static void AddNode(XmlDocument doc, XmlNode parent, string name, DDRInfo value)
		{
			if (value != null)
				parent.AppendChild(value.ToXmlNode(doc, name));
		}

		/// <summary>
		/// Writes lowercase "true" or "false", which is the only spelling the bool ReadNode treats
		/// as true.
		/// </summary>
		private static void AddNode(XmlDocument doc, XmlNode parent, string name, bool value)
		{
			var node = doc.CreateElement(name);
			node.InnerText = value ? "true" : "false";
			parent.AppendChild(node);
		}

		private static void AddNode(XmlDocument doc, XmlNode parent, string name, int value)
		{
			var node = doc.CreateElement(name);
			node.InnerText = Convert.ToString(value);
			parent.AppendChild(node);
		}

		/// <summary>
		/// A null parent or a missing child gives defaultValue. Any other text, for example "True",
		/// reads as false.
		/// </summary>
		private static bool ReadNode(XmlNode parent, string childPath, bool defaultValue)
		{
			var node = parent == null ? null : parent.SelectSingleNode(childPath);
			return node == null ? defaultValue : "true".Equals(node.InnerText);
		}

		private static RecoverPointServer ReadNode(XmlNode parent, string childPath, RecoverPointServer defaultValue)
		{
			var node = parent == null ? null : parent.SelectSingleNode(childPath);
			return node == null ? defaultValue : node.CreateRecoverPointServer();
		}

		private static DDRInfo ReadNode(XmlNode parent, string childPath, DDRInfo defaultValue)
		{
			var node = parent == null ? null : parent.SelectSingleNode(childPath);
			return node == null ? defaultValue : node.CreateDDRInfo();
		}
    }
}

using System;
using System.Collections.Generic;
using System.Security;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using RENRILIO.RalsaFen.PlugInUtility;
using BreadCrumbGenerator;

using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace RENRILIO.Harmony.UserConfig
{
   /// <summary>
   /// This class represents the API for the dll.
   /// </summary>
   public class UserConfig
   {
      /// <summary>
      /// The logger used by this object and its interfaces.
      /// </summary>
      /// 
      Logger m_logger = new Logger();


      /// <summary>
      /// This is the file already exists windows error.
      /// </summary>
      /// 
      private const Int32 HR_FILE_EXISTS = unchecked((Int32)0x80070050);

      /// <summary>
      /// True after a successful call to Init().
      /// </summary>
      /// 
      private bool m_isInitialized = false;

      /// <summary>
      /// The installed Exchange version.
      /// </summary>
      private Constants.ExchangeVersion m_exchangeVersion = Constants.ExchangeVersion.verNone;

      /// <summary>
      /// The Exchange versions, numbered like Constants.ExchangeVersion.
      /// </summary>
      public enum ExchangeVersions
      {
         none,
         ex2007,
         ex2010,
         ex2013,
         ex2016,
         ex2019,
         e15Plus
      }

      /// <summary>
      /// The PowerShell interface.
      /// </summary>
      private PsInterface m_psInterface;

      /// <summary>
      /// The Active Directory interface.
      /// </summary>
      private ADInterface m_adInterface;

      /// <summary>
      /// The IE security interface.
      /// </summary>
      private IESecurity m_ieSecurity;


      /// <summary>
      /// True if initialization succeeded otherwise false.
      /// </summary>
      /// 
      public bool IsInitialized
      {
         // Reports only whether the most recent Init() call succeeded. A failed Init() leaves this
         // false even after an earlier success.
         get
         {
            return m_isInitialized;
         }
      }

      /// <summary>
      /// These are static, so they are shared by every UserConfig instance. Only
      /// FindProductInstalled assigns them, and callers must run it before any registry or group
      /// operation that reads them.
      /// </summary>
      private static string m_productName = "";
      /// <summary>
      /// This is the role-group name built by FindProductInstalled, for example "RENRILIO NMM
      /// Exchange Admin Roles". It does not depend on the Exchange version.
      /// </summary>
      private static string m_groupExchangeAdminRoles = "";

      /// <summary>
      /// Gets the version of Exchange
      /// </summary>
      public Constants.ExchangeVersion ExchangeVersion
      {
         // The version is resolved lazily on first read. If no supported Exchange install is
         // found, this getter throws from GetExchangeVersionInfo, so callers outside Init() must
         // be ready for an exception.
         get
         {
            // m_exchangeVersion is verNone until the version has been determined.
            // 
            if (m_exchangeVersion == Constants.ExchangeVersion.verNone)
            {
               // This call may still leave m_exchangeVersion at verNone: an Exchange 15 install
               // with a minor version other than 0, 1 or 2 returns without throwing. The lookup is
               // then repeated on the next read.
               GetExchangeVersionInfo();
            }
            return m_exchangeVersion;
         }
      }

      /// <summary>
      /// The last error in case something went wrong.
      /// </summary>
      /// 
      public string LastError { 
         get; 
         private set; 
      }

      /// <summary>
      /// This is the type of products installed. App Agent or NMM.
      /// </summary>
      public static String ProductInstalled
      {
         get {
            // Only Guaranteed to be set after a call to FindProductInstalled. 
            return m_productName;
            }
      }

      /// <summary>
      /// The group the NW user needs to install Exchange (flavor RENRILIO, NMM, or MSS).
      /// </summary>
      public static String GroupExchangeAdminRoles
      {
         get { return m_groupExchangeAdminRoles; }
      }




      /// <summary>
      /// This is the constructor which starts the logging. 
      /// </summary>
      /// <param name="enableLogging">True if logging should be enabled.</param>
      ///    Does NOT call Init().        
      /// 
      public UserConfig(Boolean enableLogging)
      {
         // Only logging starts here. Every member that calls through to m_psInterface or
         // m_adInterface needs a successful Init() first, because both fields are null until then.
         m_logger.StartLogging(enableLogging);
      }


      /// <summary>
      /// This function adds the user to the groups required.
      /// </summary>
      /// <param name="userDn">The user distinguished name.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool AddUserToGroups(string userDn)
      {
         // Call through to ADInterface.
         // 
         Boolean result = m_adInterface.AddUserToGroups(userDn);
         // LastError is copied from the interface after every call, so it reflects the most recent
         // operation and not the first failure.
         LastError = m_adInterface.LastError; 
         return result;
      }

      /// <summary>
      /// Add the specified user to servers' local admin group.
      /// </summary>
      /// <param name="userName">The user name to add (either sam account name or distinguished name).</param>
      /// <param name="serversName">The name of the server (in local format or fqdn) to add the user to.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public Boolean AddUserToLocalAdmins(string userName, string serversName)
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.AddUserToLocalAdmins(userName, serversName);
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// Add the specified user to servers' local admin group.
      /// </summary>
      /// <param name="userName">The user name to add (either sam account name or distinguished name).</param>
      /// <param name="servers">A collection of server objects containing data
      ///  including name in local format or fqdn) to add the user to.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool AddUserToLocalAdmins(string userName, Dictionary<string, string> servers)
      {
         m_logger.StartFcnMsg("AddUserToLocalAdmins");

         try
         {
            // Only the dictionary keys, the server names, are used; the values are ignored.
            foreach (KeyValuePair<string, string> pair in servers)
            {
               // The loop stops at the first server that fails. Servers processed before it keep
               // the user in their local admin group, because nothing is rolled back.
               if (!m_adInterface.AddUserToLocalAdmins(userName, pair.Key))
               {
                  // The interface's error text is rethrown so that the catch below logs it and
                  // stores it in LastError on one path.
                  throw new System.Exception(m_adInterface.LastError);
               }
            }
            return true;
         }
         catch (System.Exception exc)
         {
            // Log this in the Log component.
            // 
            m_logger.ErrorMsg(exc.Message);
            LastError = exc.Message;

            return false;
         }
         finally
         {
            m_logger.EndFcnMsg("AddUserToLocalAdmins");
         }
      }

      /// <summary>
      /// This function checks the user group memberships to see if they are valid. Will retun false if a group is missing.
      /// </summary>
      /// <param name="userDn">The user distinguished name.</param>
      /// <param name="groupsNotFound">Outputs the required groups that were not found.</param>
      /// <returns>True if valid otherwise false.</returns>
      /// 
      public bool AreGroupMembershipsValid(string userDn, string password, ref List<string> groupsNotFound)
      {
         m_logger.StartFcnMsg("AreGroupMembershipsValid");
         // LastError is cleared up front so that, on success, it holds at most the "both groups"
         // warning set below.
         LastError = string.Empty;
         // The caller must pass a non-null list. Any previous contents are discarded.
         groupsNotFound.Clear();

         List<string> groupMemberships = m_adInterface.GetGroupMemberships(userDn, password);

         // An empty m_groupExchangeAdminRoles (FindProductInstalled not yet run) makes this check
         // depend on how IsInGroup treats that name. Run FindProductInstalled first.
         bool bInRequiredGroup = m_adInterface.IsInGroup(m_groupExchangeAdminRoles, groupMemberships);
         bool bInOrgMgmtGroup = m_adInterface.IsInGroup("Organization Management", groupMemberships);

         // Membership in either group is enough. Belonging to both still returns true, and the
         // warning is only placed in LastError for the caller to display.
         if (bInRequiredGroup && bInOrgMgmtGroup)
         {
            // User is in both groups (valid, but we recommend only 1 group)
            //
            LastError = string.Format(UserConfigDll.Resources.WarningBothRoleGroups, m_groupExchangeAdminRoles, "Organization Management");
         }
         else if (!bInRequiredGroup && !bInOrgMgmtGroup) 
         {
            // User is in neither group. This is invalid.
            // 
            groupsNotFound.Add(m_groupExchangeAdminRoles);
         }
         m_logger.EndFcnMsg("AreGroupMembershipsValid");
         
         // Only the product role group is ever reported as missing, never Organization Management,
         // even though membership in Organization Management alone also passes.
         return (groupsNotFound.Count <= 0);
         
      }

      /// <summary>
      ///  This function checks to see if the system has been configured correctly.
      /// </summary>
      /// <returns>True if it is configured otheriwse false.</returns>
      /// 
      public bool AreContentSubmittersValid()
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.AreContentSubmittersValid();
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function is used to change the password
      /// </summary>
      /// <param name="domain">The current user domain.</param>
      /// <param name="userDn">The user distinguished name.</param>
      /// <param name="oldPassword">The old password.</param>
      /// <param name="newPassword">The new password.</param>
      /// <returns>True if successfully contacted AD otherwise false. The returned object is valid if the function succeeds otherwise it is null.</returns>
      /// 
      public bool ChangePassword(string domain, string userDn, string oldPassword, string newPassword)
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.ChangePassword(domain, userDn, oldPassword, newPassword);
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function wipes out the password expired flag in AD.
      /// <param name="userDn">The distinguished name of the user account.</param>
      /// </summary>
      /// 
      public bool CheckAndSetPasswordExpiration(string userDn)
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.CheckAndSetPasswordExpiration(userDn);
         LastError = m_adInterface.LastError;
          return result;
      }

      /// <summary>
      /// Indicates if we're talking to a CAS or a Coexistence server instance.
      /// </summary>
      /// <param name="userName">- user name</param>
      /// <returns>True if configuring a multiple box setup (CAS/MBX or Coexistence).</returns>
      /// 
      public bool IsCoexistenceExchange(string userName)
      {
         // Call through to PsInterface.
         // 
         bool result = m_psInterface.IsCoexistenceExchange(userName);
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function checks if the content submitter group exists.
      /// </summary>
      /// <returns>True if the group exists or other false.</returns>
      /// 
      public bool ContentSubmittersGroupExists()
      {
         return m_adInterface.ContentSubmittersGroupExists();
      }

      /// <summary>
      /// This function adds the group content submitters.
      /// </summary>
      /// <returns>True if the group is successfully added or other false.</returns>
      /// 
      public bool CreateContentSubmittersGroup()
      {
         // Call through to ADInterface.
         // 
         Boolean result = m_adInterface.CreateContentSubmittersGroup();
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function creates a mailobject.
      /// </summary>
      /// <param name="database">The database name for the mail database.</param>
      /// <param name="userName">The new object user name.</param>
      /// <param name="smtpAddress">The SMTP address of the mailbox.</param>
      /// <returns>True if the object was successfully created otherwise false.</returns>
      /// 
      public bool CreateMailbox(string database, string userName, ref string smtpAddress)
      {
         // Call through to PsInterface.
         // 
         Boolean result = m_psInterface.CreateMailbox(database, userName, GetCurrentDomain(), ref smtpAddress);
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function adds the group exchange authorization.
      /// </summary>
      /// <returns>True if the group is successfully added or other false.</returns>
      /// 
      public bool CreateNWRoleGroup()
      {
         // Call through to PsInterface.
         // 
         Boolean result = m_psInterface.CreateNWRoleGroup();
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function creates a user.
      /// </summary>
      /// <param name="userName">The name of the new user.</param>
      /// <param name="password">The password of the new user.</param>
      /// <param name="samName">The SAM name of the user.</param>
      /// <param name="userDn">The distinghuished name of the user.</param>
      /// 
      public bool CreateUser(string userName, string password, ref string samName, ref string userDn)
      {
         // go to ADInterface.
         // 
         bool result = m_adInterface.CreateUser(userName, password, ref samName, ref userDn);
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function deletes the user.
      /// </summary>
      /// <param name="userName">The name of the user.</param>
      /// <returns>True if no error occurred othrwise false.</returns>
      /// 
      public bool DeleteUser(string userName)
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.DeleteUser(userName);
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function checks if the user has been created.
      /// </summary>
      /// <param name="userName">The name of the user.</param>
      /// <returns>True if the user exists otherwise false.</returns>
      /// 
      public bool DoesUserExist(string userName)
      {
         string samName = string.Empty;
         string userDn = string.Empty;

         // The out values are discarded; this overload only reports existence.
         return DoesUserExist(userName, ref samName, ref userDn);
      }

      /// <summary>
      /// This function checks if the user has been created.
      /// </summary>
      /// <param name="userName">The name of the user.</param>
      /// <param name="samName">The contains the SAM name after user is found.</param>
      /// <param name="userDn">The contains the User Distinguished Name after user is found.</param>
      /// <returns>True if the user exists otherwise false.</returns>
      /// 
      public bool DoesUserExist(string userName, ref string samName, ref string userDn)
      {
         bool result = m_adInterface.DoesUserExist(userName, ref samName, ref userDn);
         LastError = m_adInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function checks if the user mailbox has been created.
      /// </summary>
      /// <param name="userName">The name of the user.</param>
      /// <returns>True if the mailbox exists otherwise false.</returns>
      /// 
      public bool DoesUserMailboxExist(string userName)
      {
         // Call through to PsInterface.
         // 
         bool result = m_psInterface.DoesUserMailboxExist(userName);
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function cleans up the powershell objects. 
      /// </summary>
      public void Done()
      {
         // Done() may be called even when Init() failed or never ran, because every resource is
         // null-checked before release.
         if (m_psInterface != null)
         {
            m_psInterface.Done();
         }

         if (m_ieSecurity != null)
         {
            m_ieSecurity.Close();
         }

         // Logging ends last, so the cleanup calls above can still write to the log.
         m_logger.EndLogging();
      }

      /// <summary>
      /// Get the current domain name.
      /// </summary>
      /// <returns>The domain name.</returns>
      /// 
      public string GetCurrentDomain()
      {
         // Call through to ADInterface.
         // 
         return m_adInterface.CurrentDomain; 
      }

      /// <summary>
      /// This function returns the data stores on the server. Returned as a dictionary name and distinguished name.
      /// </summary>
      /// <returns>A dictionary of the data stores. Returns null if not successful.</returns>
      /// 
      public Dictionary<string, string> GetDatabases()
      {
         // Call through to PsInterface.
         // 
         Dictionary<string, string> result = m_psInterface.GetDatabases();
         LastError = m_psInterface.LastError;

         return result;
      }

      /// <summary>
      /// This function returns the Exchange Authorizer registry settings.
      /// </summary>
      /// <param name="username">Outputs the username preferred for configuring.</param>
      /// <param name="password">Outputs the password given for the user preferred for configuring.</param>
      /// <param name="domain">Outputs the domain the username should be used with.</param>
      /// <param name="serverName">The server whose registry is read.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool GetExchangeRegistryData(ref string username, ref string password, ref string domain, string serverName)
      {
         LastError = string.Empty;
         // The handle is kept outside the try so that the finally block can close the remote hive
         // on every exit path.
         RegistryKey rk_ForRemote = null;

         try
         {
            // This opens HKLM on the named server (this machine's own directly), so for another
            // server the remote registry must be reachable and the caller needs rights on it.
            rk_ForRemote = string.Equals(serverName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, serverName);
            RegistryKey regKey;
            // The product flag chooses which agent's key is read. Until FindProductInstalled has
            // run, the value is not "App Agent", so the NMM path is used.
            if (m_productName == "App Agent")
            {
               // CreateSubKey is used even for a read. It creates the key if it is missing and
               // needs write access; a missing key then shows up as a missing username instead of
               // a null key.
               regKey = rk_ForRemote.CreateSubKey(@"SOFTWARE\RENRILIO\DDBMSS\VSSClient");
            }
            else // NMM
            {
               regKey = rk_ForRemote.CreateSubKey(@"SOFTWARE\Legato\RalsaFen\VSSClient");


            }


            if (regKey == null)
            {
               throw new System.Exception(string.Format(UserConfigDll.Resources.CantAccessRegKey, m_productName));
            }

            // Get data from the registry.
            // 
            username = (string)regKey.GetValue(@"Exchange Username");

            // A missing or empty username means the account was never stored. In that case domain
            // and password are left untouched, and the specific "not registered" message is
            // returned instead of an exception text.
            if (string.IsNullOrEmpty(username))
            {
               LastError = UserConfigDll.Resources.ErrorNotRegistered;
               return false;
            }

            domain = (string)regKey.GetValue(@"Exchange Domain");
            // The password is stored as binary ciphertext written by SaveExchangeRegistryData. The
            // cast throws if the value has another type, and the catch below then reports it.
            byte[] data = (byte[])regKey.GetValue(@"Exchange Password");
            regKey.Close();

            // Finally, decrypt.
            // 
            NwEncrypt decrypt = new NwEncrypt();
            // Decryption must mirror the NwEncrypt.Encrypt call in SaveExchangeRegistryData;
            // changing either side breaks values already stored.
            password = decrypt.Decrypt(data);

            return true;
         }
         catch (System.Exception exc)
         {
            LastError = exc.Message;
            return false;
         }
         finally
         {
            if (rk_ForRemote != null)
            {
               rk_ForRemote.Close();
            }
         }
      }

      /// <summary>
      /// Gets the server distinguished name.
      /// </summary>
      /// <param name="serverName">The name of the server.</param>
      /// <returns>The distinguished name.</returns>
      /// 
      public string GetExchangeServerDistinguishedName(string serverName)
      {
         // Call through to PsInterface.
         // 
         string result = m_psInterface.GetExchangeServerDistinguishedName(serverName);
         LastError = m_psInterface.LastError;

         return result;
      }

      /// <summary>
      /// Gets a list of the exchange servers installed
      /// </summary>
      /// <returns>a list of the servers. Null if the list could not be acquired.</returns>
      /// 
      public List<string> GetExchangeServers()
      {
         // Call through to PsInterface.
         // 
         List<string> result = m_psInterface.GetExchangeServers();
         LastError = m_psInterface.LastError;

         return result;
      }

      /// <summary>
      /// Gets dictionary of the exchange servers installed.
      /// </summary>
      /// <returns>Dictionary of server names and distinguished names. Null if the list could not be acquired.</returns>
      /// 
      public Dictionary<string, string> GetServersDistinguishedNames()
      {
         // Call through to PsInterface.
         // 
         Dictionary<string, string> result = m_psInterface.GetServersDistinguishedNames();
         LastError = m_psInterface.LastError;

         return result;
      }

      /// <summary>
      /// This function returns the group memberships that the user should be a part of.
      /// </summary>
      /// <returns>The expected group memberships.</returns>
      /// 
      public List<string> GroupMemberships()
      {
         m_logger.StartFcnMsg("GroupMemberships");
         m_logger.DebugMsg("Required groups: ");


         // A new list is built on each call, so callers may modify it freely. It contains only the
         // product role group, not Organization Management.
         List<string> requiredGroups = new List<string>();
         requiredGroups.Add(m_groupExchangeAdminRoles);
         m_logger.DebugMsg("..." + m_groupExchangeAdminRoles);
        


         m_logger.EndFcnMsg("GroupMemberships");
         return requiredGroups;
      }

      /// <summary>
      /// Initializes the powershell process.
      /// </summary>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool Init()
      {
         m_logger.StartFcnMsg("UserConfig Init");
         bool result = false;

         try
         {
            // Create and initialize PsInterface, needed first to get 
            // m_exchangeVersion so we can create the correct ADInterface.
            //
            m_psInterface = new PsInterface(ref m_logger);
            // PsInterface must come first because reading ExchangeVersion here detects the
            // version, and PsInterface.Init needs it. If detection throws, the catch returns false
            // and m_adInterface stays null.
            result = m_psInterface.Init(ExchangeVersion);

            // ADInterface is created only when PowerShell initialization succeeded. After a
            // failure, every AD pass-through would hit a null reference.
            if (result == true)
            {
               m_adInterface = new ADInterface(ref m_logger);
               result = m_adInterface.Init();
            }
            // IsInitialized becomes true only when both interfaces initialized. Failures inside
            // the interfaces return false without going through SetErrorMsg.
            m_isInitialized = result;
            return result;
         }
         catch (System.Exception exc)
         {
            // Just do a quick check to provide more info about the problem.
            // 
            SetErrorMsg("EXCEPTION: In Init(): " + exc.Message);
            return false;
         }
         finally
         {
            m_logger.EndFcnMsg("UserConfig Init");
         }
      }

      /// <summary>
      /// Indicates if we're talking to a CAS or an Exchange server instance.
      /// </summary>
      public bool IsCAS()
      {
         // Call through to PsInterface.
         // 
         bool result = m_psInterface.IsCAS();
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function checks if the user is a local admin.
      /// </summary>
      /// <returns>True if the user is otherwise false.</returns>
      /// 
      public Boolean IsUserLocalAdmin()
      {
         // Call through to ADInterface.
         // 
         return m_adInterface.IsUserLocalAdmin();
      }

      /// <summary>
      /// Determines if specified user is a local admin on specified server.
      /// </summary>
      /// <param name="samName">The SAM name for the user.</param>
      /// <param name="serverName">The server name - preferably the fully qualified domain name.</param>
      /// <returns>True if user is local admin.</returns>
      /// 
      public Boolean IsUserLocalAdminOfServer(string samName, string serverName)
      {
         // Call through to ADInterface.
         // 
         return m_adInterface.IsUserLocalAdminOfServer(samName, serverName);
      }

      /// <summary>
      /// Determines if the password entered is valid.
      /// </summary>\
      /// <param name="password">The new password.</param>
      /// <param name="confirmingPassword">The new password you are confirming.</param>
      /// <returns>True if the password is acceptable otherwise false.</returns>
      /// 
      public bool IsPasswordAcceptable(string password, string confirmingPassword)
      {
         m_logger.StartFcnMsg("IsPasswordAcceptable");
         bool bPasswordOk = true;

         // Only emptiness is checked here. Complexity and length rules are left to AD when the
         // password is set.
         if (password.Length < 1)
         {
            // No password specified.
            // 
            SetErrorMsg("A password is required.");
            bPasswordOk = false;
         }

         if (bPasswordOk)
         {
            // The comparison is case-sensitive (ignoreCase is false), so "Abc" and "abc" do not
            // match.
            if (String.Compare(password, confirmingPassword, false) != 0)
            {
               SetErrorMsg("Passwords do not match.");
               return false;
            }
         }

         // On success, LastError is cleared so that a message from an earlier call does not
         // linger.
         if (bPasswordOk)
         {
            m_logger.InfoMsg("Password is valid.");
            LastError = string.Empty;
         }

         m_logger.EndFcnMsg("IsPasswordAcceptable");
         return bPasswordOk;
      }

      /// <summary>
      /// This function determines if the password for the user is valid.
      /// </summary>
      /// <param name="samName">The SAM Name for the user (the actual user name).</param>
      /// <param name="password">The password.</param>
      /// <returns>True if valid otherwise false.</returns>
      /// 
      public bool IsPasswordValid(string samName, string password)
      {
         // Call through to ADInterface.
         // 
         return m_adInterface.IsPasswordValid(samName, password);
      }


      /// <summary>
      /// Adds formatted (with current time and loglevel designation) ERROR message to log file.
      /// </summary> 
      /// 
      public void LogErrorMsg(string msg)
      {
         m_logger.ErrorMsg(msg);
      }

      /// <summary>
      /// Adds formatted (with current time and loglevel designation) INFO message to log file.
      /// </summary> 
      /// 
      public void LogInfoMsg(string msg)
      {
         m_logger.InfoMsg(msg);
      }

      /// <summary>
      /// Adds formatted (with current time and loglevel designation) WARNING message to log file.
      /// </summary> 
      /// 
      public void LogWarningMsg(string msg)
      {
         m_logger.WarningMsg(msg);
      }

      /// <summary>
      /// This function checks if the group NW role exists.
      /// </summary>
      /// <returns>True if the group exists or other false.</returns>
      /// 
      public bool NWRoleGroupExists()
      {
         // Call through to PsInterface.
         // 
         bool result = m_psInterface.NWRoleGroupExists();
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function will remove the user's mailbox.
      /// </summary>
      /// <param name="userName">The name of the user.</param>
      /// <returns>True if it was removed or otherwise false.</returns>
      /// 
      public bool RemoveMailbox(string userName)
      {
         // Call through to PsInterface.
         // 
         bool result = m_psInterface.RemoveMailbox(userName);
         LastError = m_psInterface.LastError;
         return result;
      }

      /// <summary>
      /// This function removes the user from the server's local admin group.
      /// </summary>
      /// <param name="userName">The user name (domain prepended if entered).</param>
      /// <param name="serverName">The exchange server.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool RemoveUserFromLocalAdmins(string userName, string serverName)
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.RemoveUserFromLocalAdmins(userName, serverName);
         LastError = m_adInterface.LastError; ;
         return result;
      }

      /// <summary>
      /// This function removes the user from all groups and adds back the default ones.
      /// </summary>
      /// <param name="userDn">The user distinguished name.</param>
      /// <param name="password">The user password.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool ResetGroups(string userDn, string password)
      {
         return m_adInterface.ResetGroups(userDn, password);
      }


      /// <summary>
      /// This function sets the registry settings for the UPN name and password.
      /// </summary>
      /// <param name="username">The preferred account username. Example LAB\administrator.</param>
      /// <param name="password">The password.</param>
      /// <param name="domain">The username domain.</param>
      /// <param name="serverName">The server name.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      /// 
      public bool SaveExchangeRegistryData(string username, string password, string domain, string serverName)
      {
         LastError = string.Empty;
         // This follows the same open, choose-key and close pattern as GetExchangeRegistryData,
         // and both must use identical paths and value names.
         RegistryKey rk_ForRemote = null;

         try
         {
            rk_ForRemote = string.Equals(serverName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, serverName);
            RegistryKey regKey;

            // Both methods must make the same product choice, or the values are saved under one
            // agent's key and read from the other's.
            if (m_productName == "App Agent")
            {
               regKey = rk_ForRemote.CreateSubKey(@"SOFTWARE\RENRILIO\DDBMSS\VSSClient");
            }
            else // NMM
            {
               regKey = rk_ForRemote.CreateSubKey(@"SOFTWARE\Legato\RalsaFen\VSSClient");
            }
            
            if (regKey == null)
            {
               throw new System.Exception(string.Format(UserConfigDll.Resources.CantAccessRegKey, m_productName));
            }

            // Set the username & domain values. 
            // 
            regKey.SetValue(@"Exchange Username", username);
            // Username and domain are written before encryption. If encryption throws, the key is
            // left holding a new username with the old password.
            regKey.SetValue(@"Exchange Domain", domain);

            // Encrypt the password for saving.
            // 
            NwEncrypt encrypt = new NwEncrypt();
            byte[] data = encrypt.Encrypt(password);

            // The value is stored as REG_BINARY so that GetExchangeRegistryData's byte[] cast
            // succeeds.
            regKey.SetValue(@"Exchange Password", data, RegistryValueKind.Binary);
            regKey.Close();

            return true;
         }
         catch (System.Exception exc)
         {
            LastError = exc.Message;
            return false;
         }
         finally
         {
            if (rk_ForRemote != null)
            {
               rk_ForRemote.Close();
            }
         }
      }

      /// <summary>
      /// This function checks if the security group exists.
      /// </summary>
      /// <param name="groupName">The name of the group.</param>
      /// <returns>True if the group exists or otherwise false.</returns>
      /// 
      public bool SecurityGroupExists(string groupName)
      {
         // Call through to ADInterface.
         // 
         return m_adInterface.SecurityGroupExists(groupName);
      }

      /// <summary>
      /// Converts the current m_exchangeVersion value to a string.
      /// </summary>
      public string GetExchangeVersionString()
      {
        return GetExchangeVersionString(m_exchangeVersion);
      }

      /// <summary>
      /// Converts exchangeVersion enumeration to a string.
      /// </summary>
      public static string GetExchangeVersionString(Constants.ExchangeVersion exchangeVersion)
      {
         string exchangeVersionString = string.Empty;

         switch (exchangeVersion)
         {
            case Constants.ExchangeVersion.ver2010:
               exchangeVersionString = "2010";
               break;
            case Constants.ExchangeVersion.ver2013:
               exchangeVersionString = "2013";
               break;
            case Constants.ExchangeVersion.ver2016:
               exchangeVersionString = "2016";
               break;
            case Constants.ExchangeVersion.ver2019:
               exchangeVersionString = "2019";
               break;
            default:
               exchangeVersionString = "Unknown";
               break;
         }
         return exchangeVersionString;
      }

      /// <summary>
      /// Converts version string to ExchangeVersion enumeration.
      /// </summary>
      public static Constants.ExchangeVersion GetExchangeVersion(string versionString)
      {
         Constants.ExchangeVersion exchangeVersion = Constants.ExchangeVersion.verNone;
         // A substring match is used, so a full build string such as "15.1.2507.6" maps to 2016.
         // Any string containing "14." maps to 2010 before the 15.x checks run.
         if (versionString.Contains("14."))
         {
            exchangeVersion = Constants.ExchangeVersion.ver2010;
         }
         else if (versionString.Contains("15.0"))
         {
            exchangeVersion = Constants.ExchangeVersion.ver2013;
         }
         else if (versionString.Contains("15.1"))
         {
            exchangeVersion = Constants.ExchangeVersion.ver2016;
         }
         else if (versionString.Contains("15.2"))
         {
            exchangeVersion = Constants.ExchangeVersion.ver2019;
         }
         // Strings that match none of the patterns return verNone. A null string throws.
         return exchangeVersion;
      }

      /// <summary>
      /// Determines which product is installed and the matching admin roles group name.
      /// </summary>
      public static void FindProductInstalled()
      {

         // determine if its a NMM or MSS install
         //

         RegistryKey regKey;
         // The presence of the DDBMSS key alone decides the product; its contents are not read.
         // The key is checked on the local machine only, even when other methods target a remote
         // server.
         regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RENRILIO\DDBMSS");

         if (regKey != null)
         {
            // MSS product installed
            //
            m_productName = "App Agent";

         }
         else // NMM 
         {
            m_productName = "NMM";
         }

         // For example, the App Agent product yields "RENRILIO App Agent Exchange Admin Roles".
         m_groupExchangeAdminRoles = string.Format("RENRILIO {0} Exchange Admin Roles", m_productName);
      }

      /// <summary>
      /// This function adds a pattern to the IE trusted zone.
      /// </summary>
      /// <param name="zonePattern">The wildcard string pattern.</param>
      /// <returns>NO_ERROR (0) if no error occurs otherwise return code.</returns>
      /// 
      private Int32 AddToIETrustedZone(string zonePattern)
      {
         // The IE security object is created lazily on first use and released in Done().
         if (m_ieSecurity == null)
         {
            m_ieSecurity = new IESecurity();
         }

         return m_ieSecurity.AddToTrustedZone(zonePattern);
      }

      /// <summary>
      /// Determines the Exchange version info: <MajorVersion>.<MinorVersion>.<some other numbers>
      /// </summary>\
      private void GetExchangeVersionInfo()
      {
         // Check to make sure we haven't already acquired this...
         // 
         if (m_exchangeVersion != Constants.ExchangeVersion.verNone)
         {
            // We've already got the version, no need to do it again...
            // 
            return;
         }

         m_logger.InfoMsg("Checking Exchange Version");
         int majorVersion = 0;
         int minorVersion = 0;
         try
         {
            // Check for version 2010 (v14)...
            // 
            majorVersion = GetExchangeMajorVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v14\Setup");

            if (majorVersion == 14)
            {
               m_exchangeVersion = Constants.ExchangeVersion.ver2010;

               // The minor version is read only so that it can be logged; 2010 is decided by the
               // major version alone.
               minorVersion = GetExchangeMinorVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v14\Setup");
               return;
            }

            // Check for version 15 (v15)...
            // 
            majorVersion = GetExchangeMajorVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v15\Setup");

            if (majorVersion == 15)
            {
               // All v15 releases share one key, and the minor number separates them: 0 is 2013, 1
               // is 2016 and 2 is 2019.
               minorVersion = GetExchangeMinorVersion(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ExchangeServer\v15\Setup");
               if (minorVersion == 0)
               {
                  m_exchangeVersion = Constants.ExchangeVersion.ver2013;
               }
               else if (minorVersion == 1)
               {
                  m_exchangeVersion = Constants.ExchangeVersion.ver2016;
               }
               else if (minorVersion == 2)
               {
                  m_exchangeVersion = Constants.ExchangeVersion.ver2019;
               }
               // The method returns even for an unrecognized minor number, leaving verNone instead
               // of throwing.
               return;
            }
         }
         finally
         {
            // The finally block logs whatever was found on every path, including the failure path
            // that throws below.
            m_logger.InfoMsg(string.Format("....Exchange Version: {0}", GetExchangeVersionString()));
            m_logger.InfoMsg(string.Format("....Exchange Major Version: {0}", majorVersion));
            m_logger.InfoMsg(string.Format("....Exchange Minor Version: {0}", minorVersion));
         }

         // If we didn't return above, it means we couldn't find the version info - fail!
         // 
         throw new System.Exception("This is not Exchange server or an incompatible version was found.");
      }

      /// <summary>
      /// Reads the Exchange Major Version registry key value on this computer.
      /// </summary>
      /// <param name="exchangeRegPath">Path to the Exchange Setup registry key.</param>
      /// <returns>Exchange Setup Major Version if registry key value found otherwise 0.</returns>
      /// 
      private Int32 GetExchangeMajorVersion(string exchangeRegPath)
      {
         return GetRegistryKeyInt(exchangeRegPath, "MsiProductMajor");
      }

      /// <summary>
      /// Reads the Exchange Minor Version registry key value on this computer.
      /// </summary>
      /// <param name="exchangeRegPath">Path to the Exchange Setup registry key.</param>
      /// <returns>Exchange Setup Minor Version if registry key value found otherwise 0.</returns>
      /// 
      private Int32 GetExchangeMinorVersion(string exchangeRegPath)
      {
         return GetRegistryKeyInt(exchangeRegPath, "MsiProductMinor");
      }

      /// <summary>
      /// Reads the registry key on this computer and returns it as a 32-bit integer value.
      /// </summary>
      /// <param name="regKeyPath">Path to the registry key value.</param>
      /// <param name="regValName">Registry value name.</param>
      /// <returns>Registry value as an Int32 if registry key value found otherwise 0.</returns>
      /// 
      private Int32 GetRegistryKeyInt(string regKeyPath, string regValName)
      {
         Int32 regKeyValue = 0;
         // Registry.GetValue returns null when the key is absent and the supplied default 0 when
         // only the value is absent. Both cases read as 0.
         object regValue = Registry.GetValue(regKeyPath, regValName, 0);
         if (regValue != null)
         {
            // Int32.Parse throws on a value that is not numeric text. The exception propagates to
            // the version detection and then to Init().
            regKeyValue = Int32.Parse(regValue.ToString());
         }
         
         return regKeyValue;
      }


      /// <summary>
      /// Enables a user account in the domain.
      /// </summary>
      /// <param name="userName">The name of the user or group.</param>
      /// <returns>True if no error occurred otherwise false.</returns>
      ///
      public bool EnableUser(string userName)
      {
         // Call through to ADInterface.
         // 
         bool result = m_adInterface.EnableUser(userName);

         LastError = m_adInterface.LastError; ; ;
         return result;
      }

      /// <summary>
      /// This function removes a pattern from the IE trusted zone.
      /// </summary>
      /// <param name="zonePattern">The wildcard string pattern.</param>
      /// <returns>True if no error occured otherwise false.</returns>
      /// 
      private bool RemoveFromIETrustedZone(string zonePattern)
      {
         if (m_ieSecurity == null)
         {
            m_ieSecurity = new IESecurity();
         }

         return m_ieSecurity.RemoveFromTrustedZone(zonePattern);
      }

      /// <summary>
      /// This function removes the trusted sites from the list.
      /// </summary>
      /// <param name="sitePattern">The site url.</param>
      /// 
      private bool RemoveTrustedSite(string sitePattern)
      {
         m_logger.InfoMsg("Removing from IE Trusted Zone: " + sitePattern);
         if (RemoveFromIETrustedZone(sitePattern))
         {
            // No Error.
            // 
            m_logger.InfoMsg(string.Format(UserConfigDll.Resources.InfoSiteRemoved, sitePattern));
            return true;
         }

         m_logger.WarningMsg(string.Format(UserConfigDll.Resources.WarningRemovalFailed, sitePattern));               
         return false;
      }


      /// <summary>
      /// This functions sets the error message.
      /// </summary>
      /// <param name="errMsg">The error message.</param>
      /// 
      private void SetErrorMsg(string errMsg)
      {
         m_logger.ErrorMsg(errMsg);
         LastError = errMsg;
      }

      /// <summary>
      /// This function is called to set a website in the IE trusted zone.
      /// </summary>
      /// <param name="sitePattern">The URL.</param>
      /// <returns>True if no error occured otherwise false.</returns>
      /// 
      private bool SetTrustedSite(string sitePattern)
      {
         m_logger.InfoMsg("Adding to IE Trusted Zone: " + sitePattern);
         Int32 retcode = AddToIETrustedZone(sitePattern);


         if (retcode == 0)
         {
            // No Error.
            // 
            m_logger.InfoMsg(string.Format(UserConfigDll.Resources.InfoSiteAdded, sitePattern));
            return true;
         }

         // E_FAIL and the HRESULT form of ERROR_FILE_EXISTS are both treated as "already in zone".
         // They still return false, so callers cannot tell this case from a failure by the result
         // alone.
         if ((retcode == unchecked((Int32)0x80004005)) || (retcode == HR_FILE_EXISTS))
         {
            // URL already in zone.
            // 
            m_logger.InfoMsg(string.Format(UserConfigDll.Resources.InfoSiteAlreadyPresent, sitePattern));
            return false;
         }

         // Problem with the IE.
         // 
         m_logger.WarningMsg(string.Format(UserConfigDll.Resources.WarningIETrustedZone, sitePattern, retcode));
         return false;
      }
   } // class UserConfig
}

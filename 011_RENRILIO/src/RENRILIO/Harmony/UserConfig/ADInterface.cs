using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using BreadCrumbGenerator;

namespace RENRILIO.Harmony.UserConfig
{
   /// <summary>
   /// The Active Directory side of the configuration: users, group memberships, "password never
   /// expires", the local Administrators group and the ContentSubmitters group. The directory is
   /// the one named by USERCONFIG_LDAP (LDAP://host:port/DC=...), bound as USERCONFIG_LDAP_USER;
   /// without it, the current domain (LDAP://RootDSE) with the current credentials.
   /// </summary>
   public class ADInterface
   {
      private const int UF_ACCOUNTDISABLE = 0x2;
      private const int UF_NORMAL_ACCOUNT = 0x200;
      private const int UF_DONT_EXPIRE_PASSWD = 0x10000;
      private const string CONTENT_SUBMITTERS = "ContentSubmitters";

      private Logger m_logger;
      private string m_server;
      private string m_domainDn;
      private string m_user = Environment.GetEnvironmentVariable("USERCONFIG_LDAP_USER");
      private string m_password = Environment.GetEnvironmentVariable("USERCONFIG_LDAP_PASSWORD");

      /// <summary>
      /// The text of the most recent failure.
      /// </summary>
      public string LastError { get; private set; }

      /// <summary>
      /// The DNS name of the domain, e.g. lab.local.
      /// </summary>
      public string CurrentDomain { get; private set; }

      public ADInterface(ref Logger logger)
      {
         m_logger = logger;
      }

      /// <summary>
      /// Finds the domain and binds to it once, so a wrong address or credentials fail here.
      /// </summary>
      public bool Init()
      {
         m_logger.StartFcnMsg("ADInterface.Init");
         try
         {
            string path = Environment.GetEnvironmentVariable("USERCONFIG_LDAP");
            if (string.IsNullOrEmpty(path))
            {
               m_server = "LDAP://";
               m_domainDn = (string)Entry("RootDSE").Properties["defaultNamingContext"].Value;
            }
            else
            {
               m_server = path.Substring(0, path.LastIndexOf('/') + 1);
               m_domainDn = path.Substring(path.LastIndexOf('/') + 1);
            }
            new DirectorySearcher(Entry(m_domainDn), "(objectClass=*)", new string[0], SearchScope.Base).FindOne();
            CurrentDomain = string.Join(".", m_domainDn.Split(',').Select(p => p.Substring(p.IndexOf('=') + 1)));
            m_logger.InfoMsg("Active Directory domain: " + CurrentDomain);
            return true;
         }
         catch (Exception exc)
         {
            return Fail(exc.Message);
         }
         finally
         {
            m_logger.EndFcnMsg("ADInterface.Init");
         }
      }

      public bool AddUserToGroups(string userDn)
      {
         return Try("AddUserToGroups", () => AddMember(FindGroup(UserConfig.GroupExchangeAdminRoles), userDn));
      }

      /// <summary>
      /// The local Administrators group of a server is, in this directory, the domain's Builtin
      /// Administrators group (the Exchange server is the domain controller).
      /// </summary>
      public bool AddUserToLocalAdmins(string userName, string serverName)
      {
         return Try("AddUserToLocalAdmins " + serverName, () => AddMember(LocalAdmins(), DnOf(FindUser(userName).Path)));
      }

      public bool AreContentSubmittersValid()
      {
         SearchResult group = Search("(&(objectClass=group)(cn=" + CONTENT_SUBMITTERS + "))");
         List<string> members = group == null ? new List<string>() : group.Properties["member"].Cast<object>().Select(m => m.ToString().ToUpper()).ToList();
         if (members.Contains(DnOf(LocalAdmins().Path).ToUpper()) && members.Contains(DnOf(FindGroup("Exchange Servers").Path).ToUpper()))
         {
            return true;
         }
         return Fail(UserConfigDll.Resources.ErrorMissingContentSubmittersPermissions);
      }

      /// <summary>
      /// Changes the password as the user, bound with the old one.
      /// </summary>
      public bool ChangePassword(string domain, string userDn, string oldPassword, string newPassword)
      {
         return Try("ChangePassword", () =>
         {
            DirectoryEntry user = new DirectoryEntry(m_server + DnOf(FindUser(userDn).Path), DnOf(FindUser(userDn).Path), oldPassword, AuthenticationTypes.None);
            user.Properties["userPassword"].Value = newPassword;
            user.CommitChanges();
         });
      }

      public bool CheckAndSetPasswordExpiration(string userDn)
      {
         return Try("CheckAndSetPasswordExpiration", () => SetFlags(FindUser(userDn), UF_DONT_EXPIRE_PASSWD, 0));
      }

      public bool ContentSubmittersGroupExists()
      {
         return SecurityGroupExists(CONTENT_SUBMITTERS);
      }

      /// <summary>
      /// Creates the ContentSubmitters group; its members Administrators and Exchange Servers stand
      /// for the full-control entries of its ACL.
      /// </summary>
      public bool CreateContentSubmittersGroup()
      {
         return Try("CreateContentSubmittersGroup", () =>
         {
            DirectoryEntry group = Entry("CN=Users," + m_domainDn).Children.Add("CN=" + CONTENT_SUBMITTERS, "group");
            group.Properties["objectClass"].Value = "group";
            group.Properties["sAMAccountName"].Value = CONTENT_SUBMITTERS;
            group.Properties["groupType"].Value = unchecked((int)0x80000002).ToString();
            group.Properties["member"].Add(DnOf(LocalAdmins().Path));
            group.Properties["member"].Add(DnOf(FindGroup("Exchange Servers").Path));
            group.CommitChanges();
         });
      }

      /// <summary>
      /// Creates an enabled user in CN=Users whose password never expires. The SAM name is the
      /// user name without blanks, at most 20 characters.
      /// </summary>
      public bool CreateUser(string userName, string password, ref string samName, ref string userDn)
      {
         string sam = userName.Replace(" ", "");
         sam = sam.Substring(0, Math.Min(sam.Length, 20));
         if (Search("(&(objectClass=user)(cn=" + userName + "))") != null)
         {
            return Fail(string.Format(UserConfigDll.Resources.ErrorDuplicateUserName, userName));
         }
         if (Search("(&(objectClass=user)(sAMAccountName=" + sam + "))") != null)
         {
            return Fail(string.Format(UserConfigDll.Resources.ErrorDuplicateSamName, sam));
         }
         string dn = string.Empty;
         bool result = Try("CreateUser", () =>
         {
            DirectoryEntry user = Entry("CN=Users," + m_domainDn).Children.Add("CN=" + userName, "user");
            user.Properties["objectClass"].Value = "user";
            user.Properties["sn"].Value = userName;
            user.Properties["sAMAccountName"].Value = sam;
            user.Properties["userPrincipalName"].Value = sam + "@" + CurrentDomain;
            user.Properties["userPassword"].Value = password;
            user.Properties["userAccountControl"].Value = (UF_NORMAL_ACCOUNT | UF_DONT_EXPIRE_PASSWD).ToString();
            user.CommitChanges();
            dn = DnOf(user.Path);
         });
         samName = sam;
         userDn = dn;
         return result;
      }

      public bool DeleteUser(string userName)
      {
         return Try("DeleteUser", () =>
         {
            DirectoryEntry user = FindUser(userName);
            string dn = DnOf(user.Path);
            Entry(dn.Substring(dn.IndexOf(',') + 1)).Children.Remove(user);
         });
      }

      /// <summary>
      /// Looks the user up by SAM name or common name.
      /// </summary>
      public bool DoesUserExist(string userName, ref string samName, ref string userDn)
      {
         LastError = string.Empty;
         SearchResult user = Search("(&(objectClass=user)(|(sAMAccountName=" + userName + ")(cn=" + userName + ")))");
         if (user == null)
         {
            return false;
         }
         samName = user.Properties["sAMAccountName"][0].ToString();
         userDn = DnOf(user.Path);
         return true;
      }

      public bool EnableUser(string userName)
      {
         return Try("EnableUser", () => SetFlags(FindUser(userName), 0, UF_ACCOUNTDISABLE));
      }

      /// <summary>
      /// The names of the groups the user is a member of, read bound as the user.
      /// </summary>
      public List<string> GetGroupMemberships(string userDn, string password)
      {
         List<string> groups = new List<string>();
         Try("GetGroupMemberships", () =>
         {
            DirectoryEntry root = new DirectoryEntry(m_server + m_domainDn, userDn, password, AuthenticationTypes.None);
            foreach (SearchResult group in new DirectorySearcher(root, "(&(objectClass=group)(member=" + userDn + "))").FindAll())
            {
               groups.Add(group.Properties["cn"][0].ToString());
            }
         });
         return groups;
      }

      public bool IsInGroup(string groupName, List<string> groups)
      {
         return groups.Exists(g => string.Equals(g, groupName, StringComparison.OrdinalIgnoreCase));
      }

      /// <summary>
      /// True if the account running the tool is an administrator.
      /// </summary>
      public bool IsUserLocalAdmin()
      {
         return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
      }

      public bool IsUserLocalAdminOfServer(string samName, string serverName)
      {
         DirectoryEntry user = FindUser(samName);
         return user != null && Member(LocalAdmins(), DnOf(user.Path)) != null;
      }

      /// <summary>
      /// True if the directory accepts a bind as the user with this (non-empty) password.
      /// </summary>
      public bool IsPasswordValid(string samName, string password)
      {
         DirectoryEntry user = FindUser(samName);
         if (user == null || string.IsNullOrEmpty(password))
         {
            return false;
         }
         return Try("IsPasswordValid", () => new DirectorySearcher(new DirectoryEntry(m_server + m_domainDn, DnOf(user.Path), password, AuthenticationTypes.None),
            "(objectClass=*)", new string[0], SearchScope.Base).FindOne());
      }

      public bool RemoveUserFromLocalAdmins(string userName, string serverName)
      {
         return Try("RemoveUserFromLocalAdmins " + serverName, () => RemoveMember(LocalAdmins(), DnOf(FindUser(userName).Path)));
      }

      /// <summary>
      /// Removes the user from every domain group (the Builtin groups stand for servers' local
      /// groups and are kept) and adds back the required ones.
      /// </summary>
      public bool ResetGroups(string userDn, string password)
      {
         foreach (string name in GetGroupMemberships(userDn, password))
         {
            DirectoryEntry group = FindGroup(name);
            if (DnOf(group.Path).IndexOf(",CN=Builtin,", StringComparison.OrdinalIgnoreCase) < 0 &&
               !Try("ResetGroups " + name, () => RemoveMember(group, userDn)))
            {
               return false;
            }
         }
         return AddUserToGroups(userDn);
      }

      public bool SecurityGroupExists(string groupName)
      {
         return Search("(&(objectClass=group)(cn=" + groupName + "))") != null;
      }

      private void AddMember(DirectoryEntry group, string memberDn)
      {
         if (Member(group, memberDn) == null)
         {
            group.Properties["member"].Add(memberDn);
            group.CommitChanges();
         }
      }

      /// <summary>
      /// The DN of an ADsPath: LDAP://server/DN or, bound serverless, LDAP://DN.
      /// </summary>
      private static string DnOf(string path)
      {
         string rest = path.Substring("LDAP://".Length);
         int slash = rest.IndexOf('/');
         return (slash >= 0 && rest.IndexOf('=') > slash) ? rest.Substring(slash + 1) : rest;
      }

      private DirectoryEntry Entry(string dn)
      {
         return m_user == null ? new DirectoryEntry(m_server + dn) : new DirectoryEntry(m_server + dn, m_user, m_password, AuthenticationTypes.None);
      }

      private bool Fail(string message)
      {
         m_logger.ErrorMsg(message);
         LastError = message;
         return false;
      }

      private DirectoryEntry FindGroup(string name)
      {
         SearchResult group = Search("(&(objectClass=group)(cn=" + name + "))");
         if (group == null)
         {
            throw new Exception("Group '" + name + "' not found in Active Directory.");
         }
         return Entry(DnOf(group.Path));
      }

      /// <summary>
      /// The user by distinguished name, SAM name or common name; null if there is none.
      /// </summary>
      private DirectoryEntry FindUser(string name)
      {
         SearchResult user = name.Contains("=")
            ? new DirectorySearcher(Entry(name), "(objectClass=user)", new string[0], SearchScope.Base).FindOne()
            : Search("(&(objectClass=user)(|(sAMAccountName=" + name + ")(cn=" + name + ")))");
         return user == null ? null : Entry(DnOf(user.Path));
      }

      private DirectoryEntry LocalAdmins()
      {
         return Entry("CN=Administrators,CN=Builtin," + m_domainDn);
      }

      /// <summary>
      /// The group's stored member value naming this DN (names compare ignoring case); null if none.
      /// </summary>
      private static object Member(DirectoryEntry group, string memberDn)
      {
         return group.Properties["member"].Cast<object>().FirstOrDefault(m => string.Equals(m.ToString(), memberDn, StringComparison.OrdinalIgnoreCase));
      }

      /// <summary>
      /// Removes the group's stored value naming this member (names compare ignoring case).
      /// </summary>
      private static void RemoveMember(DirectoryEntry group, string memberDn)
      {
         group.Properties["member"].Remove(Member(group, memberDn) ?? memberDn);
         group.CommitChanges();
      }

      private SearchResult Search(string filter)
      {
         return new DirectorySearcher(Entry(m_domainDn), filter).FindOne();
      }

      private void SetFlags(DirectoryEntry user, int set, int clear)
      {
         int flags = Convert.ToInt32(user.Properties["userAccountControl"].Value);
         if (((flags | set) & ~clear) != flags)
         {
            user.Properties["userAccountControl"].Value = (((flags | set) & ~clear)).ToString();
            user.CommitChanges();
         }
      }

      private bool Try(string what, Action action)
      {
         m_logger.StartFcnMsg(what);
         try
         {
            LastError = string.Empty;
            action();
            return true;
         }
         catch (Exception exc)
         {
            return Fail(what + ": " + exc.Message);
         }
         finally
         {
            m_logger.EndFcnMsg(what);
         }
      }
   }
}

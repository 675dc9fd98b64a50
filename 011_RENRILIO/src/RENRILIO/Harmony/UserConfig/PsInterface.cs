/*
 * Wraps a local PowerShell runspace that opens a Kerberos remote session to the local Exchange
 * server and runs Exchange cmdlets for mailboxes, role groups, databases and servers. Init must
 * run first: it stores the target Exchange version, opens the runspace, checks the PowerShell
 * version and execution policy, creates and imports the remote session, and runs a test cmdlet.
 * Every later call builds a new pipeline on that shared runspace. Success is judged by
 * CheckInvoke, which reads the pipeline's error stream rather than relying on exceptions. Failures
 * are reported through LastError, filled by CheckInvoke or ProcessError, and Done closes the
 * runspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using UserConfigDll;
using System.Collections;
using System.Net.NetworkInformation;
using BreadCrumbGenerator;


namespace RENRILIO.Harmony.UserConfig
{
  public class PsInterface
  {
    /// <summary>
    /// Configuration used to create m_run_space in InitExchangeRemote.
    /// </summary>
    private System.Management.Automation.Runspaces.RunspaceConfiguration m_rs_config;

    /// <summary>
    /// Shared runspace that every pipeline is created on; it stays null until Init succeeds far
    /// enough to create it, so callers must run Init before any cmdlet method.
    /// </summary>
    private System.Management.Automation.Runspaces.Runspace m_run_space;

    /// <summary>
    /// Session object returned by new-pssession in InitiateRemoteSession and handed to
    /// import-pssession in ImportSession.
    /// </summary>
    private PSObject m_remote_session;

    /// <summary>
    /// Version passed to Init; GetServersDistinguishedNames and IsCoexistenceExchange compare
    /// server and mailbox versions against it.
    /// </summary>
    private Constants.ExchangeVersion m_exchangeVersion;

    private Logger m_logger;
 

    /// <summary>
    /// Text of the most recent failure. CheckInvoke clears it at the start of each check, so it
    /// describes only the latest checked pipeline or caught exception.
    /// </summary>
    public string LastError { get; private set; }

    /// <summary>
    /// Keeps the caller's logger, which every method uses to log function entry and exit.
    /// </summary>
    public PsInterface(ref Logger logger)
    {
      m_logger = logger;
    }

    /// <summary>
    /// Assigns a management role to a user with New-ManagementRoleAssignment. It returns true only
    /// when the cmdlet wrote nothing to the error stream. Exceptions are turned into LastError and
    /// a false result.
    /// </summary>
    public bool AddManagementRole(string userName, string newRole)
    {
      m_logger.StartFcnMsg("AddManagementRole");
      try
      {
        m_logger.DebugMsg(string.Format("New-ManagementRoleAssignment -Role \"{0}\" -User \"{1}\"", newRole, userName));
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("New-ManagementRoleAssignment");
        command.Parameters.Add("Role", newRole);
        command.Parameters.Add("User", userName);
        return InvokeCommand(pipeline, command);
      }
      catch (Exception ex)
      {
        ProcessError(ex);
        return false;
      }
      finally
      {
        m_logger.EndFcnMsg("AddManagementRole");
      }
    }

    /// <summary>
    /// Enables a mailbox for an existing user. The primary SMTP address is built from the user name
    /// with all whitespace removed, followed by "@" and the domain, so "sales team" becomes
    /// "salesteam@" plus the domain. That address is written to smtpAddress before the cmdlet runs,
    /// so it is set even when the call fails.
    /// </summary>
    public bool CreateMailbox(string database, string userName, string domain, ref string smtpAddress)
    {
      m_logger.StartFcnMsg("CreateMailbox");
      try
      {
        StringBuilder sb = new StringBuilder();
        foreach (char c in userName)
        {
          if (!Char.IsWhiteSpace(c))
            sb.Append(c);
        }
          

        sb.Append("@");
        sb.Append(domain);

        smtpAddress = sb.ToString();

        m_logger.DebugMsg(string.Format("CreateMailbox: {0} in database {1}", userName, database));

        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Enable-Mailbox");
        // Identity keeps the user name unchanged, spaces included; only the address has whitespace
        // removed.
        command.Parameters.Add("Identity", userName);
        command.Parameters.Add("PrimarySmtpAddress", smtpAddress);
        // With no database given, the parameter is left out and the cmdlet makes the choice.
        if (!string.IsNullOrEmpty(database))
          command.Parameters.Add("Database", database);

        return InvokeCommand(pipeline, command);
      }
      catch (Exception ex)
      {
        ProcessError(ex);
        return false;
      }
      finally
      {
        m_logger.EndFcnMsg("CreateMailbox");
      }
    }

    /// <summary>
    /// Creates the role group named by UserConfig.GroupExchangeAdminRoles. The group gets four
    /// roles, passed as a string array split from the comma list.
    /// </summary>
    public bool CreateNWRoleGroup()
    {
      m_logger.StartFcnMsg("CreateNWRoleGroup");
      try
      {

     
        m_logger.DebugMsg(string.Format("New-RoleGroup -Name {0} -Description {1} -Roles {2}", UserConfig.GroupExchangeAdminRoles, "This role group allows its users to perform database recovery and GLR", "Database Copies,Databases,Mailbox Import Export,View-Only Configuration"));
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("New-RoleGroup");
        command.Parameters.Add("Name", UserConfig.GroupExchangeAdminRoles);
        command.Parameters.Add("Description", "This role group allows its users to perform database recovery and GLR");
        string roles = "Database Copies,Databases,Mailbox Import Export,View-Only Configuration";
        string[] splitroles = roles.Split(',');
        command.Parameters.Add("Roles", splitroles);
        // Runs Set-ADServerSettings on its own pipeline before the role-group pipeline is invoked.
        // Its result is not checked, and the CheckInvoke inside InvokeCommand then resets
        // LastError.
        SetViewEntireForest(false);
        return InvokeCommand(pipeline, command);
        }
      catch (Exception ex)
      {
        ProcessError(ex);
        return false;
      }
      finally
      {
        m_logger.EndFcnMsg("CreateMailbox");
      }
    }

    /// <summary>
    /// Deletes the mailbox permanently. Confirm is set to false so the cmdlet does not stop to ask
    /// for confirmation in this non-interactive runspace.
    /// </summary>
    public bool RemoveMailbox(string userName)
    {
      m_logger.StartFcnMsg("RemoveMailbox");
      try
      {
        m_logger.DebugMsg(string.Format("Remove-Mailbox -Identity {0} -Permanent $true", userName));

        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Remove-Mailbox");
        command.Parameters.Add("Identity", userName);
        command.Parameters.Add("Permanent", true);
        command.Parameters.Add("Confirm", false);
        return InvokeCommand(pipeline, command);
      }
      catch (Exception ex)
      {
        ProcessError(ex);
        return false;
      }
      finally
      {
        m_logger.EndFcnMsg("RemoveMailbox");
      }
    }

    /// <summary>
    /// Returns true when Get-MailBox for the identity writes no error records. This method has no
    /// catch block, so exceptions, including a null runspace before Init, reach the caller instead
    /// of being placed in LastError.
    /// </summary>
    public bool DoesUserMailboxExist(string userName)
    {
      m_logger.StartFcnMsg("DoesUserMailboxExist");
      try
      {
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-MailBox");
        command.Parameters.Add("Identity", userName);
        return InvokeCommand(pipeline, command);
      }
      finally
      {
        m_logger.EndFcnMsg("DoesUserMailboxExist");
      }
    }

    /// <summary>
    /// Closes the runspace if one was created. It is safe to call when Init never created a
    /// runspace.
    /// </summary>
    public void Done()
    {
      m_logger.StartFcnMsg("PSInterface.Done");
      if (m_run_space != null)
      {
        m_logger.DebugMsg("   Closing RunSpace");
        m_run_space.Close();
      }
      m_logger.EndFcnMsg("PSInterface.Done");
    }

    //
    // Cmdlets
    //
    //   
    // Return a list of all of the mailbox databases.
    // PowerShell: Get-MailboxDatabase
    // Database, Server
    //
    public Dictionary<string, string> GetDatabases()
    {
      // The result maps upper-cased database name to upper-cased server name; a later result with
      // the same name overwrites the earlier one. On an error-stream failure or an exception, the
      // map is returned empty or partly filled.
      m_logger.StartFcnMsg("GetDatabases");
      Dictionary<string, string> map = new Dictionary<string, string>();
      try
      {
       
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-MailboxDatabase");
        pipeline.Commands.Add(command);

        m_logger.DebugMsg("... Get-MailboxDatabase");
        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline))
        {

          for (int retSet = 0; retSet < results.Count; retSet++)
          {
            string db = results[retSet].Properties["Name"].Value.ToString().ToUpper();
            string srv = results[retSet].Properties["Server"].Value.ToString().ToUpper();
            // Recovery databases are left out of the map. The cast assumes the Recovery property
            // holds a bool; anything else throws, and the catch below handles it.
            bool recovery = ((bool)results[retSet].Properties["Recovery"].Value);
            if (recovery == false)
            {
              map[db] = srv;
              m_logger.DebugMsg("...... adding database " + db + ", server " + srv);
            }
            else
            {
              m_logger.DebugMsg("...... skipping database (RDB) " + db + ", server " + srv);
            }
          }
        }
        
        
      }
      catch (Exception ex)
      {
        ProcessError(ex);
      }
      m_logger.EndFcnMsg(String.Format("GetDatabases, databases: {0}", map.Count));
      return map;
    }

    //
    // Return a list of all of the Exchange server names
    // PowerShell: Get-ExchangeServer
    //
    public List<string> GetExchangeServers()
    {
      // An empty parameter name makes GetList run Get-ExchangeServer without arguments and collect
      // every server's Name, upper-cased.
      return GetList("Get-ExchangeServer", string.Empty, string.Empty, "Name");
    }

    //
    // Get-ExchangeServer -identity serverName
    //   Property: DistinguishedName
    //
    public string GetExchangeServerDistinguishedName(string serverName)
    {
      // The distinguished name is returned only when exactly one server matches; zero or several
      // matches, or any error, leave it as an empty string.
      m_logger.StartFcnMsg("GetServersDistinguishedNames");
      string dnServer = string.Empty;
      try
      {
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-ExchangeServer");
        command.Parameters.Add("Identity", serverName);
        pipeline.Commands.Add(command);

        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline) && (results.Count == 1))
        {
            dnServer = results[0].Properties["DistinguishedName"].Value.ToString().ToUpper();
            m_logger.DebugMsg(string.Format("...Server: {0}; DN: {1}", serverName, dnServer));
        }
    
      }
      catch (Exception ex)
      {
        ProcessError(ex);
      }
      m_logger.EndFcnMsg("GetServersDistinguishedNames");
      return dnServer;
    }

    /// <summary>
    /// Finds ExSetupUI.exe through Get-Command and reads the file version of the path it reports.
    /// ConvertSiteVersion then turns that version into a three-part and a four-part string. If the
    /// lookup does not return exactly one result, or any step throws, both outputs are set to empty
    /// strings.
    /// </summary>
    public void GetIESiteVersion(ref string partialVsn, ref string fullVsn)
    {
      m_logger.StartFcnMsg("GetIESiteVersion");
      try
      {
        m_logger.DebugMsg("Get-Command -Name ExSetupUI.exe");
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-Command");
        command.Parameters.Add("-Name", "ExSetupUI.exe");
        pipeline.Commands.Add(command);

        Collection<PSObject> results = pipeline.Invoke();
        bool tryResult = CheckInvoke(pipeline);
        if (!tryResult || results.Count != 1)
        {
          m_logger.DebugMsg("Get-Command failed or returned unexpected results");
          partialVsn = string.Empty;
          fullVsn = string.Empty; 
          return;
        }

        // Get the file version info
        string path = results[0].Properties["Path"].Value.ToString();
        System.Diagnostics.FileVersionInfo verInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
        ConvertSiteVersion(verInfo.FileVersion, ref partialVsn, ref fullVsn);
      }
      catch (Exception ex)
      {
        ProcessError(ex);
        partialVsn = string.Empty;
        fullVsn = string.Empty;
      }
      finally
      {
        m_logger.EndFcnMsg("GetIESiteVersion");
      }
    }

    //
    // Return a dictionary of name/distinguished Name pairs
    // PowerShell cmd: Get-ExchangeServer
    //
    public Dictionary<string, string> GetServersDistinguishedNames()
    {
      // Maps upper-cased server name to upper-cased distinguished name, but only for servers whose
      // AdminDisplayVersion resolves to the version stored by Init. Other servers are logged and
      // skipped.
      m_logger.StartFcnMsg("GetServersDistinguishedNames");
      Dictionary<string, string> map = new Dictionary<string, string>();
      try
      {
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-ExchangeServer");
        pipeline.Commands.Add(command);

        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline))
        {
          for (int retSet = 0; retSet < results.Count; retSet++)
          {
            // Only servers with the right version
            string version = results[retSet].Properties["AdminDisplayVersion"].Value.ToString();
            Constants.ExchangeVersion serverExchangeVersion = UserConfig.GetExchangeVersion(version);

            string name = results[retSet].Properties["Name"].Value.ToString().ToUpper();
            if (serverExchangeVersion == m_exchangeVersion)
            {
              string dn = results[retSet].Properties["DistinguishedName"].Value.ToString().ToUpper();
              map[name] = dn;

              m_logger.DebugMsg(string.Format("...{0}, {1}", name, dn));
            }
            else
            {
              m_logger.DebugMsg(string.Format("... Skipping (wrong Exchange version) - {0}", name));
            } 
          }
        }
      }
      catch (Exception ex)
      {
        ProcessError(ex);
      }
      m_logger.EndFcnMsg(String.Format("GetMap, Count: {0}", map.Count));
      return map;
    }

    //
    // Initialize the Exchange remote objects (Runspace and RemotePSCommand)
    // and pre-load the cmdlets.
    //
    public bool Init(Constants.ExchangeVersion exchangeVersion)
    {
      // The version is stored before the check, so it is kept even when Init refuses it. Only
      // versions at or above Ex2007 go on to the remote setup.
      m_exchangeVersion = exchangeVersion;

      if (m_exchangeVersion >= Constants.ExchangeVersion.Ex2007)  // 2007 and later
        return InitExchangeRemote();


      m_logger.ErrorMsg("This version of Microsoft Exchange is not supported.");
      return false;
    }

    //  
    // Determine if the machine where the script is running is a particular type of Exchange server.
    //  
    public bool IsCAS()
    {
      // Looks up the local machine's host name with Get-ExchangeServer and returns its
      // IsClientAccessServer flag. An error-stream failure returns false. A result count other
      // than one throws a resource message, which the catch turns into LastError and false.
      m_logger.StartFcnMsg("IsCAS");
      bool bIsCas = false;
      try
      {
     
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-ExchangeServer");
        IPGlobalProperties ipEntry = IPGlobalProperties.GetIPGlobalProperties();
        command.Parameters.Add("Identity", ipEntry.HostName);
        pipeline.Commands.Add(command);

        m_logger.DebugMsg(string.Format("... Get-ExchangeServer -Identity {0}",ipEntry.HostName));
        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline))
        {
          if (results.Count == 1)
          {
            bIsCas = (bool)results[0].Properties["IsClientAccessServer"].Value;
          }
          else
          {
            throw new Exception(Resources.ErrorCASQuery);
          }
        }
        return bIsCas;
      }
      catch (Exception ex)
      {
        ProcessError(ex);
        return false;
      }
      finally
      {
        m_logger.EndFcnMsg("IsCAS");
      }
    }
    //
    //  Determine if the target mailbox database whether on a different version of Exchange Server.
    //  Only checking for 2 version difference or less, as MX server rejects 3 or more version difference.
    //
    public bool IsCoexistenceExchange(string userName)
    {
      // Reads the mailbox's AdminDisplayVersion, or its ExchangeVersion if the first property is
      // absent, and maps it to the version enum. The result is true only when the mailbox's enum
      // value differs from m_exchangeVersion by one or two steps; a difference of two gives true,
      // while zero or three gives false.
      m_logger.StartFcnMsg("IsCoexistenceExchange");
      bool bIsCoexistence = false;
      try
      {       
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-MailBox");
        command.Parameters.Add("Identity", userName);

        pipeline.Commands.Add(command);
        m_logger.DebugMsg("... Get-Mailbox");
        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline))
        {
          // Any result count other than one is raised as an exception, which the catch turns into
          // LastError and a false result.
          if (results.Count != 1)
          {
            throw new Exception("foo");
          }

          string exchangeVersion = string.Empty;
          var prop = results[0].Properties.SingleOrDefault(s => (s.Name == "AdminDisplayVersion"));
          if (prop != null)
          {
            exchangeVersion = prop.Value.ToString().ToUpper();
          }
          else
          {
            exchangeVersion = results[0].Properties["ExchangeVersion"].Value.ToString().ToUpper();
          }
          Constants.ExchangeVersion version = UserConfig.GetExchangeVersion(exchangeVersion);
          // Subtracting the enum values gives a signed step count, and Math.Abs makes a lower or
          // higher mailbox version count the same way.
          int verDiff = Math.Abs(version - m_exchangeVersion);
          if (verDiff == 1 || verDiff == 2)
          {
            m_logger.DebugMsg(String.Format("Coexistence condition found: Exchange version {0}, Mailbox Exchange version {1}", UserConfig.GetExchangeVersionString(m_exchangeVersion), UserConfig.GetExchangeVersionString(version)));
            bIsCoexistence = true;
          }
        }
    
        return bIsCoexistence;
      }
      catch (Exception ex)
      {
        ProcessError(ex);
        return false;
      }
      finally
      {
        m_logger.EndFcnMsg("IsCoexistenceExchange");
      }
    }

    public bool NWRoleGroupExists()
    {
      // Returns true when Get-RoleGroup for the group name writes no error records.
      m_logger.StartFcnMsg("NWRoleGroupExists");
      try
      {
        //Setting the ViewEntireForest to true for cross domain searches to be successful
        if (SetViewEntireForest(true))
        {
          m_logger.DebugMsg("ViewEntireForest is been set to True successfully");
        }
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command("Get-RoleGroup");
        command.Parameters.Add("Identity", UserConfig.GroupExchangeAdminRoles);
        pipeline.Commands.Add(command);
        m_logger.DebugMsg(string.Format("Get-RoleGroup -Identity {0}", UserConfig.GroupExchangeAdminRoles));
        pipeline.Invoke();
        return CheckInvoke(pipeline); ;
      }
      catch (Exception ex)
      {
        // Exceptions here are logged as warnings only and do not go through ProcessError, so
        // LastError is not rebuilt from them.
        m_logger.WarningMsg("Exception: " + ex.Message);
        return false; ;
      }
      finally
      {
        m_logger.EndFcnMsg("NWRoleGroupExists");
      }
    }

    //
    // Check for errors (since there is no exceptions)
    //
    private bool CheckInvoke(Pipeline pipeline)
    {
      // Returns true when the pipeline wrote no error records. Otherwise it joins every error
      // record into LastError, logs each one, and returns false. The pipeline is stopped on both
      // paths.
      LastError = string.Empty;

      if (pipeline.Error.Count > 0)
      {
        StringBuilder sb = new StringBuilder();
        try
        {
          Collection<object> results = pipeline.Error.ReadToEnd();

          for (int index = 0; index < results.Count; index++)
          {
            string msg = results[index].ToString();
            sb.Append(msg);
            m_logger.ErrorMsg(msg);
          }
        }
        catch (Exception ex)
        {
          // If reading the error stream itself throws, LastError holds a resource header plus that
          // exception's message in place of the records.
          sb.Append(Resources.ErrorConstructingMessage);
          sb.Append(ex.Message);
        }
        finally
        {
          LastError = sb.ToString();
          pipeline.Stop();
        }

        return false;
      }

      pipeline.Stop();
      return true;
    }

    //
    // FileVersion is minor.major.build.private (opposite of the rest of products
    //   in Exchange) and need to convert them and strip off
    //   beginning "0"'s
    //
    private void ConvertSiteVersion(string fileVersion, ref string partialVsn, ref string fullVsn)
    {
      // Split the values
      string[] versions = fileVersion.Split('.');

      // Swap myfullversion
      StringBuilder sb = new StringBuilder();
      string tempVersion = versions[0].TrimStart(new char[] { '0' });
      if (tempVersion == string.Empty) tempVersion = "0";
      sb.Append(tempVersion + ".");

      tempVersion = versions[1].TrimStart(new char[] { '0' });
      if (tempVersion == string.Empty) tempVersion = "0";
      sb.Append(tempVersion + ".");

      tempVersion = versions[2].TrimStart(new char[] { '0' });
      if (tempVersion == string.Empty) tempVersion = "0";
      sb.Append(tempVersion);
      partialVsn = sb.ToString();

      // Always has a full version
      tempVersion = versions[3].TrimStart(new char[] { '0' });
      if (tempVersion == string.Empty) tempVersion = "0";
      sb.Append("." + tempVersion);
      fullVsn = sb.ToString();
    }

    //
    // Create a list of values from a PowerShell call.
    //
    private List<string> GetList(string psCommand, string psParameter, string searchValue, string propertyName)
    {
      // Runs one cmdlet and collects the named property of every result, upper-cased, into a list.
      // The parameter is added only when psParameter is not empty. Errors leave the list empty or
      // partly filled.
      m_logger.StartFcnMsg(string.Format("GetList: {0} - {1} {2}, Property = {3}", psCommand, psParameter, searchValue, propertyName));

      List<string> sl = new List<string>();
      try
      {
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command(psCommand);
        if (psParameter != string.Empty) command.Parameters.Add(psParameter, searchValue);
        pipeline.Commands.Add(command);
      
        m_logger.DebugMsg("... Invoking " + psCommand);
        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline))
        {

          for (int retSet = 0; retSet < results.Count; retSet++)
          {
            string value = results[retSet].Properties[propertyName].Value.ToString();
            value = value.ToUpper();
            sl.Add(value);
            m_logger.DebugMsg("...... adding " + value);
          }
        }
      }
      catch (Exception ex)
      {
        ProcessError(ex);
      }
      m_logger.EndFcnMsg("GetList");
      return sl;
    }


    /// <summary>
    /// Runs a cmdlet with no parameters and maps one upper-cased property to another for each
    /// result. A key that appears twice keeps the last value.
    /// </summary>
    private Dictionary<string, string> GetMap(string psCommand, string propertyNameKey, string propertyNameValue)
    {
      m_logger.StartFcnMsg(string.Format("GetMap: {0} - Key = {1}, Value = {2}", psCommand, propertyNameKey, propertyNameValue));
      Dictionary<string, string> map = new Dictionary<string, string>();
      try
      {
        Pipeline pipeline = m_run_space.CreatePipeline();
        Command command = new Command(psCommand);
        pipeline.Commands.Add(command);
        Collection<PSObject> results = pipeline.Invoke();
        if (CheckInvoke(pipeline))
        {

          for (int retSet = 0; retSet < results.Count; retSet++)
          {
            string name = results[retSet].Properties[propertyNameKey].Value.ToString().ToUpper();
            string value = results[retSet].Properties[propertyNameValue].Value.ToString().ToUpper();
            map[name] = value;
            m_logger.DebugMsg(string.Format("...{0}, {1}", name, value));
          }
        }
      }
      catch (Exception ex)
      {
        ProcessError(ex);
      }
      m_logger.EndFcnMsg(String.Format("GetMap, Count: {0}", map.Count));
      return map;
    }


    //
    // Verify the execution policy is RemoteSigned or Unrestricted
    // and if not, sets the RunspaceConfiguration to RemoteSigned
    // 
    private bool HasExecutionPolicy()
    {
      // Returns true when the execution policy is already Unrestricted or RemoteSigned, compared
      // without regard to case, or when setting it to RemoteSigned succeeds. There is no catch
      // here, so exceptions go to InitExchangeRemote's handler.
      m_logger.StartFcnMsg("HasExecutionPolicy");
      try
      {
        // Is execution policy remotesigned or unrestricted?
        Pipeline pipeline = m_run_space.CreatePipeline();
        m_logger.DebugMsg("... Get-ExecutionPolicy");
        Command command = new Command("Get-ExecutionPolicy");
        pipeline.Commands.Add(command);

        Collection<PSObject> results = pipeline.Invoke();
        if (!CheckInvoke(pipeline))
        {
          return false;
        }
        // Reads the first result without checking the count; an empty result throws, and
        // InitExchangeRemote catches it.
        string executionPolicy = Convert.ToString(results[0]);
        m_logger.InfoMsg("...... ExecutionPolicy: " + executionPolicy);
        if ((String.Compare(executionPolicy, "unrestricted", true) != 0) &&
            (String.Compare(executionPolicy, "remotesigned", true) != 0))
        {
          // A new pipeline is created for the second cmdlet. InvokeCommand adds the command again,
          // so this pipeline gets Set-Executionpolicy twice.
          pipeline = m_run_space.CreatePipeline();
          m_logger.DebugMsg("... Set-ExecutionPolicy RemoteSigned");
          command = new Command("Set-Executionpolicy");
          command.Parameters.Add("ExecutionPolicy", "RemoteSigned");
          pipeline.Commands.Add(command);
          if (!InvokeCommand(pipeline, command))
          {
            return false;
          }
        }


        return true;
      }
      finally
      {
        m_logger.EndFcnMsg("HasExecutionPolicy");
      }
    }

    //
    // Import the remote session.
    //
    private bool ImportSession()
    {
      // Imports the remote session's commands into the local runspace. allowclobber lets the
      // Exchange cmdlets replace local commands that have the same names. m_remote_session must
      // already be set by InitiateRemoteSession.
      m_logger.StartFcnMsg("ImportSession", "Importing remote session");

      Pipeline pipeline = m_run_space.CreatePipeline();
      Command command = new Command("import-pssession");
      command.Parameters.Add("allowclobber", true);
      command.Parameters.Add("session", m_remote_session);

      m_logger.DebugMsg("... import-pssession ");
      bool tryResult = InvokeCommand(pipeline, command);
      m_logger.EndFcnMsg("ImportSession");
      return tryResult;
    }

    // 
    // Initialize the RunSpace and RemotePSCommand for
    // running PS commands.
    //
    private bool InitExchangeRemote()
    {
      // Runs the setup steps in the order they depend on each other: open the runspace, check the
      // PowerShell version, check the execution policy, create the remote session, import it, and
      // run a test cmdlet. The first failing step returns false with its LastError left in place,
      // and the later steps do not run.
      m_logger.StartFcnMsg("InitExchangeRemote", "Initializing Exchange remote interface");
      try
      {
        m_logger.DebugMsg("... CreateRunspace");
        m_rs_config = RunspaceConfiguration.Create();
        m_run_space = RunspaceFactory.CreateRunspace(m_rs_config);

        // The runspace has to be open before any pipeline can be created on it, including the
        // version check that follows.
        m_run_space.Open();

        // Check the version of PowerShell to ensure v2.0
        if (!IsPowerShell2orLater())
        {
          return false;
        }

        // Some initial checking prior to remote session:
        if (!HasExecutionPolicy())
        {
          return false;
        }

        // Create and import the remote session
        if (!InitiateRemoteSession())
        {
          return false;
        }
        if (!ImportSession())
        {
          return false;
        }

        // Verify I can call a PS command
        if (!TestPsCommand())
        {
          return false;
        }
        return true;
      }
      catch (Exception ex)
      {
        m_logger.InfoMsg("... Exception");
        ProcessError(ex);
        return false;;
      }
      finally
      {
        m_logger.EndFcnMsg("InitExchangeRemote");
      }
    }

    //
    // Initiate a remote session.
    //
    private bool InitiateRemoteSession()
    {
      // Connects to the Exchange PowerShell endpoint on this machine, whose address is built from
      // the host name and DNS domain name, using the Microsoft.Exchange configuration and
      // Kerberos. On success the first result is kept as the session. If there are no results, the
      // index throws, and InitExchangeRemote's catch handles it.
      m_logger.StartFcnMsg("InitiateRemoteSession", "Initializing PowerShell remote session.");
      IPGlobalProperties ipEntry = IPGlobalProperties.GetIPGlobalProperties();
      string url = string.Format("http://{0}.{1}/PowerShell", ipEntry.HostName, ipEntry.DomainName);

      // Create a session to the local Exchange server
      Pipeline pipeline = m_run_space.CreatePipeline();
      Command command = new Command("new-pssession");
      command.Parameters.Add("ConfigurationName", "Microsoft.Exchange");
      command.Parameters.Add("Authentication", "kerberos");
      command.Parameters.Add("ConnectionUri", url);
      pipeline.Commands.Add(command);

      m_logger.DebugMsg("... new-pssession " + url);
      Collection<PSObject> results = pipeline.Invoke();
      bool tryResult = CheckInvoke(pipeline);
      if (tryResult) m_remote_session = results[0];
      m_logger.EndFcnMsg("InitiateRemoteSession");
      return tryResult;
    }

    //
    // Invoke a command and check for results.
    // Note that we cannot check for exceptions since none are thrown, instead
    // we have to look in the pipeline's Error stream.
    //
    private bool InvokeCommand(Pipeline pipeline, Command ps_command)
    {
      // The result objects are discarded, and success depends only on the error stream that
      // CheckInvoke inspects.
      pipeline.Commands.Add(ps_command);
      pipeline.Invoke();
      return CheckInvoke(pipeline);
    }

    /// <summary>
    /// Evaluates (get-host).version and fails when its Major value is below 2. LastError is set
    /// after CheckInvoke so that CheckInvoke's reset does not erase the message.
    /// </summary>
    private bool IsPowerShell2orLater()
    {
      m_logger.InfoMsg("Checking PowerShell level is v2.0 or later");
      m_logger.DebugMsg("... CreatePipeline");
      Pipeline pipeline = m_run_space.CreatePipeline();
      m_logger.DebugMsg("... invoke-expression (get-host).version");
      Command command = new Command("invoke-expression");
      command.Parameters.Add("command", "(get-host).version");
      pipeline.Commands.Add(command);
      Collection<PSObject> results = pipeline.Invoke();
      bool tryResult = CheckInvoke(pipeline);
      if (tryResult) {
        int PowerShellMajorVersion = Convert.ToInt32(results[0].Properties["Major"].Value);

        if (PowerShellMajorVersion < 2) {
          m_logger.ErrorMsg("PowerShell v2.0 or later must be installed.");
          LastError = "PowerShell v2.0 or later must be installed.";
          tryResult = false;
        }
      }
      return tryResult;
    }

    //
    // Process exception
    //
    private void ProcessError(Exception ex)
    {
      // Replaces LastError with a resource header, the exception message, its stack trace, and one
      // formatted line for each entry in ex.Data. Each part is also logged.
      LastError = string.Empty;
      m_logger.ErrorMsg(ex.Message);
      m_logger.ErrorMsg(ex.StackTrace);

      StringBuilder sb = new StringBuilder();
      sb.Append(Resources.ErrorExceptionHeader);
      sb.Append(ex.Message);
      sb.Append(ex.StackTrace);
      string s;

      foreach (DictionaryEntry entry in ex.Data)
      {
        s = String.Format(Resources.KeyValueFormat, entry.Key, entry.Value);
        sb.Append(s);
        m_logger.ErrorMsg(s);
      }

      LastError = sb.ToString();
    }

    //
    // Test it to see if I can call a PS function.
    // Get mailbox databases.
    //
    private bool TestPsCommand()
    {
      // Runs get-mailboxdatabase as a smoke test of the imported session. On failure, a resource
      // message is appended to the error text that CheckInvoke already put in LastError.
      m_logger.StartFcnMsg("TestPsCommand", "Testing PowerShell interface.");
      Pipeline pipeline = m_run_space.CreatePipeline();
      Command command = new Command("get-mailboxdatabase");
      m_logger.DebugMsg("... Test - get-mailboxdatabase ");
      bool tryResult = InvokeCommand(pipeline, command);
      if (!tryResult)
      {
        LastError += Resources.ErrorPowerShellInitialization;
      }
      m_logger.EndFcnMsg("TestPsCommand");
      return tryResult;
    }

    /// <summary>
    /// Sets the forest-wide scope of Exchange directory lookups for this session. It returns true
    /// when Set-ADServerSettings writes no error records. There is no catch here, so exceptions go
    /// to the calling method.
    /// </summary>
    bool SetViewEntireForest(bool ViewEntireForest)
    {
      m_logger.StartFcnMsg("ViewEntireForest");
      Pipeline pipeline = m_run_space.CreatePipeline();
      Command command = new Command("Set-ADServerSettings");
      command.Parameters.Add("ViewEntireForest", ViewEntireForest);
      pipeline.Commands.Add(command);
      m_logger.DebugMsg(string.Format("Set-ADServerSettings -ViewEntireForest {0}", ViewEntireForest));
      pipeline.Invoke();
      return CheckInvoke(pipeline);
    }
  }
}

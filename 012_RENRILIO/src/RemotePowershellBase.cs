namespace RENRILIO
{
    using System.Diagnostics;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using System.Management.Automation;
    using System.Runtime.InteropServices;
    using System.Security;
    using System;
    using System.Net.NetworkInformation;
    using System.Text;

    public class RemotePowershellBase
    {
        /// <summary>
        /// Initial capacity in characters, sized so that typical command output fits without
        /// resizing.
        /// </summary>
        private const int DefaultStringBuilderSize = 131072;

        private Runspace _remoteRunspace = null;
        protected PowerShell _powershell = null;
        private string _userName = null;
        private string _passWord = null;
        private bool _isCredSet = false;
        private StringBuilder _commandOutput = new StringBuilder(DefaultStringBuilderSize);

        /// <summary>
        /// Gets the command output that was done on recent invocation of powershell command
        /// This can be invoked after each call to generate diagnostic output
        /// </summary>
        public string PSCommandOutput
        {
            get
            {
                return this._commandOutput.ToString();
            }
        }

        /// <summary>
        /// Gets the HRESULT of the first error reported by the last powershell command, or 0
        /// </summary>
        protected uint LastErrorId
        {
            get
            {
                try
                {
                    if (this._powershell.Streams != null && this._powershell.Streams.Error != null && this._powershell.Streams.Error.Count > 0)
                    {
                        // Only the first error record is converted, so later errors from the same
                        // command do not affect the returned HRESULT.
                        return (uint)Marshal.GetHRForException(this._powershell.Streams.Error[0].Exception);
                    }
                }
                catch (Exception)
                {
                    // no op
                }
                return 0;
            }
        }


        /// <summary>
        /// Create the powershell runspace using the stored user credentials
        /// </summary>
        public RemotePowershellBase()
        {
            try
            {
                // Stored credentials are read first. The runspace is then built with them, and the
                // flag is set again inside CreateShellRunspaceWithCredential.
                this._isCredSet = ReadUserCredentials.GetUserDetails(out this._userName, out this._passWord);
                CreateShellRunspaceWithCredential(this._userName, this._passWord);
            }
            catch (Exception e)
            {
                // Only this constructor writes to the event log before rethrowing. The original
                // exception is kept as the inner exception.
                EventLog.WriteEntry(RENRILIO.Properties.Resources.EventLogSource, "Exception attempting to connect to Exchange PowerShell: " + e.Message,
                                   EventLogEntryType.Error);

                this._isCredSet = false;
                throw new Exception(RENRILIO.Properties.Resources.PowerShell_Credential_Failed, e);

            }
        }


        public RemotePowershellBase(string userName, string password)
        {
            try
            {
                // The flag stays false until CreateShellRunspaceWithCredential has validated the
                // arguments.
                this._isCredSet = false;
                this._userName = userName;
                this._passWord = password;

                CreateShellRunspaceWithCredential(userName, password);
            }
            catch (Exception e)
            {
                this._isCredSet = false;
                throw new Exception(RENRILIO.Properties.Resources.PowerShell_Credential_Failed, e);
            }
        }


        /// <summary>
        /// Release any powershell resources
        /// </summary>
        public void ReleasePowerShell()
        {
            try
            {
                if (this._remoteRunspace != null)
                {
                    // The runspace is closed before it is disposed, and each field is set to null,
                    // so a second call does nothing.
                    this._remoteRunspace.Close();
                    this._remoteRunspace.Dispose();
                    this._remoteRunspace = null;
                }
                if (this._powershell != null)
                {
                    this._powershell.Dispose();
                    this._powershell = null;
                }
            }
            catch (Exception)
            {
                // no op
            }
        }


        #region private methods
        /// <summary>
        /// Removing the contents keeps the builder's existing capacity, so later output does not
        /// need to regrow it.
        /// </summary>
        private void ResetCommandOutput()
        {
            if (this._commandOutput.Length > 0)
            {
                this._commandOutput.Remove(0, this._commandOutput.Length);
            }
        }

        /// <summary>
        /// Open the Exchange powershell runspace on the local machine using the given credentials
        /// </summary>
        public void CreateShellRunspaceWithCredential(string userName, string passWord)
        {
            // Both values are required because the session uses explicit Kerberos credentials.
            // Empty strings are rejected as well as null.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(passWord))
            {
                throw new ArgumentNullException(RENRILIO.Properties.Resources.CreateShellRunspaceWithCredentialParmError);
            }

            try
            {
                this._userName = userName;
                this._passWord = passWord;
                // Set before building the runspace so that GetLocalhostRunspace takes the path
                // that uses the stored user name and password.
                this._isCredSet = true;

                this._remoteRunspace = GetLocalhostRunspace(Properties.Resources.ExchangeSchema, AuthenticationMechanism.Kerberos);
                // Clearing here means the output describes only this connection attempt, starting
                // with the account and URI below.
                ResetCommandOutput();

                // The cast assumes GetLocalhostRunspace always builds the runspace from
                // WSManConnectionInfo, which it does.
                WSManConnectionInfo connectionInfo = this._remoteRunspace.ConnectionInfo as WSManConnectionInfo;
                this._commandOutput.AppendLine(
                    string.Format(RENRILIO.Properties.Resources.CreateShellRunspaceWithCredentialOutput, 
                            this._remoteRunspace.ConnectionInfo.Credential.UserName,
                            connectionInfo.ConnectionUri.AbsoluteUri));

                // The session is opened only after the target has been recorded, so a failure to
                // open still leaves the account and URI in the output.
                this._remoteRunspace.Open();

                // A new PowerShell instance is bound to each new runspace. RunPowershellCommand
                // depends on this field being non-null.
                this._powershell = PowerShell.Create();
                this._powershell.Runspace = this._remoteRunspace;
            }
            catch (Exception e)
            {
                // A failed open clears the flag, so a later GetLocalhostRunspace falls back to
                // connecting without explicit credentials.
                this._isCredSet = false;
                this._commandOutput.AppendLine(RENRILIO.Properties.Resources.CreateShellRunspaceWithCredentialFail + e.Message);
                throw new Exception(RENRILIO.Properties.Resources.CreateShellRunspaceWithCredentialFail + e.Message);
            }
        }

        /// <summary>
        /// Establish connection info for remote runspace
        /// This query will be executed local to the node
        /// </summary>
        protected WSManConnectionInfo GetConnectionInfo(string uri, string shellUri)
        {
            WSManConnectionInfo wsmanConnectionInfo = new WSManConnectionInfo(new System.Uri(uri), shellUri, PSCredential.Empty);

            if (wsmanConnectionInfo == null)
            {
                throw new System.NullReferenceException(RENRILIO.Properties.Resources.FailConnectionInfo);
            }
            return wsmanConnectionInfo;
        }

        /// <summary>
        /// Establish connection info for remote runspace
        /// This query will be executed on a remote endpoint using credentials
        /// </summary>
        protected WSManConnectionInfo GetConnectionInfo(string userName, string password, string uri, string shellUri)
        {
            // An empty password is allowed here, while a null password or an empty user name is
            // rejected.
            if (string.IsNullOrEmpty(userName) || password == null)
            {
                throw new System.NullReferenceException(RENRILIO.Properties.Resources.NullUserName);
            }

            // The password is copied into a SecureString because PSCredential only takes the
            // password in that form.
            SecureString secureString = StringToSecureString(password);
            PSCredential credential = new PSCredential(userName, secureString);
            WSManConnectionInfo wsmanConnectionInfo = new WSManConnectionInfo(new System.Uri(uri), shellUri, credential);

            if (wsmanConnectionInfo == null)
            {
                throw new System.NullReferenceException(RENRILIO.Properties.Resources.FailConnectionInfo);
            }
            return wsmanConnectionInfo;
        }


        /// <summary>
        /// take strings and convert them to a SecureString
        /// </summary>
        protected SecureString StringToSecureString(string unsecureString)
        {
            SecureString secure = new SecureString();

            // Characters are appended one at a time. A null argument throws before anything is
            // appended.
            foreach (char c in unsecureString.ToCharArray())
            {
                secure.AppendChar(c);
            }

            return secure;
        }


        /// <summary>
        /// Common function used for running powershell command and checking any error conditions
        /// </summary>
        protected Collection<T> RunPowershellCommand<T>(string strCommand, List<KeyValuePair<string, object>> parameters)
        {
            Collection<T> results = null;

            if (string.IsNullOrEmpty(strCommand))
            {
                throw new ArgumentException(RENRILIO.Properties.Resources.RunPowershellCommandNull);
            }

            StringBuilder commandLine = new StringBuilder(512);

            // check the current runspace state, if it is not opened, close it and
            // recreate powershell
            if (this._remoteRunspace.RunspaceStateInfo.State != RunspaceState.Opened)
            {
               // A runspace that is not Opened is discarded and rebuilt from the stored
               // credentials before every command. CreateShellRunspaceWithCredential throws if
               // either stored value is null or empty.
               this._remoteRunspace.Close();
               this._remoteRunspace = null;
               this._powershell.Dispose();
               this._powershell = null;

               CreateShellRunspaceWithCredential(this._userName, this._passWord);
            }

            PSCommand command = new PSCommand();
            command.AddCommand(strCommand);

            // This string is only for tracing and diagnostics. Values are appended with their
            // ToString form, unquoted.
            commandLine.Append(strCommand);

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> pair in parameters)
                {
                    commandLine.Append(" -");
                    // A null value adds the parameter with no argument, which is how switch
                    // parameters are passed. For example, a key of "Confirm" with a null value
                    // adds -Confirm on its own.
                    if (pair.Value == null)
                    {
                        command.AddParameter(pair.Key);
                        commandLine.Append(pair.Key);
                    }
                    else
                    {
                        command.AddParameter(pair.Key, pair.Value);
                        commandLine.Append(pair.Key);
                        commandLine.Append(" ");
                        commandLine.Append(pair.Value);
                    }
                }
            }

            // Add the commands to powershell
            this._powershell.Commands = command;
            // PSCommandOutput holds only the most recent command line and its results. Earlier
            // output is dropped here.
            ResetCommandOutput();
            this._commandOutput.AppendLine(commandLine.ToString());

            // Prepare to run the powershell command, wrap in the stopwatch so I can output
            // timings to the trace log also
            Stopwatch timer = new Stopwatch();
            timer.Start();
            // InvokePowershell catches every exception and leaves results unset. Callers must
            // therefore treat a null return as a failed invocation and check LastErrorId or
            // PSCommandOutput.
            this.InvokePowershell(ref results);
            timer.Stop();

            System.Diagnostics.Trace.WriteLine(string.Format(" {0,6} ms:  RunPowershellCommand: {1}", timer.ElapsedMilliseconds, commandLine.ToString()));
            // The "as" cast gives null when T is not PSObject, so for other result types
            // DumpResults takes its null path even after a successful call.
            DumpResults(results as Collection<PSObject>);

            System.Diagnostics.Trace.Flush();

            return results;
        }

        /// <summary>
        /// Invoke powershell command and check for errors returned
        /// </summary>
        private bool InvokePowershell<T>(ref Collection<T> results)
        {
            try
            {
                // Errors that are not terminating do not throw. They are left in Streams.Error,
                // where LastErrorId reads them.
                results = this._powershell.Invoke<T>();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                if (e.InnerException != null)
                {
                    System.Diagnostics.Trace.WriteLine(e.InnerException.Message);
                }
                System.Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Append the results to the command output for diagnostic purposes
        /// </summary>
        protected void DumpResults(Collection<PSObject> results)
        {
            if (results == null)
            {
                System.Diagnostics.Trace.WriteLine("DumpResults: results is null");
                // Reason holds the exception when the invocation failed, which helps explain a
                // null result.
                if (this._powershell.InvocationStateInfo.Reason != null)
                {
                    System.Diagnostics.Trace.WriteLine(this._powershell.InvocationStateInfo.Reason.ToString());
                }
                return;
            }

            // iterate over the collection of PSObjects, displaying values
            foreach (PSObject pso in results)
            {
                this._commandOutput.AppendLine();
                // Each object is written first, followed by one line for each of its properties.
                this._commandOutput.AppendLine(pso.ToString());

                foreach (PSPropertyInfo psp in pso.Properties)
                {
                    this._commandOutput.AppendLine(RENRILIO.Properties.Resources.DumpName + psp.Name + RENRILIO.Properties.Resources.DumpValue + psp.Value);
                }
            }
        }


        protected Runspace GetLocalhostRunspace(string schema, AuthenticationMechanism authorizationMethod)
        {
            WSManConnectionInfo connectionInfo;

            // if the cred are not set, fall back
            if (this._isCredSet)
            {
                connectionInfo = GetConnectionInfo(this._userName, this._passWord,
                    Properties.Resources.HttpPrefix + this.GetFQDN() + Properties.Resources.PowershellSufix,
                    schema);
            }
            else // fall back to trying with the current user - will not work with kerberos
            {
                connectionInfo = GetConnectionInfo(Properties.Resources.HttpPrefix + this.GetFQDN() + Properties.Resources.PowershellSufix,
                    schema);
            }

            // Fixup authentication mechanism based on the request values
            connectionInfo.AuthenticationMechanism = authorizationMethod;

            return RunspaceFactory.CreateRunspace(connectionInfo);
        }


        /// <summary>
        /// This function returns the local machine's fully qualified domain name. 
        /// The FQDN needs to be accessible in the DNS name space.
        /// </summary>
        private string GetFQDN()
        {
            // DomainName comes from the machine's network configuration, not from DNS lookup.
            IPGlobalProperties IPGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
            string domainName = IPGlobalProperties.DomainName;
            string HostName = System.Net.Dns.GetHostName();
            string FQDN = string.Empty;

            // When the host name does not already contain the domain, the domain is appended. For
            // example, host "srv01" and domain "corp.local" give "srv01.corp.local".
            if (!HostName.Contains(domainName))
            {
                FQDN = HostName + "." + domainName;
            }
            else
            {
                FQDN = HostName;
            }
            return FQDN;
        }
        #endregion
    }
}

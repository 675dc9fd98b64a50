/*
 * Serves as the base for the module's cmdlets, which run a BaseJob either inline or on a
 * thread-pool thread, read Exchange and DDBMSS install details from the registry, query mailbox
 * databases through Exchange PowerShell, and work out the effective debug and verbose switches. A
 * subclass builds a job and passes it to ProcessCommand. With AsJob, the job is registered and
 * returned at once, and WorkItem runs it in the background. Otherwise the job runs on the cmdlet
 * thread, its output is forwarded, and any state other than Completed becomes a terminating error.
 * GetExchangeDetails fills ExchangeVersion, ExchangeVersionID and ExchangeInstalledPath once per
 * cmdlet instance and reuses them on later calls.
 */
using System;
using System.Management.Automation;
using BelneTro.Properties;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Management.Automation.Runspaces;

namespace BelneTro
{
    public abstract class CommonCmdlet : PSCmdlet
    {
        // A few conversions from exchange minor and major version numbers
        // to version strings, and back.
        const string Exchange2013or2016or2019 = "2013 or 2016 or 2019";

        /// <summary>
        /// Each entry is matched against a registry subkey named "v" plus RegistryIDString,
        /// ignoring case. The "15" entry holds a placeholder version that
        /// ResolveExchangeWithMajorV15 later replaces with a concrete release.
        /// </summary>
        protected static ExchangeVersionAndId[] exchangeVersions =
        {
            new ExchangeVersionAndId ("2010", "14"),
            new ExchangeVersionAndId (Exchange2013or2016or2019, "15"),
        };

        public class ExchangeVersionAndId
        {
            public ExchangeVersionAndId (string version, string registryIDString)
            {
                Version = version;
                RegistryIDString = registryIDString;
            }
            public string Version { get; private set; }
            public string RegistryIDString { get; private set; }
        }

        public const string errorCategoryPrefix = "Exchange";

        protected const string cmdletNoun = "ExchangeBackup";

        /// <summary>
        /// Subclasses wrap a message in their own exception type, which then becomes the exception
        /// inside the terminating ErrorRecord.
        /// </summary>
        protected abstract Exception GetTerminatingException(string message);

        /// <summary>
        /// Set by ProcessCommand. It is cleared only after a successful inline run, so in AsJob
        /// mode it keeps pointing at the background job.
        /// </summary>
        protected BaseJob job;
        /// <summary>
        /// Must return a composite format string: at the failure check, placeholder {0} receives
        /// the job's ExitCode and {1} its StatusMessage.
        /// </summary>
        protected abstract string GetFailureMessage();

        [Parameter]
        [Alias("AJ", "Job")]
        public SwitchParameter AsJob { get; set; }

        [Parameter]
        public string JobName { get; set; }

        #region debug verbose stuff
        
        /// <summary>
        /// Although powershell is getting services to forward downlevel, it doesn't support uplevel
        /// vebose or debug switches well. This augments the debug/verbose commands using actual flags
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("DL", "D")]
        public int DebugLevel
        {
            get;
            set;
        }

        [Parameter]
        public SwitchParameter VeryVerbose
        {
            get;
            set;
        }

        /// <summary>
        /// Guards a one-time computation: the first read of IsVerbose or IsDebug fills both option
        /// states together, and later reads return the cached values.
        /// </summary>
        private bool setDebugAndVerbose = false;
        private bool verboseOptionState = false;
        private bool debugOptionState = false;
        /// <summary>
        /// Depends on MyInvocation and session variables, so it is only meaningful while the cmdlet
        /// is being invoked.
        /// </summary>
        public bool IsVerbose
        {
            get
            {
                if (!setDebugAndVerbose)
                    DetermineDebugAndVerbose();
                return verboseOptionState;
            }
        }

        public bool IsDebug
        {
            get
            {
                if (!setDebugAndVerbose)
                    DetermineDebugAndVerbose();
                return debugOptionState;
            }
        }

        #endregion

        #region hidden parameter sets

        [Parameter]
        public string ExeFileName {get; set;}

        [Parameter]
        [Alias("PSID")]
        public string ParentSessionID {get;set;}

        [Parameter(ValueFromPipelineByPropertyName=true)]
        public string ZmqFile {get;set;}
        #endregion


        #region detect exchange install details
        /// <summary>
        /// Parse the reigstry to determine the exchange version and the installation directory of exchange
        /// </summary>
        public string ExchangeVersionID
        {
            get;
            private set;
        }
        public string ExchangeInstalledPath
        {
            get;
            private set;
        }
        public string ExchangeVersion
        {
            get;
            private set;
        }

        
        /// <summary>
        /// Runs on a thread-pool thread, where an escaping exception would not reach any caller, so
        /// failures are traced and added to the job's Error collection instead. ProcessJob's
        /// finally block has already set the job to Failed or Completed by the time the exception
        /// arrives here.
        /// </summary>
        protected void WorkItem(object param)
        {
            BaseJob job = (BaseJob)param;
            try
            {
                job.ProcessJob();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception processing job: " + e.Message);
                System.Diagnostics.Trace.WriteLine("Trace: " + e.StackTrace);
                job.Error.Add(new ErrorRecord(e, "ExchangeOperationalException", ErrorCategory.OperationStopped, this));
            }
        }

		
        protected virtual void ProcessCommand(BaseJob job)
        {
            this.job = job;
        
            if (AsJob)
            {

                // IsAsJobSupported checks by reflection that VerboseRecord can be built from a
                // string. Job-mode output depends on constructing records that way.
                if (!this.job.IsAsJobSupported())
                {
                    ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.AsJobNotSupported), "ExchangeNoJobSupport", ErrorCategory.OperationStopped, this));
                }

                // assign job name
                if (JobName != null)
                    job.Name = JobName;

                // Registering the job lets the session's job cmdlets find it. Writing it out first
                // means the caller receives the job object before any work starts on the thread
                // pool.
                JobRepository.Add(job);
                WriteObject(job);

                ThreadPool.QueueUserWorkItem(new WaitCallback(WorkItem), job);
            }
            else
            {
                
                try
                {
                    // Runs synchronously, so output is only forwarded after ProcessJob has fully
                    // returned.
                    this.job.ProcessJob();
                    foreach (PSObject obj in this.job.Output)
                    {
                        this.WriteObject(obj);
                    }
                }
                catch (Exception e)
                {
                    ThrowTerminatingError(new ErrorRecord(e, "ExchangeProcessingException", ErrorCategory.OperationStopped, this));
                }
                                            
                
                // ProcessJob marks the job Failed while the job's operationFailed flag is still
                // true, which is its initial value, so a subclass must clear that flag to succeed.
                // For example, ExitCode 3 yields error id "ExchangeFailure3", and the message is
                // built from GetFailureMessage with 3 and the job's status message.
                if (this.job.JobStateInfo.State != JobState.Completed)
                {
                    string message = String.Format(GetFailureMessage(), this.job.ExitCode, this.job.StatusMessage);
                    ErrorRecord errorRecord = new ErrorRecord(GetTerminatingException(message), "ExchangeFailure" + this.job.ExitCode, ErrorCategory.OperationStopped, this);
                    ThrowTerminatingError(errorRecord);                
                }
                this.job = null;
            }
        }

        /// <summary>
        /// Get exchange install details from registry keys
        /// </summary>
        protected void GetExchangeDetails()
        {
            // Already got exchange details
            if (ExchangeInstalledPath != null)
            {
                // Details are cached, so the registry is read only on the first call.
                return;
            }

            // Open Exchange root key and determine version
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ExchangeServer");
            if (rk == null)
            {
                // ThrowTerminatingError throws and does not return, so execution continues past
                // this point only when rk is not null.
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeMissing), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));
            }

            WriteDebug("Determining Exchange version");

            string[] versions = rk.GetSubKeyNames();

            // The break leaves only the inner loop, so every subkey is still examined and the last
            // matching subkey in enumeration order decides ExchangeVersion and ExchangeVersionID.
            foreach (string keyPath in versions)
            {
                foreach (ExchangeVersionAndId version in exchangeVersions)
                { 
                    if (keyPath.Equals ("v" + version.RegistryIDString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ExchangeVersion = version.Version;
                        ExchangeVersionID = keyPath;
                        break;
                    }
                }
            }
            if (ExchangeVersion == null)
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeMissing), "ExchangeFailure-MissingExchangeRegistryValue", ErrorCategory.ResourceUnavailable, this));
            }
            else if (ExchangeVersion == Exchange2013or2016or2019)
            {
                // 2013 or 2016 or 2019 means they installed 15.0, and we're just not sure which
                ResolveExchangeWithMajorV15(rk);
            }

            // Uses the matched subkey name, for example "V15", to locate the Setup key that holds
            // the install path.
            ExchangeInstalledPath = GetExchangeInstalledPath(rk, ExchangeVersionID);

            WriteDebug("Found " + ExchangeVersion + " at " + ExchangeInstalledPath);
            rk.Close();
        }

        private void ResolveExchangeWithMajorV15(RegistryKey exchangeKey)
        {
            // The 2013/2016/2019 family is told apart by the MSI product version stored under the
            // fixed V15\Setup key.
            RegistryKey setupKey = exchangeKey.OpenSubKey("V15\\Setup");
            if (setupKey == null)
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeSetupKeyMissing), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));
            }
            object major = setupKey.GetValue("MsiProductMajor");
            object minor = setupKey.GetValue("MsiProductMinor");
            setupKey.Close();

            if (major == null)
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeSetupMajorVersionMissing), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));

            if (minor == null)
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeSetupMinorVersionMissing), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));

            // Parse major and minor as if they are what we've been lead to believe they are
            int majorInt = 0;
            int minorInt = 0;
            // The values are converted with ToString first, so a registry DWORD or a string
            // holding digits both parse.
            if (!int.TryParse(major.ToString(), out majorInt))
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeSetupMajorVersionBad), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));
            if (!int.TryParse(minor.ToString(), out minorInt))
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeSetupMinorVersionBad), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));

            // Only major version 15 is accepted. A minor of 0, 1 or 2 becomes 2013, 2016 or 2019
            // respectively; for example major 15 with minor 1 gives "2016". Any other minor value
            // is a terminating error.
            if (majorInt != 15)
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeVersionUnknown), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));

            // Resolve exchange versions
            if (minorInt == 0)
            {
                ExchangeVersion = "2013";
                return;
            }
            else if (minorInt == 1)
            {
                ExchangeVersion = "2016";
                return;
            }
            else if (minorInt == 2)
            {
                ExchangeVersion = "2019";
                return;
            }
            else
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeVersionUnknown), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));
            }
        }

        private string GetExchangeInstalledPath(RegistryKey exchangeKey, string versionKey)
        {
            RegistryKey setupKey = exchangeKey.OpenSubKey(versionKey + @"\Setup");

            if (setupKey == null)
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.ExchangeSetupPathMissing), "ExchangeFailure-MissingExchangeRegistryKey", ErrorCategory.ResourceUnavailable, this));
            }
            // Reads MsiInstallPath from versionKey\Setup and closes the key once the value has
            // been read.
            string result = (setupKey != null) ? (setupKey.GetValue("MsiInstallPath").ToString()) : (null);
            if (setupKey != null)
            {
                setupKey.Close();
            }

            return result;
        }


        /// <summary>
        /// Call to Exchange powershell to obtain information about a particular mailbox database.
        /// </summary>
        /// <param name="identity">The identity of the database (either GUID or FQDN)</param>
        /// <returns>Metadata about the mounted database</returns>
        protected DatabaseInformation GetDatabaseProperties(string identity)
        {
            WriteVerbose("Invoking Exchange to get database information");

            Collection<PSObject> getmaildbop = null;
            try {
                // The identity is passed as $args[0] rather than being placed in the script text,
                // so its value is bound as an argument and not parsed as script. Any failure
                // during invocation is turned into a terminating error.
                getmaildbop =   this.InvokeCommand.InvokeScript("Get-MailboxDatabase -Identity $args[0]", identity);
            } catch (System.Exception e )
            {
               ThrowTerminatingError(new ErrorRecord(e, "ExchangeFailure-QueryFailure", ErrorCategory.ResourceUnavailable, this));
            }
            // Returns null when zero or several databases match, so callers must handle a null
            // result.
            if (getmaildbop == null || getmaildbop.Count != 1)
                return null;

            DatabaseInformation result = new DatabaseInformation(getmaildbop[0]);
            return result;
        }
                

        protected string GetDDBMSSInstallDirectory()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RENRILIO\DDBMSS");
            if (rk == null)
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.DDBMA_missing), "ExchangeFailure-MissingDDBMARegistryKey", ErrorCategory.ResourceUnavailable, this));
            }
            // The kind of the Path value is checked before the cast, so a non-string Path becomes
            // a terminating error rather than an invalid cast.
            RegistryValueKind valueKind = rk.GetValueKind ("Path");

            if (valueKind != RegistryValueKind.String)
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(Resources.DDBMA_missing_path), "ExchangeFailure-MissingDDBMARegistryValue", ErrorCategory.ResourceUnavailable, this));
            }
            string result = (string) rk.GetValue("Path");
            rk.Close();
            WriteDebug("Found DDBMA installation directory at " + result);
            return result;
        }
        #endregion
        /// <summary>
        /// Determines if the user intends to run the command at debug level (x) or
        /// at verbose level (x). Sets the private variables verboseOptionState and
        /// debugOptionState as a result. This works around the usual -Debug/-Verbose
        /// paradigm which are lost when running a command through a session.
        /// </summary>
        private void DetermineDebugAndVerbose()
        {
            bool debugOption = false;
            // An explicit -Debug switch takes precedence, including -Debug:$false. Without it, any
            // DebugPreference other than SilentlyContinue counts as enabled; for example, Continue
            // gives true.
            bool containsDebugOption = this.MyInvocation.BoundParameters.ContainsKey("Debug");
            if (containsDebugOption)
            {
                SwitchParameter debugOptionSP = (SwitchParameter) this.MyInvocation.BoundParameters["Debug"];
                debugOption = debugOptionSP.ToBool();
            }
            else
            {
                debugOption = ! (((ActionPreference) this.GetVariableValue ("DebugPreference")) == ActionPreference.SilentlyContinue);
            }
            debugOptionState = debugOption;

            bool verboseOption = false;
            // Verbose follows the same rule: an explicitly bound -Verbose wins, otherwise
            // VerbosePreference decides.
            bool containsVerboseOption = this.MyInvocation.BoundParameters.ContainsKey("Verbose");
            if (containsVerboseOption)
            {
                verboseOption = ((SwitchParameter) this.MyInvocation.BoundParameters["Verbose"]).ToBool();
            }
            else
            {
                verboseOption = ! (((ActionPreference) this.GetVariableValue("VerbosePreference")) == ActionPreference.SilentlyContinue);
            }
            verboseOptionState = verboseOption;
            // The flag is set only after both states are stored, so an exception above leaves the
            // values to be recomputed on the next read.
            setDebugAndVerbose = true;
        }
    }
}

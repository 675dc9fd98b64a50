using BelneTro.Properties;
using System;
using System.Management.Automation;
using System.Diagnostics;
using System.Reflection;

namespace BelneTro
{
    /// <summary>
    /// Base job class for common behavior
    /// </summary>
    public abstract class BaseJob : Job
    {
        protected BaseJob()
            : base()
        {
        }

        //epoch to determine unix timestamp
        protected static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        //no milliseconds in output
        protected static string DATETIME_FORMAT_OUT = "F"; 


        public int ExitCode
        {
            get;
            set;
        }

        /// <summary>
        /// Subclasses do the work here and must clear operationFailed on success, or the job ends
        /// as Failed.
        /// </summary>
        protected abstract void DoOperation();

        /// <summary>
        /// Runs on the caller thread or on a thread-pool thread. The finally block makes sure a
        /// terminal state is always set, even when DoOperation throws.
        /// </summary>
        internal virtual void ProcessJob()
        {
            SetJobState(JobState.Running);

            try
            {
                DoOperation();
            }
            finally
            {
                // operationFailed starts as true, so an exception or an early return is reported
                // as Failed.
                SetJobState((operationFailed) ? JobState.Failed : JobState.Completed);
            }
        }

        public override string StatusMessage
        {
            get { return lastMessage; }
        }

        public override bool HasMoreData
        {
            get { return false; }
        }

        public override string Location
        {
            get { return "localhost"; }
        }

        protected string lastMessage;
        protected CommonCmdlet cmdlet;

        /// <summary>
        /// Determine whether the job object supports running as a job
        /// </summary>
        /// <returns></returns>
        public bool IsAsJobSupported()
        {
            // This probes whether VerboseRecord can be built through a public (string)
            // constructor. The job record writers depend on that.
            VerboseRecord test = Construct<VerboseRecord>("test");

            return (test != null);
        }

        /// <summary>
        /// Using reflection, construct a instance of the specificed type taking a single string
        /// argument
        /// </summary>
        /// <typeparam name="ReturnT"></typeparam>
        /// <param name="argument"></param>
        /// <returns></returns>
        private ReturnT Construct<ReturnT> (string argument) where ReturnT : class
        {
            try
            {
            
                // find constructor taking string parameter
                BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
                // Only public instance constructors taking exactly one string are found, so other
                // overloads are ignored.
                ConstructorInfo constructor = typeof(ReturnT).GetConstructor (flags, null, new Type[] {typeof(string)}, null);

                // create instance of VerboseRecord with that constructor
                if (constructor != null)
                {
                    object o = constructor.Invoke(new object[] { argument });

                    return o as ReturnT;
                }
                else
                    Trace.WriteLine ("Unable to find static constructor taking [string].");
            }
            catch (Exception e)
            {
                Trace.WriteLine ("Unable to create message record: " + e.Message);
            }
            // Any failure is traced and reported as null, so callers must check the result before
            // they use it.
            return null;
        }
            
        /// <summary>
        /// Write into the job's verbose cache only if the job is running as a job.
        /// Write to the cmdlet otherwise.
        /// </summary>
        /// <param name="message"></param>
        protected void WriteVerbose(string message)
        {
            // Check to see if we're using jobs
            if (cmdlet.AsJob)
            {
                // Check to see if constructing using (string) worked
                VerboseRecord instanceVerbose = Construct<VerboseRecord>(message);

                // If the record cannot be built, the message is dropped. It is not sent to the
                // cmdlet, because writing to the cmdlet from a background thread is not allowed.
                if (instanceVerbose != null)
                {
                    Verbose.Add(instanceVerbose);
                    return;
                }
                return;
            }
            cmdlet.WriteVerbose(message);
        }

        /// <summary>
        /// Write to the job's warning cache only if the job is running as a job. Write output
        /// otherwise.
        /// </summary>
        /// <param name="message"></param>
        protected void WriteWarning(string message)
        {
            // Checks to see if we're using jobs
            if (cmdlet.AsJob)
            {
                // Check to see if constructing using (string) worked
                WarningRecord instanceWarning = Construct<WarningRecord>(message);

                // As with verbose, a warning that cannot be built as a record is silently dropped
                // in job mode.
                if (instanceWarning != null)
                {
                    Warning.Add(instanceWarning);
                    return;
                }
            }
            else
                cmdlet.WriteWarning(message);
        }

        /// <summary>
        /// Write to the job's debug cache only if the job is running as a job. Write output
        /// otherwise.
        /// </summary>
        /// <param name="message"></param>
        protected void WriteDebug(string message)
        {
            // Checks to see if we're using jobs
            if (cmdlet.AsJob)
            {
                // Check to see if constructing using (string) worked
                DebugRecord instanceDebug = Construct<DebugRecord>(message);

                if (instanceDebug != null)
                {
                    Debug.Add(instanceDebug);
                    return;
                }
                return;
            }
            cmdlet.WriteDebug(message);
        }

        /// <summary>
        /// Write to the job's progress cache only if the job is running as a job. Write output
        /// otherwise.
        /// </summary>
        /// <param name="item"></param>
        protected void WriteProgress(ProgressRecord item)
        {
            // Checks to see if we're using jobs
            if (cmdlet.AsJob)
            {
                Progress.Add(item);
                return;
            }
            cmdlet.WriteProgress(item);
        }

        /// <summary>
        /// Write to the job's error cache only if the job is running as a job. Otherwise, throw the
        /// error as a terminating error
        /// </summary>
        /// <param name="record"></param>
        protected void AddError(ErrorRecord record)
        {
            // Checks to see if we're using jobs
            if (cmdlet.AsJob)
            {
                Error.Add(record);
                return;
            }
            // Outside job mode this ends the pipeline, so code after an AddError call only runs in
            // job mode.
            cmdlet.ThrowTerminatingError(record);
        }

        /// <summary>
        /// Format data sizes into the correct unit. Include the unit string too.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected string FormatDataSize(ulong size)
        {
            // Units go from largest to smallest, and the loop walks them from the end, starting at
            // K. Example: 1536 gives 1.500KiB, and 3*2^30 gives 3.000GiB.
            string[] units = { "P", "T", "G", "M", "K"};
            ulong divisor = 1024;
            // The loop stops before index 0, so it covers K, M, G and T. Sizes of 2^50 or more
            // fall through to P.
            for (int i = units.Length - 1; i > 0; i--)
            {
                if (size < divisor)
                    return String.Format ("{0:F3}{1}iB", ((double)size) / ((double)(divisor/1024)), units[i]);
                divisor *= 1024;
            }
            // final divisor
            divisor = (ulong) (1L << (10 * units.Length));
            return String.Format ("{0:F3}{1}iB", ((double)size) / ((double)(divisor/1024)), units[0]);
        }

        protected static DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Convert a date to a UNIX timestamp string
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        protected string DateToUnixTimestamp(DateTime date)
        {
            // An unspecified Kind is treated as local time, so ToUniversalTime applies the local
            // offset.
            if (date.Kind == DateTimeKind.Unspecified)
                date = DateTime.SpecifyKind(date, DateTimeKind.Local);

            // Fractional seconds are truncated. For example, 1970-01-02T00:00:00Z gives "86400".
            return ((long)date.ToUniversalTime().Subtract(UnixEpoch).TotalSeconds).ToString();
        }

        /// <summary>
        /// Return a Date which is equivalent to the input UNIX Timestamp string
        /// </summary>
        /// <param name="timestampString"></param>
        /// <returns></returns>
        protected DateTime UnixTimestampToDate(string timestampString)
        {
            long timestamp;
            if (long.TryParse(timestampString, out timestamp))
            {
                // The result has Kind Utc, because it is built from UnixEpoch.
                return UnixEpoch.AddSeconds(timestamp);
            }
            // The time stamp wasn't in the correct format. We return the unix epoch time to indicate the parse failed.
            return UnixEpoch;
        }

        /// <summary>
        /// Splits a backup ID of the form "type:savetime". With no colon, or with the colon first,
        /// the whole ID is the save time and the type is empty.
        /// </summary>
        public class BackupIdentifier
        {
            public string ApplicationType;    // may be blank for ms app backup
            public string BackupSaveTime;
            public BackupIdentifier(string id)
            {
                // break out save time and application type
                int colon = id.IndexOf(':');
                // colon > 0 means a leading colon is kept as part of the save time, not read as an
                // empty type.
                if (colon > 0)
                {
                    ApplicationType = id.Substring(0,colon);
                    BackupSaveTime = id.Substring(colon+1);
                    return;
                }
                ApplicationType = "";
                BackupSaveTime = id;
            }

            public bool IsBBBackup()
            {
                // The numeric "68" is compared case-sensitively, while the named types ignore
                // case.
                return (ApplicationType.Equals("nmm_bbb", StringComparison.CurrentCultureIgnoreCase) ||
                        ApplicationType.Equals ("msapp_bbb", StringComparison.CurrentCultureIgnoreCase) ||
                        ApplicationType.Equals ("68"));
            }

            public bool IsMsAppBackup()
            {
                // An empty application type counts as an msapp backup.
                return (ApplicationType.Length == 0 ||
                        ApplicationType.Equals("msapp_pp", StringComparison.CurrentCultureIgnoreCase) ||
                        ApplicationType.Equals ("71"));
            }
        };

        protected bool operationFailed = true;
    }
}

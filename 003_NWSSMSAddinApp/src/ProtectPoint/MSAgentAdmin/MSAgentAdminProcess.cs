/*
 * Builds argument strings for msagentadmin.exe and runs it with no window, either to list backup
 * versions or to check a mount or keep it alive. Both list methods start from BeginListCommand and
 * add one bounding option. They then attach a handler that feeds each stdout line to a new
 * ListOutputReader and call Run. They return once the process starts, so the processor's callbacks
 * arrive later on another thread. The mount methods return 1 without running anything when a given
 * mount path has no active mounts or no appliance is supplied. Every command goes through
 * CreateProcess and then Run.
 */
using System;
using System.Diagnostics;
using System.Text;
using TeltaLia;
using RENRILIO.RalsaFen.PlugInUtility;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;

namespace NWSSMSAddinApp.ProtectPoint.MSAgentAdmin
{
    internal class MSAgentAdminProcess
    {
        /// <summary>
        /// Requests at most count versions older than start: start becomes --before and count
        /// becomes --limit.
        /// </summary>
        public void ListByRecordCount(string client, DDRInfo dataDomain, DateTime start, int count, ListOutputProcessor processor)
        {

            ListOutputReader reader = new ListOutputReader(processor);

            StringBuilder cmd = BeginListCommand(dataDomain, client, start);

            cmd
                .Append(" --limit ")
                .AppendArgumentForCLI(Convert.ToString(count));

            Process process = CreateProcess(cmd.ToString());
            process.StartInfo.RedirectStandardOutput = true;
            // The handler must be attached before Run, because reading starts as soon as the
            // process does.
            process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs args)
                                              {
                                                  reader.ReadLine(args.Data);
                                              };

            Run(process);
        }

        /// <summary>
        /// Returns 1 on the early exits, and also when the tool exits with 0 but mountPath then
        /// shows no active mounts. In every other case it returns the tool's exit code.
        /// </summary>
        public int ValidateMount(ECDMAppliance appliance, string lockBoxPath, string mountPath)
        {

            // If we are a regular mountpath check to see if it is actively mounted to something first
            if (!string.IsNullOrEmpty(mountPath) && MountInformation.GetActiveMountsList(mountPath).Count == 0)
            {
                return 1;
            }

            // if appliance is null return success on the mount
            if (appliance == null)
            {
                return 1;
            }

            StringBuilder cmd = new StringBuilder("validate_mount");
            cmd
                .Append(" --dmhost ")
                .AppendArgumentForCLI(appliance.IP);
            cmd
                .Append(" --dmport ")
                .AppendArgumentForCLI(appliance.PORT.ToString());
            if (!string.IsNullOrWhiteSpace(appliance.USER_NAME))
            {
                cmd
                    .Append(" --dmuser ")
                    .AppendArgumentForCLI(appliance.USER_NAME);
            }
            if (!string.IsNullOrEmpty(lockBoxPath))
            {
                cmd
                    .Append(" --lockbox ")
                    .AppendArgumentForCLI(lockBoxPath);
            }

            Process process = CreateProcess(cmd.ToString());
            process.StartInfo.RedirectStandardOutput = true;
            // No output handler is attached, so the redirected lines are read and dropped instead
            // of filling the pipe.
            Run(process);
            // Blocks the caller, waking once a second, until the tool exits; there is no timeout.
            while (!process.WaitForExit(1000))
            {
            }

            // The mount is checked again after the tool has run, so an exit code of 0 can still
            // turn into 1.
            if (process.ExitCode == 0 && MountInformation.GetActiveMountsList(mountPath).Count == 0)
            {
                return 1;
            }


            return process.ExitCode;
        }

        /// <summary>
        /// Starts keep_mount_alive with the given period and leaves it running without waiting for
        /// it.
        /// </summary>
        public int StartMountMonitoring(ECDMAppliance appliance, string lockBoxPath, string mountPath, int mountPeriod)
        {
            // if we are a regular mount I should check to see if it is actually mounted before running this
            if (!string.IsNullOrEmpty(mountPath) && MountInformation.GetActiveMountsList(mountPath).Count == 0)
            {
                return 1;
            }

            // if appliance is null return success on the mount
            if (appliance == null)
            {
                return 1;
            }

            StringBuilder cmd = new StringBuilder("keep_mount_alive");
            cmd
                .Append(" --mountperiod ")
                .AppendArgumentForCLI(mountPeriod.ToString());
            cmd
                .Append(" --dmhost ")
                .AppendArgumentForCLI(appliance.IP);
            cmd
                .Append(" --dmport ")
                .AppendArgumentForCLI(appliance.PORT.ToString());
            if (!string.IsNullOrWhiteSpace(appliance.USER_NAME))
            {
                cmd
                    .Append(" --dmuser ")
                    .AppendArgumentForCLI(appliance.USER_NAME);
            }
            if (!string.IsNullOrEmpty(lockBoxPath))
            {
                cmd
                    .Append(" --lockbox ")
                    .AppendArgumentForCLI(lockBoxPath);
            }

            Process process = CreateProcess(cmd.ToString());
            process.StartInfo.RedirectStandardOutput = true;
            Run(process);
            // Checked right after Start: the result is 1 only if the tool has already exited by
            // then, otherwise 0. A later exit is not seen.
            if (process.HasExited)
            {
                return 1;
            }

            return 0;
        }

        public void ListByTimeRange(string client, DDRInfo dataDomain, DateTime from, DateTime to,
                                    ListOutputProcessor processor)
        {
            // Both bounds are converted to UTC Unix time. from becomes --after, and to reaches
            // --before through BeginListCommand.
            long after = NwTime.ConvertDateTimeToUnixTime(from.ToUniversalTime());
            long before = NwTime.ConvertDateTimeToUnixTime(to.ToUniversalTime());

            ListOutputReader reader = new ListOutputReader(processor);
            
            StringBuilder cmd = BeginListCommand(dataDomain, client, to);
                cmd
                    .Append(" --after ")
                    .AppendArgumentForCLI(Convert.ToString(after));
            Process process = CreateProcess(cmd.ToString());
            process.StartInfo.RedirectStandardOutput = true;
            process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs args)
                                              {
                                                  reader.ReadLine(args.Data);
                                              };

            Run(process);
        }

        /// <summary>
        /// Shared start of both list commands: data domain host, client, storage unit path, user,
        /// upper time bound, the lockbox path from DDBMAUtil, and keyvalue format for the lines
        /// ListOutputReader parses.
        /// </summary>
        private static StringBuilder BeginListCommand(DDRInfo dataDomain, string client, DateTime before)
        {
            // Converting to UTC first gives the same number for the same instant, whatever the
            // machine's time zone.
            long beforeTime = NwTime.ConvertDateTimeToUnixTime(before.ToUniversalTime());

            StringBuilder builder = new StringBuilder("list");
            builder
                .Append(" --ddhost ")
                .AppendArgumentForCLI(dataDomain.IP);
            builder
                .Append(" --client ")
                .AppendArgumentForCLI(client);
            builder
                .Append(" --ddpath ")
                .AppendArgumentForCLI(dataDomain.STORAGE_UNIT);
            builder
                .Append(" --dduser ")
                .AppendArgumentForCLI(dataDomain.USER_NAME);
            builder
                .Append(" --before ")
                .AppendArgumentForCLI(Convert.ToString(beforeTime));
            builder.Append(" --lockbox ")
                .AppendArgumentForCLI(DDBMAUtil.GetLBPath());
            builder.Append(" --format keyvalue");

            return builder;
        }

        /// <summary>
        /// The whole command passes through string.Format, so any brace in an argument value is
        /// read as format syntax; with no params, "{0}" in the text throws FormatException.
        /// </summary>
        private Process CreateProcess(string commandFormat, params object[] commandParams)
        {
            Process process = new Process();
            // Shell execution has to be off for stdout redirection and for the environment
            // variable below to take effect.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = "msagentadmin.exe";
            process.StartInfo.Arguments = string.Format(commandFormat, commandParams);
            process.EnableRaisingEvents = true;
            // Set only in the child's environment, not in this process.
            process.StartInfo.EnvironmentVariables["NSR_CATCH_CHILD_STDOUT"] = "ON";
            return process;
        }

        /// <summary>
        /// BeginOutputReadLine throws InvalidOperationException unless RedirectStandardOutput was
        /// set before this call, as each caller does.
        /// </summary>
        private void Run(Process process)
        {
            process.Start();
            process.BeginOutputReadLine();
        }
    }
}

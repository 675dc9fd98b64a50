/*
 * Runs a queue of restore commands one after another and reports progress through events. Run asks
 * the CommandBuilder for the commands, validates them, and attaches output and exit handlers to
 * every command before starting the first one. After that, each command's Exited handler decides
 * whether to start the next one from the shared queue or to report the outcome. Stop and the
 * handlers share the currentProcess and runNextProcess fields, which control whether the chain
 * goes on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    internal class RestoreCommandExecutor
    {
        public event Action<object, DataReceivedEventArgs> OnDataReceived;
        public event Action OnRestoreStarted;
        /// <summary>
        /// Raised with the complete message and an Information icon on success, or with the failed
        /// message and an Error icon otherwise.
        /// </summary>
        public event Action<string, MessageBoxIcon> OnRestoreFinished;
        public event Action<List<string>> OnValidationErrors;
        public event Action<string> OnLogCommand;

        /// <summary>
        /// Both messages are loaded from resources in the constructor and may be replaced before
        /// Run is called.
        /// </summary>
        public string RestoreCompleteMsg { get; set; }
        public string RestoreFailedMsg { get; set; }

        private Command currentProcess = null;
        /// <summary>
        /// Stays true while the chain should continue; it is cleared by Stop, by a nonzero exit
        /// code and by completion.
        /// </summary>
        private bool runNextProcess = false;
        private CommandBuilder builder;

        public RestoreCommandExecutor(CommandBuilder builder)
        {
            this.builder = builder;

            RestoreCompleteMsg = Properties.Resources.RestoreCompleteMsg;
            RestoreFailedMsg = Properties.Resources.RestoreFailedMsg;
        }

        public void Stop()
        {
            // Cleared first so that if the stopped command raises Exited, the handler reports
            // failure instead of starting the next command.
            runNextProcess = false;

            Command current = currentProcess;

            // The field is cleared before stopping, so the local copy is what gets stopped.
            currentProcess = null;

            if (current != null)
            {
                current.Stop();
            }
        }

        public void Run()
        {
            List<string> errors = new List<string>();

            // The builder adds its own messages to errors and returns the commands in run order.
            Queue<Command> commands = builder.BuildCommands(errors);

            foreach (Command command in commands)
            {
                if (command.IsTooLongForCLI())
                {
                    errors.Add(Properties.Resources.CmdLineIsTooLong);

                    // Only one too-long message is added, however many commands exceed the limit.
                    break;
                }
            }

            if (errors.Count > 0)
            {
                DispatchRestoreValidation(errors);

                return;
            }

            // With no errors and no commands, the run is reported as complete without starting
            // anything or raising OnRestoreStarted.
            if (commands.Count == 0)
            {
                DispatchRestoreFinished(RestoreCompleteMsg, MessageBoxIcon.Information);

                return;
            }

            // This is set for the current process before any command starts.
            Environment.SetEnvironmentVariable(@"SKIP_CLIENT_RESOLUTION", "TRUE");

            foreach (Command command in commands)
            {
                if (OnLogCommand != null)
                {
                    OnLogCommand(command.ToString());
                }

                command.StderrDataReceived += DispatchData;
                command.StdoutDataReceived += DispatchData;
                // Each handler uses the same queue. With three commands, Run dequeues the first
                // and two remain. Each successful exit then dequeues one more, and the third exit
                // finds the queue empty and reports completion.
                command.Exited += delegate(int exitCode)
                {
                    currentProcess = null;

                    if (exitCode != 0)
                    {
                        runNextProcess = false;

                        DispatchRestoreFinished(RestoreFailedMsg, MessageBoxIcon.Error);
                    }
                    else if (!runNextProcess)
                    {
                        DispatchRestoreFinished(RestoreFailedMsg, MessageBoxIcon.Error);
                    }
                    else if (commands.Count == 0)
                    {
                        runNextProcess = false;

                        DispatchRestoreFinished(RestoreCompleteMsg, MessageBoxIcon.Information);
                    }
                    else
                    {
                        currentProcess = commands.Dequeue();

                        try
                        {
                            currentProcess.Start();
                        }
                        catch (SystemException)
                        {
                            DispatchRestoreFinished(RestoreFailedMsg, MessageBoxIcon.Error);
                        }
                    }                    
                };
            }

            // The first command is dequeued only after every command has its handlers attached.
            currentProcess = commands.Dequeue();

            runNextProcess = true;

            try
            {
                currentProcess.Start();

                // Raised only if Start did not throw.
                DispatchRestoreStarted();
            }
            catch (SystemException)
            {
                DispatchRestoreFinished(RestoreFailedMsg, MessageBoxIcon.Error);
            }
        }

        private void DispatchData(object sender, DataReceivedEventArgs e)
        {
            if (OnDataReceived != null)
            {
                OnDataReceived(sender, e);
            }
        }

        private void DispatchRestoreFinished(string message, MessageBoxIcon icon)
        {
            if (OnRestoreFinished != null)
            {
                OnRestoreFinished(message, icon);
            }
        }

        private void DispatchRestoreStarted()
        {
            if (OnRestoreStarted != null)
            {
                OnRestoreStarted();
            }
        }

        private void DispatchRestoreValidation(List<string> errors)
        {
            if (OnValidationErrors != null)
            {
                OnValidationErrors(errors);
            }
        }
    }
}

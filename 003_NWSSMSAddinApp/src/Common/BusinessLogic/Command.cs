/*
 * Launches an external executable as a hidden process. It builds the argument string from a
 * callback at launch time and can feed optional stdin text to the process. Stdout and stderr are
 * redirected as UTF-8 and forwarded line by line, but only if a handler was subscribed before
 * Start. The Exited event is raised at most once per Start, whether the process ends by itself or
 * Stop kills it, in which case the code is -1. Subclasses can replace how the process is created
 * and stopped.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    public class Command
    {
        protected string fileName;
        public string TSQLProcedure;

        public String Stdin { get; private set; }

        /// <summary>
        /// Invoked on every BuildCLI and Start call, so the arguments reflect state at that moment
        /// rather than at construction.
        /// </summary>
        public Func<string> GetArguments {get; private set;}

	private event DataReceivedEventHandler stderrDataReceived;
	public event DataReceivedEventHandler StderrDataReceived {
		add {
			stderrDataReceived += value;
		} remove {
			stderrDataReceived -= value;
		}
	}
	private event DataReceivedEventHandler stdoutDataReceived;
	public virtual event DataReceivedEventHandler StdoutDataReceived {
		add {
			stdoutDataReceived += value;
		} remove {
			stdoutDataReceived -= value;
		}
	}

	private event Action<int> exited;
	public event Action<int> Exited {
		add {
			exited += value;
		} remove {
			exited -= value;
		}
	}

        private Process RunningProcess {
            get; set;
        }

        /// <summary>
        /// Holds 0 or 1 and is changed through Interlocked, so the process Exited callback and Stop
        /// cannot both raise Exited.
        /// </summary>
        protected int ranExitHandler = 0;
        protected bool running = false;

        public Command(string command, string tsql, Func<string>getArguments, String stdin)
        {
            if (String.IsNullOrWhiteSpace(command)) {
                throw new ArgumentException("The command to launch cannot be null");
            }
            fileName = command;
            TSQLProcedure = tsql;
            GetArguments = getArguments;
            Stdin=stdin;
        }

        /// <summary>
        /// Only the command line counts toward the limit; Stdin is sent through the input stream,
        /// not as arguments.
        /// </summary>
        public bool IsTooLongForCLI()
        {
            var cli = BuildCLI();
            return cli.Length > Utilities.GetCmdArgLengthLimit();
        }

        private string BuildCLI(){
            return String.Format("{0} {1}", fileName, GetArguments.Invoke());
        }

        public override String ToString()
		{
			var sb = new StringBuilder();

			sb.Append(BuildCLI());

			// For fileName "a.exe", arguments "-x" and Stdin "q", the result is "a.exe -x", a
			// newline, then "q"; Trim drops the trailing space left when the arguments are empty.
			if (!string.IsNullOrEmpty(Stdin))
			{
				//we break the input arguments into multiple lines
				sb.AppendLine("");
				sb.Append(Stdin);
			}

			return sb.ToString().Trim();
        }

        protected virtual Process CreateProcess(){
            return new Process();
        }

        protected virtual void StopProcess(Process p){
            p.Kill();
        }

        public virtual void Start()
        {
            RunningProcess = CreateProcess();
            RunningProcess.StartInfo.UseShellExecute = false;
            RunningProcess.StartInfo.CreateNoWindow = true;
            RunningProcess.StartInfo.FileName = fileName;
            RunningProcess.StartInfo.Arguments = GetArguments.Invoke();
		    RunningProcess.StartInfo.EnvironmentVariables["NSR_CATCH_CHILD_STDOUT"] = "ON";

		    // Redirection is decided here, so a handler subscribed after Start receives nothing
		    // from that run.
		    if (stderrDataReceived != null) {
				RunningProcess.StartInfo.RedirectStandardError = true;
				RunningProcess.StartInfo.StandardErrorEncoding = Encoding.UTF8;
				RunningProcess.ErrorDataReceived += (sender, e) => stderrDataReceived(sender, e);
			}
			if (stdoutDataReceived != null) {
				RunningProcess.StartInfo.RedirectStandardOutput = true;
				RunningProcess.StartInfo.StandardOutputEncoding = Encoding.UTF8;
				RunningProcess.OutputDataReceived += (sender, e) => stdoutDataReceived(sender, e);
			}

			// Resetting to 0 lets the same Command report exit again after being restarted.
			Interlocked.Exchange(ref ranExitHandler, 0);
			RunningProcess.EnableRaisingEvents = true;
			RunningProcess.Exited += (sender, e) => {
				var p = (Process)sender;
				HandleExited(p.ExitCode);
			};
			RunningProcess.StartInfo.RedirectStandardInput = !String.IsNullOrEmpty(Stdin);
			RunningProcess.Start();
            running = true;

            if(!String.IsNullOrEmpty(Stdin))
            {
                // Writing without a byte-order mark keeps extra bytes out of the child's input,
                // and closing the writer closes stdin so the child sees end of input.
                UTF8Encoding utf8EncodingWithNoBOM = new UTF8Encoding(false);
                using (StreamWriter sw = new StreamWriter(RunningProcess.StandardInput.BaseStream, utf8EncodingWithNoBOM))
                {
                    sw.Write(Stdin);
                    sw.Close();
                }
            }
            // Asynchronous reading can only begin once the process has started with the stream
            // redirected.
            if (stdoutDataReceived != null) RunningProcess.BeginOutputReadLine();
            if (stderrDataReceived != null) RunningProcess.BeginErrorReadLine();
        }

		protected void HandleExited(int exitCode){
			running = false;
			// Only the first caller swaps 0 for 1 and raises Exited; later calls only clear
			// running.
			if (Interlocked.CompareExchange(ref ranExitHandler, 1, 0) == 0) {
				if(exited!=null){
					exited(exitCode);
				}
			}
		}

        public virtual void Stop(){
            // Stop ignores InvalidOperationException and Win32Exception, rethrows
            // NotSupportedException, and in every case reports exit code -1 through HandleExited,
            // unless Exited has already fired.
            if (running){
                var p = RunningProcess;
                RunningProcess = null;
                try {
                    StopProcess(p);
                    p.WaitForExit();
                } catch(InvalidOperationException){
                } catch(NotSupportedException) {
                    throw;
                } catch(System.ComponentModel.Win32Exception) {
                } finally {
                    HandleExited(-1);
                }
            }
        }
    }
}

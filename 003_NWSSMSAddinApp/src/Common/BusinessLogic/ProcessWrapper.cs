/*
 * Runs an external program through NWRestoreCommand and sends its output lines and exit code to
 * the UI thread that owns the given control. Output goes to text boxes and the exit code to a
 * callback, both queued with BeginInvoke.
 */
namespace NWSSMSAddinApp.Common.BusinessLogic
{
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;

	internal class ProcessWrapper
	{
		public delegate void ExitCallback(int exitCode);

		private DataReceivedEventHandler stdoutHandler = null;
		private DataReceivedEventHandler stderrHandler = null;
		private Action<int> exitHandler = null;

		private Control src;
		private Command command;

		public ProcessWrapper(Control src, string fileName, string arguments, string stdinData = null)
		{
			this.src = src;
            command = new NWRestoreCommand(fileName, null, arguments, stdinData);
		}

		/// <summary>
		/// Each set unhooks the previous handler before hooking the new one, so reassigning sends
		/// output only to the latest box.
		/// </summary>
		public TextBoxBase Stdout
		{
			set
			{
				command.StdoutDataReceived -= stdoutHandler;
				stdoutHandler = (sender, e) => sendData(value, e.Data);
				command.StdoutDataReceived += stdoutHandler;
			}
		}
		public TextBoxBase Stderr
		{
			set
			{
				command.StderrDataReceived -= stderrHandler;
				stderrHandler = (sender, e) => sendData(value, e.Data);
				command.StderrDataReceived += stderrHandler;
			}
		}

		public ExitCallback ExitHandler
		{
			set
			{
				command.Exited -= exitHandler;
				exitHandler = (exitCode) => sendExit(value, exitCode);
				command.Exited += exitHandler;
			}
		}

		public void Start()
		{
			command.Start();
		}

		public void Stop()
		{
			command.Stop();
		}

		/// <summary>
		/// Null, empty or whitespace-only lines are dropped. Each line is prefixed with CRLF, and
		/// the append is queued without waiting.
		/// </summary>
		private void sendData(TextBoxBase dest, string data)
		{
			if (String.IsNullOrWhiteSpace(data)) return;
			
			src.BeginInvoke(new Action(() => dest.AppendText("\r\n" + data)));
		}

		private void sendExit(ExitCallback cb, int exitCode)
		{
			src.BeginInvoke(cb, exitCode);
		}
	}
}

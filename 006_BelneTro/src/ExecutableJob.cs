/*
 * Runs an external agent process and relays everything it reports back to the cmdlet. Options
 * built up through AddCommandOption accumulate in argumentList, which RunProcess uses and then
 * clears. RunProcess writes KEY=value lines to the agent's standard input, then waits on five
 * events for stderr lines, stdout lines, process exit, status messages and console cancels. All
 * writes to the cmdlet happen on that one thread. Status messages arrive on a named pipe as blocks
 * separated by blank lines and are parsed into key-to-values maps. Log-style output lines are
 * reformatted into local-time, printf-expanded text.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Management.Automation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using BelneTro.Properties;
using TeltaLia;

namespace BelneTro
{
	public abstract class ExecutableJob: BaseJob
	{
		/// <summary>
		/// Used by StopJob to send console control signals to the agent.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool GenerateConsoleCtrlEvent(ConsoleCtrlEvent sigevent, int dwProcessGroupId);

		/// <summary>
		/// Returns true when the subclass consumed a stdout line; otherwise the line is written as
		/// verbose output.
		/// </summary>
		protected abstract bool HandleMessage ( string message );

		/// <summary>
		/// Server end of the status pipe. It is closed in ProcessJob's finally block or when the
		/// agent disconnects, which also ends any pending connect or read.
		/// </summary>
		protected NamedPipeServerStream jobStatusPipe;
		protected const string TITLE_SUFFIX = "_Title";
		protected const string MESSAGE_SUFFIX = "_Message";
		protected const string ENDMESSAGE_SUFFIX = "_EndMessage";
		protected const string DAG_SUFFIX = "_DAG";
		private string basePipeName;

		/// <summary>
		/// Filled by the pipe read callback on a pool thread and drained by RunProcess; every
		/// access locks the queue itself.
		/// </summary>
		private Queue<Dictionary<string, List<string>>> jobStatusQueue;

		/// <summary>
		/// These alias events[3] and events[4] from RunProcess, so that callbacks outside the loop
		/// can wake it.
		/// </summary>
		private AutoResetEvent jobStatusEvent;
		private AutoResetEvent cancelStatusEvent;

		/// <summary>
		/// Non-null only while RunProcess is running; StopJob and the cancel handler do nothing
		/// otherwise.
		/// </summary>
		private Process msagent;
		protected ConsoleCancelEventHandler cancel_handler;

		private byte[] readBuffer = new byte[512];
		/// <summary>
		/// Holds pipe text across reads until a complete blank-line-terminated message has arrived.
		/// </summary>
		private StringBuilder readString = new StringBuilder();

		private StringBuilder argumentList = new StringBuilder();

	    public enum ConsoleCtrlEvent
	    {
	        CTRL_C = 0,
	        CTRL_BREAK = 1,
	        CTRL_CLOSE = 2,
	        CTRL_LOGOFF = 5,
	        CTRL_SHUTDOWN = 6
	    }

		protected ExecutableJob ( CommonCmdlet cmdlet ) : base()
		{
			this.cmdlet = cmdlet;
			// The current process id makes the pipe name unique per host process.
			this.basePipeName = @"RENRILIOServerPipe" + Process.GetCurrentProcess().Id;
			// Asynchronous mode is needed for the BeginWaitForConnection and BeginRead callbacks
			// used below.
			jobStatusPipe = new NamedPipeServerStream(this.basePipeName, PipeDirection.InOut, 254, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
		}

		protected string PipeName
		{
			get
			{
				return @"\\.\pipe\" + this.basePipeName;
			}
		}

		protected virtual void BuildCommonCommandLineArgs ()
		{
			// The -D option is added only for positive debug levels.
			if ( cmdlet.DebugLevel > 0 )
				AddCommandOption ( "-D", cmdlet.DebugLevel.ToString() );
			if ( cmdlet.VeryVerbose )
				AddCommandOption ( "-v" );
		}

		protected virtual List<string> BuildAOptionList ()
		{
			List<string> optionList = new List<string>();
			return optionList;
		}

		/// <summary>
		/// Example: BuildAOption("K", "v") returns "K=v", with no escaping of either part.
		/// </summary>
		protected string BuildAOption ( string key, string value )
		{
			return key + "=" + value;
		}

		/// <summary>
		/// Writes each option on its own line, then an empty line that ends the block.
		/// </summary>
		protected virtual void WriteStdin ( StreamWriter stream )
		{
			List<string> optionList = BuildAOptionList();
			foreach ( string option in optionList )
			{
				WriteDebug ( "-A " + option );
				stream.WriteLine ( option );
			}
			stream.WriteLine();
		}

		public override void StopJob ()
		{
			StopJob ( true );
		}

		protected virtual void ProcessJobStatus ( Dictionary<string, List<string>> jobStatus )
		{
			WriteVerbose ( "***Job status message received" );
			foreach ( String key in jobStatus.Keys )
			{
				WriteVerbose(key + "=" + string.Join(",", jobStatus[key]));
			}
		}

		/// <summary>
		/// Closing the pipe here also ends a connect wait that never completed;
		/// WaitForConnectionAsyncCallback ignores the resulting exception.
		/// </summary>
		internal override void ProcessJob ()
		{
			try
			{
				base.ProcessJob ();
			}
			finally
			{
				jobStatusPipe.Close();
			}
		}

		protected string hidePasswordFromArguments( string arguments )
		{
			// Masks a password value made of letters, digits, '+', '/' and '='. It is applied only
			// to the debug text; the agent still gets the real arguments.
			String pattern = "(NSR_DFA_SI_DD_PASSWORD=)([A-Za-z0-9+\\/=]+)";
			String replacement = "NSR_DFA_SI_DD_PASSWORD=\"****\"";
			String result = Regex.Replace(arguments, pattern, replacement);
			return result;
		}

		protected void RunProcess ( string command )
		{
			String sanitizedArguments = hidePasswordFromArguments(argumentList.ToString());
			WriteDebug ( "Invoking " + command + " with arguments: " + sanitizedArguments);

			cancel_handler = new ConsoleCancelEventHandler(Console_CancelKeyPress);
			Console.CancelKeyPress += cancel_handler;

			msagent				= new Process();
			msagent.StartInfo.FileName	= command;
			msagent.StartInfo.Arguments	= argumentList.ToString();
			// Cleared after copying, so options for a later run start from empty.
			argumentList.Clear();
			msagent.StartInfo.CreateNoWindow	= true;
			msagent.StartInfo.UseShellExecute	= false;
			msagent.StartInfo.RedirectStandardOutput	= true;
			msagent.StartInfo.RedirectStandardError		= true;
			msagent.StartInfo.RedirectStandardInput		= true;
			msagent.StartInfo.EnvironmentVariables ["NSR_CATCH_CHILD_STDOUT"] = "ON";
			msagent.StartInfo.StandardOutputEncoding	= System.Text.Encoding.UTF8;
			msagent.StartInfo.StandardErrorEncoding		= System.Text.Encoding.UTF8;

			Queue<string> stdout	= new Queue<string> ();
			Queue<string> stderr	= new Queue<string> ();

			jobStatusQueue	= new Queue<Dictionary<string, List<string>>>();

			// Index meanings are 0 stderr, 1 stdout, 2 exit, 3 status message, 4 cancel. WaitAny
			// reports the lowest signaled index, so stderr is served first.
			AutoResetEvent[] events = new AutoResetEvent[5]
			{
					new AutoResetEvent(false),
					new AutoResetEvent(false),
					new AutoResetEvent(false),
					new AutoResetEvent(false),
					new AutoResetEvent(false)
			};
			jobStatusEvent = events[3];
			cancelStatusEvent = events[4];

			//Start reading from client
			jobStatusPipe.BeginWaitForConnection(new AsyncCallback(WaitForConnectionAsyncCallback), null);

			// These handlers run on other threads; a null Data marks the end of a stream and is
			// skipped.
			msagent.ErrorDataReceived += delegate ( object sender, DataReceivedEventArgs e )
			{
				if ( e.Data != null )
				{
					lock ( stderr )
					{
						stderr.Enqueue ( e.Data );
						events[0].Set();
					}
				}
			};

			msagent.OutputDataReceived += delegate ( object sender, DataReceivedEventArgs e )
			{
				if ( e.Data != null )
				{
					lock ( stdout )
					{
						stdout.Enqueue ( e.Data );
						events[1].Set();
					}
				}
			};

			//Catch process exit
			bool exit = false;
			msagent.Exited += delegate ( object obj, EventArgs args )
			{
				events[2].Set();
			};

			// Must be set before Start, or Exited is not raised and the loop relies only on
			// HasExited.
			msagent.EnableRaisingEvents = true;
			msagent.Start();
			msagent.BeginErrorReadLine();
			msagent.BeginOutputReadLine();

			System.Text.UTF8Encoding encoding = new UTF8Encoding ( false );
			// UTF-8 without a byte order mark, so the first option line is not prefixed with one.
			StreamWriter stdinStream = new StreamWriter ( msagent.StandardInput.BaseStream, encoding );
			WriteDebug("Sending standard input data");
			WriteStdin(stdinStream);
			// Closing stdin gives the agent end-of-file after the option block.
			stdinStream.Close();

			int eventN;
			while ( !msagent.HasExited && !exit )
			{
				// The returned event resets itself. One Set may stand for several queued items,
				// which is why every handler drains its whole queue.
				eventN = WaitHandle.WaitAny ( events );
				switch ( eventN )
				{
					case 0:
						ProcessStderr ( stderr );
						break;
					case 1:
						ProcessStdout ( stdout );
						break;
					case 2:
						exit = true;
						break;
					case 3:
						Dictionary<string, List<string>> jobStatus;
						lock ( jobStatusQueue )
						{
							while ( jobStatusQueue.Count > 0 )
							{
								jobStatus = jobStatusQueue.Dequeue();
								ProcessJobStatus ( jobStatus );
							}
						}
						break;
					case 4:
						try
						{
							// Runs on this thread on behalf of the console handler; a failure here
							// is only traced.
							WriteWarning(Resources.CannotInterruptMessage);
						}
						catch ( Exception e )
						{
							Trace.WriteLine ( "Exception " + e.Message + " ignored in CancelKeyPress handling." );
						}
						break;
				}
			}

			Console.CancelKeyPress -= cancel_handler;

			//get any extra stuff, remove handlers
			WriteDebug ( "Waiting for exit" );
			// Waiting without a timeout also waits for the redirected output streams to finish.
			// The queues are then drained once more to catch lines that arrived after the loop's
			// last pass.
			msagent.WaitForExit ();
			msagent.EnableRaisingEvents = false;

			msagent.CancelErrorRead();
			msagent.CancelOutputRead();

			WriteDebug ( "Flushing queues" );

			ProcessStderr ( stderr );
			ProcessStdout ( stdout );
			lock ( jobStatusQueue )
			{
				while ( jobStatusQueue.Count > 0 )
				{
					ProcessJobStatus ( jobStatusQueue.Dequeue() );
				}
			}

			ExitCode = msagent.ExitCode;
			// Any non-zero exit code marks the operation as failed.
			operationFailed = ! ( msagent.ExitCode == 0 );
			msagent = null;
		}

		/// <summary>
		/// The cancel handler passes false so it can return at once and set e.Cancel.
		/// </summary>
		protected void StopJob ( bool waitForExit )
		{
			if ( msagent != null )
			{
				Trace.WriteLine ( "RENRILIO Cmdlet StopJob: Sending Ctrl-C+Ctrl-Break event" );
				// The second argument is a process group id: the agent's own process id.
				GenerateConsoleCtrlEvent(ConsoleCtrlEvent.CTRL_C, msagent.Id);
				GenerateConsoleCtrlEvent(ConsoleCtrlEvent.CTRL_BREAK, msagent.Id);
				if (waitForExit)
				{
					Trace.WriteLine ( "RENRILIO Cmdlet StopJob: Waiting for process" );
					msagent.WaitForExit();
					Trace.WriteLine ( "RENRILIO Cmdlet StopJob: Process exited" );
				}
			}
		}

		/// <summary>
		/// Once the agent connects, this starts the first read. Closing an unconnected pipe ends
		/// the wait with ObjectDisposedException, which is ignored.
		/// </summary>
		private void WaitForConnectionAsyncCallback ( IAsyncResult asyncResult )
		{
			try
			{
				jobStatusPipe.EndWaitForConnection(asyncResult);
				jobStatusPipe.BeginRead(readBuffer, 0, readBuffer.Length, new AsyncCallback(BeginReadAsyncCallback), null);
			}
			catch ( ObjectDisposedException ) {}
			// On Linux, closing a pipe no agent connected to ends the wait with an IOException or a
			// SocketException instead.
			catch ( SystemException ) {}
		}

		private void BeginReadAsyncCallback ( IAsyncResult asyncResult )
		{
			int bytesRead;
			bytesRead = jobStatusPipe.EndRead(asyncResult);
			// Zero bytes means the agent closed its end, so the read chain stops here.
			if ( bytesRead == 0 )
			{
				jobStatusPipe.Close();	//broken pipe
				return;
			}

			readString.Append ( Encoding.UTF8.GetString ( readBuffer, 0, bytesRead ) );
			// Example: buffered "a\tb\r\n\r\nc\t" processes "a\tb" and keeps "c\t" for the next
			// read.
			int pos = readString.ToString().IndexOf("\r\n\r\n");
			while ( pos != -1 )
			{
				ProcessOneMessage ( readString.ToString ( 0, pos ));
				readString.Remove ( 0, pos + 4 );
				pos = readString.ToString().IndexOf("\r\n\r\n");
			}

			// Only one read is outstanding at a time; each callback issues the next one.
			jobStatusPipe.BeginRead(readBuffer, 0, readBuffer.Length, new AsyncCallback(BeginReadAsyncCallback), jobStatusPipe);
		}

		private void ProcessOneMessage ( string data )
		{
			// Splitting on both characters leaves empty entries between them; those have no tab
			// and are dropped.
			string[] lines = data.Split(new char[]{'\r', '\n'});
			Dictionary<string, List<string>> jobStatus = new Dictionary<string, List<string>>();

			Trace.WriteLine("**Status message");
			string[] keyValue;
			foreach ( string line in lines )
			{
				// The split is at the first tab only: "K\tv\tw" gives key K and value "v\tw". A
				// repeated key collects its values in arrival order.
				keyValue = line.Split(new char[]{'\t'}, 2);
				if ( keyValue.Length == 2 )
				{
					Trace.WriteLine ( line );
					if ( ! jobStatus.ContainsKey ( keyValue[0] ) )
						jobStatus.Add ( keyValue[0], new List<string>() );
					jobStatus [ keyValue[0] ].Add ( keyValue[1] );
				}
			}
			Trace.WriteLine ( "" );
			lock ( jobStatusQueue )
			{
				jobStatusQueue.Enqueue ( jobStatus );
				jobStatusEvent.Set();
			}
		}

		protected void ProcessStdout ( Queue<string> stdout )
		{
			string message;
			lock ( stdout )
				while ( stdout.Count > 0 )
				{
					message = stdout.Dequeue ();
					FormatMessage (ref message);
					if ( ! HandleMessage ( message ) )
						this.WriteVerbose ( message );
				}
		}

		protected void ProcessStderr ( Queue<string> stderr )
		{
			string message;
			lock ( stderr )
				while ( stderr.Count > 0 )
				{
					message = stderr.Dequeue ();
					FormatMessage (ref message);
					WriteWarning(message);
				}
		}

		/// <summary>
		/// A log-format line is rewritten, and only the first one becomes lastMessage. A line
		/// containing ": Exiting with " always replaces lastMessage.
		/// </summary>
		private void FormatMessage ( ref string msg )
		{
			if ( logFormat.IsMatch(msg) )
			{
				msg = FormatRENRILIOLogMessage(msg);
				if ( lastMessage == null )
					lastMessage = msg;
			}
			else if (msg.IndexOf(": Exiting with ") != -1)
				lastMessage = msg;
		}

		/// <summary>
		/// Thirteen space-terminated fields: eight integers (possibly negative), four non-space
		/// tokens, then an integer.
		/// </summary>
		protected static Regex logFormat = new Regex ( @"^(-?[0-9]+ ){8}([^ ]+ ){4}[0-9]+ " );

		private string FormatRENRILIOLogMessage(string message)
		{
			// At most 13 parts: [0] is the message id, [1] is seconds since BaseJob.epoch, and
			// [12] is the rest, starting with the text length. An unparsable time leaves the line
			// unchanged.
			string[] splitUpResult = message.Split(new char[] { ' ' }, 13);
			DateTime mex_time = ParseDateTime(splitUpResult[1]);
			if (mex_time == DateTime.MinValue)
				return message;

			string result = formatNsrMessage(splitUpResult[0], splitUpResult[12]);

			return mex_time.ToLocalTime().ToString(DATETIME_FORMAT_OUT) + ": " + result;
		}

		private DateTime ParseDateTime(string value)
		{
			long mex_time;
			if (!long.TryParse(value, out mex_time))
				return DateTime.MinValue;
			// Example: "60" gives BaseJob.epoch plus one minute.
			return BaseJob.epoch.AddSeconds(mex_time);
		}

		private string formatNsrMessage(string messageIDString, string lineTail)
		{
			// nsr_message format:
			//	text_length text num_strings [x n string1] ... [x n string#]
			// Extract these items, then run sprintf/String.Format with this format spec
			// and with the list of strings as arguments

			string formatSpec;
			List<string> stringList = new List<string>();
			
			string[] splitUpResult2 = lineTail.Split(new char[] { ' ' }, 2);

			int pos;
			if ( splitUpResult2.Length != 2 || ! int.TryParse(splitUpResult2[0], out pos) || pos < 0 || pos > splitUpResult2[1].Length )
				return lineTail;

			// For example, a tail of "5 hi %s 1 ..." gives formatSpec "hi %s". A length larger than
			// the text leaves the tail as it is.
			formatSpec = splitUpResult2[1].Substring(0, pos);
			// Skips the single space after the format text. What follows is the argument count and
			// then the arguments.
			string restOfLine = pos < splitUpResult2[1].Length ? splitUpResult2[1].Substring(pos + 1) : "";

			pos = restOfLine.IndexOf(' ');
			// With no count, or nothing after it, the format text is returned unexpanded.
			if ( pos <= 0 )
				return formatSpec;

			int numStrings;
			string strValue;
			if (int.TryParse(restOfLine.Substring(0, pos), out numStrings))
			{
				restOfLine = restOfLine.Substring(pos + 1);

				// Stops at the declared count or when the input runs out, whichever comes first.
				for ( ; numStrings > 0 && restOfLine.Length > 0; numStrings-- )
				{
					extractString ( restOfLine, out strValue, out restOfLine );
					stringList.Add ( strValue );
				}
			}

			int messageNum;
			// The id must be an integer or the text stays unexpanded; its value is not used
			// otherwise.
			if (!int.TryParse(messageIDString, out messageNum))
			{
				Trace.WriteLine("Could not parse message ID <" + messageIDString + ">");
				return formatSpec;
			}

			try
			{
				// For each '%', %c turns a numeric argument into a character ("65" becomes "A").
				// %* and %-* take the argument as a width and remove it from the list. Example:
				// "%*s" with ["5","ab"] gives width 5 and list ["ab"].
				int index = formatSpec.IndexOf ( "%" );
				int i=0;
				LinkedList<int> widthList = new LinkedList<int>();
				while ( index != -1 )
				{
					int width=0;
					if ( formatSpec.Length > index+1 )
					{
						if ( formatSpec.Substring ( index+1, 1 ) == "c" )
						{
							if ( int.TryParse( stringList[i], out pos ) )
								stringList[i] = Char.ConvertFromUtf32(pos);
						}
						else if ( formatSpec.Substring ( index+1, 1 ) == "*" )
						{
							int.TryParse ( stringList[i], out width );
							stringList.RemoveAt(i);
						}
						else if ( formatSpec.Length > index+2 && formatSpec.Substring ( index+1, 2 ) == "-*" )
						{
							int.TryParse ( stringList[i], out width );
							width = -width;
							stringList.RemoveAt(i);
						}
					}
					widthList.AddLast(width);
					i++;
					index = formatSpec.IndexOf ( "%", index+1 );
				}

				i=0;
				int [] widthArray = new int[widthList.Count];
				widthList.CopyTo ( widthArray, 0 );
				int widthIndex = 0;

				// Each conversion becomes a composite placeholder, e.g. "%-*s" with width -5
				// becomes "{0,-5}". A width of 0 means no padding to string.Format.
				string formatPlus = Regex.Replace(formatSpec, @"%[-*.0-9]*l?[lsduc]", 
					(Match m) => {
						return "{" + i++ + "," + widthArray[widthIndex++] + "}".Replace (",0}", "}");
					});

				// Fewer arguments than placeholders returns the raw format text.
				if (stringList.Count < i)
					return formatSpec;

				return string.Format ( formatPlus, stringList.ToArray() );
			}
			catch ( Exception e )
			{
				Trace.WriteLine ( "Exception trying to format message: " + e.ToString() );
				return formatSpec;
			}
		}

		/// <summary>
		/// Reads one "marker length text" item. Example: "x 3 abc x 2 de" gives "abc" and leaves "x
		/// 2 de". A malformed item consumes the whole tail as its value.
		/// </summary>
		private void extractString(string tail, out string value, out string newTail)
		{
			if (tail.Trim().Length == 0)
			{
				value = "";
				newTail = "";
				return;
			}
			string[] splitUpResult = tail.Split(new char[] { ' ' }, 3);
			int len;

			if (splitUpResult.Length == 3 && int.TryParse(splitUpResult[1].Trim(), out len) && len >= 0 && len <= splitUpResult[2].Length)
			{
				value = splitUpResult[2].Substring(0, len);
				if (splitUpResult[2].Length > len)
				{
					newTail = splitUpResult[2].Substring(len + 1);
					return;
				}
				else
				{
					newTail = "";
					return;
				}
			}
			value = tail;
			newTail = "";
		}

		/// <summary>
		/// A null value adds only the option itself.
		/// </summary>
		protected void AddCommandOption ( string option, string value )
		{
			AddCommandOption ( option );
			if ( value != null )
				AddCommandOption ( value );
		}

		protected void AddCommandKeyValueOption ( string option, string key, string value )
		{
			AddCommandKeyValueOption ( option, key, value, argumentList );
		}

		protected void AddCommandOption ( string value )
		{
			AddCommandOption ( value, argumentList );
		}

		protected void AddCommandOption ( string option, string value, StringBuilder argumentString )
		{
			AddCommandOption ( option, argumentString );
			if ( value != null )
				AddCommandOption ( value, argumentString );
		}

		protected void AddCommandKeyValueOption ( string option, string key, string value, StringBuilder argumentString )
		{
			AddCommandOption ( option, BuildAOption ( key, value ), argumentString );
		}

		/// <summary>
		/// A space is added only between items; each value goes through the AppendArgumentForCLI
		/// extension.
		/// </summary>
		protected void AddCommandOption ( string value, StringBuilder argumentString )
		{
			if ( argumentString.Length != 0 )
				argumentString.Append ( " " );
			argumentString.AppendArgumentForCLI ( value );
		}

		/// <summary>
		/// Sets the cancel event so the run loop writes the warning, and signals the agent without
		/// waiting. Setting e.Cancel keeps the host running while the agent is still alive.
		/// </summary>
		private void Console_CancelKeyPress ( object sender, ConsoleCancelEventArgs e )
		{
			if ( msagent != null )
			{
				cancelStatusEvent.Set();
				StopJob ( false );
				e.Cancel = ( msagent != null && ! msagent.HasExited );
			}
		}
	}
}

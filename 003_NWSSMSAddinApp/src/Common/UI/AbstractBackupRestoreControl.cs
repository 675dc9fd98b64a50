/*
 * Base user control for backup and restore pages that launch a separate worker executable and
 * report its outcome in a message box. RunWorkerProcess stops any previous run, asks
 * BuildCommandLine for arguments and stdin text, and starts a ProcessWrapper that routes output to
 * the two text box properties. When the process exits, its handler clears the current process,
 * shows SuccessMessage or FailureMessage depending on the exit code, and calls the caller's
 * finished callback. The run and cancel button handlers toggle the parent form's running state
 * around this cycle, and a nesting counter keeps the wait cursor on until every SetWaitCursor call
 * has been matched by ClearWaitCursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using NWSSMSAddinApp.Common.BusinessLogic;
using System.Security.Principal;
using System.Management;
using System.Collections.Concurrent;


namespace NWSSMSAddinApp.Common.UI
{
	// ------------------------------------------------------------------------
	// Abstract Backup/Restore control class definition
	// ------------------------------------------------------------------------
	public class AbstractBackupRestoreControl : System.Windows.Forms.UserControl
	{
		protected const int MAX_ARGS_SIZE = 30000;

		/// <summary>
		/// Built once, from the culture current at type initialization, by joining its short date
		/// and long time patterns with a space.
		/// </summary>
		public static string DateTimePickerFormat = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern +
		                                            " " + System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;

		public const string TEMPDB_NAME = "tempdb";

		private string exeName;
		private string tsqlName;

		public TextBoxBase StdoutDest
		{
			get;
			set;
		}

		public TextBoxBase StderrDest
		{
			get;
			set;
		}

		public string FailureMessage
		{
			get;
			set;
		}

		public string SuccessMessage
		{
			get;
			set;
		}

		public bool IsDesignMode
		{
			get
			{
				//if null then we are in design time
				return !(ParentForm is BasePluginMainForm) || (DataManager == null);
			}
		}

		public SqlNWDataManager DataManager
		{
			get
			{
				BasePluginMainForm mainForm = ParentForm as BasePluginMainForm;
				return mainForm.DataManager;
			}
		}

		public string ExeName
		{
			get
			{
				return exeName;
			}

			set
			{
				// Null or empty values are ignored, so the previously set executable name is kept.
				if (!String.IsNullOrEmpty(value))
					exeName = value;
			}
		}

		public string TsqlName
		{
			get
			{
				return tsqlName;
			}

			set
			{
				if (!String.IsNullOrEmpty(value))
					tsqlName = value;
			}
		}

		private ProcessWrapper proc = null;

        /// <summary>
        /// WaitCursorDepth counts SetWaitCursor calls not yet matched by ClearWaitCursor; the lock
        /// keeps increments and decrements from different threads from interleaving.
        /// </summary>
        private object WaitCursorLock = new object();
        private int WaitCursorDepth = 0;

		// ------------------------------------------------------------------------
		// Constructor
		// ------------------------------------------------------------------------
		public AbstractBackupRestoreControl()
		{
		}

		// ------------------------------------------------------------------------
		// Constructor
		// ------------------------------------------------------------------------
		public AbstractBackupRestoreControl(string exeName, string tsqlName)
		{
			this.exeName = exeName;
			this.tsqlName = tsqlName;
		}

        /// <summary>
        /// Method that sets the application's wait cursor
        /// </summary>
        internal void SetWaitCursor()
        {
            lock (WaitCursorLock)
            {
                // Only the outermost call switches the cursor on; nested calls just raise the
                // count.
                if (++WaitCursorDepth == 1)
                {
                    Application.UseWaitCursor = true;
                }
            }
        }

        /// <summary>
        /// Method that clears the application's wait cursor
        /// </summary>
        internal void ClearWaitCursor()
        {
            lock (WaitCursorLock)
            {
                // Only the call that brings the count back to zero restores the cursor, then walks
                // every nested child control breadth-first to clear its wait cursor and set the
                // default cursor.
                if (--WaitCursorDepth == 0)
                {
                    Application.UseWaitCursor = false;
                    Queue<Control> processQ = new Queue<Control>(this.Controls.Cast<Control>());
                    while (processQ.Count > 0)
                    {
                        Control ctrl = processQ.Dequeue();
                        ctrl.UseWaitCursor = false;
                        ctrl.Cursor = Cursors.Default;
                        foreach (Control childCtrl in ctrl.Controls.Cast<Control>())
                            processQ.Enqueue(childCtrl);
                    }
                }
            }
        }

		// ------------------------------------------------------------------------
		// Stop data Operation
		// ------------------------------------------------------------------------
		public virtual void Stop()
		{
            // Reads proc into a local once, so the exit handler setting the field to null cannot
            // clear it between the null test and the Stop call.
            ProcessWrapper p = proc;
			
			if (p != null)
			{
				p.Stop();
				// The proc pointer will be cleared when the process actually terminates
			}
		}

		public virtual void RunWorkerProcess(Action finished)
		{
			string arguments;
			string stdin;

			// Any process still running from an earlier run is asked to stop before a new one is
			// built.
			Stop();
		
			// The base BuildCommandLine always returns false, so without an override nothing is
			// launched and finished is called at once.
			if (!BuildCommandLine(out arguments, out stdin))
			{
				finished();
				return;
			}

			// The new process is kept in a local as well as the field, so the exit handler can
			// tell whether it still belongs to the latest run.
			ProcessWrapper started = proc = new ProcessWrapper(this, exeName, arguments, stdin);

			proc.Stderr = StderrDest;
			proc.Stdout = StdoutDest;
			proc.ExitHandler = exitCode => 
			{
				// A process that a later run replaced leaves the newer process and its running
				// state alone.
				if (proc != started)
					return;
				proc = null;
				String msg;
				MessageBoxIcon msgIcon;
				
				// An exit code of 0 counts as success; any other code shows the failure message
				// with an error icon.
				if (exitCode == 0)
				{
					msg = this.SuccessMessage;
					msgIcon = MessageBoxIcon.Information;
				}
				else
				{
					msg = this.FailureMessage;
					msgIcon = MessageBoxIcon.Error;
				}
				MessageBox.Show(this, msg, Program.MessageBoxCaption, MessageBoxButtons.OK, msgIcon);				

				// The callback runs only after the message box is closed, because MessageBox.Show
				// blocks until then.
				finished();
			};

			// go for it
			proc.Start();
		}
		
		protected virtual bool BuildCommandLine(out String arguments, out String stdin)
		{
			arguments = stdin = String.Empty;
			
			return false;
		}

		public virtual void btnRun_Click(object sender, EventArgs e)
		{
            BasePluginMainForm bmf = ParentForm as BasePluginMainForm;
            // The running state is switched on before launch; the callback passed below switches
            // it off when the run ends, including when no command line is built.
            bmf.SetRunningState(true);
			RunWorkerProcess(() => (ParentForm as BasePluginMainForm).SetRunningState(false));
		}

		public virtual void btnCancel_Click(object sender, EventArgs e)
		{
			Stop();
		}

		public void rtMonitor_TextChanged(object sender, EventArgs e)
		{
			RichTextBox t = sender as RichTextBox;
			
			// Moves the caret to the end of the text and scrolls to it, so the newest output stays
			// in view as text arrives.
			t.SelectionStart = t.Text.Length;
			t.ScrollToCaret();
		}
        public virtual void UpdateUI()
        {
        }
	}
}

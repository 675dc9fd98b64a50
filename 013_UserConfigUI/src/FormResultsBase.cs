/*
 * Reports the progress of background configuration checks in a rich text box and in the user
 * config's log. Code on the worker side calls the PostProgress helpers, which pass a message level
 * as the progress percentage and the text as user state through m_worker. ProgressChanged, once
 * attached to that worker's event, turns each level into a colored line plus a matching log call.
 * m_displayTextBox and m_worker are not assigned here and must be set before the helpers run.
 * While m_isWorking is true, the form refuses to close.
 */
using RENRILIO.Harmony.UserConfig;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Principal;
using UserConfigUI.Properties;

namespace UserConfigUI
{
    /// <summary>
    /// FormResultsBase class
    /// </summary>
    public class FormResultsBase : Form
    {
        /// <summary>
        /// The values double as progress codes (Info 0, Warning 1, Error 2, PromptForDBName 3);
        /// ProgressChanged treats every code other than Warning and Error as info.
        /// </summary>
        protected enum MessageLevels
        {
                Info,
                Warning,
                Error,
                PromptForDBName
                };

        // progress visualization
        protected bool m_isWorking;
        /// <summary>
        /// Returns true for E15Plus with no check at all. Otherwise it returns false with a warning
        /// if the group is missing or its settings are invalid, and true after two info lines if
        /// both checks pass.
        /// </summary>
        protected bool CheckContentSubmitters()
        {
            if (m_userCfg.ExchangeVersion == RENRILIO.Harmony.UserConfig.Constants.ExchangeVersion.E15Plus)
            {
                // for now, we will not prompt or test for content submitter settings
                // in a world where we cannot determine the db-to-sg mappings
                return true;
            }
            if (!m_userCfg.ContentSubmittersGroupExists())
            {
                PostProgressWarning(
                    string.Format(Resources.WarningContentSubmittersMissing, "ContentSubmitters"));
                return false;
            }
            PostProgressInfo(Resources.StatusContentSubmittersGroupExists);
            if (!m_userCfg.AreContentSubmittersValid())
            {
                PostProgressWarning(
                    string.Format(Resources.WarningContentSubmitters, m_userCfg.LastError));
                return false;
            }
            PostProgressInfo(Resources.StatusContentSubmittersOk);
            return true;
        }
        /// <summary>
        /// Back and Exit differ only in the DialogResult the caller receives: OK versus Abort.
        /// </summary>
        protected void HandleBackBtn()
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        protected void HandleExitBtn()
        {
            DialogResult = DialogResult.Abort;
            Close();
        }
        /// <summary>
        /// Setting Cancel keeps the form open while work is running and shows the user a message
        /// box instead.
        /// </summary>
        protected void HandleFormClosing(ref FormClosingEventArgs e)
        {
            if (m_isWorking)
            {
                MessageBox.Show(Resources.WarningIsWorking, Resources.AppErrorTitle);
                e.Cancel = true;
            }
        }
        protected void LogErrorMsg(string msg)
        {
            // Error lines are shown in red, then copied to the config log.
            AppendColoredText(m_displayTextBox, msg, Color.Red);
            m_userCfg.LogErrorMsg(msg);
        }
        protected void LogMessage(string msg)
        {
            m_displayTextBox.AppendText(msg + "\n");
            m_userCfg.LogInfoMsg(msg);
        }
        protected void LogWarningMsg(string msg)
        {
            AppendColoredText(m_displayTextBox, msg, Color.DarkGoldenrod);
            m_userCfg.LogWarningMsg(msg);
        }
        protected void PostProgressBlankLine()
        {
            // An empty Info message becomes an empty line, because LogMessage still appends a
            // newline.
            m_worker.ReportProgress((int)MessageLevels.Info, string.Empty);
        }
        protected void PostProgressError(string msg)
        {
            // The blank lines before and after set a warning or error apart from the surrounding
            // info lines.
            PostProgressBlankLine();
            m_worker.ReportProgress((int)MessageLevels.Error, string.Format(Resources.ErrorHeader, msg));
            PostProgressBlankLine();
        }
        protected void PostProgressInfo(string msg)
        {
            m_worker.ReportProgress((int)MessageLevels.Info, msg);
        }
        protected void PostProgressWarning(string msg)
        {
            PostProgressBlankLine();
            m_worker.ReportProgress((int)MessageLevels.Warning, string.Format(Resources.WarningHeader, msg));
            PostProgressBlankLine();
        }
        protected virtual void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The percentage carries a MessageLevels code, not a percent; UserState must be a
            // string.
            switch (e.ProgressPercentage)
            {
                case (int)MessageLevels.Warning:
                    LogWarningMsg((string)(e.UserState));
                    break;
                case (int)MessageLevels.Error:
                    LogErrorMsg((string)(e.UserState));
                    break;
                default:
                    LogMessage((string)(e.UserState));
                    break;
            }
        }
        protected bool TestEditFields(TextBox tb1, TextBox tb2)
        {
            // True only when both boxes contain text; whitespace counts as text.
            return !(string.IsNullOrEmpty(tb1.Text) || string.IsNullOrEmpty(tb2.Text));
        }

        // config user defined in config file
        protected UserConfig m_userCfg;

        // text for posting results
        protected RichTextBox m_displayTextBox;
        protected BackgroundWorker m_worker;

        // helper function to for string output
        protected void AppendColoredText(RichTextBox rtb, string text, Color color)
        {
            // Example: if the box holds 10 characters and "abc" is appended, the length becomes
            // 14, so characters 10 to 13 are selected and colored.
            int length = rtb.TextLength;
            rtb.AppendText(text + "\n");
            int newLength = rtb.TextLength;
            rtb.Select(length, newLength - length);
            rtb.SelectionColor = color;
            // Collapsing the selection leaves the color on the new text without leaving it
            // highlighted.
            rtb.SelectionLength = 0;
        }

        /// <summary>
        /// This constructor leaves m_userCfg null, so it must be set before any logging or check
        /// helper runs.
        /// </summary>
        protected FormResultsBase()
        {
            InitializeComponent();
        }
        protected FormResultsBase(ref UserConfig userCfg)
        {
            m_userCfg = userCfg;
            InitializeComponent();
        }
        /// <summary>
        /// The designer container is disposed only on an explicit dispose, before the base form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #pragma warning disable 1591
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "FormResultsBase";
        }
        #pragma warning restore 1591
        #region Windows Form Designer generated code

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components = null;

        #endregion


    }
}

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BreadCrumbGenerator
{
    /// <summary>
    /// Main window: the sources (client and Data Domain storage) to write breadcrumb files for,
    /// the period of one to three months they cover and the destination folder. ms_agent_admin,
    /// beside this program, writes the files. The sources, period and destination are kept in the
    /// persisted-settings XML file.
    /// </summary>
    public partial class BreadCrumbGeneratorForm : Form
    {
        // The grid's text columns in order: attribute names in the settings file and ms_agent_admin's
        // switches.
        private static readonly string[] SourceFields = { "client", "ddhost", "ddpath", "dduser", "ddmodel" };

        private Logger m_logger;
        private string m_appType;

        public BreadCrumbGeneratorForm(Logger logger)
        {
            this.m_logger = logger;
            m_logger.StartLogging();
            InitializeComponent();
            Text = Properties.Resources.strCaption;
            SelectColumn.HeaderText = Properties.Resources.CheckBoxColumn;
            ClientColumn.HeaderText = Properties.Resources.Client;
            DDHostColumn.HeaderText = Properties.Resources.DD_IP_Header_Text;
            StorageUnitColumn.HeaderText = Properties.Resources.Storage_Unit;
            UserColumn.HeaderText = Properties.Resources.User_Name;
            ModelColumn.HeaderText = Properties.Resources.Device_Path;
            PeriodComboBox.Items.AddRange(new object[] { Properties.Resources.One_Month, Properties.Resources.Two_Months, Properties.Resources.Three_Months });
            PeriodComboBox.SelectedIndex = 0;
            m_appType = GetAppType();
        }

        /// <summary>
        /// The settings file: C:\ProgramData\...\breadcrumb_generator_tool.xml on Windows.
        /// </summary>
        internal static string SettingsFile
        {
            get { return Path.Combine(LocalPath(Properties.Resources.Default_PersistedSettings_Path), Properties.Resources.PersistedSettingsFileName); }
        }

        private static string MsAgentAdminPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Resources.MsAgentAdmin_Executable_Name); }
        }

        /// <summary>
        /// The resource paths lie under ProgramData, the common application data folder of
        /// Windows; they are placed under that folder of the running system.
        /// </summary>
        private static string LocalPath(string path)
        {
            path = path.Trim();
            path = path.Substring(path.IndexOf("ProgramData") + "ProgramData".Length).Trim('\\');
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), path.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// "exchange" when the Exchange client access role is installed, else "sql" when a SQL
        /// Server instance is, else null.
        /// </summary>
        internal static string GetAppType()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Properties.Resources.Exchange_Application_Registry_Path))
                if (key != null)
                    return Properties.Resources.Exch_App_Type;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                if (key != null)
                    return Properties.Resources.Sql_App_Type;
            return null;
        }

        private static string Cell(DataGridViewRow row, int column)
        {
            return Convert.ToString(row.Cells[column].Value).Trim();
        }

        /// <summary>
        /// Fills the grid, the period and the destination from the settings file, if there is one.
        /// </summary>
        internal void LoadSettings()
        {
            m_logger.StartFcnMsg("LoadSettings", "Loading settings from " + SettingsFile);
            try
            {
                if (File.Exists(SettingsFile))
                {
                    XElement settings = XElement.Load(SettingsFile);
                    PeriodComboBox.SelectedIndex = (int)settings.Attribute("Period");
                    DestinationTextBox.Text = (string)settings.Attribute("Destination");
                    foreach (XElement source in settings.Elements("Source"))
                        SourcesGridView.Rows.Add(new object[] { (bool)source.Attribute("Select") }.Concat(SourceFields.Select(f => (string)source.Attribute(f))).ToArray());
                }
            }
            catch (Exception e)
            {
                m_logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
            }
            m_logger.EndFcnMsg("LoadSettings");
        }

        internal void SaveSettings()
        {
            m_logger.StartFcnMsg("SaveSettings", "Saving settings to " + SettingsFile);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                new XElement("Settings",
                    new XAttribute("Period", PeriodComboBox.SelectedIndex),
                    new XAttribute("Destination", DestinationTextBox.Text),
                    SourcesGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => new XElement("Source",
                        new XAttribute("Select", Convert.ToBoolean(r.Cells[0].Value)),
                        SourceFields.Select((f, i) => new XAttribute(f, Cell(r, i + 1))))))
                    .Save(SettingsFile);
            }
            catch (Exception e)
            {
                m_logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
            }
            m_logger.EndFcnMsg("SaveSettings");
        }

        /// <summary>
        /// Start of the period chosen: one, two or three months before now.
        /// </summary>
        internal DateTime PeriodStart(DateTime now)
        {
            return now.AddMonths(-(PeriodComboBox.SelectedIndex + 1));
        }

        /// <summary>
        /// Writes breadcrumb files for the selected sources into the destination folder, after
        /// removing those of earlier runs. Gives the message and caption to show the user.
        /// </summary>
        internal bool GenerateBreadCrumbs(out string message, out string caption)
        {
            m_logger.StartFcnMsg("GenerateBreadCrumbs", "Generating breadcrumb files");
            SourcesGridView.EndEdit();
            List<DataGridViewRow> selected = SourcesGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && Convert.ToBoolean(r.Cells[0].Value)).ToList();
            string destination = DestinationTextBox.Text.Trim();
            caption = Properties.Resources.Error_Message_Caption;
            if (m_appType == null)
            {
                message = Properties.Resources.Select_App_Type_Message;
                caption = Properties.Resources.Select_App_Type_Caption;
            }
            else if (selected.Count == 0)
            {
                message = Properties.Resources.No_Item_Selected_Error_Message;
                caption = Properties.Resources.No_Item_Selected_Message_Caption;
            }
            else if (selected.Any(r => Cell(r, 1).Length == 0))
            {
                message = Properties.Resources.Empty_ClientName_Text_Box;
                caption = Properties.Resources.Empty_ClientName_Caption;
            }
            else if (destination.Length == 0 || !Directory.Exists(destination))
            {
                message = Properties.Resources.Invalid_Folder_Path_Error_Message;
                caption = Properties.Resources.Invalid_Folder_Path_Message_Caption;
            }
            else if (!CleanBrownFieldFiles(destination, selected))
            {
                message = string.Format(Properties.Resources.Delete_Brownfield_breadcrumb_Files_Folders, string.Format(Properties.Resources.BrownFieldBreadCrumbDirectoryPath, destination));
            }
            else
            {
                long after = Helper.ConvertDateTimeToUnixTime(PeriodStart(DateTime.UtcNow));
                foreach (DataGridViewRow row in selected)
                {
                    string arguments = string.Format("generate_breadcrumb --apptype {0} --after {1} --lockbox \"{2}\" --output \"{3}\"", m_appType, after, LocalPath(Properties.Resources.lockbox_path), destination);
                    for (int i = 0; i < SourceFields.Length; i++)
                        arguments += string.Format(" --{0} \"{1}\"", SourceFields[i], Cell(row, i + 1));
                    m_logger.InfoMsg(MsAgentAdminPath + " " + arguments);
                    if (RunMsAgentAdmin(arguments) != 0)
                    {
                        message = string.Format(Properties.Resources.BreadCrumbGenerationFailure_IncorrectClientName, Cell(row, 1));
                        m_logger.ErrorMsg(message);
                        return false;
                    }
                }
                SaveSettings();
                message = Properties.Resources.BreadCrumbGeneration_Success_Message;
                caption = Properties.Resources.strCaption;
                m_logger.EndFcnMsg("GenerateBreadCrumbs");
                return true;
            }
            m_logger.ErrorMsg(message);
            return false;
        }

        /// <summary>
        /// Deletes each selected client's breadcrumb folder left in the destination by an earlier run.
        /// </summary>
        private bool CleanBrownFieldFiles(string destination, IEnumerable<DataGridViewRow> rows)
        {
            try
            {
                foreach (DataGridViewRow row in rows)
                {
                    string folder = Path.Combine(string.Format(Properties.Resources.BrownFieldBreadCrumbDirectoryPath, destination), Cell(row, 1));
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                }
                return true;
            }
            catch (Exception e)
            {
                m_logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs ms_agent_admin to the end and gives its exit code; -1 when it cannot be started.
        /// </summary>
        private int RunMsAgentAdmin(string arguments)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(MsAgentAdminPath, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                m_logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Marks breadcrumb discovery as in progress and starts it in ms_agent_admin, which marks
        /// it complete when done. If it does not start, the mark is cleared again.
        /// </summary>
        internal bool TriggerDiscovery(out string message)
        {
            m_logger.StartFcnMsg("TriggerDiscovery", "Triggering breadcrumb discovery");
            if (!Helper.setDiscoveryStatus(m_logger, (uint)BreadCrumbDiscoveryStatus.DISCOVERYINPROGRESS))
            {
                message = Properties.Resources.RegKeyNotPresent;
                return false;
            }
            try
            {
                Process.Start(new ProcessStartInfo(MsAgentAdminPath, "discover_breadcrumbs") { UseShellExecute = false, CreateNoWindow = true }).Dispose();
            }
            catch (Exception e)
            {
                m_logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
                Helper.deleteDiscoveryStatus(m_logger);
                message = e.Message;
                return false;
            }
            message = string.Format(Properties.Resources.BreadCrumbDiscovery_Success_Message, "\"" + MsAgentAdminPath + "\" list_discovered");
            m_logger.EndFcnMsg("TriggerDiscovery");
            return true;
        }

        private void BreadCrumbGeneratorForm_Load(object sender, EventArgs e)
        {
            StatusLabel.Text = Properties.Resources.Loading_Message;
            Refresh();
            LoadSettings();
            StatusLabel.Text = Helper.IsDiscoveryCompleted(m_logger) ? string.Empty : Properties.Resources.DiscoveryCompleteAtStart;
        }

        private void GenerateButton_Click(object sender, EventArgs e)
        {
            string message, caption;
            StatusLabel.Text = Properties.Resources.DiscoveryWaitMessage;
            Cursor = Cursors.WaitCursor;
            bool done = GenerateBreadCrumbs(out message, out caption);
            Cursor = Cursors.Default;
            StatusLabel.Text = string.Empty;
            MessageBox.Show(message, caption, MessageBoxButtons.OK, done ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        private void DiscoverButton_Click(object sender, EventArgs e)
        {
            string message;
            bool done = TriggerDiscovery(out message);
            MessageBox.Show(message, done ? Properties.Resources.strCaption : Properties.Resources.Error_Message_Caption, MessageBoxButtons.OK, done ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BreadCrumbGeneratorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveSettings();
            m_logger.EndLogging();
        }
    }
}

/*
 * A WinForms UserControl that walks the user from a PowerProtect DD system to a SQL Server host,
 * an instance, one database and then a backup version. It looks nothing up itself: each selection
 * change or button click raises one of its events, and the hosting form answers by setting
 * Clients, Instances, Databases or Versions, whose setters refill the combo boxes and lists.
 * Setting a higher level clears the levels below it, so instances, databases or versions from an
 * earlier choice do not stay on screen. The browse date is reset to the current time whenever
 * visibility changes, until the user edits it, which BrowseTimeManuallySet tracks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using static NWSSMSAddinApp.Common.Constants;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using SQLUtilNS;
using MountService;

namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// This UserControl is used to allow users to browse versions of their ProtectPoint backups
    /// before restoring them.
    /// </summary>
    public class PPVersionBrowser : UserControl
    {
        /// <summary>
        /// The number of days of backup history. Defaults to 30.
        /// </summary>
        public int DaysOfBackupHistory { get; set; }
        /// <summary>
        /// The usage model of this UserControl.
        /// </summary>
        public UsageModel UsageModel { get; set; }
        /// <summary>
        /// This flag is used to control whether the user or the code
        /// should set the browse time. Once the user performs an action
        /// such as changing the browse time, this flag is set to true so that
        /// the user can control this value.
        /// </summary>
        public bool BrowseTimeManuallySet { get; set; }

        #region Public Properties

        /// <summary>
        /// These events are used to bubble up events for the Client, Instance, 
        /// Database(s) so that the form that contains this GroupBox can be easier
        /// to develop for. Since these Control uses a lot more UI functionality
        /// than will be available in a normal ProtectPoint form, I've tossed these
        /// in as helpers. They are event handled for both databases and versions
        /// </summary>
        public event EventHandler DataDomainSelected;
        /// <summary>
        /// Each of these events is raised with this control as sender and EventArgs.Empty, so
        /// handlers read the Selected* properties to get the chosen values.
        /// </summary>
        public event EventHandler ClientResourceSelected;
        public event EventHandler ShowVersionsClicked;
        public event EventHandler InstanceSelected;
        public event EventHandler DatabasesSelected;
        public event EventHandler VersionSelected;

        /// <summary>
        /// These variables, used in the InstanceSelected, 
        /// DatabasesSelected, VersionSelected, and SelectedClient
        /// events are used to help this control bubble up events
        /// to help ProtectPoint UI controls be easier to develop
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public NWClientResource SelectedClient
        {
            // Returns null when nothing is selected, because casting a null SelectedItem succeeds.
            get { return (NWClientResource)cbSrcHost.SelectedItem; }
            set { cbSrcHost.SelectedItem = value; }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<NWSqlDatabase> SelectedDatabases { get { return restoreDatabaseDatabaseList1.SelectedDatabases; } private set { } }
        /// <summary>
        /// Passes straight through to the embedded database list, which owns the database rows.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<NWSqlDatabase> Databases
        {
            get { return restoreDatabaseDatabaseList1.Databases; }
            set { restoreDatabaseDatabaseList1.Databases = value; }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NWSqlInstance SelectedInstance
        {
            get { return (NWSqlInstance)cbSrcInstance.SelectedItem; }
            set { cbSrcInstance.SelectedItem = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DDRInfo SelectedDataDomain
        {
            get { return ddSelector.Server; }
            set { ddSelector.Server = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public NWSqlVersion SelectedVersion
        {
            // Reads the version object stored in the row's Tag. MultiSelect is off, so there is at
            // most one row; with none selected, FirstOrDefault gives null.
            get { return lvVersions.SelectedItems.Cast<ListViewItem>().Select(item => (NWSqlVersion)item.Tag).FirstOrDefault(); }
            private set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<NWSqlVersion> Versions
        {
            // Rebuilt from the row Tags, so the list comes back in display order, newest backup
            // first.
            get { return lvVersions.Items.Cast<ListViewItem>().Select(item => (NWSqlVersion)item.Tag).ToList(); }
            set
            {
                lvVersions.Items.Clear();
                // Re-enabled here because ServerReset disables the list.
                lvVersions.Enabled = true;

                NWSqlDatabase db;
                try
                {
                    // Single throws InvalidOperationException when zero or several databases are
                    // selected. The list is then left cleared but enabled.
                    db = SelectedDatabases.Single();
                }
                catch (InvalidOperationException)
                { 
                    //only single-database support in ProtectPoint plugin...
                    return;
                }

                // Newest first: versions taken at 10:00 and 12:00 on the same day give the 12:00
                // row first.
                foreach (NWSqlVersion v in value.OrderByDescending(version => version.BackupTime))
                { 
                    // The array is filled by each header's Index, so values land in the right
                    // column whatever order the three headers are added in.
                    string[] columns = new string[lvVersions.Columns.Count];

                    columns[colBkLevel.Index] = Utilities.ConvertBackupLeveltoString(v.BackupLevel);
                    columns[colBkTime.Index] = v.BackupTime.ToString();
                    // Every row shows the same name, because all versions belong to the one
                    // selected database.
                    columns[colDBName.Index] = db.Name;

                    ListViewItem item = new ListViewItem(columns);
                    // The version object is kept in Tag so that SelectedVersion and the Versions
                    // getter can recover it from the row.
                    item.Tag = v;

                    lvVersions.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Clients that are displayed in this GroupBox.
        /// When set, it clears internal controls and populates them accordingly.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<NWClientResource> Clients
        {
            get { return cbSrcHost.Items.Cast<NWClientResource>().ToList(); }
            set
            {
                PPUtilities.PopulateClientComboBox(value, SQLUtil.DisplayLocalHostName(), cbSrcHost);

                // The constructor disables the host combo box; it becomes usable only once clients
                // have been supplied.
                cbSrcHost.Enabled = true;

                // A new client list invalidates everything chosen below it, so the instance,
                // database and version lists are emptied.
                cbSrcInstance.Items.Clear();
                restoreDatabaseDatabaseList1.Clear();
                lvVersions.Items.Clear();
            }
        }

        /// <summary>
        /// Gets/Sets the instances that are displayed in this GroupBox
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<NWSqlInstance> Instances
        {
            get { return cbSrcInstance.Items.Cast<NWSqlInstance>().ToList(); }
            set
            {
                restoreDatabaseDatabaseList1.Clear();
                lvVersions.Items.Clear();

                cbSrcInstance.Items.Clear();
                // Clear leaves SelectedIndex at -1, so selecting index 0 always counts as a
                // change. That fires cbSrcInstance_SelectedIndexChanged and therefore
                // InstanceSelected. Sorted is on, so index 0 is the first instance in sort order.
                cbSrcInstance.Items.AddRange(value.ToArray());

                if (cbSrcInstance.Items.Count > 0)
                    cbSrcInstance.SelectedIndex = 0;

                cbSrcInstance.Enabled = true;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime BrowseDate
        {
            // Setting this goes through the picker, so a changed value also sets
            // BrowseTimeManuallySet through dtPickerBrowseDate_ValueChanged.
            get { return dtPickerBrowseDate.Value; }
            set { dtPickerBrowseDate.Value = value; }
        }

        #endregion

        public PPVersionBrowser()
        {
            // Defaults are set before InitializeComponent, so the designer code cannot see unset
            // values.
            DaysOfBackupHistory = 30;
            UsageModel = UsageModel.Simple;

            InitializeComponent();

            dtPickerBrowseDate.CustomFormat = AbstractBackupRestoreControl.DateTimePickerFormat;

            // Controls start disabled and are enabled step by step: the Clients setter enables the
            // host box, choosing a host enables the date and button, and the Instances setter
            // enables the instance box.
            cbSrcHost.Enabled = false;
            dtPickerBrowseDate.Enabled = false;
            btnShowVersions.Enabled = false;
            cbSrcInstance.Enabled = false;
            ddSelector.MultiSelectEnabled = false;
        }
        #region Event Handlers

        private void ddSelector_ServerUpdated(object sender, EventArgs e)
        {
            if (DataDomainSelected != null)
                DataDomainSelected(this, EventArgs.Empty);
        }

        private void cbSrcHost_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The date and Show Versions button stay locked until a host has been chosen.
            dtPickerBrowseDate.Enabled = true;
            btnShowVersions.Enabled = true;


            if (ClientResourceSelected != null)
                ClientResourceSelected(this, EventArgs.Empty);
        }

        private void btnShowVersions_Click(object sender, EventArgs e)
        {
            if (ShowVersionsClicked != null)
                ShowVersionsClicked(this, EventArgs.Empty);
        }

        private void cbSrcInstance_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Versions shown belong to the previous instance, so they are cleared before the host
            // is told about the new one.
            this.lvVersions.Items.Clear();

            if (InstanceSelected != null)
                InstanceSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// The database list raises separate events for single, multiple and no selection. All
        /// three are routed here, so the host hears of every change, including a cleared selection.
        /// </summary>
        private void restoreDatabaseDatabaseList1_DatabasesSelected(object sender, EventArgs e)
        {
            if (DatabasesSelected != null)
                DatabasesSelected(this, EventArgs.Empty);
        }

        private void lvVersions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (VersionSelected != null)
                VersionSelected(this, EventArgs.Empty);
        }

        private void PPVersionBrowser_Load(object sender, EventArgs e)
        {
            // The picker's Format is Custom (set in InitializeComponent), so this string decides
            // how the date is shown.
            dtPickerBrowseDate.CustomFormat = AbstractBackupRestoreControl.DateTimePickerFormat;
            BrowseTimeManuallySet = false;
        }

        /// <summary>
        /// We need to set the BrowseTimeManuallySet flag here so that this control
        /// won't try to over-write the browse time when the UserControl's VisibleChanged
        /// event is called. If we did not do this, the UserControl's VisibleChanged event
        /// would kick off and we would overwrite the user's browse time.
        /// </summary>
        private void dtPickerBrowseDate_ValueChanged(object sender, EventArgs e)
        {
            BrowseTimeManuallySet = true;
        }

        /// <summary>
        /// When the users turn on or off this UserControl and <see cref="BrowseTimeManuallySet"/>
        /// is false, we reset this control's browse time to be the current time.
        /// 
        /// If the user had set their browse time with this UserControl before,
        /// we honor that time and do not set the browse time again.
        /// </summary>
        private void PPVersionBrowser_VisibleChanged(object sender, EventArgs e)
        {

            // Setting Value to a different time raises ValueChanged, which sets the flag to true.
            // The next line puts it back to false, so only a user or host change keeps the time
            // fixed.
            if (!BrowseTimeManuallySet)
            {
                dtPickerBrowseDate.Value = DateTime.Now;
                BrowseTimeManuallySet = false;
            }
        }
        #endregion
        /// <summary>
        /// when window is refreshed, clears tables that had NWserver
        /// </summary>
        public void ServerReset()
        {
            // Empties every list and disables the versions list, then resets the DataManager of
            // the hosting form. The ParentForm must therefore be a BasePluginMainForm.
            cbSrcHost.Items.Clear();
            cbSrcInstance.Items.Clear();
            restoreDatabaseDatabaseList1.Clear();
            lvVersions.Items.Clear();
            lvVersions.Enabled = false;
            (ParentForm as BasePluginMainForm).DataManager.Reset();
        }




        /// <summary>
        /// The purpose for this method is so if setup wizard is completed, we set server
        /// in ddSelector and trigger load.
        /// </summary>
        public void setDDServer(DDRInfo ddInfo)
        {
            // Has the same effect as the SelectedDataDomain setter.
            this.ddSelector.Server = ddInfo;
        }

        #region Component Designer generated code

        /// <summary>
        /// No component is ever added to this container, so it stays null and Dispose only calls
        /// the base class.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Child controls created by InitializeComponent. restoreDatabaseDatabaseList1 and
        /// lvVersions sit in the upper and lower panels of splitContainer1.
        /// </summary>
        private DDSelector ddSelector;
        private System.Windows.Forms.Button btnShowVersions;
        private System.Windows.Forms.DateTimePicker dtPickerBrowseDate;
        private RestoreDatabaseDatabaseList restoreDatabaseDatabaseList1;
        private System.Windows.Forms.ListView lvVersions;
        private System.Windows.Forms.ColumnHeader colDBName;
        private System.Windows.Forms.ColumnHeader colBkLevel;
        private System.Windows.Forms.ColumnHeader colBkTime;
        private System.Windows.Forms.ComboBox cbSrcHost;
        private System.Windows.Forms.ComboBox cbSrcInstance;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private ResizableSplitContainer splitContainer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls and sets their layout, with layout suspended until all of
        /// them are added. It wires every handler used above: both combo boxes are DropDownList and
        /// sorted, and lvVersions shows detail rows with full-row, single selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnShowVersions = new System.Windows.Forms.Button();
            this.dtPickerBrowseDate = new System.Windows.Forms.DateTimePicker();
            this.cbSrcHost = new System.Windows.Forms.ComboBox();
            this.cbSrcInstance = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.splitContainer1 = new NWSSMSAddinApp.Common.UI.ResizableSplitContainer();
            this.restoreDatabaseDatabaseList1 = new NWSSMSAddinApp.Common.UI.RestoreDatabaseDatabaseList();
            this.lvVersions = new System.Windows.Forms.ListView();
            this.colDBName = new System.Windows.Forms.ColumnHeader();
            this.colBkLevel = new System.Windows.Forms.ColumnHeader();
            this.colBkTime = new System.Windows.Forms.ColumnHeader();
            this.ddSelector = new NWSSMSAddinApp.Common.UI.DDSelector();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnShowVersions
            // 
            this.btnShowVersions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnShowVersions.Location = new System.Drawing.Point(385, 57);
            this.btnShowVersions.Name = "btnShowVersions";
            this.btnShowVersions.Size = new System.Drawing.Size(95, 21);
            this.btnShowVersions.TabIndex = 80;
            this.btnShowVersions.Text = "Show Versions";
            this.btnShowVersions.UseVisualStyleBackColor = true;
            this.btnShowVersions.Click += new System.EventHandler(this.btnShowVersions_Click);
            // 
            // dtPickerBrowseDate
            // 
            this.dtPickerBrowseDate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dtPickerBrowseDate.Checked = false;
            this.dtPickerBrowseDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtPickerBrowseDate.Location = new System.Drawing.Point(130, 58);
            this.dtPickerBrowseDate.Name = "dtPickerBrowseDate";
            this.dtPickerBrowseDate.Size = new System.Drawing.Size(249, 20);
            this.dtPickerBrowseDate.TabIndex = 79;
            this.dtPickerBrowseDate.ValueChanged += new System.EventHandler(this.dtPickerBrowseDate_ValueChanged);
            // 
            // cbSrcHost
            // 
            this.cbSrcHost.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbSrcHost.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSrcHost.FormattingEnabled = true;
            this.cbSrcHost.Location = new System.Drawing.Point(130, 30);
            this.cbSrcHost.Name = "cbSrcHost";
            this.cbSrcHost.Size = new System.Drawing.Size(350, 21);
            this.cbSrcHost.Sorted = true;
            this.cbSrcHost.TabIndex = 77;
            this.cbSrcHost.SelectedIndexChanged += new System.EventHandler(this.cbSrcHost_SelectedIndexChanged);
            // 
            // cbSrcInstance
            // 
            this.cbSrcInstance.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbSrcInstance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSrcInstance.FormattingEnabled = true;
            this.cbSrcInstance.Location = new System.Drawing.Point(130, 84);
            this.cbSrcInstance.Name = "cbSrcInstance";
            this.cbSrcInstance.Size = new System.Drawing.Size(350, 21);
            this.cbSrcInstance.Sorted = true;
            this.cbSrcInstance.TabIndex = 74;
            this.cbSrcInstance.SelectedIndexChanged += new System.EventHandler(this.cbSrcInstance_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(0, 87);
            this.label12.Margin = new System.Windows.Forms.Padding(0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(109, 13);
            this.label12.TabIndex = 73;
            this.label12.Text = "SQL Server Instance:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 61);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 82;
            this.label1.Text = "Start browsing from:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 83;
            this.label2.Text = "SQL Server host:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(0, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(130, 13);
            this.label3.TabIndex = 84;
            this.label3.Text = "PowerProtect DD System:";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer1.Location = new System.Drawing.Point(3, 111);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.restoreDatabaseDatabaseList1);
            this.splitContainer1.Panel2.Controls.Add(this.lvVersions);
            this.splitContainer1.Size = new System.Drawing.Size(477, 223);
            this.splitContainer1.SplitterDistance = 106;
            this.splitContainer1.TabIndex = 78;
            // 
            // restoreDatabaseDatabaseList1
            // 
            this.restoreDatabaseDatabaseList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.restoreDatabaseDatabaseList1.Location = new System.Drawing.Point(0, 0);
            this.restoreDatabaseDatabaseList1.Name = "restoreDatabaseDatabaseList1";
            this.restoreDatabaseDatabaseList1.Size = new System.Drawing.Size(477, 106);
            this.restoreDatabaseDatabaseList1.TabIndex = 0;
            this.restoreDatabaseDatabaseList1.SingleDatabaseSelected += new System.EventHandler(this.restoreDatabaseDatabaseList1_DatabasesSelected);
            this.restoreDatabaseDatabaseList1.MultipleDatabaseSelected += new System.EventHandler(this.restoreDatabaseDatabaseList1_DatabasesSelected);
            this.restoreDatabaseDatabaseList1.NoDatabaseSelected += new System.EventHandler(this.restoreDatabaseDatabaseList1_DatabasesSelected);
            // 
            // lvVersions
            // 
            this.lvVersions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDBName,
            this.colBkLevel,
            this.colBkTime});
            this.lvVersions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvVersions.FullRowSelect = true;
            this.lvVersions.GridLines = true;
            this.lvVersions.Location = new System.Drawing.Point(0, 0);
            this.lvVersions.MultiSelect = false;
            this.lvVersions.Name = "lvVersions";
            this.lvVersions.Size = new System.Drawing.Size(477, 113);
            this.lvVersions.TabIndex = 47;
            this.lvVersions.UseCompatibleStateImageBehavior = false;
            this.lvVersions.View = System.Windows.Forms.View.Details;
            this.lvVersions.SelectedIndexChanged += new System.EventHandler(this.lvVersions_SelectedIndexChanged);
            // 
            // colDBName
            // 
            this.colDBName.Text = "Database Name";
            this.colDBName.Width = 95;
            // 
            // colBkLevel
            // 
            this.colBkLevel.Text = "Backup Level";
            this.colBkLevel.Width = 82;
            // 
            // colBkTime
            // 
            this.colBkTime.Text = "Backup Time";
            this.colBkTime.Width = 200;
            // 
            // ddSelector
            // 
            this.ddSelector.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ddSelector.Location = new System.Drawing.Point(130, 3);
            this.ddSelector.Name = "ddSelector";
            this.ddSelector.Server = null;
            this.ddSelector.ShowVDISK = true;
            this.ddSelector.Size = new System.Drawing.Size(350, 21);
            this.ddSelector.TabIndex = 81;
            this.ddSelector.ServerUpdated += new System.EventHandler(this.ddSelector_ServerUpdated);
            // 
            // PPVersionBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ddSelector);
            this.Controls.Add(this.btnShowVersions);
            this.Controls.Add(this.dtPickerBrowseDate);
            this.Controls.Add(this.cbSrcHost);
            this.Controls.Add(this.cbSrcInstance);
            this.Controls.Add(this.label12);
            this.Name = "PPVersionBrowser";
            this.Size = new System.Drawing.Size(483, 337);
            this.Load += new System.EventHandler(this.PPVersionBrowser_Load);
            this.VisibleChanged += new System.EventHandler(this.PPVersionBrowser_VisibleChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
